/*
 * Holds inactive instances of one prefab on a stack under a container object and tracks handed-out
 * ones in a list. Init preallocates; Spawn pops or allocates a block and activates the instance;
 * Push returns it deactivated to the container; Poll destroys idle surplus. HardLimit caps both
 * allocation and how many may be out at once, counted by SpawnCount.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EntityPool
{
    [SerializeField]
    public EntityBase m_entityPrefab;

    [SerializeField]
    public int PreAlloc = 8;
    [SerializeField]
    public int AllocBlock = 1;
    [SerializeField]
    public bool HardLimit;
    [SerializeField]
    public int Limit = 8;
    [SerializeField]
    public bool Cull = false;
    [SerializeField]
    public int CullAbove = 8;
    [SerializeField]
    public float CullDelay = 10f;

    private Stack<EntityBase> m_pool;
    private List<EntityBase> m_active;
    private int SpawnCount;
    private GameObject m_container;
    /// <summary>
    /// Starting at float.MinValue lets the first eligible Poll cull at once.
    /// </summary>
    private float TimeOfLastCull = float.MinValue;

    public GameObject Prefab {get{return m_entityPrefab.gameObject;}}
    public string PrefabName { get { return m_entityPrefab.name; } }
    public bool IsValid { get { return m_entityPrefab != null; } }

    public List<EntityBase>.Enumerator ActiveEntities { get { return m_active.GetEnumerator(); } }

    public bool Init()
    {
        if (m_entityPrefab != null)
        {
            m_container = new GameObject("Pool" + PrefabName);
            // Needs the EntityManager singleton to exist, as the container is parented under it.
            m_container.transform.parent = Singleton<EntityManager>.Instance.transform;
            m_pool = new Stack<EntityBase>(PreAlloc);
            m_active = new List<EntityBase>(PreAlloc);
            Allocate(PreAlloc);

            return true;
        }

        return false;
    }

    private void Allocate(int count)
    {
        // Clamps against idle instances only: with Limit 8 and 6 idle, a request for 4 becomes 2;
        // with more idle than Limit, count goes negative and nothing is made.
        if (HardLimit && m_pool.Count + count > Limit)
            count = Limit - m_pool.Count;

        for (int j = 0; j < count; j++)
        {
            EntityBase go = Object.Instantiate(m_entityPrefab) as EntityBase;
            go.name = m_entityPrefab.name + j;
            go.OnAllocate(this);
            go.transform.parent = m_container.transform;
            go.gameObject.SetActive(false);
            m_pool.Push(go);
        }
    }

    public EntityBase Pop()
    {
        if (HardLimit && SpawnCount >= Limit)
            return null;

        EntityBase go = null;
        if (m_pool.Count > 0)
        {
            SpawnCount++;
            go = m_pool.Pop();
        }
        else
        {
            // An empty stack grows by AllocBlock and retries; if HardLimit allowed nothing to be
            // made, null comes back instead.
            Allocate(AllocBlock);
            // The nested Pop hands out and records the new instance itself.
            if (m_pool.Count > 0)
                return Pop();
            else
                return null;
        }

        go.transform.parent = null;
        m_active.Add(go);

        return go;
    }

    public void Push(EntityBase go)
    {
        // With HardLimit set and Limit instances already idle, the entity is left as it is:
        // active, in m_active and counted in SpawnCount.
        if (HardLimit && m_pool.Count >= Limit)
            return;

        go.transform.parent = m_container.transform;
        go.gameObject.SetActive(false);
        SpawnCount = Mathf.Max(SpawnCount - 1, 0);
        m_active.Remove(go);
        m_pool.Push(go);
    }

    public void Poll()
    {
        if (!Cull || m_pool.Count <= CullAbove)
            return;

        // Example: CullAbove 8, CullDelay 10 and 12 idle destroys 4 now, then waits 10 seconds
        // before trimming again.
        if (Time.time > (TimeOfLastCull + CullDelay))
        {
            TimeOfLastCull = Time.time;
            // Trims the idle stack down to CullAbove; each culled instance's whole GameObject goes.
            while (m_pool.Count > CullAbove)
            {
                GameObject.Destroy(m_pool.Pop().gameObject);
            }
        }
    }

    public EntityBase Spawn()
    {
        EntityBase go = Pop();
        if (go != null)
        {
			// Pop cleared the parent, so these local values equal world ones and match the
			// prefab's before the instance shows.
			go.transform.localScale = m_entityPrefab.transform.localScale;
	        go.transform.localRotation = m_entityPrefab.transform.localRotation;
            go.gameObject.SetActive(true);
        }

        return go;
    }

    public void Despawn(GameObject go)
    {
        EntityBase entity = go.GetComponentSafe<EntityBase>();
        // Entities from another pool, and objects with no EntityBase, are ignored.
        if (entity == null || entity.ParentPool != this)
            return;

        Push(entity);
    }
}
