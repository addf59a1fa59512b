/*
 * Runs the endless arcade mode: it picks an event, lays out checkpoints for that event's rule set,
 * scores hits, extends the timer and reports results when time runs out. SetEndlessEvent must come
 * before SetupForStart, which resets per-run state and seeds the first checkpoints through one of
 * the spawners. OnCheckpointTriggered then drives progression, calling IncrementCurrentCheckpoint
 * for chained rules or IncrementStagedCollectAll for staged rules. Those spawners share the
 * current target, the spawn counters and the creep distance, which UpdateMode grows every frame.
 * TimeUp closes the run by saving the high score and reporting analytics, unlocks and leaderboard
 * scores.
 */
using System;
using UnityEngine;

public class EndlessControl : ControlBase
{
	[SerializeField] private DriftTargetTemplate m_templateCollectAll;
	[SerializeField] private DriftTargetTemplate m_templatCollectAllTimeExtension;
	[SerializeField] private DriftTargetTemplate m_templateSpreadExtension;
	[SerializeField] private DriftTargetTemplate m_templateSpreadExtensionExtension;
	[SerializeField] private DriftTargetTemplate m_templateTimeExtension;
	[SerializeField] private DriftTargetTemplate m_templateAvoision;
	[SerializeField] private DriftTargetTemplate m_templateStagedCollectAll;
	[SerializeField] private DriftTargetTemplate m_templateStagedCollectAllExtension;
	[SerializeField] private DriftTargetTemplate m_templateGlitch;
	[SerializeField] private DriftTargetTemplate m_templateSlalomLeft;
	[SerializeField] private DriftTargetTemplate m_templateSlalomRight;

	/// <summary>
	/// Events selectable by index or id; Init initialises each one and CountStarsTotal is derived
	/// from their count.
	/// </summary>
	[SerializeField] private EndlessInfo[] m_endlessEvents;
	[SerializeField] private int m_collectAllCheckpointsPerAxis = 6;
	[SerializeField] private int m_collectAllNumToSpawn = 36;
	/// <summary>
	/// World units trimmed from every side of the map bounds before the collect-all grid is laid
	/// out.
	/// </summary>
	[SerializeField] private float m_collectAllBoundsPad = 8;
	/// <summary>
	/// Fraction of one grid cell's spacing used as the random jitter range for each collect-all
	/// checkpoint.
	/// </summary>
	[SerializeField] private float m_collectAllRandomGridAmount = 0.5f;
	[SerializeField] private int m_avoisionCheckpointsPerAxis = 6;
	[SerializeField] private int m_avoisionNumToSpawn = 36;
	[SerializeField] private float m_avoisionBoundsPad = 8;
	[SerializeField] private float m_avoisionGridRandom = 0.6f;
	/// <summary>
	/// Grid checkpoints that land closer than this to the player are pushed out to exactly this
	/// distance by ApplyPlayerClearZone.
	/// </summary>
	[SerializeField] private float m_playerClearRadius = 4;
	/// <summary>
	/// Chained rules use this to decide when an extension checkpoint is spawned;
	/// OnCheckpointTriggered compares the staged hit count with it minus one and plus one.
	/// </summary>
	[SerializeField] private int m_spreadExtensionInterval = 5;
	[SerializeField] private int m_stagedCollectAllNumToSpawn = 5;

	/// <summary>
	/// Margin kept between spawned checkpoints and the map edge; also added to the shrunk bounds
	/// used to aim staged spawns.
	/// </summary>
	private const float CHECKPOINT_MAP_PADDING = 5;
	private const int VALUE_PER_STAR_ENDLESS = 3;

	private EndlessRules m_currentRules;
	private EndlessInfo m_endlessDef;
	/// <summary>
	/// Extra spawn distance that UpdateMode accumulates during a run; it is added to the maximum
	/// spawn distance, so checkpoints spread further apart the longer the run lasts.
	/// </summary>
	private float m_distanceCreepTimer;
	private UIHud.EndlessHud m_hud;
	
	private int m_starsTotal;

	private int m_checkpointsHit;
	/// <summary>
	/// Counts hits within the current stage; each rule resets it at its own stage boundary.
	/// </summary>
	private int m_stagedCheckpointsHit;
	private int m_score;
	/// <summary>
	/// Zero only before the first spawn of a run, which lets both spawners place the first
	/// checkpoint straight up from the start position.
	/// </summary>
	private int m_checkpointsSpawned;
	/// <summary>
	/// Counts spawns that landed on slow terrain; once high enough, the next chained or aimed spawn
	/// is moved to the map's closest exit point and this count resets.
	/// </summary>
	private int m_slowCheckpointsSpawned;
	/// <summary>
	/// Time since level load after which another glitch target may appear; zero means none has
	/// appeared yet.
	/// </summary>
	private float m_nextPossbleGlitchTime;

	/// <summary>
	/// Sub-mode currently active under TIME_EXTENSION_PER_5_MIXED; it switches between spread and
	/// staged play on extension hits.
	/// </summary>
	private EndlessRules m_mixedRulesCurrent = EndlessRules.TIME_EXTENSION_PER_5;
	private int m_mixedModeStageCheckpoints = 4;

	/// <summary>
	/// Shared result buffer for both overlap queries, so each query sees at most five colliders.
	/// </summary>
	private Collider2D[] m_slowTerrainColliders = new Collider2D[5];

