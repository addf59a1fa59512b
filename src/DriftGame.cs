using UnityEngine;

/// <summary>
/// The game: Main instantiates it once and it stays across scene loads. On start it sets up its
/// parts, then runs each event: waiting for the camera to settle, the countdown, play, and the end
/// of the run.
/// </summary>
public class DriftGame : Singleton<DriftGame>
{
	/// <summary>
	/// Which stars GetStarsEarned and GetStarsTotal count; unlock conditions save it by value.
	/// </summary>
	public enum StarsEarnedSpecifier
	{
		TOTAL,
		CHALLENGE,
		ENDLESS
	}

	private enum GameState
	{
		MENU,
		TEST_DRIVE,
		WAITING_FOR_START,
		COUNTDOWN,
		IN_PLAY,
		GAME_OVER,
		SUCCESS
	}

	private const string PRODUCT_NO_ADS = "com.torlavan.checkpoint.noads";
	private const string UNLOCK_TUTORIAL_COMPLETE = "tutorialComplete";

	[SerializeField] private int m_version = 1;
	[SerializeField] private float m_countdownTime = 3.0f;
	[SerializeField] private bool m_hqMode = true;
	[SerializeField] private GameServices.GameServicesProvider m_gameServicesProvider = GameServices.GameServicesProvider.GOOGLE_PLAY;
	[SerializeField] private ItemManager m_itemManager;
	[SerializeField] private ChallengeControl m_challengeControl;
	[SerializeField] private EndlessControl m_endlessControl;
	[SerializeField] private MapControl m_mapControl;
	[SerializeField] private CameraController m_camera;
	[SerializeField] private Car m_player;
	[SerializeField] private DailyEvent m_dailyEvent;
	[SerializeField] private DevData m_devData;
	[SerializeField] private DebugMenu m_debug;
	[SerializeField] private UIHud m_hud;
	[SerializeField] private UIUnlockToast m_unlockToast;
	[SerializeField] private TallyController m_results;

	private StringTable m_stringTable = new StringTable();
	private StoreManager m_storeManager = new StoreManager();
	private GameServices m_gameServices;
	private ControlBase m_modeControl;
	private GameState m_state = GameState.MENU;
	private bool m_paused;
	private bool m_playFailed;
	private float m_countdownTimer;

	public int Version { get { return m_version; } }
	public DebugMenu Debug { get { return m_debug; } }
	public ItemManager ItemManager { get { return m_itemManager; } }
	public MapControl MapControl { get { return m_mapControl; } }
	public Map Map { get { return m_mapControl.Map; } }
	public CameraController Camera { get { return m_camera; } }
	public Car Player { get { return m_player; } }
	public DevData DevData { get { return m_devData; } }
	public ControlBase ModeControl { get { return m_modeControl; } }
	public GameServices GameServices { get { return m_gameServices; } }
	public DailyEvent DailyChallenge { get { return m_dailyEvent; } }
	public StringTable StringTable { get { return m_stringTable; } }
	public StoreManager StoreManager { get { return m_storeManager; } }

	public bool Paused { get { return m_paused; } }
	public bool IsTestDriving { get { return m_state == GameState.TEST_DRIVE; } }
	public bool WaitingForStart { get { return m_state == GameState.WAITING_FOR_START; } }
	public bool IsCountingDown { get { return m_state == GameState.COUNTDOWN; } }
	public bool InPlay { get { return m_state == GameState.IN_PLAY; } }
	public bool PlayFailed { get { return m_playFailed; } }

	public bool IsNotHQMode()
	{
		return !m_hqMode;
	}

	public bool IsGamePurchased()
	{
		return m_storeManager.IsPurchased(PRODUCT_NO_ADS);
	}

	public ChallengeControl GetChallengeControlData()
	{
		return m_challengeControl;
	}

	public EndlessControl GetEndlessControlData()
	{
		return m_endlessControl;
	}

