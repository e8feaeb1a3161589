// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Only what the scripts call. Objects live in Host's flat scene list
// (no parenting); Host calls the messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Object {
        public string name { get; set; }

        public static T FindObjectOfType<T>() where T : Object {
            return Host.Live<T>().FirstOrDefault();
        }

        public static GameObject Instantiate(GameObject original) {
            return Host.Clone(original);
        }

        public static void DontDestroyOnLoad(Object target) {
            ((target as Component)?.gameObject ?? (GameObject)target).dontDestroy = true;
        }

        internal Object Copy() {
            return (Object)MemberwiseClone();
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroy;

        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour && activeSelf && !Host.loading && Host.objects.Contains(this)) {
                Host.Enable(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value) {
            if (activeSelf == value) {
                return;
            }
            activeSelf = value;
            if (Host.loading || !Host.objects.Contains(this)) {
                return;
            }
            if (value) {
                Host.Activate(this);
            } else {
                Host.Deactivate(this);
            }
        }

        /// <summary>Calls the method on every script of an active object, as physics and the host do.</summary>
        public void SendMessage(string methodName, object value) {
            if (activeSelf) {
                foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList()) {
                    Host.Send(script, methodName, value);
                }
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public string tag {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field: unlike Unity, where enabled is a property, changing it here calls no
        /// OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) {
            return Host.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Unlike Unity, where RectTransform derives from Transform, this is a separate component, so
    /// transform never returns it.
    /// </summary>
    public class RectTransform : Component {
        public Vector2 anchoredPosition;
    }
}
