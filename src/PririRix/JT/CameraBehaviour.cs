/*
 * Smoothly follows a target transform and keeps a fixed offset from the smoothed point.
 */
using UnityEngine;

namespace PririRix.JT
{
    public class CameraBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Transform targetTransform;

        private Vector3 targetPos;

        [SerializeField]
        private Vector3 offset = new Vector3(1, 5, -10);

        [SerializeField]
        private float lerp = 0.4f;

        private Transform tr;

        private void Start()
        {
            // Starting at the target's current position avoids an initial sweep from the origin.
            targetPos = targetTransform.position;
            tr = GetComponent<Transform>();
        }

        private void LateUpdate()
        {
            // The blend factor scales with frame time. With lerp 0.4 at about 60 fps, each frame
            // closes roughly 0.7% of the gap, so the camera trails the target.
            targetPos = Vector3.Lerp(targetPos, targetTransform.position, lerp * Time.smoothDeltaTime);
            tr.position = targetPos + offset;
        }
    }
}
