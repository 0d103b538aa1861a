/*
 * Pause menu built on Panel: Start shows the saved sound icon, Resume hides the panel, and the
 * other handlers reload the map or game scene or toggle sound. Sound uses the same PlayerPrefs key
 * and AudioManager.IsON as the main menu, so a change here shows there too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FENTEDOR.Game.DDL
{
	public class PausePanel : Panel
	{
		public GameObject soundOnObj;
		public GameObject soundOffObj;

		void Start()
		{
			if (PlayerPrefs.GetInt (Constant.SOUNDINDEX, 1) == 1) {
				soundOnObj.SetActive (true);
				soundOffObj.SetActive (false);
			} else {
				soundOnObj.SetActive (false);
				soundOffObj.SetActive (true);
			}
		}

		public void Resume()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			// isPause stays true during the 0.4 s hide animation, so the game remains paused until
			// the panel is gone.
			Hide(0.4f, () => {
				GlobalValues.isPause = false;
			});
		}

		public void Reback()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			SceneManager.LoadScene(Constant.SCENEINDEX_MAP);
		}

		public void ReStart()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			// Reloads the game scene without changing GlobalValues.level.
			SceneManager.LoadScene(Constant.SCENEINDEX_GAME);
		}

		public void SwitchSound()
		{
			// 声音是开着的
			if (PlayerPrefs.GetInt (Constant.SOUNDINDEX, 1) == 1) {
				PlayerPrefs.SetInt (Constant.SOUNDINDEX, 0);
				soundOnObj.SetActive (false);
				soundOffObj.SetActive (true);
				AudioManager.IsON = false;
			} else {
				PlayerPrefs.SetInt (Constant.SOUNDINDEX, 1);
				AudioManager.Play (AudioResource.instance.GetAudioClip (Constant.AUDIO_BUTTON));
				soundOnObj.SetActive (true);
				soundOffObj.SetActive (false);
				AudioManager.IsON = true;
			}
		}
	}
}
