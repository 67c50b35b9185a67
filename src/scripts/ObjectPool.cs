/*
 * Reuses game objects per prefab: request looks up that prefab's list, hands back an inactive
 * instance or instantiates and records a new one, then places, rotates and activates it. The
 * static manager is set in Awake, so requests work only after that.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {
    public static ObjectPool manager;

    public Transform bloodDrops;
    public Transform bloodPool;
    public Transform shit;
    public Transform[] loot;

    Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();

    void Awake() {
        manager = this;
    }

    //devolve uma instância livre do prefab, ou uma nova
    public Transform request(Transform prefab, Vector3 position, Vector3 rotation) {
        List<Transform> instances;
        if (!pools.TryGetValue(prefab, out instances))
        {
            instances = new List<Transform>();
            pools[prefab] = instances;
        }

        // An instance counts as free only while its game object is inactive; active ones are
        // skipped, so no live item is handed out twice.
        Transform item = instances.Find(pooled => !pooled.gameObject.activeSelf);
        if (item == null)
        {
            item = Instantiate(prefab, position, Quaternion.identity);
            instances.Add(item);
        }

        // Position is set again because a reused item keeps its last place, and rotation is
        // applied here since instantiation uses the identity rotation.
        item.position = position;
        item.eulerAngles = rotation;
        item.gameObject.SetActive(true);
        return item;
    }
}