	/// <summary>
	/// Position of the checkpoint before the current one; the slalom spawner continues the heading
	/// from here to the current position.
	/// </summary>
	private Vector2 m_lastPosPrev = Vector2.zero;
	/// <summary>
	/// Flipped before each non-extension slalom spawn, so left and right slalom templates
	/// alternate.
	/// </summary>
	private bool m_slalomLastCheckpointClockwise = true;

	public string CurrentChallengeName {
		get {
			return m_endlessDef != null ?
				m_endlessDef.DisplayName : string.Empty;
		}
	}

	public override int GetScore()
	{
		return m_score;
	}

	internal int GetNumEndlessEvents() { return m_endlessEvents.Length; }

	public override GameMode Mode { get { return GameMode.ENDLESS; } }

	public void SetHud ( UIHud.EndlessHud hud ) {
		// Stores the HUD twice: once in the base class field and once typed for the endless score
		// and timer widgets.
		m_baseHud = m_hud = hud;
	}

	public override void Init ()
	{
		m_nextPossbleGlitchTime = 0.0f;
		// Also clears the glitch cooldown, so a glitch target may appear on the first start after
		// Init.
		for (int i = 0; i < m_endlessEvents.Length; i++) {
			m_endlessEvents[i].InitItem();
		}
		CountStarsTotal();
	}

