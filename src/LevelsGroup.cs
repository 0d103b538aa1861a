/*
 * Covers a group of levels with a lock panel until the player's total stars reach openStarCount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENTEDOR.Game.DDL
{
	public class LevelsGroup : MonoBehaviour {

		public int openStarCount;

		public GameObject lockPanel;
		public Text lockTips;

		public void Init()
		{
			// Equal counts unlock: 30 stars against openStarCount 30 hides the panel.
			if (GameManager.instance.GetStarsCount () < openStarCount) {
				lockTips.text = string.Format (Constant.STR_LOCKTIPS, GameManager.instance.GetStarsCount(), openStarCount);
				lockPanel.SetActive (true);
			} else {
				lockPanel.SetActive (false);
			}
		}
	}
}
