/*
 * Drives the main menu: Start mirrors the saved sound setting into the on/off icons and loads
 * level data, then button handlers open the map scene or flip sound. The flag is stored in
 * PlayerPrefs under Constant.SOUNDINDEX, reads as 1 (on) when never saved, and is copied to
 * AudioManager.IsON on each toggle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FENTEDOR.Game.DDL
{
	public class MainMenuPanel : MonoBehaviour {
		public GameObject soundOn;
		public GameObject soundOff;

		// Use this for initialization
		void Start () {
			if (PlayerPrefs.GetInt (Constant.SOUNDINDEX, 1) == 1) {
				soundOn.SetActive (true);
				soundOff.SetActive (false);
			} else {
				soundOn.SetActive (false);
				soundOff.SetActive (true);
			}
			// 从json读取关卡数据
			MapData.GetInstance ();
		}

		public void PlayGame()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			SceneManager.LoadScene (Constant.SCENEINDEX_MAP);
		}

		public void SwitchSound()
		{
			// 声音是开着的
			if (PlayerPrefs.GetInt (Constant.SOUNDINDEX, 1) == 1) {
				// Saving 0 here also makes the pause panel show sound off, since it reads the same
				// key.
				PlayerPrefs.SetInt (Constant.SOUNDINDEX, 0);
				soundOn.SetActive (false);
				soundOff.SetActive (true);
				AudioManager.IsON = false;
			} else {
				PlayerPrefs.SetInt (Constant.SOUNDINDEX, 1);
				AudioManager.Play (AudioResource.instance.GetAudioClip (Constant.AUDIO_BUTTON));
				soundOn.SetActive (true);
				soundOff.SetActive (false);
				AudioManager.IsON = true;
			}
		}
	}
}
