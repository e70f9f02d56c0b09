// Stand-in for the Unity engine (headless): AudioClip and AudioSource (Play prints `sound: <resource path> (volume <percent>%)`; playing lasts the clip's length).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float panLevel { get; set; } = 1f;

        public bool isPlaying
        {
            get { return _playing && clip && (loop || Time.unscaledTime - _startTime < clip.length); }
        }

        /// <summary>
        /// Prints rather than sounds; a disabled or inactive source returns silently here, where
        /// Unity logs a warning.
        /// </summary>
        public void Play()
        {
            if (!clip || !live)
            {
                return;
            }
            _playing = true;
            _startTime = Time.unscaledTime;
            Console.WriteLine("sound: " + clip.name + " (volume " + Math.Round(volume * 100) + "%)");
        }

        public void Stop()
        {
            _playing = false;
        }

        internal override void OnLiveChanged()
        {
            if (!live)
            {
                _playing = false;
            }
        }
    }
}
