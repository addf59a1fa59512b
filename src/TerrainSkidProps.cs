/*
 * Serialized per-terrain skid settings: draw colour, fade time, sound group names for entry, exit
 * and loops, particle names, speed mappings for loop volume and pitch, and width and alpha
 * multipliers for normal and full skids.
 */
using System;
using UnityEngine;

[Serializable]
public class TerrainSkidProps
{
	[SerializeField]
	public string m_name;

	[SerializeField]
	public Color m_drawCol;

	[SerializeField]
	public float m_fadeTime;

	[SerializeField]
	[SoundGroup]
	public string m_soundEntry;
	
	[SerializeField]
	[SoundGroup]
	public string m_soundExit;

	[SoundGroup]
	[SerializeField]
	public string m_soundLoop;

	[SoundGroup]
	[SerializeField]
	public string m_soundLoopSkid;
	
	[SerializeField]
	public string m_particleEntry;
	
	[SerializeField]
	public string m_particleExit;
	
	[SerializeField]
	public RangeNormaliser m_loopSpeedVolumeMapping;
	
	[SerializeField]
	public RangeNormaliser m_loopSpeedPitchMapping;
	
	public float m_widthMultNormal = 1;
	public float m_widthMultFullSkid = 1.5f;
	public float m_alphaFullSkid = 1.5f;
}
