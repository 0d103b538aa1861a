/*
 * Keeps the most recently awoken instance in a static field and looks clips up by name; Array.Find
 * gives null when no clip has that name.
 */
using System;
using UnityEngine;

namespace FENTEDOR.Game.DDL
{
    public class AudioResource : MonoBehaviour
    {
        public static AudioResource instance;

        public AudioClip[] clips;

        private void Awake()
        {
            instance = this;
        }

        public AudioClip GetAudioClip(string clipName)
        {
            return Array.Find(clips, c => c.name == clipName);
        }
    }
}
