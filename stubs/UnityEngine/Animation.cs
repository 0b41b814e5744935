// Stand-in for the Unity engine, written for this project: legacy Animation, AnimationState and AnimationClip.
// A clip plays once for its length, timed by Time.time; clips have no curves, so nothing is moved.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        private readonly List<AnimationState> states = new List<AnimationState>();
        private AnimationClip _clip;

        // The default clip, played by Play().
        public AnimationClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public AnimationState this[string name]
        {
            get { return FindState(name); }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in states)
                    if (state.playing)
                        return true;
                return false;
            }
        }

        // The host builds animations with this, as the scene file would hold them.
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null)
                return;
            AnimationState state = FindState(newName);
            if (state != null)
                states.Remove(state);
            states.Add(new AnimationState(newName, clip));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = FindState(name);
            return state == null ? null : state.clip;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = FindState(name);
            return state != null && state.playing;
        }

        public bool Play()
        {
            if (_clip == null)
                return false;
            AnimationState state = FindState(_clip.name);
            if (state == null)
            {
                state = new AnimationState(_clip.name, _clip);
                states.Add(state);
            }
            return PlayState(state);
        }

        public bool Play(string animation)
        {
            AnimationState state = FindState(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return PlayState(state);
        }

        // Stops every state and rewinds it.
        public void Stop()
        {
            foreach (AnimationState state in states)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        // Would apply the states' curves at their current time; the stand-in's clips have none.
        public void Sample()
        {
        }

        // As Unity's PlayMode.StopSameLayer: the others stop; a state already playing keeps its time.
        private bool PlayState(AnimationState state)
        {
            foreach (AnimationState other in states)
            {
                if (other != state)
                {
                    other.enabled = false;
                    other.time = 0f;
                }
            }
            if (!state.playing)
            {
                if (state.time >= state.length)
                    state.time = 0f;
                state.weight = 1f;
                state.enabled = true;
            }
            return true;
        }

        private AnimationState FindState(string name)
        {
            foreach (AnimationState state in states)
                if (state.name == name)
                    return state;
            return null;
        }
    }

    public sealed class AnimationState
    {
        internal readonly string name;
        internal readonly AnimationClip clip;
        private bool _enabled;
        private float _weight;
        // Time at the moment of the last change, and the Time.time of that moment.
        private float _time;
        private float _since;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        internal float length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        // The state's time: it runs while enabled.
        internal float time
        {
            get { return _enabled ? _time + (Time.time - _since) : _time; }
            set
            {
                _time = value;
                _since = Time.time;
            }
        }

        // Enabled and not past its end; a state that reaches its end stops and rewinds (WrapMode.Once).
        internal bool playing
        {
            get
            {
                if (_enabled && time >= length)
                {
                    _enabled = false;
                    _time = 0f;
                }
                return _enabled;
            }
        }

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                    return;
                float now = time;
                _enabled = value;
                time = now;
            }
        }

        public float weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public sealed class AnimationClip : Object
    {
        private float _length;

        public AnimationClip()
        {
            name = "";
        }

        // Unity computes the length from the clip's curves; the setter is part of the host interface of the stand-in.
        public float length
        {
            get { return _length; }
            set { _length = value; }
        }
    }
}
