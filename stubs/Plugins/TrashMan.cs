// Stand-in for the TrashMan pooling plug-in, written from its callers: a scene holds one TrashMan
// with its prefabs. Despawned instances are kept inactive and reused before new ones are made.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour {

    public GameObject[] prefabs;

    static TrashMan instance;
    readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    void Awake() {
        instance = this;
    }

    public static GameObject spawn(string name, Vector3 position, Quaternion rotation) {
        return spawn(System.Array.Find(instance.prefabs, p => p.name == name), position, rotation);
    }

    public static GameObject spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
        if (!instance.pools.TryGetValue(prefab, out List<GameObject> pool)) {
            instance.pools[prefab] = pool = new List<GameObject>();
        }
        GameObject go = pool.Find(o => !o.activeSelf);
        if (go == null) {
            go = Instantiate(prefab);
            pool.Add(go);
        }
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);
        return go;
    }

    public static void despawn(GameObject go) {
        go.SetActive(false);
    }

    public static void despawnAfterDelay(GameObject go, float delay) {
        instance.StartCoroutine(DespawnLater(go, delay));
    }

    static IEnumerator DespawnLater(GameObject go, float delay) {
        yield return new WaitForSeconds(delay);
        despawn(go);
    }
}
