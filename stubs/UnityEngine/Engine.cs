// Stand-in for the rest of UnityEngine that the scripts call: plain bodies and colliders (no
// physics solver: bodies move by velocity each step, and the host sends the contacts), Animator,
// Camera, audio, Sprite, Time, the yield instructions, AsyncOperation, PlayerPrefs in memory, the
// Inspector attributes and Debug.Log.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

        public bool isKinematic {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void MovePosition(Vector2 position) {
            this.position = position;
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class CircleCollider2D : Collider2D { }

    public class Collision2D {
        public GameObject gameObject { get; }

        public Collision2D(GameObject other) {
            gameObject = other;
        }
    }

    public class Animator : Behaviour {
        public float speed = 1;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object value) ? (int)value : 0;

        /// <summary>A trigger reads back as a set bool, as in Unity.</summary>
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5;
        public float aspect = 16f / 9f;

        public static Camera main => FindObjectOfType<Camera>();

        /// <summary>Orthographic: (0, 0) is the bottom left of the view and (1, 1) the top right.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / (2 * orthographicSize * aspect) + 0.5f, offset.y / (2 * orthographicSize) + 0.5f, offset.z);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public bool mute;

        /// <summary>There is no sound device here: nothing is heard.</summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Sprite : Object { }

    public static class Time {
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => fixedDeltaTime;
        public static float smoothDeltaTime => fixedDeltaTime;
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame { }

    public class Coroutine { }

    public class AsyncOperation {
        internal readonly string scene;
        public bool allowSceneActivation = true;

        internal AsyncOperation(string scene) {
            this.scene = scene;
        }
    }

    public static class PlayerPrefs {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object value) ? (int)value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object value) ? (string)value : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute {
        public SpaceAttribute(float height) { }
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
