using UnityEngine;
using System.Collections.Generic;

//====================================================
// Singleton/Static Pool Manager
//----------------------------------------------------
// Works using PoolObject in the object and an object pool with PrefabPool
//  * Add a PoolObject Component with GetComponent<PoolObject>(); 
//  * If you want preallocated objects, add a PrefabPool in PoolManager()
public class pelrinexPoolManager : MonoBehaviour {

    /// <summary>
    /// The first instance to wake keeps the role; later ones destroy their whole GameObject.
    /// </summary>
    public static pelrinexPoolManager Instance { get { return s_instance; } private set { s_instance = value; } }

    /// <summary>
    /// Static, so registrations are shared by every instance until the manager that made them is
    /// destroyed.
    /// </summary>
    private static Dictionary<string, PrefabPool> Pools = new Dictionary<string, PrefabPool>();

    public List<PrefabPool> PrefabPoolCollection;

    private static pelrinexPoolManager s_instance;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            InitializePrefabPools();
        }
    }

    void OnDestroy()
    {
        // The registrations go with the manager that made them, as a scene load destroys it; until
        // a new manager registers its pools, Spawn by GameObject instantiates and Despawn destroys.
        if (Instance == this)
            Pools.Clear();
    }

    //provides a singleton for each PrefabPool defined
    private void InitializePrefabPools()
    {
        if (PrefabPoolCollection == null)
            return;

        foreach(PrefabPool pool in PrefabPoolCollection)
        {
            // Entries without a prefab are skipped; two pools with the same prefab name make Add
            // throw.
            if (pool == null || pool.Prefab == null)
                continue;

            pool.Awake();
            Pools.Add(pool.Prefab.PrefabName, pool);
        }
    }

    public static bool PoolExists(string name)
    {
        return Pools.ContainsKey(name);
    }

    public static bool PoolExists(GameObject go)
    {
        // False for objects without a PoolObject component.
        PoolObject entity = go.GetComponent<PoolObject>();
        return (entity != null && Pools.ContainsKey(entity.PrefabName));
    }

    public static GameObject Spawn(string name)
    {
        PrefabPool pool;
        if (Pools.TryGetValue(name, out pool))
            return pool.Spawn();

        return null;
    }

    public static GameObject Spawn(GameObject go)
    {
        PoolObject entity = go.GetComponent<PoolObject>();
        if (entity != null && PoolExists(entity.PrefabName))
        {
            return Pools[entity.PrefabName].Spawn();
        }

        // Unpooled objects fall back to a plain Instantiate.
        return Object.Instantiate(go) as GameObject;
    }

    public static GameObject Spawn(GameObject go, Vector3 pos, Quaternion rot)
    {
        GameObject obj = Spawn(go);
        if(obj != null)
        {
            // Local values; they equal world values only when the object has no parent.
            obj.transform.localPosition = pos;
            obj.transform.localRotation = rot;
        }
        return obj;
    }

    public static T Spawn<T>(GameObject go) where T : Component
    {
        PoolObject entity = go.GetComponent<PoolObject>();
        GameObject poolObject = null;
        if (entity != null && PoolExists(entity.PrefabName))
        {
            poolObject = Pools[entity.PrefabName].Spawn();
        }
        else
        {
            poolObject = Object.Instantiate(go) as GameObject;
        }
        if (poolObject != null)
            return poolObject.GetComponent<T>();
        return null;
    }

    public static void Despawn(GameObject go)
    {
        // Null is ignored.
        if (go == null)
            return;

        PoolObject entity = go.GetComponent<PoolObject>();
        //Don't delete if we don't know what it is, just destroy it
        if (entity == null || !PoolExists(entity.PrefabName))
            Destroy(go);
        else
            Pools[entity.PrefabName].Despawn(go);
    }

    void Update()
    {
        foreach (PrefabPool pool in PrefabPoolCollection)
        {
            pool.Poll();
        }
    }
}
