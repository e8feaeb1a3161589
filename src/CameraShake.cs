using UnityEngine;

/// <summary>
/// The menu holds a slot for it, and nothing calls it yet.
/// </summary>
public class CameraShake : MonoBehaviour {
}
