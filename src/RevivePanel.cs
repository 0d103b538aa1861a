/*
 * Offers a revive through an interstitial ad or ending the run; ending hides this panel over 0.5 s
 * and then shows GameUI's over panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace FENTEDOR.Game.DDL
{
	public class RevivePanel : Panel
	{
		public void ReviveByAds()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			AdmobHandler.instance.ShowInterstitial (true);
		}

		public void Over()
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			Hide(0.5f, () => 
			{
				// An empty callback is passed because Panel.Show calls it unconditionally.
				GameUI.instance.overPanel.Show(1f, () => {
				});
			});
		}
	}
}
