/*
 * Serialized per-map settings (resource, music playlist, skid texture size and default terrain),
 * plus the list position that ItemManager.Init stores through Init.
 */
using System;
using UnityEngine;
using AssemblyCSharp;

public class MapAreaInfo : MonoBehaviour
{

	public string m_mapResource;

	[SerializeField]
	string m_musicPlaylist = "map0";
	
	public int m_skidTexSizeX = 512;
	public int m_skidTexSizeY = 512;


	[SerializeField]
	TerrainType m_defaultTerrain = TerrainType.ROAD;

	int m_index;

	public string MusicPlaylist {
		get {
			return m_musicPlaylist;
		}
	}

	public TerrainType DefaultTerrain {
		get {
			return m_defaultTerrain;
		}
	}

	public int Index {
		get { return m_index; }
	}

	internal void Init(int i) {
		m_index = i;
	}
}
