// Stand-in for the Unity engine (not Unity itself): legacy Animation with named clips whose states
// advance in time, and audio that plays nothing but keeps its state for the clip's length.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Set by the host, art being placeholders.</summary>
        public float length { get; set; }
    }

    public class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; private set; }
        public string name { get; private set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
    }

    public class Animation : Behaviour, IEnumerable, IEngineUpdated
    {
        private List<AnimationState> _states = new List<AnimationState>();
        private readonly Queue<string> _queued = new Queue<string>();
        public AnimationClip clip;

        public AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState(clip, newName));
            if (this.clip == null) this.clip = clip;
        }

        public AnimationClip GetClip(string name) { return this[name]?.clip; }

        public bool isPlaying { get { return _states.Any(s => s.enabled); } }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public bool Play() { return clip != null && Play(_states.FirstOrDefault(s => s.clip == clip)?.name ?? clip.name); }

        /// <summary>Stops the other states and plays this one; an unknown name warns and plays nothing.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            // Stops every other state, there being no layers; Unity by default stops only those in
            // the same layer.
            foreach (AnimationState s in _states) if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            return true;
        }

        /// <summary>
        /// Switches at once; Unity fades over 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        /// <summary>Plays after whatever is playing now has ended.</summary>
        public AnimationState CrossFadeQueued(string animation)
        {
            if (!isPlaying) Play(animation);
            else _queued.Enqueue(animation);
            // Returns the named state itself, where Unity returns a queued copy.
            return this[animation];
        }

        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public void Stop() { foreach (AnimationState s in _states) { s.enabled = false; s.time = 0f; } _queued.Clear(); }

        public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }

        /// <summary>A playing state advances by speed x deltaTime and stops at its end.</summary>
        void IEngineUpdated.EngineUpdate()
        {
            if (!enabled) return;
            foreach (AnimationState s in _states.Where(st => st.enabled))
            {
                s.time += s.speed * Time.deltaTime;
                // Wrap mode is not modelled: each state stops and rewinds at its end, even where
                // Unity would loop it.
                if ((s.speed >= 0 && s.time >= s.length) || (s.speed < 0 && s.time <= 0)) { s.enabled = false; s.time = 0f; }
            }
            if (!isPlaying && _queued.Count > 0) Play(_queued.Dequeue());
        }

        internal override void CopySettingsFrom(Component source)
        {
            var src = (Animation)source;
            enabled = src.enabled;
            clip = src.clip;
            _states = src._states.Select(s => new AnimationState(s.clip, s.name) { speed = s.speed }).ToList();
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    /// <summary>No sound output: a played clip counts as playing until its length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        private bool _playing;
        private float _startTime;

        public void Play() { _playing = clip != null; _startTime = Time.time; }
        public void Stop() { _playing = false; }

        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null) return false;
                // With no loop setting, 44100 samples at 22050 Hz and pitch 2 stop playing after 1
                // second.
                return Time.time - _startTime < clip.length / Math.Max(Math.Abs(pitch), 1e-3f);
            }
        }
    }
}
