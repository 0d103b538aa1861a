/*
 * One level's settings and progress, Serializable so that JsonUtility can store it inside
 * MapData's saved string.
 */
namespace FENTEDOR.Game.DDL
{
    [System.Serializable]
    public class LevelData
    {
        public int Level;
        public float LimitTime;
        public int TargetScore;
        public int[] Fruits;
        public int Stars;
        public bool Locked;
        public int HightScore;
    }
}
