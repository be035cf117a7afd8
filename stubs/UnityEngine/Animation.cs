// Stand-in for Unity's Animation, Animator and ParticleSystem: plain state holders. A clip, state or
// particle system reports playing from Play until the frame after it, or, when a prefab gives it a
// length (a clip) or duration (a non-looping particle system), for that many seconds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public WrapMode wrapMode;
        public float length;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public WrapMode wrapMode;
        List<AnimationState> states = new List<AnimationState>();
        string current = "";
        int playedFrame = -1;
        float playedTime;

        // A state is made for any name asked for: clips are not written.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s = states.Find(x => x.name == name);
                if (s == null)
                {
                    // Unity's indexer gives null for an unknown name instead.
                    s = new AnimationState { name = name, wrapMode = wrapMode };
                    states.Add(s);
                }
                return s;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (playedFrame < 0) return false;
                AnimationState s = states.Find(x => x.name == current);
                return s != null && s.length > 0f ? Time.time < playedTime + s.length : Time.frameCount <= playedFrame;
            }
        }

        public bool IsPlaying(string name) { return isPlaying && current == name; }

        /// <summary>
        /// Replays the last name played, where Unity's Play() plays the default clip.
        /// </summary>
        public bool Play() { return Play(current); }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            current = animation;
            playedFrame = Time.frameCount;
            playedTime = Time.time;
            // True even for a name with no clip, where Unity returns false.
            return true;
        }

        /// <summary>
        /// Switches at once, where Unity blends over 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public AnimationState CrossFadeQueued(string animation)
        {
            if (!isPlaying) Play(animation);
            return this[animation];
        }

        public void Stop() { playedFrame = -1; }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
    }

    public class Animator : Behaviour
    {
        // The state a played state moves to once it ends (what the controller's transition would do).
        public string nextState;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string state = "";
        int playedFrame = -1;

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name)
        {
            bool v;
            return bools.TryGetValue(name, out v) && v;
        }

        public void Play(string stateName)
        {
            state = stateName;
            playedFrame = Time.frameCount;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (playedFrame >= 0 && Time.frameCount > playedFrame && !string.IsNullOrEmpty(nextState))
            {
                state = nextState;
                playedFrame = -1;
            }
            return new AnimatorStateInfo(state);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name) { return stateName == name; }
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
        public float emissionRate = 10f;
        public int maxParticles = 1000;
        public float startSize = 1f;
        public float duration;
        int playedFrame = -1;
        float playedTime;
        bool paused;

        public bool isPlaying
        {
            get
            {
                if (paused || playedFrame < 0) return false;
                return duration > 0f && !loop ? Time.time < playedTime + duration : Time.frameCount <= playedFrame;
            }
        }

        public bool isStopped { get { return !paused && !isPlaying; } }

        public void Play() { Play(true); }

        /// <summary>
        /// withChildren is ignored; Unity also plays child systems when it is true.
        /// </summary>
        public void Play(bool withChildren)
        {
            paused = false;
            playedFrame = Time.frameCount;
            playedTime = Time.time;
        }

        public void Stop()
        {
            paused = false;
            playedFrame = -1;
        }

        public void Pause() { paused = true; }

        // Rewinds to the given time and leaves the system paused.
        public void Simulate(float t)
        {
            // t is ignored, so nothing advances; Unity simulates forward by t seconds before
            // pausing.
            playedFrame = -1;
            paused = true;
        }
    }
}
