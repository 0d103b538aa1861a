using System.Collections.Generic;
using UnityEngine;

namespace FENTEDOR.Game.DDL
{
    /// <summary>
    /// State of the level being played, shared by the game scene's scripts.
    /// </summary>
    public static class GlobalValues
    {
        // 从 1 开始
        public static int level = 1;
        public static int Score;
        public static int BestScore;
        public static int TargetScore;
        public static int Stars;
        public static int[] FruitCollect;
        public static List<GameObject> FruitMap = new List<GameObject>();
        public static bool isPause;
    }
}
