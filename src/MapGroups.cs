/*
 * Builds the level-select map: pairs each child LevelInfo with MapData's level list by position,
 * sets lock and star display, refreshes each LevelsGroup's star lock, then scrolls to the page
 * holding the furthest unlocked level. Choosing a level stores its index in GlobalValues.level
 * before loading the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace FENTEDOR.Game.DDL
{
	public class MapGroups : MonoBehaviour {
		void Start()
		{
			// 初始化关卡
			Init();
		}

		// 初始化关卡
		void Init()
		{
			LevelInfo[] levelInfos = GetComponentsInChildren<LevelInfo> ();
			// 从json读取关卡数据
			var levelList = MapData.GetInstance ().GetLevelList ();
			int activeIndex = 0;
			// Pairing is by position, so counts must match; on a mismatch nothing is set up and
			// the map does not scroll.
			if (levelInfos.Length != levelList.Count) {
				Debug.LogError ("level data can't match with level UI.");
				return;
			}
			for (int i = 0; i < levelInfos.Length; i++) {
				// activeIndex ends as the highest unlocked index, or 0 if every level is locked.
				if ((!levelList [i].Locked) && i > activeIndex) {
					activeIndex = i;
				}
				levelInfos [i].SetLockStatus (levelList [i].Locked);
				levelInfos [i].SetStarNum (levelList [i].Stars);
			}

			// the star to unlock a new group
			LevelsGroup[] levelsGroup = GetComponentsInChildren<LevelsGroup>();
			for (int i = 0; i < levelsGroup.Length; i++) {
				levelsGroup [i].Init ();
			}
			// Pages hold 20 levels: index 45 gives page 45 / 20 = 2.
			GetComponent<ScrollSnap> ().MoveToIndex (activeIndex / 20);
		}

		// 把选择的关卡信息传系统，进入游戏
		public void ChooseLevelHandle(int levelIndex)
		{
			AudioManager.Play(AudioResource.instance.GetAudioClip(Constant.AUDIO_BUTTON));
			GlobalValues.level = levelIndex;
			SceneManager.LoadScene (Constant.SCENEINDEX_GAME);
		}
	}
}
