// Stand-in for UnityEngine.Component and Behaviour (Unity 4 API): component look-ups, the Unity 4 shortcut
// properties and messages; only the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public class Component : Object {
        [NonSerialized] internal GameObject gameObjectField;
        [NonSerialized] internal bool awoken;   // Awake has run (or would have, for engine components)
        [NonSerialized] internal bool live;     // OnEnable has run and OnDisable has not

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField.transform; } }
        /// <summary>
        /// Read-only here, while Unity's Component.tag can also be set.
        /// </summary>
        public string tag { get { return gameObjectField.tag; } }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public Component GetComponent(Type type) { return gameObjectField.FindComponent(type); }

        public T GetComponent<T>() where T : Component { return gameObjectField.GetComponent<T>(); }

        public T GetComponentInChildren<T>() where T : Component { return gameObjectField.GetComponentInChildren<T>(); }

        public T[] GetComponents<T>() where T : Component {
            var list = new List<T>();
            foreach (Component c in gameObjectField.components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
            return gameObjectField.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName) {
            Messages.Send(gameObjectField, methodName, null, false, SendMessageOptions.RequireReceiver, false);
        }

        public void SendMessage(string methodName, SendMessageOptions options) {
            Messages.Send(gameObjectField, methodName, null, false, options, false);
        }

        public void SendMessage(string methodName, object value) {
            Messages.Send(gameObjectField, methodName, value, true, SendMessageOptions.RequireReceiver, false);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            Messages.Send(gameObjectField, methodName, value, true, options, false);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) {
            Messages.Send(gameObjectField, methodName, null, false, options, true);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
            Messages.Send(gameObjectField, methodName, parameter, true, options, true);
        }
    }

    public class Behaviour : Component {
        bool enabledField = true;

        public bool enabled {
            get { return enabledField; }
            set {
                if (enabledField == value) return;
                enabledField = value;
                Engine.EnabledChanged(this);
            }
        }
    }
}
