// Stand-in for the Unity modules the scripts use: UnityEngine.UI.Image, SceneManager.LoadSceneAsync,
// the VideoPlayer (a blank clip of `length` seconds of host time, then loopPointReached once) and
// the EventSystem (touches reach the menu only while it is enabled).
namespace UnityEngine.UI {

    public class Image : MonoBehaviour {
        public Sprite sprite;

        /// <summary>Nothing is drawn here, so there is no size to fit.</summary>
        public void SetNativeSize() { }
    }
}

namespace UnityEngine.SceneManagement {

    public static class SceneManager {
        public static AsyncOperation LoadSceneAsync(string sceneName) {
            return Host.pendingScene = new AsyncOperation(sceneName);
        }
    }
}

namespace UnityEngine.Video {

    public class VideoPlayer : Behaviour {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        /// <summary>The length of the blank clip, in seconds.</summary>
        public double length = 1;

        public bool isPlaying { get; private set; }

        double played;

        public void Play() {
            isPlaying = true;
            played = 0;
        }

        void Update() {
            if (isPlaying && (played += Time.deltaTime) >= length - 1e-4) {
                isPlaying = false;
                loopPointReached?.Invoke(this);
            }
        }
    }
}

namespace UnityEngine.EventSystems {

    public class EventSystem : MonoBehaviour {
        public static EventSystem current { get; private set; }

        void OnEnable() {
            current = this;
        }
    }
}
