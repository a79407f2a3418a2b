// Stand-in for Unity's audio: an AudioClip knows its length from the WAV header; an AudioSource "plays"
// on the frame clock (isPlaying until the clip's end unless it loops); an AudioMixer keeps its exposed floats.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name, byte[] wav)
        {
            this.name = name;
            int rate = wav.Length >= 44 ? BitConverter.ToInt32(wav, 28) : 0;
            length = rate > 0 ? (wav.Length - 44) / (float)rate : 0;
        }
        /// <summary>Seconds, from the WAV header's byte rate.</summary>
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        float startedAt = -1, delay;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public void Play() { startedAt = Time.time; delay = 0; }
        public void PlayDelayed(float seconds) { startedAt = Time.time; delay = seconds; }
        public void Stop() => startedAt = -1;
        public bool isPlaying => clip != null && startedAt >= 0 && (loop || Time.time <= startedAt + delay + clip.length + Engine.FrameTime);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }
}