	/// <summary>
	/// Spawns numToSpawn checkpoints in a ring around the last position. Index 0 is the aimed
	/// extension checkpoint and becomes m_currentTarget, but it is only activated at once when it
	/// is the sole spawn. Every other checkpoint is active right away, so the extension opens up
	/// only after the others are collected. Always returns true.
	/// </summary>
	public bool IncrementStagedCollectAll ( int numToSpawn, Vector2? overrideLastPos = null )
	{
		Vector2 lastPos = m_endlessDef.m_startPos;
		if (overrideLastPos.HasValue) {
			lastPos = overrideLastPos.Value;
		}
		else if (m_currentTarget != null) {
			lastPos = m_currentTarget.GetPosition();
		}

		// Compute our generic boundaries
		float revealMapPadding = CHECKPOINT_MAP_PADDING + m_endlessDef.Creep.m_spawnDistanceMax + m_distanceCreepTimer;
		Bounds mapBounds = DriftGame.Instance.Map.Bounds;
		Bounds checkMapBounds = DriftGame.Instance.Map.Bounds;
		checkMapBounds.Expand(-CHECKPOINT_MAP_PADDING);
		mapBounds.Expand(-revealMapPadding); // extend by max possible next checkpoint dist
		Vector2 aimDir = ExtensionsFloat.DegreesToVector(UnityEngine.Random.Range(0.0f, 360.0f));
		aimDir *= m_endlessDef.Creep.m_spawnDistanceMax + m_distanceCreepTimer;

		// Invert aim if on boundaries
		Vector3 aimClampingVector = mapBounds.GetClampingVector(lastPos + aimDir);
		if (aimClampingVector.x > 0 || aimClampingVector.x < 0) aimDir.x *= -1;
		if (aimClampingVector.y > 0 || aimClampingVector.y < 0) aimDir.y *= -1;

		float baseAngle = aimDir.ToDegrees();
		// Spreads the other checkpoints evenly around the aim with jitter just under half a slot.
		// For example, numToSpawn 5 gives 72 degree slots and ±34.5 degrees of jitter, which keeps
		// neighbours at least 3 degrees apart.
		float interval = 360.0f / numToSpawn;
		float intervalOffset = (interval - 3) * 0.5f;

		for (int i = 0; i < numToSpawn; i++) {
			bool isOnAim = i == 0;
			float angle = baseAngle;
			if (!isOnAim) {
				angle = baseAngle + interval * i;
				angle += UnityEngine.Random.Range(-intervalOffset, intervalOffset);
			}

			Vector2 nextPos = Vector2.zero;
			// The first checkpoint of a run sits straight up from the start position at the
			// maximum spawn distance.
			if (isOnAim && m_checkpointsSpawned == 0) {
				nextPos = lastPos + new Vector2(0.0f, m_endlessDef.Creep.m_spawnDistanceMax);
			}
			else if (isOnAim && m_slowCheckpointsSpawned >= 2) {
				nextPos = DriftGame.Instance.Map.GetClosestExitPoint(lastPos);
				m_slowCheckpointsSpawned = 0;
			}
			else {
				nextPos = lastPos + ExtensionsFloat.DegreesToVector(angle) * UnityEngine.Random.Range(
					m_endlessDef.Creep.m_spawnDistanceMin, m_endlessDef.Creep.m_spawnDistanceMax + m_distanceCreepTimer);
			}
			// Pulls the point back inside the padded map bounds.
			nextPos += checkMapBounds.GetClampingVector(nextPos).ToVector2();
			// Up to three times, while a solid collider lies within 0.5 units, the point moves 2
			// units toward the world origin.
			for (int ibk = 3; CheckForSolidCollision(nextPos, 0.5f) && ibk > 0; nextPos -= nextPos.normalized * 2.0f, ibk--) ;

			DriftTarget spawnedTarget = Singleton<EntityManager>.Instance.Spawn(
				"checkpoint", isOnAim ? m_templateStagedCollectAllExtension.name : m_templateStagedCollectAll.name, nextPos.ToVector3()) as DriftTarget;
			if (spawnedTarget != null) {
				if (CheckForSlowTerrain(nextPos)) {
					m_slowCheckpointsSpawned++;
				}
				m_checkpointsSpawned++;

				// Checkpoints are cleared of checkpoint info, presumably unlinking them from any
				// track layout.
				spawnedTarget.SetCheckpointInfo(null);
				if (isOnAim) {
					m_currentTarget = spawnedTarget;
					if (numToSpawn == 1) {
						spawnedTarget.SetTargetted();
					}
				}
				else {
					spawnedTarget.SetTargetted();
				}

				// Set the object up for the camera
				if (DriftGame.Instance.Debug == null
				    || (DriftGame.Instance.Debug.m_freeDrive == false)) {
					DriftGame.Instance.Camera.AddObject(spawnedTarget.gameObject, false, false, 1.0f);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Spawns one checkpoint for chained rules and links it after the current target. The current
	/// target becomes the new checkpoint only when there is none, which is how SetupForStart's two
	/// calls leave one active target and one queued target. When skipNextTarget is set, nothing is
	/// spawned and the current target is cleared, so the next call starts a fresh chain. Always
	/// returns true.
	/// </summary>
	public bool IncrementCurrentCheckpoint (
		bool isExtension, bool skipNextTarget = false, Vector2? overrideLastPos = null )
	{
		// The plain time-extension template is the default for rule sets not matched below.
		DriftTargetTemplate checkpointTemplate = m_templateTimeExtension;
		if (m_currentRules == EndlessRules.TIME_EXTENSION_PER_5
			|| m_currentRules == EndlessRules.TIME_EXTENSION_PER_5_MIXED) {
			if (isExtension ) {
				checkpointTemplate = m_templateSpreadExtensionExtension;
			}
			else {
				checkpointTemplate = m_templateSpreadExtension;
			}
		}
		else if (m_currentRules == EndlessRules.TIME_EXTENSION_SLALOM) {
			if (isExtension) {
				checkpointTemplate = m_templateSpreadExtensionExtension;
			}
			else {
				// Each non-extension slalom checkpoint swaps side, so consecutive gates alternate
				// left and right templates.
				m_slalomLastCheckpointClockwise = !m_slalomLastCheckpointClockwise;
				checkpointTemplate = m_slalomLastCheckpointClockwise ? m_templateSlalomLeft : m_templateSlalomRight;
			}
		}

		Vector2 lastPos = m_endlessDef.m_startPos;
		if (overrideLastPos.HasValue) {
			lastPos = overrideLastPos.Value;
		}
		else if (m_currentTarget != null) {
			lastPos = m_currentTarget.GetPosition();
		}
		else {
			// With no current target, the previous position is placed 2 units below the start, so
			// the first slalom heading points up.
			m_lastPosPrev = (m_endlessDef.m_startPos + new Vector2(0.0f, -2.0f));
		}

		Vector2 nextPos = lastPos;
		float outAngle = 0.0f;
		// Slow terrain under an earlier spawn sends this one to the closest exit point instead of
		// a random spot.
		if (m_slowCheckpointsSpawned > 0) {
			nextPos = DriftGame.Instance.Map.GetClosestExitPoint(lastPos);
			m_slowCheckpointsSpawned = 0;
		}
		else if (m_checkpointsSpawned > 0) {
			if (!isExtension && m_currentRules == EndlessRules.TIME_EXTENSION_SLALOM) {
				nextPos = GetNewSpawnPosSlalom(lastPos, m_lastPosPrev, m_slalomLastCheckpointClockwise,
					 out outAngle);
			}
			else {
				nextPos = GetNewSpawnPosTimeExtension(lastPos);
			}
		}
		else {
			// The first checkpoint of a run goes straight up from the start at the minimum spawn
			// distance.
			nextPos = lastPos + new Vector2(0.0f, m_endlessDef.Creep.m_spawnDistanceMin);
		}

		if (skipNextTarget) {
			m_currentTarget = null;
		}
		else {
			DriftTarget spawnedTarget = Singleton<EntityManager>.Instance.Spawn(
				"checkpoint", checkpointTemplate.name, nextPos.ToVector3(),
				Quaternion.Euler(new Vector3(0.0f, 0.0f, outAngle))) as DriftTarget;
			if (spawnedTarget != null) {
				if (CheckForSlowTerrain(nextPos)) {
					m_slowCheckpointsSpawned++;
				}
				m_checkpointsSpawned++;

				spawnedTarget.SetCheckpointInfo(null);
				// Queues behind the current target instead of activating, so the player can see
				// where the next checkpoint is.
				if (m_currentTarget != null) {
					m_currentTarget.SetNextTarget(spawnedTarget);
				}
				else {
					m_currentTarget = spawnedTarget;
					m_currentTarget.SetTargetted();
				}

				// Set the object up for the camera
				if (DriftGame.Instance.Debug == null
				    || (DriftGame.Instance.Debug.m_freeDrive == false)) {
					DriftGame.Instance.Camera.AddObject(spawnedTarget.gameObject, false, false, 1.0f);
				}
			}
			// Updated only when a checkpoint is spawned, so a skipped call leaves the slalom
			// heading unchanged.
			m_lastPosPrev = lastPos;
		}

		return true;
	}

	private bool CheckForSlowTerrain ( Vector2 nextPos )
	{
		// Tests a 0.3 unit circle against the Terrain layer and reports whether any hit collider
		// has a slow terrain tag.
		int numColliders = Physics2D.OverlapCircleNonAlloc(
			nextPos, 0.3f, m_slowTerrainColliders, 1 << LayerMask.NameToLayer("Terrain") );
		for (int istc = 0; istc < numColliders; istc++) {
			if (GameDefines.IsSlowTerrainType(m_slowTerrainColliders[istc].tag)) {
				return true;
			}
		}
		return false;
	}

	private bool CheckForSolidCollision(Vector2 nextPos, float radius)
	{
		int numColliders = Physics2D.OverlapCircleNonAlloc(
			nextPos, radius, m_slowTerrainColliders, 1 << LayerMask.NameToLayer("Solid") );
		return numColliders > 0;
	}

	public override void ClearCurrentGame()
	{
		ClearCheckpoints();
		base.ClearCurrentGame();
		// A run abandoned after one or more retries is still reported, with no stars and a score
		// of -1.
		if (m_numRetries > 0 && m_endlessDef != null) {
			Analytics.RegisterEventArena(m_endlessDef.Id, StarRating.NO_STARS, -1, m_numRetries);
			m_numRetries = 0;
		}
	}

	public void SetEndlessEvent ( int index )
	{
		// Out-of-range indices are clamped into the event array rather than rejected.
		index = m_endlessEvents.ClampRange(index);
		SetEndlessEvent(m_endlessEvents[index]);
	}

	public void SetEndlessEvent ( EndlessInfo currentEvent ) {
		// Choosing a new event resets the retry count and loads that event's map area.
		m_numRetries = 0;
		m_endlessDef = currentEvent; 

		DriftGame.Instance.MapControl.LoadMap(m_endlessDef.MapArea);
	}
	
	public override void UpdateMode()
	{
		base.UpdateMode();
		if (m_endlessDef != null) {
			// The creep grows at the event's creep rate per second of play.
			m_distanceCreepTimer += m_endlessDef.Creep.m_distanceCreep * Time.deltaTime;
		}
	}

	public override void SetupForStart ()
	{
		// Counts starts of the same event; ClearCurrentGame and TimeUp report this count and reset
		// it.
		m_numRetries++;

		m_currentRules = m_endlessDef.m_endlessRules;
		m_currentChallengeRating = m_currentChallengeRatingPrev = m_endlessDef.GetSavedStarRating();
		m_lastGameRating = StarRating.NO_STARS;

		m_distanceCreepTimer = 0.0f;

		ClearCheckpoints();
		m_checkpointsHit = 0;
		m_stagedCheckpointsHit = 0;
		m_checkpointsSpawned = 0;
		m_score = 0;
		m_currentTarget = null;
		m_slowCheckpointsSpawned = 0;

		m_mixedRulesCurrent = EndlessRules.TIME_EXTENSION_PER_5;
		// This value is replaced once the mixed mode first changes stage in OnCheckpointTriggered.
		m_mixedModeStageCheckpoints = 3;

		// The HUD is updated only when one has been set through SetHud.
		m_time.Init(m_endlessDef.m_startTime, m_soundTimeUp, m_soundTimeUpTick);
		if (m_hud != null) {
			m_hud.m_uiTime.SetTime(m_time.TimeRemaining);
			m_hud.m_uiScore.Text = m_score.ToString();
		}

		// Setup the camera and target
		DriftGame.Instance.SetupCamera();

		DriftGame.Instance.Player.SetupForStart(m_endlessDef.m_startPos, 0.0f);

		if (m_currentRules == EndlessRules.TIME_EXTENSION
			|| m_currentRules == EndlessRules.TIME_EXTENSION_PER_5
			|| m_currentRules == EndlessRules.TIME_EXTENSION_SLALOM
			|| m_currentRules == EndlessRules.TIME_EXTENSION_PER_5_MIXED) {
			// Two calls leave one active checkpoint and one queued checkpoint behind it.
			IncrementCurrentCheckpoint(false);
			IncrementCurrentCheckpoint(false);
		}

		else if (m_currentRules == EndlessRules.TIME_EXTENSION_AVOISION) {
			// Cones are placed before the chained checkpoints, so they are not affected by where
			// those checkpoints land.
			SpawnAvoisionCones();
			IncrementCurrentCheckpoint(false);
			IncrementCurrentCheckpoint(false);
		}

		else if (m_currentRules == EndlessRules.COLLECT_EM_ALL ) {
			SpawnCollectEmAllCheckpoints();
		}

		else if (m_currentRules == EndlessRules.COLLECT_EM_ALL_AVOISION) {
			SpawnCollectEmAllCheckpoints();
			SpawnAvoisionCones();
		}

		else if (m_currentRules == EndlessRules.STAGED_COLLECT_ALL ) {
			IncrementStagedCollectAll(1);
		}

		if (m_templateGlitch != null) {
			// Once the cooldown has passed, there is a 20% chance on each start to spawn a glitch
			// target at a random spot 5 units from the world origin.
			if (m_nextPossbleGlitchTime == 0.0f || Time.timeSinceLevelLoad > m_nextPossbleGlitchTime) {
				if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.2f) {
					DriftTarget highlighTarget = Singleton<EntityManager>.Instance.Spawn(
						"checkpoint", m_templateGlitch.name,
						ExtensionsFloat.DegreesToVector(UnityEngine.Random.Range(0.0f, 360.0f)).ToVector3() * 5.0f) as DriftTarget;
					if (highlighTarget != null) {
						highlighTarget.SetTargetted();
					}
					// Fire highlights at most once every 5 mins
					m_nextPossbleGlitchTime = Time.timeSinceLevelLoad + 60.0f * 5.0f;
				}
			}
		}
	}

	/// <summary>
	/// Places avoision cones on a jittered square grid over the padded map. The control array marks
	/// each cell as 0 to spawn or 2 to skip, and shuffling it picks numToSpawn random cells. With
	/// the defaults, 6 by 6 gives 36 cells and 36 cones, so every cell is used.
	/// </summary>
	private void SpawnAvoisionCones ()
	{
		// Compute our generic boundaries
		Bounds mapBounds = DriftGame.Instance.Map.Bounds;
		mapBounds.Expand(-m_avoisionBoundsPad);

		// Declare a grid and work out how many checkpoints to spawn
		int checkpointsPerAxis = m_avoisionCheckpointsPerAxis;
		int checkpointsTotal = checkpointsPerAxis * checkpointsPerAxis;
		int[] controlArray = new int[checkpointsTotal];

		for (int i = 0; i < controlArray.Length; ++i) {
			controlArray[i] = (i >= m_avoisionNumToSpawn) ? 2 : 0;
		}
		Utils.ShuffleArray<int>(ref controlArray);

		// The jitter range is the horizontal cell spacing times the random factor, and it is used
		// on both axes.
		float vRandGrid = (mapBounds.extents.x * 2.0f / (checkpointsPerAxis - 1)) * m_avoisionGridRandom;
		int spawned = 0;
		for (int x = 0; x < checkpointsPerAxis; ++x) {
			for (int y = 0; y < checkpointsPerAxis; ++y) {
				int index = x + (y * checkpointsPerAxis);
				if (controlArray[index] == 2) { continue; }

				Vector2 vrandomness = new Vector2(UnityEngine.Random.Range(-vRandGrid, vRandGrid), UnityEngine.Random.Range(-vRandGrid, vRandGrid));
				// Cells run from bounds min to bounds max in checkpointsPerAxis - 1 equal steps on
				// each axis.
				Vector2 pos = new Vector2(mapBounds.min.x + x * 2.0f * mapBounds.extents.x / (checkpointsPerAxis - 1), mapBounds.min.y + y * 2.0f * mapBounds.extents.y / (checkpointsPerAxis - 1));
				pos += vrandomness;

				ApplyPlayerClearZone(ref pos);

				DriftTarget spawnedTarget = Singleton<EntityManager>.Instance.Spawn(
					"checkpoint", m_templateAvoision.name, pos.ToVector3()) as DriftTarget;
				if (spawnedTarget != null)
				{
					spawnedTarget.SetCheckpointInfo(null);
					spawnedTarget.SetTargetted();
				}
				spawned++;
			}
		}
		controlArray = null;
	}

	/// <summary>
	/// Lays out a collect-all grid in the same way as the cones, with three cell codes: 0 for a
	/// normal checkpoint, 1 for a time extension and 2 for a skipped cell. m_currentTarget is
	/// cleared because every spawned checkpoint is active at once.
	/// </summary>
	private void SpawnCollectEmAllCheckpoints ()
	{
		m_currentTarget = null;

		// Compute our generic boundaries
		Bounds mapBounds = DriftGame.Instance.Map.Bounds;
		mapBounds.Expand(-m_collectAllBoundsPad);

		// Declare a grid and work out how many checkpoints to spawn
		int checkpointsPerAxis = m_collectAllCheckpointsPerAxis;
		int checkpointsTotal = checkpointsPerAxis * checkpointsPerAxis;
		int[] controlArray = new int[checkpointsTotal];

		for (int i = 0; i < controlArray.Length; ++i) {
			controlArray[i] = (i >= m_collectAllNumToSpawn) ? 2 : 0;
		}
		Utils.ShuffleArray<int>(ref controlArray);

		// Each positioner picks one random cell near one diagonal of the grid, and those cells are
		// forced to become time extensions.
		TimeExtensionPositioner tOne = new TimeExtensionPositioner(0, checkpointsPerAxis);
		TimeExtensionPositioner tTwo = new TimeExtensionPositioner(1, checkpointsPerAxis);
		TimeExtensionPositioner tThree = new TimeExtensionPositioner(2, checkpointsPerAxis);
		TimeExtensionPositioner tFour = new TimeExtensionPositioner(3, checkpointsPerAxis);
		int forceTargetBalance = 0;

		for (int i = 0; i < controlArray.Length; ++i) {
			if (i == tOne.m_index || i == tTwo.m_index || i == tThree.m_index || i == tFour.m_index) {
				// Each forced cell that was already a normal checkpoint lets one later skipped
				// cell be turned back into a normal checkpoint.
				if (controlArray[i] == 0) {
					forceTargetBalance++;
				}
				controlArray[i] = 1;
			}
			else if (controlArray[i] == 2 && forceTargetBalance > 0) {
				forceTargetBalance--;
				controlArray[i] = 0;
			}
		}

		float vRandGrid = (mapBounds.extents.x * 2.0f / (checkpointsPerAxis - 1)) * m_collectAllRandomGridAmount;
		int spawned = 0;
		for (int x = 0; x < checkpointsPerAxis; ++x) {
			for (int y = 0; y < checkpointsPerAxis; ++y) {
				int index = x + (y * checkpointsPerAxis);
				if (controlArray[index] == 2) { continue; }

				Vector2 vrandomness = new Vector2(UnityEngine.Random.Range(-vRandGrid, vRandGrid), UnityEngine.Random.Range(-vRandGrid, vRandGrid));
				Vector2 pos = new Vector2(mapBounds.min.x + x * 2.0f * mapBounds.extents.x / (checkpointsPerAxis - 1), mapBounds.min.y + y * 2.0f * mapBounds.extents.y / (checkpointsPerAxis - 1));
				pos += vrandomness;

				ApplyPlayerClearZone(ref pos);

				// Code 1 cells use the time-extension template, and all other spawned cells use
				// the plain collect-all template.
				string template = controlArray[index] == 1
					? m_templatCollectAllTimeExtension.name
					: m_templateCollectAll.name;
				DriftTarget spawnedTarget = Singleton<EntityManager>.Instance.Spawn(
					"checkpoint", template, pos.ToVector3()) as DriftTarget;
				if (spawnedTarget != null)
				{
					spawnedTarget.SetCheckpointInfo(null);
					spawnedTarget.SetTargetted();
				}
				spawned++;
			}
		}
		controlArray = null;
	}

	/// <summary>
	/// Pushes a point that lies inside m_playerClearRadius of the player out onto that circle along
	/// the same direction. With radius 4 and an offset of (1, 0), the point moves to the player
	/// position plus (4, 0).
	/// </summary>
	private void ApplyPlayerClearZone ( ref Vector2 pos )
	{
		// Make sure the player has space to move on start for these animations!
		Vector2 atPos = DriftGame.Instance.Player.Position;
		Vector2 offsetFromPlayer = pos - atPos;
		float radiusSq = m_playerClearRadius * m_playerClearRadius;
		if (offsetFromPlayer.sqrMagnitude < radiusSq) {
			pos = atPos + offsetFromPlayer * m_playerClearRadius / offsetFromPlayer.magnitude;
		}
	}

	/// <summary>
	/// Handles a checkpoint hit. A failing template ends the run at once; otherwise the hit adds
	/// score and time, plays a cheer scaled by the current star rating, and advances the stage
	/// according to the active rules.
	/// </summary>
	public override void OnCheckpointTriggered(DriftTarget checkpoint)
	{
		if (checkpoint.Template.m_triggerFails) {
			ForceTimeUp();
			return;
		}

		m_checkpointsHit++;
		m_score += checkpoint.Template.m_scoreValue;
		if (m_hud != null) {
			m_hud.m_uiScore.Text = m_score.ToString();
		}
		AddTime(checkpoint.Template.m_timeExtension);

		// Crowd cheer
		if (checkpoint.Template.m_timeExtension > 0.0f) {
			if (m_time.TimeRemaining < 1.0f
			    || m_endlessDef.GetStarRating(m_score) == StarRating.THREE_STAR) {
				SoundManager.PlaySound(m_soundCrowdCheerStrong);
			}
			else if (m_endlessDef.GetStarRating(m_score) == StarRating.TWO_STAR) {
				SoundManager.PlaySound(m_soundCrowdCheerMid);
			}
			else if (m_endlessDef.GetStarRating(m_score) == StarRating.ONE_STAR) {
				SoundManager.PlaySound(m_soundCrowdCheerWeak);
			}
		}

		// Progress stage
		if (checkpoint.Template.m_timeExtension >= 0.0f) {
			if (checkpoint.Template.m_timeExtension > 0.0f) {
				DriftGame.Instance.Player.StartGoing();
			}

			// In chained rules, the queued checkpoint becomes active and a new one is queued
			// behind it. With an interval of 5, the checkpoint spawned on the fourth staged hit is
			// an extension, and the counter resets on the sixth.
			if (m_currentRules == EndlessRules.TIME_EXTENSION
				|| m_currentRules == EndlessRules.TIME_EXTENSION_AVOISION
				|| m_currentRules == EndlessRules.TIME_EXTENSION_PER_5
				|| m_currentRules == EndlessRules.TIME_EXTENSION_SLALOM) {
				if (checkpoint.NextTarget) {
					m_currentTarget = checkpoint.NextTarget;
					m_currentTarget.SetTargetted();
					m_stagedCheckpointsHit++;
					IncrementCurrentCheckpoint(m_stagedCheckpointsHit == (m_spreadExtensionInterval - 1));
					bool isExtensionNow = m_stagedCheckpointsHit == (m_spreadExtensionInterval + 1);
					if (isExtensionNow) {
						m_stagedCheckpointsHit = 0;
					}
				}
			}
			else if (m_currentRules == EndlessRules.STAGED_COLLECT_ALL) {
				m_stagedCheckpointsHit++;
				// Hitting the staged extension spawns a fresh ring; otherwise, once numToSpawn - 1
				// normal checkpoints are collected (4 with the default 5), the waiting extension
				// is activated.
				if (checkpoint.Template.m_timeExtension > 0.0f) {
					IncrementStagedCollectAll(m_stagedCollectAllNumToSpawn);
					m_stagedCheckpointsHit = 0;
				}
				else {
					bool expireThis = m_stagedCheckpointsHit == (m_stagedCollectAllNumToSpawn - 1);
					if (expireThis) {
						m_currentTarget.SetTargetted();
					}
				}
			}
			else if (m_currentRules == EndlessRules.TIME_EXTENSION_PER_5_MIXED) {
				if (checkpoint.Template.m_timeExtension > 0.0f) {
					// Each extension hit has a 70% chance to switch between the spread and staged
					// sub-modes.
					bool changeMode = UnityEngine.Random.Range(0.0f, 1.0f) < 0.7f;
					if (changeMode) {
						m_mixedRulesCurrent = (m_mixedRulesCurrent == EndlessRules.TIME_EXTENSION_PER_5)
							? EndlessRules.STAGED_COLLECT_ALL : EndlessRules.TIME_EXTENSION_PER_5;
					}
					m_stagedCheckpointsHit = 0;
					if (m_mixedRulesCurrent == EndlessRules.STAGED_COLLECT_ALL) {
						// The staged sub-mode spawns 5 or 4 checkpoints, with equal odds, around
						// the hit extension's position.
						m_mixedModeStageCheckpoints = 5;
                        if(UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
                            m_mixedModeStageCheckpoints--;
						IncrementStagedCollectAll(m_mixedModeStageCheckpoints, checkpoint.GetPosition());
					}
					else {
						m_currentTarget = null;
						// The spread stage length is 3 with probability 0.5, 2 with probability
						// 0.25 and 1 with probability 0.25; a length of 1 makes the second queued
						// checkpoint an extension.
						m_mixedModeStageCheckpoints = 3;
						if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f) {
							m_mixedModeStageCheckpoints--;
							if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f) {
								m_mixedModeStageCheckpoints--;
							}
						}

						// The first call starts a fresh chain from the hit position, because the
						// current target was cleared just above.
						IncrementCurrentCheckpoint(false, false, checkpoint.GetPosition());
						IncrementCurrentCheckpoint(m_mixedModeStageCheckpoints == 1);
					}
				}
				else {
					m_stagedCheckpointsHit++;
					if (m_mixedRulesCurrent == EndlessRules.STAGED_COLLECT_ALL) {
						bool expireThis = m_stagedCheckpointsHit == (m_mixedModeStageCheckpoints - 1);
						if (expireThis) {
							m_currentTarget.SetTargetted();
						}
					}
					else {
						if (checkpoint.NextTarget) {
							bool isExtensionNow = m_stagedCheckpointsHit == m_mixedModeStageCheckpoints - 1;
							m_currentTarget = checkpoint.NextTarget;
							m_currentTarget.SetTargetted();
							// When the newly active checkpoint is itself an extension, nothing is
							// queued and the current target is cleared, so the next stage starts
							// from that extension's position.
							IncrementCurrentCheckpoint(isExtensionNow, checkpoint.NextTarget.Template.m_timeExtension > 0.0f);
						}
					}
				}
			}
		}
	}

	public override string GetCurrendLeaderboardId ()
	{ return m_endlessDef.LeaderboardId; }

	/// <summary>
	/// Closes the run in a fixed sequence: finalise the timer, convert the score to meta value,
	/// update the saved high score and rating, then report analytics, dev reference score, stars,
	/// unlocks and daily event. After that it shows game over, submits the score and resets
	/// retries.
	/// </summary>
	protected override void TimeUp ()
	{
		base.TimeUp();

		// Get all points
		m_time.Finalise();
		int metaValue = DriftGame.Instance.Player.AddScoreMeta(m_score);

		// Check if this is our best score
		m_lastGameRating = m_endlessDef.GetStarRating(m_score);
		// The saved challenge rating changes only when this score is accepted as a new high score.
		if (GameSave.UpdateHighScore(m_score, metaValue, m_endlessDef.Id, ref m_newBest)) {
			m_currentChallengeRating = m_lastGameRating;
		}

		// Report events
		Analytics.RegisterEventArena(m_endlessDef.Id, m_lastGameRating, m_score, m_numRetries);

		if ( DriftGame.Instance.DevData != null ) {
			DriftGame.Instance.DevData.SetReferenceScore( m_score, m_endlessDef.Id, DevData.Aggregation.GREATER_THAN );
		}

		// Award star
		DriftGame.Instance.OnStarEarned();
		DriftGame.Instance.ItemManager.Unlocks.ReportStar(m_endlessDef.Id, m_lastGameRating);
		DriftGame.Instance.ItemManager.Unlocks.ReportScore(m_endlessDef.Id, m_score);
		DriftGame.Instance.ItemManager.Unlocks.ReportDriveConditions(m_endlessDef.Id, DriftGame.Instance.Player.Stats, m_lastGameRating, m_score);
		if (DriftGame.Instance.ModeControl.IsDailyEvent) {
			DriftGame.Instance.OnPlayedDailyEvent(true);
		}

		// Show game over
		DriftGame.Instance.GameOverEndless ();
		MasterAudio.PlaySound(m_soundSuccess);

		// Report Completion stats
		SubmitScore( m_endlessDef, metaValue, true );

		m_numRetries = 0;

		// Report Race Result
		DriftGame.Instance.Player.OnEventCompleted( true );
	}

	/// <summary>
	/// Returns the endless star threshold for a rating as text. A rating other than one to three
	/// stars gives an empty string, and with no event loaded it returns the text of zero.
	/// </summary>
	public override string GetStarTime ( StarRating rating )
	{
		float time = 0.0f;
		if (m_endlessDef != null ) {
			switch (rating) {
			case StarRating.ONE_STAR:
				time = m_endlessDef.m_endless1Star;
				break;
			case StarRating.TWO_STAR:
				time = m_endlessDef.m_endless2Star;
				break;
			case StarRating.THREE_STAR:
				time = m_endlessDef.m_endless3Star;
				break;
			default:
				return string.Empty;
			}
		}
		return time.ToString();
	}

	/// <summary>
	/// Samples random directions and distances until the point stays inside the map by the padding
	/// and clear of solid colliders. In the mixed spread sub-mode the range is longer: with a
	/// minimum of 10, a maximum of 20 and creep of 5, it spans 16.6 to 34 units instead of 10 to
	/// 25.
	/// </summary>
	private Vector2 GetNewSpawnPosTimeExtension ( Vector2 prev )
	{
		Vector2 spawn;
		do {
			spawn = ExtensionsFloat.DegreesToVector(UnityEngine.Random.Range(0.0f, 360.0f));
			if (m_currentRules == EndlessRules.TIME_EXTENSION_PER_5_MIXED
			    && m_mixedRulesCurrent == EndlessRules.TIME_EXTENSION_PER_5) {
				spawn *= UnityEngine.Random.Range(m_endlessDef.Creep.m_spawnDistanceMin * 1.66f,
												   m_endlessDef.Creep.m_spawnDistanceMax * 1.2f + m_distanceCreepTimer * 2.0f);
			}
			else {
				spawn *= UnityEngine.Random.Range(m_endlessDef.Creep.m_spawnDistanceMin,
										   m_endlessDef.Creep.m_spawnDistanceMax + m_distanceCreepTimer);
			}
		}
		while (!DriftGame.Instance.Map.IsInBounds(prev + spawn, CHECKPOINT_MAP_PADDING)
		       || CheckForSolidCollision(prev + spawn, 0.5f) );
		return prev + spawn;
	}

	/// <summary>
	/// Continues the heading from prevPrev to prev, bent by up to 30 degrees: clockwise subtracts
	/// the bend, the other side adds it. If the result falls outside the padded map, random
	/// directions are tried until one fits. outAngle turns the gate to face the heading, with an
	/// extra 180 degrees for clockwise gates.
	/// </summary>
	private Vector2 GetNewSpawnPosSlalom ( Vector2 prev, Vector2 prevPrev, bool clockwise, out float outAngle )
	{
		Vector2 spawn;
		float toDegs = (prev - prevPrev).ToDegrees();
		float slalomAngRand = UnityEngine.Random.Range(0.0f, 30.0f);
		toDegs += clockwise ? -slalomAngRand : slalomAngRand;
		spawn = ExtensionsFloat.DegreesToVector(toDegs);
		spawn *= UnityEngine.Random.Range(m_endlessDef.Creep.m_spawnDistanceMin,
										  m_endlessDef.Creep.m_spawnDistanceMax + m_distanceCreepTimer);
		while (!DriftGame.Instance.Map.IsInBounds(prev + spawn, CHECKPOINT_MAP_PADDING)) {
			spawn = ExtensionsFloat.DegreesToVector(UnityEngine.Random.Range(0.0f, 360.0f));
			spawn *= UnityEngine.Random.Range(m_endlessDef.Creep.m_spawnDistanceMin,
											  m_endlessDef.Creep.m_spawnDistanceMax + m_distanceCreepTimer);
		}
		outAngle = clockwise ? toDegs + 180.0f : toDegs;
		return prev + spawn;
	}

	/// <summary>
	/// Clamps the index into range, matching SetEndlessEvent(int).
	/// </summary>
	internal EndlessInfo GetEndlessMode ( int index )
	{
		index = m_endlessEvents.ClampRange(index);
		return m_endlessEvents[index];
	}

	/// <summary>
	/// Linear search by event id; returns null when no event has that id.
	/// </summary>
	internal EndlessInfo FindEndlessByName ( string id )
	{
		for (int i = 0; i < m_endlessEvents.Length; i++) {
			if (m_endlessEvents[i].Id == id) {
				return m_endlessEvents[i];
			}
		}
		return null;
	}

	public override string GetCurrentEventName()
	{
		return m_endlessDef.DisplayName;
	}

	public override string GetCurrentEventId () {
		return m_endlessDef.Id;
	}

	/// <summary>
	/// Sums the integer value of each event's saved rating and multiplies the sum by
	/// VALUE_PER_STAR_ENDLESS.
	/// </summary>
	internal int GetStarsEarned ()
	{
		int stars = 0;
		for (int i = 0; i < m_endlessEvents.Length; i++) {
			stars += (int)m_endlessEvents[i].GetSavedStarRating();
		}
		return stars * VALUE_PER_STAR_ENDLESS;
	}

	private void CountStarsTotal ()
	{
		int stars = 0;
		for (int i = 0; i < m_endlessEvents.Length; i++) {
			stars += VALUE_PER_STAR_ENDLESS;
		}
		m_starsTotal = stars * VALUE_PER_STAR_ENDLESS;
	}

	internal int GetStarsTotal()
	{
		return m_starsTotal;
	}

	/// <summary>
	/// Picks a grid cell index from a random point near one diagonal of a gridWidth by gridWidth
	/// grid.
	/// </summary>
	private struct TimeExtensionPositioner
	{
		public int m_index;

		public TimeExtensionPositioner(int quadrant, int gridWidth)
		{
			// quadrant 0 to 3 gives base angles of 45, 315, 585 and 855 degrees, which are the
			// four diagonals 45, 315, 225 and 135 degrees.
			float baseAngle = quadrant * 270.0f + 45.0f;
			Vector2 spawnAt = ExtensionsFloat.DegreesToVector(UnityEngine.Random.Range(baseAngle - 30.0f, baseAngle + 30.0f));
			// With gridWidth 6, the point sits 1.2 to 2.7 cells from the grid centre at (3, 3).
			spawnAt *= UnityEngine.Random.Range(0.4f, 0.9f) * gridWidth * 0.5f;
			spawnAt.x += 0.5f * gridWidth;
			spawnAt.y += 0.5f * gridWidth;

			// Coordinates are rounded to the nearest cell and flattened as x plus y times width,
			// matching the spawn loops' indexing.
			m_index = ((int)(spawnAt.x + 0.5f)) + ((int)(spawnAt.y + 0.5) * gridWidth);
		}
	}
}
