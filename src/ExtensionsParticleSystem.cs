using UnityEngine;

//====================================================
// Custom Particle System Extension Methods
//----------------------------------------------------
// Use these by calling ps.FunctionName(params);
public static class ExtensionsParticleSystem
{
    //Enable/disable Particle Emission using the enableEmission variable, including child systems
    public static void EnableEmission(this ParticleSystem me, bool enabled)
    {
        me.enableEmission = enabled;

        Transform trans = me.transform;
        // Recurses through children that have a ParticleSystem; a system under a child without one
        // is not reached.
        for (int i = 0; i < trans.childCount; ++i)
        {
            ParticleSystem ps = trans.GetChild(i).GetComponent<ParticleSystem>();
            if (ps)
            {
                ps.EnableEmission(enabled);
            }
        }
    }
}
