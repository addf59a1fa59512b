using UnityEngine;

// An entity that doesn't have a template and doesn't care about collision
public class EntityBase : MonoBehaviour
{
    protected Transform m_transform;
    private EntityPool m_parent;

    /// <summary>
    /// Pools call this on allocation, and Despawn needs the parent set first.
    /// </summary>
    public virtual void OnAllocate(EntityPool parent)
    {
        m_parent = parent;
    }

    public EntityPool ParentPool { get { return m_parent; } }

    // Convenience for calling despawn on the parent pool
    public void Despawn()
    {
        // Throws if OnAllocate was never called, because the parent is still null.
        m_parent.Despawn(gameObject);
    }
        
    // Once the template is provided, we know everything we need to possibly know about the entity, so we're reasonably safe to init
    public virtual bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        // The transform is cached here, so subclasses must call base Init before using
        // m_transform.
        m_transform = transform;
        m_transform.localPosition = pos;
        m_transform.localRotation = rot;

        return true;
    }
}

// An entity that has an entity template
public class EntityTemplated<EntityTemplateType> : EntityBase where EntityTemplateType : EntityTemplateBase
{
    private EntityTemplateType m_template;

    public EntityTemplateType Template { get { return m_template; } }

    // Once the template is provided, we know everything we need to possibly know about the entity, so we're reasonably safe to init
    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        // Position and rotation are set even if the template type then fails to match.
        base.Init(template, pos, rot);

        EntityTemplateBase templateGeneric = template.GetComponentSafe<EntityTemplateBase>();
        // A template of another type gives null here, so Init returns false and Template stays
        // unchanged.
        EntityTemplateType templateData = templateGeneric as EntityTemplateType;
        if (templateData != null)
        {
            m_template = templateData;
            return InitTemplate();
        }
        return false;
    }

    /// <summary>
    /// Runs only after Template is set. Return false to reject the entity.
    /// </summary>
    public virtual bool InitTemplate() { return true; }
}
