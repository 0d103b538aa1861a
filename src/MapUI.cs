/*
 * Shows the player's total stars on the map and returns to the main menu scene with a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace FENTEDOR.Game.DDL
{
	public class MapUI : MonoBehaviour 
	{
		// 用于显示三星数量
		public Text starCountText;

		void Start()
		{
			// Read once on Start, so the text won't change while the map stays open.
			starCountText.text = GameManager.instance.GetStarsCount().ToString();
		}

		// 按返回键回到主菜单
		public void ReturnToMainMenu()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			SceneManager.LoadScene (Constant.SCENEINDEX_MAINMENU);
		}
	}
}
