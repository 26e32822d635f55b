// Stand-in for UnityEngine's AudioClip and AudioSource (Unity 4 API): silent; a source only keeps its settings
// and whether, and how far, its clip is playing.
using System;

namespace UnityEngine {
    public sealed class AudioClip : Object {
        float m_length;

        // Host call: a sound asset with a name and a length in seconds.
        public AudioClip(string name, float length) {
            this.name = name;
            m_length = length;
        }

        public float length { get { return m_length; } }
    }

    public sealed class AudioSource : Behaviour {
        AudioClip m_clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        // Play position in seconds; Play starts from it (so a paused source resumes), Stop and the end of the
        // clip put it back to 0.
        public float time;
        public bool playOnAwake = true;
        public float minDistance = 1f;
        public float dopplerLevel = 1f;

        [NonSerialized] bool playing;
        [NonSerialized] bool scheduled;
        [NonSerialized] float delayLeft;

        // A new clip plays from its beginning.
        public AudioClip clip {
            get { return m_clip; }
            set {
                m_clip = value;
                time = 0f;
            }
        }

        public bool isPlaying { get { return playing; } }

        public void Play() {
            scheduled = false;
            if (m_clip == null) {
                playing = false;
                return;
            }
            if (time < 0f || time >= m_clip.length) {
                time = 0f;
            }
            playing = true;
        }

        // isPlaying turns true once delay seconds have passed.
        public void PlayDelayed(float delay) {
            if (delay <= 0f) {
                Play();
                return;
            }
            playing = false;
            scheduled = true;
            delayLeft = delay;
        }

        public void Stop() {
            playing = false;
            scheduled = false;
            time = 0f;
        }

        public void Pause() {
            playing = false;
            scheduled = false;
        }

        public void PlayOneShot(AudioClip clip) {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale) {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
        }

        void Step(float dt) {
            if (scheduled) {
                delayLeft -= dt;
                if (delayLeft > 0f) {
                    return;
                }
                Play();
                return;
            }
            if (!playing) {
                return;
            }
            if (m_clip == null) {
                playing = false;
                time = 0f;
                return;
            }
            float length = m_clip.length;
            time += dt * Math.Abs(pitch);
            if (time >= length) {
                if (loop && length > 0f) {
                    time %= length;
                } else {
                    playing = false;
                    time = 0f;
                }
            }
        }

        internal static void StepAll(float dt) {
            foreach (AudioSource s in Engine.Live<AudioSource>()) {
                s.Step(dt);
            }
        }
    }
}
