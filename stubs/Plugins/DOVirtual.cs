// Stand-in for DOTween's DOVirtual.DelayedCall: the callback runs after that much host time, from a
// runner object that outlives scene loads, as DOTween's own does.
using System.Collections;
using UnityEngine;

namespace DG.Tweening {

    public delegate void TweenCallback();

    public class Tween { }

    public static class DOVirtual {

        class Runner : MonoBehaviour { }

        public static Tween DelayedCall(float delay, TweenCallback callback) {
            Runner runner = Object.FindObjectOfType<Runner>();
            if (runner == null) {
                runner = new GameObject("[DOTween]").AddComponent<Runner>();
                Object.DontDestroyOnLoad(runner);
            }
            runner.StartCoroutine(CallLater(delay, callback));
            return new Tween();
        }

        static IEnumerator CallLater(float delay, TweenCallback callback) {
            yield return new WaitForSeconds(delay);
            callback();
        }
    }
}