	protected override void Init()
	{
		MakePerstent();
	}

	/// <summary>
	/// Unlocks hook the game services, so those are created first; items and modes register with
	/// the unlocks before PostInit evaluates them; the services connect last, so achievements are
	/// reconciled against loaded unlocks.
	/// </summary>
	void Start()
	{
		if (m_gameServicesProvider == GameServices.GameServicesProvider.GAME_CENTER)
		{
			m_gameServices = new GameServicesIOS();
		}
		else
		{
			m_gameServices = new GameServicesGPGS();
		}
		m_itemManager.Init();
		m_challengeControl.Init();
		m_endlessControl.Init();
		m_itemManager.PostInit();
		m_challengeControl.SetHud(m_hud.m_challengeHud);
		m_endlessControl.SetHud(m_hud.m_endlessHud);

		m_mapControl.LoadMap(m_itemManager.GetCurrentMapDefinition());
		m_player.Init();
		m_player.SetVisible(true);
		m_player.SetMenuMode(true);
		SetupCamera();

		m_gameServices.Init();
		m_dailyEvent.Init();
		m_storeManager.OnPurchaseCompleted += OnPurchaseCompleted;
	}

	void Update()
	{
		m_gameServices.Update();

		if (m_modeControl != null && !m_paused
			&& (m_state == GameState.WAITING_FOR_START || m_state == GameState.COUNTDOWN || m_state == GameState.IN_PLAY))
		{
			if (m_state == GameState.COUNTDOWN)
			{
				m_countdownTimer -= Time.deltaTime;
				if (m_countdownTimer <= 0f)
				{
					m_state = GameState.IN_PLAY;
					m_modeControl.StartMode();
				}
			}
			m_modeControl.UpdateMode();
		}

		// One toast at a time, in the order the unlocks were earned last first.
		if (m_unlockToast != null && !m_unlockToast.IsActive)
		{
			UnlockConditionBase unlock = m_itemManager.Unlocks.PopUntoasted();
			if (unlock != null)
			{
				m_unlockToast.DoToast(unlock);
			}
		}

		Analytics.SubmitPoint();
	}

