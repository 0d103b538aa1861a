/*
 * Closes the guide: plays a click, saves the player as no longer new, and unpauses only after the
 * 0.4 s hide finishes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENTEDOR.Game.DDL
{
	public class GuidePanel : Panel
	{
		public void ResumeGame()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			PlayerPrefs.SetInt(Constant.NEWPLAYER,1);
			Hide(0.4f, () => {
				GlobalValues.isPause = false;
			});
		}
	}
}
