// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and WrapMode (Unity 4 API):
// named states that play their clip's length (scaled by speed) and then stop, or keep going when looping.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public enum WrapMode {
        Default = 0,
        Once = 1,
        Loop = 2
    }

    public sealed class AnimationClip : Object {
        float m_length;

        // Host call: a clip asset with a name and a length in seconds (wrap mode Default: plays once).
        public AnimationClip(string name, float length) {
            this.name = name;
            m_length = length;
        }

        public float length { get { return m_length; } }

        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState {
        AnimationClip m_clip;
        string m_name;
        internal float time;
        internal bool playing;

        internal AnimationState(AnimationClip clip, string name) {
            m_clip = clip;
            m_name = name;
            speed = 1f;
        }

        public AnimationClip clip { get { return m_clip; } }
        public string name { get { return m_name; } }
        public float speed { get; set; }
    }

    public sealed class Animation : Behaviour, IEnumerable {
        // Set by the host (AddClip) and copied by Instantiate; the states are built from them at run time.
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> clipNames = new List<string>();
        [NonSerialized] List<AnimationState> states;

        // Host call: adds clip as a state called name (a state of that name is replaced).
        public void AddClip(AnimationClip clip, string name) {
            if (ReferenceEquals(clip, null)) {
                return;
            }
            int i = clipNames.IndexOf(name);
            if (i >= 0) {
                clips[i] = clip;
                States()[i] = new AnimationState(clip, name);
                return;
            }
            clips.Add(clip);
            clipNames.Add(name);
            States();
        }

        List<AnimationState> States() {
            if (states == null) {
                states = new List<AnimationState>();
            }
            while (states.Count < clips.Count) {
                states.Add(new AnimationState(clips[states.Count], clipNames[states.Count]));
            }
            return states;
        }

        AnimationState Find(string name) {
            foreach (AnimationState s in States()) {
                if (s.name == name) {
                    return s;
                }
            }
            return null;
        }

        public AnimationState this[string name] {
            get { return Find(name); }
        }

        public bool isPlaying {
            get {
                foreach (AnimationState s in States()) {
                    if (s.playing) {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPlaying(string name) {
            AnimationState s = Find(name);
            return s != null && s.playing;
        }

        // Stops the other states and starts this one at time 0; a state already playing goes on from where
        // it is. False when there is no state of that name.
        public bool Play(string animation) {
            AnimationState target = Find(animation);
            if (target == null) {
                return false;
            }
            foreach (AnimationState s in States()) {
                if (s != target) {
                    s.playing = false;
                    s.time = 0f;
                }
            }
            if (!target.playing) {
                target.playing = true;
                target.time = 0f;
            }
            return true;
        }

        // No blending here: the same as Play.
        public void CrossFade(string animation) {
            Play(animation);
        }

        public IEnumerator GetEnumerator() {
            return new List<AnimationState>(States()).GetEnumerator();
        }

        void Step(float dt) {
            foreach (AnimationState s in States()) {
                if (!s.playing) {
                    continue;
                }
                s.time += dt * s.speed;
                AnimationClip clip = s.clip;
                if (clip == null || clip.wrapMode == WrapMode.Loop) {
                    continue;
                }
                if (s.time >= clip.length || s.time < 0f) {
                    s.playing = false;
                    s.time = 0f;
                }
            }
        }

        internal static void StepAll(float dt) {
            foreach (Animation a in Engine.Live<Animation>()) {
                a.Step(dt);
            }
        }
    }
}
