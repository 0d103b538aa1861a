using UnityEngine;

namespace FENTEDOR.Game.DDL
{
    public static class AudioManager
    {
        /// <summary>
        /// The saved setting; a missing key counts as sound on.
        /// </summary>
        public static bool IsON
        {
            get { return PlayerPrefs.GetInt(Constant.SOUNDINDEX, 1) == 1; }
            set { PlayerPrefs.SetInt(Constant.SOUNDINDEX, value ? 1 : 0); }
        }

        public static void Play(AudioClip clip, float volume = 1f)
        {
            if (IsON)
            {
                AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
            }
        }
    }
}
