/*
 * Runtime map. It takes its bounds from the background meshes and exit points from the children of
 * "exitPoints", and picks the background material by HQ mode. It draws skid lines into a texture,
 * fades it and saves it. Skid drawing, fading and saving all do nothing while m_manualSkidTex is
 * null.
 */
using System;
using UnityEngine;
using AssemblyCSharp;



public class Map : MonoBehaviour {

	const int FADE_INTERVAL = 0;

	[SerializeField]
	GameObject m_background;

	[SerializeField]
	Renderer m_bgRenderer;

	Bounds m_bounds;

	Texture2D m_manualSkidTex;
	float m_debugSkidApply = 0;

	[SerializeField]
	Material m_mapMaterial;

	[SerializeField]
	Material m_mapMaterialNoSkids;
	
	public int debugSkidDrawIntensity = 8;
	public int debugSkidDrawCol = 32;


	TextureDrawContainer m_texDraw = new TextureDrawContainer();

	MapAreaInfo m_areaInfo;

	[SerializeField]
	Color m_mapNativeColor = new Color32(100, 67, 72, 0);

	Vector2[] m_mudExitPoints;
	int m_lastUsedExit = -1;

	public Bounds Bounds {
		get {
			return m_bounds;
		}
	}

	/// <summary>
	/// Picks the nearest exit by squared distance, skipping the one used last. With exits A near
	/// and B far, calls return A, B, A. With a single exit, that exit is still returned. At least
	/// one exit point must exist.
	/// </summary>
	public Vector2 GetClosestExitPoint (Vector2 pos) {
		float closestDist = float.MaxValue;
		int closestIndex = 0;
		for(int i = 0; i < m_mudExitPoints.Length; ++i) {
			float dist = ((pos - m_mudExitPoints[i]).sqrMagnitude);
			if(dist < closestDist && i != m_lastUsedExit) {
				closestIndex = i;
				closestDist = dist;
			}

		}
		m_lastUsedExit = closestIndex;
		return m_mudExitPoints[closestIndex];
	}

	public void SetupForStart () {
		// Clearing the last exit lets the first pick of a run choose any exit.
		m_lastUsedExit = -1;
	}
	
	
	#region Common

	public void Init(MapAreaInfo info) {
		m_areaInfo = info;

		m_bounds = gameObject.GetBoundsOfChildren<MeshRenderer>(m_background);

		Vector3 size2dTmp = m_bounds.size;
		// Depth is widened to 1000 so containment checks on 2D positions depend on x and y.
		size2dTmp.z = 1000;
		m_bounds.size = size2dTmp;

		Transform exitPoints = ExtensionsTransform.FindChildRecursive(transform, "exitPoints");
		if(exitPoints != null) {
			m_mudExitPoints = new Vector2[exitPoints.childCount];
			for(int i = 0; i < exitPoints.childCount; ++i) {
				m_mudExitPoints[i] = exitPoints.GetChild(i).transform.position.ToVector2();
			}
		}

		InitSkidTex(info);
	}

	private void InitSkidTex(MapAreaInfo info) {
		bool notHq = DriftGame.Instance.IsNotHQMode();
		
		m_manualSkidTex = null;
		
		if(m_bgRenderer != null) {
			Material mat = m_mapMaterial;
			// Outside HQ mode the background uses the material without skids.
			if(notHq) {
				mat = m_mapMaterialNoSkids;
			}
			m_bgRenderer.material = mat;
		}		
	}
	
	private void Update() {
		
		m_debugSkidApply += Time.deltaTime;
		
		if(m_debugSkidApply > 0.5f) {
			m_debugSkidApply = 0;
		}
	}
	
	static int s_fadeCounter = 0;

	
	public void ApplySkids (bool fade) {
		if(m_manualSkidTex) {
			// FADE
			if(fade && s_fadeCounter > FADE_INTERVAL) {
				FadeSkids(m_manualSkidTex);
				s_fadeCounter = 0;
			}else {
				s_fadeCounter++;
			}
			// Saved under the map object's name, then Apply pushes the pixel edits to the texture.
			GameSave.SaveSkids(m_manualSkidTex, gameObject.name);
			m_manualSkidTex.Apply();
		}
	}

	const float SKID_FADE_FACTOR = 0.8f;
	private static void FadeSkids(Texture2D tex) {
		Color32[] cols = tex.GetPixels32();
		for(int i = 0; i < cols.Length; ++i) {
			// Alpha is scaled by 0.8 and truncated, so 200 becomes 160 and 1 becomes 0.
			cols[i].a = (byte)(cols[i].a * SKID_FADE_FACTOR);
		}
		tex.SetPixels32(cols);
	}

	public bool IsInBounds (Vector2 pos, float padding) {
		Bounds localBounds = m_bounds;
		// Expand with a negative amount shrinks the size by padding, half on each side: 100 wide
		// with padding 10 leaves 90.
		localBounds.Expand(-padding);
		return localBounds.Contains(pos.ToVector3());
	}
	
	Vector2 WorldToSkidTexPos(Texture2D tex, Vector2 world) {
		// Treats the bounds as centred on the origin. With extents.x 50 and a 512-wide texture, x
		// -50 maps to 0, 0 to 256 and 50 to 512.
		world.x = (world.x + m_bounds.extents.x) / (m_bounds.extents.x*2);
		world.y = (world.y + m_bounds.extents.y) / (m_bounds.extents.y*2);
		return new Vector2((int)(tex.width*world.x), (int)(tex.height*world.y));
	}

	internal void AddSkids (Vector2 posLast, Vector2 pos, Color col)
	{
		if (m_manualSkidTex != null) {
			Vector2 lastTex = WorldToSkidTexPos (m_manualSkidTex, posLast);
			Vector2 texPos = WorldToSkidTexPos (m_manualSkidTex, pos);

			m_texDraw.SetTex (m_manualSkidTex);
			m_texDraw.SetCol (col);

			// Texture coordinates are cast to short, and debugSkidDrawIntensity is passed as the
			// line intensity.
			LineDrawing.DrawWuLine (m_texDraw, (short)lastTex.x, (short)lastTex.y, (short)texPos.x, (short)texPos.y, 0, 255, (ushort)debugSkidDrawIntensity);
		}
	}

	public class TextureDrawContainer : LineDrawing.ITexDrawer {
		Texture2D m_tex;
		Color m_drawCol;

		public void SetTex (Texture2D tex) {
			m_tex = tex;
		}

		public void SetCol (Color col) {
			m_drawCol = col;
		}

		public void DrawPixel (int X0, int Y0, int intensity) {
			Color col2 = m_tex.GetPixel(X0, Y0);
			intensity = intensity.Clamp(0, 255);
			// The intensity is inverted, so 0 draws full alpha and 255 draws none.
			intensity = 255 - intensity;
			float alpha = (((float)intensity)/255);

			// Colour channels are replaced, while alpha builds up and is capped at 1: an existing
			// 0.5 plus 0.75 from a fully opaque colour gives 1.
			col2.r = m_drawCol.r;
			col2.g = m_drawCol.g;
			col2.b = m_drawCol.b;
			col2.a += alpha * m_drawCol.a;
			if(col2.a > 1) {
				col2.a = 1;
			}
			m_tex.SetPixel(X0, Y0, col2);
		}
	}

	internal void SetHQMode (bool hq) {
		// The hq argument is not read; InitSkidTex asks DriftGame for the mode itself.
		InitSkidTex(m_areaInfo);
	}

	#endregion
	
}
