/*
 * A persistent singleton stores each level's best score in PlayerPrefs under the level name and
 * draws an immediate-mode menu of the scenes in m_scenes. It also polls a pending score-submission
 * request every frame. Init runs from Awake and makes the object persistent. OnGUI toggles
 * m_menuActive: while it is false it shows the current level name, its best score and a MENU
 * button; while it is true it shows CLOSE and one button per scene.
 */
using UnityEngine;
using System.Text;

public class ProtoGame : Singleton<ProtoGame> {
	
	[SerializeField]
	private pelrinexPoolManager m_poolManagerPrefab;
	private pelrinexPoolManager m_poolManager;
	
	[SerializeField]
	private string[] m_scenes;
	
	private WWW m_scoreSubmit;
	
	private bool m_menuActive = false;
	public bool IsMenuUp() { return m_menuActive; }
	
	private StringBuilder m_bestScore = new StringBuilder("BEST:   ");
	
	protected override void Init() {
		MakePerstent();
	}
	
	public void InitPerProto() {
		m_poolManager = Instantiate(m_poolManagerPrefab) as pelrinexPoolManager;
	}
	
	public bool UpdateHighScore(int score, string id) {
		
		// PlayerPrefs.GetInt returns 0 for an unknown key, so a first positive score is stored. A
		// score that only ties the best is not stored and returns false.
		if(GetHighScore(id) < score) {
			PlayerPrefs.SetInt(id, score);
			return true;
		}
		return false;
	}
	
	private void Update() {
		if(m_scoreSubmit != null) {
			if(m_scoreSubmit.isDone) {
				print("submission Complete");
				print(m_scoreSubmit.text);
				m_scoreSubmit = null;
			}
		}
	}
	
	public int GetHighScore(string id) {
		return PlayerPrefs.GetInt(id);
	}
	
	public string GetHighScoreStr(string id)
	{
		int s = PlayerPrefs.GetInt(id);
		
		// Keeps only the first five characters of the reused builder, so a stored 42 reads
		// "BEST:42".
		m_bestScore.Remove(5, m_bestScore.Length - 5);
		
		m_bestScore.Append(s);
		
		return m_bestScore.ToString();
	}
	
	void Awake() { Init(); }
	
	public bool HasLevel(string lev)
	{
		foreach(string s in m_scenes)
		{
			if(s == lev) return true;	
		}
		return false;
	}
	
	void OnGUI ()
	{
				
		float levW = Screen.width * 0.333f;
		float levH = levW/4;
		
		if(!m_menuActive)
		{
			GUI.Label(new Rect(Screen.width - 100, 5, Screen.width, 20), Application.loadedLevelName);
			GUI.Label(new Rect(Screen.width - 100, 20, Screen.width, 20), GetHighScoreStr(Application.loadedLevelName));
			
			if(GUI.Button(new Rect(0, 0, levW, levH), "MENU"))
			{
				m_menuActive = true;	
			}
		}
		else
		{
			if(GUI.Button(new Rect(0, 0, levW, levH), "CLOSE"))
			{
				m_menuActive = false;	
			}
			
			int i = 0;
			foreach(string lev in m_scenes)
			{
				if(GUI.Button(new Rect(levW, i, levW * 2, levH), lev))
				{
					Application.LoadLevel(lev);
					m_menuActive = false;
				}
				// The scene buttons stack downward in a column offset by one button width from the
				// CLOSE button.
				i+= (int)levH;
			}
		}
	}
}
