/// <summary>
/// Indexes DriftCarParticles.m_particleSpeeds.
/// </summary>
public enum ParticleType
{
	IDLE,
	NORMAL,
	TURBO
}
