/// <summary>
/// Indexes the car's skid props, particles and physics models, so TOTAL stays last. HARD is the wall
/// tag, met by collision rather than trigger.
/// </summary>
public enum TerrainType
{
	ROAD,
	MUD,
	HARD,
	TOTAL
}
