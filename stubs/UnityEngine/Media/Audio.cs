// Stand-in for UnityEngine's audio (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer): values kept, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        private bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying => playing;
        /// <summary>The clips played with PlayOneShot: the stand-in's record, nothing is heard.</summary>
        public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();

        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => PlayedOneShots.Add(clip);
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters set on it.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
