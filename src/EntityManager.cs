/*
 * Keeps named pools of game entities and particle effects and hands out or takes back their
 * instances by name. In Start each entity class and particle pool is initialised under this object
 * and stored in a lookup keyed by Utils.StringToHash of its prefab name, so callers pass strings
 * that are hashed the same way. Spawn finds the class, then the template by hashed name, takes an
 * instance from the pool, initialises it and parents it under that class's active container.
 * Update polls every registered pool so each can cull idle instances.
 */
using UnityEngine;
using System.Collections.Generic;

//====================================================
// Singleton Entity Manager
//----------------------------------------------------
// This manager is for entities in the actual game
//	If you want Debug Manager, Settings Manager, etc. 
//  use a new Manager script
//----------------------------------------------------
// Usage: Call EntityManager.Instance.MethodName(params);
public class EntityManager : Singleton<EntityManager>
{
    /// <summary>
    /// Pairs an EntityPool with a container GameObject that holds its spawned instances; particle
    /// pools use this class directly, with no templates.
    /// </summary>
    [System.Serializable]
    public class SimpleEntityClass
    {
        [SerializeField]
        protected EntityPool m_pool;
        /// <summary>
        /// Created in Init, so Spawn and DespawnAll need Init to have run first; instances are
        /// parented here while they are out of the pool.
        /// </summary>
        protected GameObject m_activeEntities;

        /// <summary>
        /// Enumerates the pool's live list; spawning or despawning from this pool during
        /// enumeration changes that list, and List's enumerator then throws on the next MoveNext.
        /// </summary>
        public List<EntityBase>.Enumerator ActiveEntities
        {
            get { return m_pool.ActiveEntities; }
        }

        public string Name
        {
            get { return m_pool.PrefabName; }
        }

        public bool IsValid
        {
            get { return m_pool.IsValid; }
        }

        /// <summary>
        /// Builds the container named after the prefab before initialising the pool; returns false
        /// when the pool has no prefab, and the manager then leaves this class unregistered.
        /// </summary>
        public virtual bool Init(Transform parentContainer)
        {
            m_activeEntities = new GameObject(Name);
            m_activeEntities.transform.parent = parentContainer;

            return m_pool.Init();
        }

        public void Poll()
        {
            m_pool.Poll();
        }

        public EntityBase Spawn(Vector3 pos, Quaternion? rot = null)
        {
            EntityBase entity = m_pool.Spawn();

            if (entity != null)
            {
                // No template here: Init gets null, and a missing rotation becomes identity.
                entity.Init(null, pos, rot.HasValue ? rot.Value : Quaternion.identity);
                // Pop left the instance with no parent; parenting here moves it into this class's
                // active container.
                entity.transform.parent = m_activeEntities.transform;
            }

            return entity;
        }
    }

    [System.Serializable]
    //contains the variables and initialisers for a pool of entities
    public class EntityClass : SimpleEntityClass
    {
        [SerializeField]
        private EntityTemplateBase[] m_templates;
        /// <summary>
        /// Maps Utils.StringToHash of each template's GameObject name to the template; filled once
        /// in Init.
        /// </summary>
        Dictionary<int, EntityTemplateBase> m_templatesLookup = new Dictionary<int, EntityTemplateBase>();

        public override bool Init(Transform parentContainer)
        {
            foreach (EntityTemplateBase template in m_templates)
            {
                if (template == null)
                    continue;

                // Dictionary.Add throws on a repeated key, so two templates whose names hash alike
                // stop Init with an exception.
                m_templatesLookup.Add(Utils.StringToHash(template.Name), template);
            }

            return base.Init(parentContainer);
        }

        public EntityBase Spawn(int templateHash, Vector3 pos, Quaternion rot)
        {
            EntityTemplateBase template = null;
            // An unknown template hash returns null without taking anything from the pool.
            if (m_templatesLookup.TryGetValue(templateHash, out template))
            {
                EntityBase entity = m_pool.Spawn();

                if (entity != null)
                {
                    entity.Init(template.gameObject, pos, rot);
                    entity.transform.parent = m_activeEntities.transform;
                }

                return entity;
            }

            return null;
        }

        public void DespawnAll()
        {
            // Always reads child 0, so the loop advances only as each Despawn moves that child out
            // of this container.
            while(m_activeEntities.transform.childCount > 0)
            {
                EntityBase entity = m_activeEntities.transform.GetChild(0).GetComponent<EntityBase>();
                if(entity != null)
                {
                    entity.Despawn();
                }
            }
        }
    }

