/*
 * Particle entity that, when its pool creates it, applies its sorting layer to its own renderer
 * and to its direct children's, runs localisation on children that have ParticleLocalized, and
 * despawns itself once its particle system has finished.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystem))]
public class EntityParticle : EntityBase
{
    private ParticleSystem m_particle;
    [SerializeField]
    private bool m_despawnAutomatically = true;

    [SerializeField]
    private string m_sortingLayer = "Default";
    public string SortingLayer { get { return m_sortingLayer; } }

    public override void OnAllocate(EntityPool parent)
    {
        base.OnAllocate(parent);

        m_particle = GetComponent<ParticleSystem>();
        m_particle.renderer.sortingLayerName = m_sortingLayer;

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Children carrying their own SortingLayer component keep theirs; only direct children
            // are visited, not deeper ones.
            if(child.renderer != null && child.GetComponent<SortingLayer>() == null)
                child.renderer.sortingLayerName = m_sortingLayer;

            ParticleLocalized localizeParticle = child.GetComponent<ParticleLocalized>();
            if(localizeParticle)
            {
                localizeParticle.Localise();
            }
        }
    }

    void Update()
    {
        if (m_despawnAutomatically && !m_particle.IsAlive())
            Despawn();
    }

    void OnBecameInvisible()
    {
    }
}