	/// <summary>
	/// A game that is paused may be killed without notice, so it saves as it would on leaving.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			OnApplicationQuit();
		}
	}

	/// <summary>
	/// Saves what EndRun does not see: unlocks reported after a run ended and acknowledgements made
	/// in the menus.
	/// </summary>
	void OnApplicationQuit()
	{
		m_itemManager.Unlocks.Save();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Starts the challenge chosen through the ChallengeControl UI calls.
	/// </summary>
	public void StartChallenge()
	{
		m_challengeControl.StartChallengeFromLevelSelect();
		StartMode(m_challengeControl);
	}

	public void StartTutorial()
	{
		m_challengeControl.SetAsDailyEvent(false);
		m_challengeControl.InitTutorialChallenge();
		StartMode(m_challengeControl);
	}

	/// <summary>
	/// An index out of range is clamped to a valid event.
	/// </summary>
	public void StartEndless(int index)
	{
		m_endlessControl.SetAsDailyEvent(false);
		m_endlessControl.SetEndlessEvent(index);
		StartMode(m_endlessControl);
	}

	/// <summary>
	/// The play counts as the daily one only while the daily event accepts it.
	/// </summary>
	public void StartDailyEvent(EventBase ev)
	{
		bool daily = m_dailyEvent.IsDailyEvent(ev);
		if (ev.GetMode() == GameMode.CHALLENGE)
		{
			m_challengeControl.SetDailyEvent(ev);
			m_challengeControl.InitCurrentChallenge();
			m_challengeControl.SetAsDailyEvent(daily);
			StartMode(m_challengeControl);
		}
		else
		{
			m_endlessControl.SetEndlessEvent(ev as EndlessInfo);
			m_endlessControl.SetAsDailyEvent(daily);
			StartMode(m_endlessControl);
		}
	}

	/// <summary>
	/// The player drives the selected car freely, outside any mode.
	/// </summary>
	public void StartTestDrive()
	{
		ClearMode();
		m_state = GameState.TEST_DRIVE;
		m_player.SetVisible(true);
		m_player.SetMenuMode(false);
		m_player.StartGoing();
		SetupCamera();
	}

	public void SetHQMode(bool hq)
	{
		m_hqMode = hq;
		m_player.SetHQMode(hq);
		Map.SetHQMode(hq);
	}

	/// <summary>
	/// The camera follows the player alone until the mode adds its targets.
	/// </summary>
	public void SetupCamera()
	{
		m_camera.Clear();
		m_camera.AddObject(m_player.gameObject, true, true);
	}

	public void StartCountdown()
	{
		m_state = GameState.COUNTDOWN;
		m_countdownTimer = m_countdownTime;
	}

	/// <summary>
	/// Flushes the save whenever a run may have earned stars.
	/// </summary>
	public void OnStarEarned()
	{
		PlayerPrefs.Save();
	}

	public void OnPlayedDailyEvent(bool success)
	{
		if (success)
		{
			m_dailyEvent.RegisterSuccessfulPlay();
		}
		Analytics.RegisterEvent(Analytics.DAILY_EVENT);
	}

	public void OnTutorialComplete()
	{
		m_itemManager.Unlocks.ReportUnlock(UNLOCK_TUTORIAL_COMPLETE);
		EndRun(GameState.SUCCESS);
	}

	public void GameOver()
	{
		m_playFailed = true;
		EndRun(GameState.GAME_OVER);
	}

	public void GameOverEndless()
	{
		EndRun(GameState.GAME_OVER);
	}

	public void Success()
	{
		EndRun(GameState.SUCCESS);
	}

	public int GetStarsEarned(StarsEarnedSpecifier specifier)
	{
		switch (specifier)
		{
			case StarsEarnedSpecifier.CHALLENGE:	return m_challengeControl.GetStarsEarned();
			case StarsEarnedSpecifier.ENDLESS:		return m_endlessControl.GetStarsEarned();
			default:								return m_challengeControl.GetStarsEarned() + m_endlessControl.GetStarsEarned();
		}
	}

	public int GetStarsTotal(StarsEarnedSpecifier specifier)
	{
		switch (specifier)
		{
			case StarsEarnedSpecifier.CHALLENGE:	return m_challengeControl.GetStarsTotal();
			case StarsEarnedSpecifier.ENDLESS:		return m_endlessControl.GetStarsTotal();
			default:								return m_challengeControl.GetStarsTotal() + m_endlessControl.GetStarsTotal();
		}
	}

	/// <summary>
	/// The mode's SetupForStart sets up the camera, the car and the first targets; the countdown
	/// waits for the camera.
	/// </summary>
	private void StartMode(ControlBase mode)
	{
		if (m_modeControl != mode)
		{
			ClearMode();
		}
		m_modeControl = mode;
		m_playFailed = false;
		m_player.SetVisible(true);
		Map.SetupForStart();
		mode.SetupForStart();
		m_state = GameState.WAITING_FOR_START;
	}

	private void ClearMode()
	{
		if (m_modeControl != null)
		{
			m_modeControl.ClearCurrentGame();
			m_modeControl = null;
		}
	}

	/// <summary>
	/// Saves the unlocks' progress and dev data, then shows the result.
	/// </summary>
	private void EndRun(GameState state)
	{
		m_state = state;
		m_itemManager.Unlocks.Save();
		if (m_devData != null)
		{
			m_devData.Save();
		}
		if (m_results != null)
		{
			m_results.ShowResult();
		}
	}

	private void OnPurchaseCompleted(string productId)
	{
		m_itemManager.Unlocks.PurchaseUnlock(productId);
	}
}
