// Stand-in for the AdMob ad network, which is not here: no ad is shown, and the interstitial counts as
// closed at once.
using UnityEngine;

namespace FENTEDOR.Game.DDL
{
    public class AdmobHandler : MonoBehaviour
    {
        public static AdmobHandler instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// With isRevive the player gets the revive once the ad has closed.
        /// </summary>
        public void ShowInterstitial(bool isRevive)
        {
            Debug.Log("ad: none shown");
            if (isRevive)
            {
                GameUI.instance.Revive();
            }
        }
    }
}