    [SerializeField]
    private EntityClass[] m_entityClasses;
    Dictionary<int, EntityClass> m_entityClassLookup = new Dictionary<int, EntityClass>();

    [SerializeField]
    private SimpleEntityClass[] m_particlePools;
    private Dictionary<int, SimpleEntityClass> m_particleLookup = new Dictionary<int, SimpleEntityClass>();

    void Start()
    {
        InitializePrefabPools();
    }

    // Update is called once per frame
    void Update()
    {
        // Each registered pool culls its idle instances.
        foreach (SimpleEntityClass entity in m_particleLookup.Values)
            entity.Poll();
        foreach (EntityClass entity in m_entityClassLookup.Values)
            entity.Poll();
    }

    private void InitializePrefabPools()
    {
        // Both arrays are skipped when m_entityClasses is null, so no particle pool is registered
        // either.
        if (m_entityClasses == null)
            return;

        foreach (SimpleEntityClass entity in m_particlePools)
        {
            // Null entries and pools whose Init fails are never registered, so later lookups for
            // them log a missing entity.
            if (entity == null || !entity.Init(transform))
                continue;

            int hash = Utils.StringToHash(entity.Name);
            // On a name clash the first pool wins; the later one has already run Init and built
            // its instances but is never polled or spawned from.
            if (!m_particleLookup.ContainsKey(hash))
                m_particleLookup.Add(hash, entity);
            else
                Debug.LogError("Multiple Particle Entities defined with same name! " + entity.Name);
        }

        foreach (EntityClass entity in m_entityClasses)
        {
            if (entity == null || !entity.Init(transform))
                continue;

            int hash = Utils.StringToHash(entity.Name);
            if (!m_entityClassLookup.ContainsKey(hash))
                m_entityClassLookup.Add(hash, entity);
            else
                Debug.LogError("Multiple Entities defined with same name! " + entity.Name);
        }
    }

    public void Preload()
    {

    }

    /// <summary>
    /// Both strings go through Utils.StringToHash: entityId picks the class and template picks the
    /// template within it. Returns null for an unknown class, which is logged, and for an unknown
    /// template, which is not.
    /// </summary>
    public EntityBase Spawn(string entityId, string template, Vector3 pos, Quaternion? rot = null)
    {
        EntityManager.EntityClass entity;
        if (m_entityClassLookup.TryGetValue(Utils.StringToHash(entityId), out entity))
        {
            return entity.Spawn(Utils.StringToHash(template), pos, rot.HasValue ? rot.Value : Quaternion.identity);
        }

        DebugLog.LogMissingEntity(entityId);
        return null;
    }

    public EntityBase SpawnParticle(string entityId, Vector3 pos, Quaternion? rot = null)
    {
        SimpleEntityClass particle;
        // Particles use their own lookup, so a particle and an entity class may share a name
        // without clashing.
        if (m_particleLookup.TryGetValue(Utils.StringToHash(entityId), out particle))
        {
            return particle.Spawn(pos, rot);
        }

        DebugLog.LogMissingEntity(entityId);
        return null;
    }

    //get access to all entities of this type currently in use
    public bool GetActiveEntities(int entityId, out List<EntityBase>.Enumerator ents)
    {
        EntityManager.EntityClass entity;
        // Unlike Spawn, the id arrives already hashed, so callers hash the name with
        // Utils.StringToHash themselves.
        if (m_entityClassLookup.TryGetValue(entityId, out entity))
        {
            ents = entity.ActiveEntities;
            return true;
        }

        Debug.LogError("Entity Does Not Exist in Manager");
        // On a miss the out parameter is a default enumerator with no list behind it, so callers
        // check the return value first.
        ents = new List<EntityBase>.Enumerator();
        return false;
    }

    public void Despawn(GameObject go)
    {
        if (go != null)
        {
            EntityBase entity = go.GetComponent<EntityBase>();
            if (entity != null)
            {
                entity.Despawn();
            }
            else
            {
                Debug.Log("EntityManager:Tried to Despawn a non BaseEntity" + go.name);
                // An object with no EntityBase belongs to no pool, so it is destroyed outright.
                Destroy(go);
            }
        }
    }

    public void DespawnAllOfType(string entId)
    {
        EntityManager.EntityClass entity;
        // An unknown id does nothing and logs nothing.
        if (m_entityClassLookup.TryGetValue(Utils.StringToHash(entId), out entity))
        {
            entity.DespawnAll();
        }
    }
}
