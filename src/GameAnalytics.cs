/*
 * Starts Umeng analytics with an app key and channel once, on Start.
 */
using Umeng;
using UnityEngine;

public class GameAnalytics : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		string appKey = "YOUR_UMENG_APP_KEY";
		Analytics.StartWithAppKeyAndChannelId (appKey, "App Store");
	}
}
