/*
 * Shows one level button's star icons and lock overlay; Awake hides every star so SetStarNum only
 * has to turn the earned ones on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENTEDOR.Game.DDL
{
	public class LevelInfo : MonoBehaviour {

		// 三颗星图标
		public GameObject[] stars;
		public GameObject lockObj;

		void Awake()
		{
			for (int i = 0; i < stars.Length; i++) {
				stars [i].SetActive (false);
			}
		}

		public void SetStarNum(int num)
		{
			// Expects num from 0 to stars.Length; stars are lit from the first one upward.
			for (int i = 0; i < num; i++) {
				stars [i].SetActive (true);
			}
		}

		public void SetLockStatus(bool isLocked)
		{
			if (isLocked) {
				lockObj.SetActive (true);
			} else {
				lockObj.SetActive (false);
			}
		}
	}
}
