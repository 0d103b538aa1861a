/*
 * Holds the list of level settings and persists it as JSON in PlayerPrefs under Constant.MAPDATA.
 * GetInstance lazily creates one shared instance. On first use it deserializes the stored string
 * or, when nothing is stored, builds 100 default levels in LoadDefaultData and saves them at once.
 * Callers look up levels by a one-based index or take the whole list, and Save writes the current
 * state back.
 */
using FENTEDOR.Game.Runtime;

namespace FENTEDOR.Game.DDL
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Lets Unity's serializer handle the class for JsonUtility. Only serializable instance fields
    /// such as levels are written; the static instance never is.
    /// </summary>
    [System.Serializable]

    public class MapData
    {
        public List<LevelData> levels = new List<LevelData>();

        /// <summary>
        /// Shared cache filled by GetInstance. Nothing here resets it, so PlayerPrefs is not read
        /// again once it is set.
        /// </summary>
        private static MapData instance = null;

        /// <summary>
        /// Leaves levels empty. Default levels are added only through CreateFromDefault.
        /// </summary>
        public MapData() { }

        public static MapData GetInstance()
        {
            if (instance == null)
            {
                // A missing key returns the given default, so when nothing is stored yet the
                // default branch is taken.
                if (string.IsNullOrEmpty(PlayerPrefs.GetString(Constant.MAPDATA, string.Empty)))
                {
                    // Create new Dummy Data.
                    instance = CreateFromDefault();
                }
                else
                {
                    // Deserialize json data.
                    instance = CreateFromJson();
                }
            }

            // Every later call returns the same object, so changes made through it are shared by
            // all callers until Save writes them out.
            return instance;
        }

        /// <summary>
        /// Level numbers start at 1: levelIndex 1 reads levels[0] and 100 reads levels[99]. A value
        /// of 0, or one past the list's count, throws ArgumentOutOfRangeException.
        /// </summary>
        public LevelData GetLevelData(int levelIndex)
        {
            return levels[levelIndex - 1];
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made by callers stay in the
        /// instance and are written by the next Save.
        /// </summary>
        public List<LevelData> GetLevelList()
        {
            return levels;
        }

        public void Save()
        {
            Debug.Log("Save Data.");

            // Serialize to Json.
            string mapDataJson = JsonUtility.ToJson(this);

            // Replaces the whole stored string with the serialized state of this object, including
            // every level.
            PlayerPrefs.SetString(Constant.MAPDATA, mapDataJson);
        }

        /// <summary>
        /// Load Fake Data.
        /// </summary>
        private void LoadDefaultData()
        {
            // One five-value array per level, 100 in all, read as fruits[i] for level i + 1 and
            // stored in that level's Fruits. The values in these arrays range from 1 to 8.
            List<int[]> fruits = new List<int[]>();
            int[] arr1 = { 1, 2, 3, 4, 5 };//level1
            fruits.Add(arr1);

            int[] arr2 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr2);

            int[] arr3 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr3);

            int[] arr4 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr4);

            int[] arr5 = { 1, 4, 5, 6, 7 };
            fruits.Add(arr5);

            int[] arr6 = { 1, 2, 3, 6, 7 };
            fruits.Add(arr6);

            int[] arr7 = { 1, 2, 3, 4, 7 };
            fruits.Add(arr7);

            int[] arr8 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr8);

            int[] arr9 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr9);

            int[] arr10 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr10);

            int[] arr11 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr11);

            int[] arr12 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr12);

            int[] arr13 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr13);

            int[] arr14 = { 1, 2, 4, 5, 6 };
            fruits.Add(arr14);

            int[] arr15 = { 1, 2, 3, 4, 7 };
            fruits.Add(arr15);

            int[] arr16 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr16);

            int[] arr17 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr17);

            int[] arr18 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr18);

            int[] arr19 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr19);

            int[] arr20 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr20);

            int[] arr21 = { 1, 2, 3, 5, 7 };
            fruits.Add(arr21);

            int[] arr22 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr22);

            int[] arr23 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr23);

            int[] arr24 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr24);

            int[] arr25 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr25);

            int[] arr26 = { 1, 4, 5, 6, 7 };
            fruits.Add(arr26);

            int[] arr27 = { 1, 2, 3, 6, 7 };
            fruits.Add(arr27);

            int[] arr28 = { 1, 2, 3, 4, 7 };
            fruits.Add(arr28);

            int[] arr29 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr29);

            int[] arr30 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr30);

            int[] arr31 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr31);

            int[] arr32 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr32);

            int[] arr33 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr33);

            int[] arr34 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr34);

            int[] arr35 = { 1, 2, 4, 5, 6 };
            fruits.Add(arr35);

            int[] arr36 = { 1, 2, 3, 4, 7 };
            fruits.Add(arr36);

            int[] arr37 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr37);

            int[] arr38 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr38);

            int[] arr39 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr39);

            int[] arr40 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr40);

            int[] arr41 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr41);

            int[] arr42 = { 1, 2, 3, 5, 7 };
            fruits.Add(arr42);

            int[] arr43 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr43);

            int[] arr44 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr44);

            int[] arr45 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr45);

            int[] arr46 = { 3, 4, 5, 8, 7 };
            fruits.Add(arr46);

            int[] arr47 = { 1, 4, 5, 6, 7 };
            fruits.Add(arr47);

            int[] arr48 = { 1, 2, 3, 8, 7 };
            fruits.Add(arr48);

            int[] arr49 = { 1, 2, 3, 4, 7 };
            fruits.Add(arr49);

            int[] arr50 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr50);

            int[] arr51 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr51);

            int[] arr52 = { 2, 3, 4, 5, 8 };
            fruits.Add(arr52);

            int[] arr53 = { 3, 4, 5, 6, 8 };
            fruits.Add(arr53);

            int[] arr54 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr54);

            int[] arr55 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr55);

            int[] arr56 = { 1, 2, 4, 5, 6 };
            fruits.Add(arr56);

            int[] arr57 = { 1, 2, 8, 4, 7 };
            fruits.Add(arr57);

            int[] arr58 = { 1, 2, 3, 4, 8 };
            fruits.Add(arr58);

            int[] arr59 = { 1, 2, 8, 4, 5 };
            fruits.Add(arr59);

            int[] arr60 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr60);

            int[] arr61 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr61);

            int[] arr62 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr62);

            int[] arr63 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr63);

            int[] arr64 = { 1, 2, 8, 4, 5 };
            fruits.Add(arr64);

            int[] arr65 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr65);

            int[] arr66 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr66);

            int[] arr67 = { 3, 4, 5, 6, 8 };
            fruits.Add(arr67);

            int[] arr68 = { 1, 4, 5, 6, 7 };
            fruits.Add(arr68);

            int[] arr69 = { 1, 2, 3, 8, 7 };
            fruits.Add(arr69);

            int[] arr70 = { 1, 8, 3, 4, 7 };
            fruits.Add(arr70);

            int[] arr71 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr71);

            int[] arr72 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr72);

            int[] arr73 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr73);

            int[] arr74 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr74);

            int[] arr75 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr75);

            int[] arr76 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr76);

            int[] arr77 = { 1, 2, 8, 5, 6 };
            fruits.Add(arr77);

            int[] arr78 = { 1, 2, 3, 4, 7 };
            fruits.Add(arr78);

            int[] arr79 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr79);

            int[] arr80 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr80);

            int[] arr81 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr81);

            int[] arr82 = { 3, 4, 5, 6, 8 };
            fruits.Add(arr82);

            int[] arr83 = { 3, 4, 5, 6, 7 };
            fruits.Add(arr83);

            int[] arr84 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr84);

            int[] arr85 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr85);

            int[] arr86 = { 3, 4, 5, 6, 8 };
            fruits.Add(arr86);

            int[] arr87 = { 1, 2, 3, 4, 5 };
            fruits.Add(arr87);

            int[] arr88 = { 1, 2, 3, 4, 7 };
            fruits.Add(arr88);

            int[] arr89 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr89);

            int[] arr90 = { 1, 8, 3, 4, 7 };
            fruits.Add(arr90);

            int[] arr91 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr91);

            int[] arr92 = { 1, 2, 3, 6, 7 };
            fruits.Add(arr92);

            int[] arr93 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr93);

            int[] arr94 = { 3, 4, 5, 6, 8 };
            fruits.Add(arr94);

            int[] arr95 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr95);

            int[] arr96 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr96);

            int[] arr97 = { 2, 3, 4, 5, 6 };
            fruits.Add(arr97);

            int[] arr98 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr98);

            int[] arr99 = { 2, 4, 5, 6, 7 };
            fruits.Add(arr99);

            int[] arr100 = { 1, 2, 3, 5, 8 };
            fruits.Add(arr100);

            // Target scores for the first 20 levels, one per level in order. Later levels derive
            // theirs from the last entry.
            List<int> targetScores = new List<int>();
            targetScores.Add(1500);
            targetScores.Add(1600);
            targetScores.Add(1700);
            targetScores.Add(1800);
            targetScores.Add(2000);
            targetScores.Add(2200);
            targetScores.Add(2300);
            targetScores.Add(2600);
            targetScores.Add(2900);
            targetScores.Add(3000);
            targetScores.Add(3200);
            targetScores.Add(3300);
            targetScores.Add(3600);
            targetScores.Add(3800);
            targetScores.Add(4000);
            targetScores.Add(4200);
            targetScores.Add(4300);
            targetScores.Add(4400);
            targetScores.Add(4500);
            targetScores.Add(4600);

            // Create Level Data
            for (int i = 0; i < 100; i++)
            {
                // Each pass builds level i + 1 and appends it, so levels ends up in level order.
                LevelData ld = new LevelData();

                ld.Level = i + 1;
                // The time limit grows by 2 per level: level 1 gets 61, level 10 gets 79 and level
                // 100 gets 259.
                ld.LimitTime = 61f + 2f * i;

                if (i < 20)
                {
                    // Values of i below 20 read the table directly: level 1 (i = 0) targets 1500
                    // and level 20 (i = 19) targets 4600.
                    ld.TargetScore = targetScores[i];
                    ld.Fruits = fruits[i];
                }
                else
                {
                    ld.Fruits = fruits[i];
                    // Past the table, the target climbs 100 per level from 4600: i = 20 gives
                    // 4600, i = 21 gives 4700 and i = 99 gives 12500.
                    ld.TargetScore = targetScores[19] + (i - 20) * 100;
                }

                // Every level starts with no stars.
                ld.Stars = 0;

                // Only level 1 starts unlocked; the other 99 start locked.
                if (i == 0)
                {
                    ld.Locked = false;
                }
                else
                {
                    ld.Locked = true;
                }

                levels.Add(ld);
            }

            // Save to Data
            Save();
        }

        /// <summary>
        /// Create new Dummy Data.
        /// </summary>
        private static MapData CreateFromDefault()
        {
            MapData mapData = new MapData();
            // LoadDefaultData calls Save at its end, so the stored string is set. A later
            // GetInstance with no cached instance then reads it through CreateFromJson instead of
            // rebuilding the defaults.
            mapData.LoadDefaultData();

            return mapData;
        }

        /// <summary>
        /// Deserialize json data.
        /// </summary>
        private static MapData CreateFromJson()
        {
            string mapDataJson = PlayerPrefs.GetString(Constant.MAPDATA);
            // Builds a new MapData from the stored JSON. Fields absent from the string keep their
            // initial values, such as an empty levels list.
            return JsonUtility.FromJson<MapData>(mapDataJson);
        }
    }
}
