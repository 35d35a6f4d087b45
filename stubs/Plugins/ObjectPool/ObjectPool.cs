// Stand-in for the ObjectPool extension methods the game uses (CreatePool, Spawn, Recycle, DestroyAllPooled).
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    static readonly Dictionary<GameObject, List<GameObject>> free = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

    // Instances are made on demand; the initial size is not pre-instantiated.
    public static void CreatePool(this GameObject prefab, int initialPoolSize)
    {
        if (prefab != null && !free.ContainsKey(prefab)) free[prefab] = new List<GameObject>();
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Take(prefab, null, position, rotation);
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position)
    {
        return Take(prefab, null, position, prefab.transform.rotation);
    }

    public static T Spawn<T>(this T prefab, Transform parent) where T : Component
    {
        return Take(prefab.gameObject, parent, prefab.transform.localPosition, prefab.transform.localRotation).GetComponent<T>();
    }

    static GameObject Take(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool;
        GameObject obj = null;
        bool pooled = free.TryGetValue(prefab, out pool);
        while (pooled && obj == null && pool.Count > 0)
        {
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        if (obj == null)
        {
            obj = parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab, position, rotation);
            if (pooled) prefabOf[obj] = prefab;
        }
        else
        {
            obj.transform.SetParent(parent, false);
            if (parent != null)
            {
                obj.transform.localPosition = position;
                obj.transform.localRotation = rotation;
            }
            else
            {
                obj.transform.position = position;
                obj.transform.rotation = rotation;
            }
        }
        obj.SetActive(true);
        return obj;
    }

    public static void Recycle(this GameObject obj)
    {
        GameObject prefab;
        List<GameObject> pool;
        if (obj == null) return;
        if (!prefabOf.TryGetValue(obj, out prefab) || !free.TryGetValue(prefab, out pool))
        {
            Object.Destroy(obj);
            return;
        }
        if (pool.Contains(obj)) return;
        obj.SetActive(false);
        obj.transform.SetParent(null);
        pool.Add(obj);
    }

    // Destroys the instances waiting in the pools; spawned ones stay tracked.
    public static void DestroyAllPooled()
    {
        foreach (List<GameObject> pool in free.Values)
        {
            foreach (GameObject obj in pool)
            {
                prefabOf.Remove(obj);
                if (obj != null) Object.Destroy(obj);
            }
            pool.Clear();
        }
        var dead = new List<GameObject>();
        foreach (GameObject obj in prefabOf.Keys) if (obj == null) dead.Add(obj);
        foreach (GameObject obj in dead) prefabOf.Remove(obj);
    }
}
