/*
 * Sums the Stars of every level in MapData's list, so an empty list gives 0; Awake publishes the
 * instance for other scripts.
 */
using UnityEngine;

namespace FENTEDOR.Game.DDL
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        private void Awake()
        {
            instance = this;
        }

        public int GetStarsCount()
        {
            int count = 0;
            foreach (LevelData levelData in MapData.GetInstance().GetLevelList())
            {
                count += levelData.Stars;
            }
            return count;
        }
    }
}
