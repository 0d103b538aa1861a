/*
 * Holds the shared keys: scene indices for SceneManager.LoadScene and the host's builders,
 * PlayerPrefs keys, clip names that AudioResource matches, and the format string for a locked
 * group's tip, which the map test sees as "Collect 100 stars to unlock: 51/100".
 */
namespace FENTEDOR.Game.DDL
{
    public class Constant
    {
        // 场景序号
        public const int SCENEINDEX_MAINMENU = 0;
        public const int SCENEINDEX_MAP = 1;
        public const int SCENEINDEX_GAME = 2;

        // PlayerPrefs 键
        public const string SOUNDINDEX = "SoundIndex";
        public const string NEWPLAYER = "NewPlayer";
        public const string MAPDATA = "MapData";

        // 音效名
        public const string AUDIO_BUTTON = "button";
        public const string AUDIO_WIN = "win";
        public const string AUDIO_CLEAR1 = "clear1";
        public const string AUDIO_CLEAR2 = "clear2";
        public const string AUDIO_CLEAR3 = "clear3";

        /// <summary>
        /// {0} is the stars earned, {1} the stars needed.
        /// </summary>
        public const string STR_LOCKTIPS = "Collect {1} stars to unlock: {0}/{1}";
    }
}
