// Stand-in for Unity's audio (UnityEngine, UnityEngine.Audio): sources keep their state, nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public static class AudioSettings
    {
        public static double dspTime => Time.unscaledTotal;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public double startedAt = -1;

        public bool isPlaying => startedAt >= 0 && AudioSettings.dspTime >= startedAt
            && (loop || clip == null || AudioSettings.dspTime < startedAt + clip.length / pitch);

        public void Play() => PlayScheduled(AudioSettings.dspTime);
        public void PlayScheduled(double time)
        {
            startedAt = time;
            World.sounds.Add($"{clip?.name}{(loop ? " (loop)" : "")}{(time > AudioSettings.dspTime ? $" at +{time - AudioSettings.dspTime:F2}s" : "")}");
        }
        public void Stop() { startedAt = -1; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true returned here; Unity returns false when no exposed parameter
        /// has that name.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }
}
