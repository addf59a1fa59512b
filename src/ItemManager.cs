/*
 * Holds the serialized car and map lists and the UnlockManager. Init fetches and initialises the
 * unlock manager, then gives each map and each car its list index. PostInit must come after Init,
 * because it uses the manager Init stores.
 */
using UnityEngine;
using AssemblyCSharp;
using System.Collections.Generic;
using HeavyDutyInspector;

public class ItemManager : MonoBehaviour
{

		[SerializeField]
		[ReorderableList]
		List<CarDefinition> m_carDefinitions;

		[SerializeField]
		[ReorderableList]
		List<MapAreaInfo> m_mapDefinitions;

		UnlockManager m_unlocks;

		public UnlockManager Unlocks {
				get {
						return m_unlocks;
				}
		}

		void Update () {
		
		}

		public void Init() {
			m_unlocks = gameObject.GetComponentSafe<UnlockManager>();
			m_unlocks.Init();
			for(int i = 0; i < m_mapDefinitions.Count; ++i) {
				m_mapDefinitions[i].Init(i);
			}

			for(int i = 0; i < m_carDefinitions.Count; ++i) {
				m_carDefinitions[i].Init(i);
			}


		}

	public void PostInit() {
		m_unlocks.PostInit();
	}

		public int NumCarDefinitions {
				get { return m_carDefinitions.Count; }
		}

	public int NumMapDefinitions {
		get { return m_mapDefinitions.Count; }
	}

	public CarDefinition GetCarDefinition (int index) {
		return m_carDefinitions [index];
	}

	/// <summary>
	/// Linear search by leaderboard index. With no match it returns the first car, and an empty
	/// list then throws on index 0.
	/// </summary>
	public CarDefinition GetCarDefinitionByLeaderboardIndex (int indexLb) {
		for(int i = 0; i < m_carDefinitions.Count; ++i) {
			if(m_carDefinitions[i].LeaderboardMetaIndex == indexLb) {
				return m_carDefinitions[i];
			}
		}
		return m_carDefinitions[0];
	}

		public MapAreaInfo GetMapDefinition (int index) {
				return m_mapDefinitions [m_mapDefinitions.ClampRange (index)];
		}

	public MapAreaInfo GetCurrentMapDefinition () {
		// Always the first map, whatever is loaded.
		return m_mapDefinitions[0];
	}

	
}
