// Stand-in for Unity's audio (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer): sources keep their clip and
// playing state and the time played, mixers keep their exposed values; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        // seconds; 0 for a placeholder clip, which then plays until stopped
        public float length { get; set; }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float time;

        bool playing, paused, awoken;
        float delay;

        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            awoken = true;
            if (clip == null) { playing = false; return; }
            playing = true; paused = false; time = 0; delay = 0;
        }
        public void PlayDelayed(float delay) { Play(); this.delay = playing ? delay : 0; }
        public void Stop() { awoken = true; playing = false; paused = false; time = 0; delay = 0; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }

        // sound goes on while the game is paused (Time.timeScale 0), as in Unity
        protected internal override void EngineTick(float deltaTime)
        {
            if (gameObject == null || gameObject.isPrefab) return;
            if (!awoken) { awoken = true; if (playOnAwake && clip != null) Play(); }
            if (!playing || paused) return;
            float dt = Time.unscaledDeltaTime;
            if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
            time += dt;
            if (clip == null) { Stop(); return; }
            if (clip.length > 0 && time >= clip.length)
            {
                if (loop) time %= clip.length;
                else Stop();
            }
        }

        protected internal override void OnCloned(Component source)
        {
            awoken = false; playing = false; paused = false; time = 0; delay = 0;
        }
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
