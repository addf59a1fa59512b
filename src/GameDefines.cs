using UnityEngine;

/// <summary>
/// Terrain tags and priorities, and the star sprite names indexed by star rating.
/// </summary>
public static class GameDefines
{
	/// <summary>
	/// Indexed by TerrainType. Terrain triggers and walls are tagged with these.
	/// </summary>
	private static readonly string[] TERRAIN_TAGS = { "ROAD", "MUD", "HARD" };

	/// <summary>
	/// Indexed by TerrainType; where triggers overlap the higher priority wins.
	/// </summary>
	private static readonly int[] TERRAIN_PRIORITIES = { 0, 1, 2 };

	public static readonly string[] SPRITE_STARS = { "stars0", "stars1", "stars2", "stars3" };
	public static readonly string[] SPRITE_STARS_ARENA = { "starsArena0", "starsArena1", "starsArena2", "starsArena3" };
	public static readonly string[] SPRITE_STARS_EVENT = { "starsEvent0", "starsEvent1", "starsEvent2", "starsEvent3" };

	/// <summary>
	/// TOTAL for a collider whose tag names no terrain.
	/// </summary>
	public static TerrainType GetTerrainType(Collider2D col)
	{
		for (int i = 0; i < TERRAIN_TAGS.Length; ++i)
		{
			if (col.tag == TERRAIN_TAGS[i])
				return (TerrainType)i;
		}
		return TerrainType.TOTAL;
	}

	/// <summary>
	/// -1 for TOTAL, so a collider that is no terrain never wins.
	/// </summary>
	public static int GetTerrainPriority(TerrainType terrain)
	{
		if (terrain >= TerrainType.TOTAL)
			return -1;
		return TERRAIN_PRIORITIES[(int)terrain];
	}

	public static string GetTerrainString(TerrainType terrain)
	{
		return TERRAIN_TAGS[(int)terrain];
	}

	/// <summary>
	/// Slow terrain is any terrain the car drives slower on than the road: mud.
	/// </summary>
	public static bool IsSlowTerrainType(string tag)
	{
		return tag == TERRAIN_TAGS[(int)TerrainType.MUD];
	}
}
