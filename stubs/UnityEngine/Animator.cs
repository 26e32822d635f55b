// Stand-in for UnityEngine's Animator, AnimatorStateInfo and Avatar (Unity 4 Mecanim API): a parameter
// store and one layer of named, tagged states given by the host. A state may be entered while a bool parameter
// is true and may send animation events; a state other than the first plays once and returns to the first.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public class Avatar : Object {
        internal Avatar() {
        }

        public bool isValid { get { return true; } }
    }

    public struct AnimatorStateInfo {
        int m_nameHash;
        float m_length;
        float m_normalizedTime;
        string m_tag;

        internal AnimatorStateInfo(int nameHash, float length, float normalizedTime, string tag) {
            m_nameHash = nameHash;
            m_length = length;
            m_normalizedTime = normalizedTime;
            m_tag = tag;
        }

        public int nameHash { get { return m_nameHash; } }
        public float length { get { return m_length; } }
        // Time in the state over its length: 0.5 halfway through the first pass, 2.5 halfway through the third.
        public float normalizedTime { get { return m_normalizedTime; } }

        public bool IsTag(string tag) {
            return m_tag == tag;
        }
    }

    public sealed class Animator : Behaviour {
        // States set by the host (AddState) and copied by Instantiate. The first one is the default state.
        List<string> stateNames = new List<string>();
        List<string> stateTags = new List<string>();
        List<float> stateLengths = new List<float>();
        List<string> stateBools = new List<string>();   // the bool parameter that enters each state, or null
        List<int> eventStates = new List<int>();
        List<string> eventFunctions = new List<string>();
        List<float> eventTimes = new List<float>();

        [NonSerialized] int current;
        [NonSerialized] float time;
        [NonSerialized] Dictionary<string, float> floats;
        [NonSerialized] Dictionary<string, bool> bools;
        [NonSerialized] Dictionary<string, int> ints;
        [NonSerialized] Avatar m_avatar;

        // Host call: adds a state of layer 0 (name as compared with StringToHash, e.g. "movement.attackSword").
        public void AddState(string name, string tag, float length) {
            stateNames.Add(name);
            stateTags.Add(tag);
            stateLengths.Add(length);
            stateBools.Add(null);
        }

        // Host call: the state is entered, from its start, while the bool parameter is true and another state plays.
        public void EnterWhile(string stateName, string boolName) {
            stateBools[stateNames.IndexOf(stateName)] = boolName;
        }

        // Host call: an animation event; function is sent to this object when the state's time passes time (s).
        public void AddEvent(string stateName, string function, float time) {
            eventStates.Add(stateNames.IndexOf(stateName));
            eventFunctions.Add(function);
            eventTimes.Add(time);
        }

        // FNV-1a over the UTF-8 bytes: the same number for the same name, always.
        public static int StringToHash(string name) {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
                h ^= b;
                h *= 16777619;
            }
            return unchecked((int)h);
        }

        public bool isHuman { get { return false; } }

        public Avatar avatar {
            get {
                if (ReferenceEquals(m_avatar, null)) {
                    m_avatar = new Avatar();
                }
                return m_avatar;
            }
        }

        public float GetFloat(string name) {
            float v;
            return floats != null && floats.TryGetValue(name, out v) ? v : 0f;
        }

        public void SetFloat(string name, float value) {
            if (floats == null) {
                floats = new Dictionary<string, float>();
            }
            floats[name] = value;
        }

        // Moves the parameter part of the way toward value: about 63% of the gap closes in dampTime.
        public void SetFloat(string name, float value, float dampTime, float deltaTime) {
            if (dampTime <= 0f) {
                SetFloat(name, value);
                return;
            }
            float now = GetFloat(name);
            float k = 1f - (float)Math.Exp(-deltaTime / dampTime);
            SetFloat(name, now + (value - now) * k);
        }

        public bool GetBool(string name) {
            bool v;
            return bools != null && bools.TryGetValue(name, out v) && v;
        }

        public void SetBool(string name, bool value) {
            if (bools == null) {
                bools = new Dictionary<string, bool>();
            }
            bools[name] = value;
        }

        public void SetInteger(string name, int value) {
            if (ints == null) {
                ints = new Dictionary<string, int>();
            }
            ints[name] = value;
        }

        // Makes stateName the current state, from its start. A name the host did not add changes nothing.
        public void Play(string stateName) {
            int i = stateNames.IndexOf(stateName);
            if (i < 0) {
                return;
            }
            current = i;
            time = 0f;
        }

        // Layer 0 only. With no states the Animator reports a state "idle" tagged "idle", 1 s long.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            string name = "idle";
            string tag = "idle";
            float length = 1f;
            if (current < stateNames.Count) {
                name = stateNames[current];
                tag = stateTags[current];
                length = stateLengths[current];
            }
            float normalized = length > 0f ? time / length : 0f;
            return new AnimatorStateInfo(StringToHash(name), length, normalized, tag);
        }

        internal static void StepAll(float dt) {
            foreach (Animator a in Engine.Live<Animator>()) {
                float before = a.time;
                a.time += dt;
                for (int i = 0; i < a.eventStates.Count; i++) {
                    if (a.eventStates[i] == a.current && before <= a.eventTimes[i] && a.eventTimes[i] < a.time) {
                        a.SendMessage(a.eventFunctions[i]);
                    }
                }
                // A state other than the first plays once and goes back to the first, as its exit-time transition does.
                if (a.current > 0 && a.current < a.stateLengths.Count && a.time >= a.stateLengths[a.current]) {
                    a.current = 0;
                    a.time = 0f;
                }
                for (int i = 0; i < a.stateBools.Count; i++) {
                    if (i != a.current && a.stateBools[i] != null && a.GetBool(a.stateBools[i])) {
                        a.current = i;
                        a.time = 0f;
                        break;
                    }
                }
            }
        }
    }
}
