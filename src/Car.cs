/*
 * Drives a player-controlled 2D car: each physics step reads steering from arrow keys, screen-half
 * touches, a debug override or a menu driver, and passes it to the physics model for the terrain
 * under the car. Tilt sprite, skid colour, sounds and particles are then updated from that state.
 * Terrain comes from trigger contacts gathered during the physics step and resolved by priority,
 * and the active physics model only switches once the same terrain is seen on two consecutive
 * steps. Init must run first: it caches the transform and wheels, then calls UISetCarDefinition,
 * which builds the per-terrain physics models and starts engine sounds. SetupForStart prepares a
 * new run, StartGoing and StopGoing gate input statistics, particles and the turbo sound, and
 * AddScoreMeta and InterpretScoreMeta pack and unpack car and colour digits inside a score.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Car : MonoBehaviour 
{
    /// <summary>
    /// Counts input events per DriveStat slot and accumulates distance travelled, for unlock
    /// conditions and debug output.
    /// </summary>
    public class PlayStats
    {
        private float          m_distance;
        /// <summary>
        /// Starts at TOTAL, so the first LEFT or RIGHT after Clear always counts as a direction
        /// change.
        /// </summary>
        private DriveStat      m_lastDirection = DriveStat.TOTAL;
        /// <summary>
        /// Indexed by DriveStat; UpdateDriveStats also indexes it with a cast DriveStateType, so
        /// COAST, LEFT, RIGHT and TURBO share the first slots with the matching drive states.
        /// </summary>
        public  int[]          m_presses = new int[(int)DriveStat.TOTAL];
        public enum DriveStat { COAST, LEFT, RIGHT, TURBO, DIRECTION_CHANGES, TURNING_TOUCHES, ALL_TOUCHES, TOTAL }
        /// <summary>
        /// Converts accumulated game units by a fixed factor, e.g. 300 units give 2.0.
        /// </summary>
        public float DistanceKM { get { return m_distance * 0.006666667f; } }
        // Constructor
        public PlayStats()
        {
        }
        /// <summary>
        /// Called from SetupForStart so each run's counts and distance begin at zero.
        /// </summary>
        public void Clear()
        {
            m_distance         = 0.0f;
            m_lastDirection    = DriveStat.TOTAL;
            for(int i=0; i<(int)DriveStat.TOTAL; i++)
            {
                m_presses[i] = 0;
            }
        }
        /// <summary>
        /// Only records the step on which the drive state changes, so holding a key counts once.
        /// Example: LEFT, COAST, RIGHT, LEFT gives LEFT 2, COAST 1, RIGHT 1, TURNING_TOUCHES 3,
        /// DIRECTION_CHANGES 3, ALL_TOUCHES 3.
        /// </summary>
        public void UpdateDriveStats( Drive drive )
        {
            // StateChangedTo returns TOTAL when the state is unchanged, which the next check
            // filters out.
            DriveStateType newDriveDirection = drive.StateChangedTo();
            if(newDriveDirection < DriveStateType.TOTAL)
            {
                m_presses[(int)newDriveDirection]++;                    // Record direction changes
                if(newDriveDirection == DriveStateType.LEFT || 
                   newDriveDirection == DriveStateType.RIGHT)
                {
                    m_presses[(int)DriveStat.TURNING_TOUCHES]++;
                    // COAST never updates m_lastDirection, so LEFT, COAST, LEFT counts only one
                    // direction change.
                    if(newDriveDirection != (DriveStateType)m_lastDirection)   // Count direction changes
                    {
                        m_lastDirection = (DriveStat)newDriveDirection;
                        m_presses[(int)DriveStat.DIRECTION_CHANGES]++;
                    }
                }
                // TURBO also counts here, so ALL_TOUCHES includes turbo presses as well as turns.
                if(newDriveDirection != DriveStateType.COAST)
                {
                    m_presses[(int)DriveStat.ALL_TOUCHES]++;
                }
            }
        }
        public void PrintDriveStats()
        {
            for(int i=0; i<(int)DriveStat.TOTAL; i++)
            {
                Debug.Log(string.Format("{0} {1} ", ((DriveStat)i).ToString(), m_presses[i]));
            }
            Debug.Log(string.Format("{0} {1} ", "Distance", m_distance));
        }
        /// <summary>
        /// Every listed condition must pass its comparison against the matching counter; an empty
        /// condition list returns true.
        /// </summary>
        public bool IsConditionTrue( DrivingCondition condition )
        {
            foreach(var cond in condition.m_conditions)
            {
                if(!m_presses[(int)cond.m_inputType].Comparison(cond.m_count, cond.m_comparison))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Takes raw game units; FixedUpdate feeds it the per-step position delta only while in
        /// play.
        /// </summary>
        public void AddDistance( float gameUnits)
        {
            m_distance += gameUnits;
        }
    }
    /// <summary>
    /// Keeps the current and previous drive state so callers can detect the step a state starts,
    /// stops or changes.
    /// </summary>
    public class Drive
    {
        protected DriveStateType m_driveState     = DriveStateType.COAST;
        protected DriveStateType m_driveStatePrev = DriveStateType.COAST;
        // Accessors
        public DriveStateType DriveState        { get { return m_driveState; } }
        public DriveStateType DriveStatePrev    { get { return m_driveStatePrev; } }
        // Constructor
        public Drive()
        {
        }
        /// <summary>
        /// True only on the single step the state is entered; later steps have the previous state
        /// equal to it.
        /// </summary>
        public bool StateStarted( DriveStateType state )
        {
            return m_driveState == state && m_driveStatePrev != state;
        }
        public bool StateStopped( DriveStateType state )
        {
            return m_driveState != state && m_driveStatePrev == state;
        }
        /// <summary>
        /// Returns TOTAL as a "no change" marker when the state is the same as last step.
        /// </summary>
        public DriveStateType StateChangedTo()
        {
            return (m_driveState != m_driveStatePrev) ? m_driveState : DriveStateType.TOTAL;
        }
        /// <summary>
        /// Setting both fields to COAST means no start, stop or change is reported on the next
        /// read.
        /// </summary>
        public void Reset()
        {
            m_driveState = m_driveStatePrev = DriveStateType.COAST;
        }

        /// <summary>
        /// Priority is the debug override, then the supplied override input, then keyboard and
        /// touch, where any touch replaces the keyboard result.
        /// </summary>
        public virtual void UpdateDriveState( DriveStateType? overrideInput=null)
        {
            // The current state must be shifted into the previous slot before recomputing, or the
            // edge checks would compare a state with itself.
            m_driveStatePrev = m_driveState;
            m_driveState = DriveStateType.COAST;
            if(DriftGame.Instance.Debug != null && DriftGame.Instance.Debug.m_driveOverride != DriveStateType.TOTAL)
            {
                m_driveState = DriftGame.Instance.Debug.m_driveOverride;
            }
            else if(overrideInput.HasValue)
            {
                m_driveState = overrideInput.Value;
                // Returning here skips keyboard and touch input entirely, so a menu-driven car
                // ignores the player.
                return;
            }
            else
            {
                m_driveState = DriveStateType.COAST;
                // Holding both arrows together gives TURBO; either one alone steers.
                if(Input.GetKey( KeyCode.LeftArrow))
                {
                    if(Input.GetKey( KeyCode.RightArrow))
                    {
                        m_driveState = DriveStateType.TURBO;
                    }
                    else
                    {
                        m_driveState = DriveStateType.LEFT;
                    }
                }
                else if(Input.GetKey( KeyCode.RightArrow))
                {
                    m_driveState = DriveStateType.RIGHT;
                }

                // A touch exactly on the vertical centre line counts as neither side. Touches on
                // both halves give TURBO, matching the both-arrows rule.
                bool bTouchLeft  = false, bTouchRight = false;
                for(int i=0; i<Input.touchCount; i++)
                {
                    if(Input.GetTouch(i).position.x < Screen.width * 0.5f)
                    {
                        bTouchLeft = true;
                    }
                    else if(Input.GetTouch(i).position.x > Screen.width * 0.5f)
                    {
                        bTouchRight = true;
                    }
                }
                if(bTouchLeft && bTouchRight) {
                    m_driveState = DriveStateType.TURBO;
                }
                else if(bTouchLeft) {
                    m_driveState = DriveStateType.LEFT;
                }
                else if(bTouchRight) {
                    m_driveState = DriveStateType.RIGHT;
                }

                if(DriftGame.Instance.Debug != null && DriftGame.Instance.Debug.m_driveOverride != DriveStateType.TOTAL)
                {
                    m_driveState = DriftGame.Instance.Debug.m_driveOverride;
                }
            }
        }
    }
    /// <summary>
    /// Owns the looping turbo, coast, skid and terrain sound variations, starting them lazily and
    /// adjusting volume and pitch each physics step.
    /// </summary>
    [System.Serializable]
    public class CarSoundHandles
    {
        /// <summary>
        /// Maps slip magnitude to skid volume through Normalise.
        /// </summary>
        [SerializeField] private RangeNormaliser m_skidSoundMagRange;
        [SerializeField] private RangeNormaliser m_coastSoundVolumeMap;
        [SerializeField] private RangeNormaliser m_coastSoundPitchMap;
        /// <summary>
        /// Turbo volume change per second; at the default 0.1 it takes ten seconds to ramp from
        /// silent to full.
        /// </summary>
        [SerializeField] private float m_turboVolSpeed = 0.1f;
        private float m_turboVol;
        private SoundGroupVariation m_turbo;
        private SoundGroupVariation m_coast;
        private SoundGroupVariation m_skid;
        private SoundGroupVariation m_terrain;
        /// <summary>
        /// The terrain whose loops are playing; UpdateSounds reads its speed mappings, and
        /// SetTerrainSounds compares against it to avoid restarting loops.
        /// </summary>
        private TerrainSkidProps    m_lastTerrain = null;
        private CarDefinition m_car;
        // Constructor
        public CarSoundHandles() 
        {
        }
        /// <summary>
        /// Stops and drops each playing handle and zeroes the turbo ramp; clearing m_lastTerrain
        /// forces SetTerrainSounds to restart terrain loops next time.
        /// </summary>
        public void StopAllSounds()
        {
            if(m_turbo != null) { m_turbo.Stop(); m_turbo = null; }
            if(m_coast != null) { m_coast.Stop(); m_coast = null; }
            if(m_skid  != null) { m_skid.Stop();  m_skid  = null; }
            if(m_terrain != null) { m_terrain.Stop(); m_terrain = null; }
            m_turboVol = 0;
            m_lastTerrain = null;
        }
        /// <summary>
        /// Only records the car; the coast and turbo loops start on later UpdateSounds calls and
        /// the terrain loops on the next SetTerrainSounds.
        /// </summary>
        public void StartSounds( CarDefinition car )
        {
            StopAllSounds();
            m_car = car;
        }
        /// <summary>
        /// Called once per physics step with the current drive state (COAST when the car is not
        /// going), slip magnitude and speed.
        /// </summary>
        public void UpdateSounds( DriveStateType drive, float skidAmount, float speed )
        {
            // --- Skid Sound ---
            if(m_skid)
            {
                m_skid.AdjustVolume(m_skidSoundMagRange.Normalise(skidAmount));
            }

            // --- Turbo Sound ---
            if(drive == DriveStateType.TURBO)
            {
                if(m_turbo == null)
                {
                    PlaySoundResult res = MasterAudio.PlaySound(m_car.m_soundTurbo);
                    if(res != null && res.SoundPlayed)
                        m_turbo = res.ActingVariation;
                }
                // Example: with speed 0.1 and a 0.02 s step the volume rises by 0.002 per step
                // while turbo is held and falls by the same amount after release, clamped to 0..1.
                m_turboVol = (m_turboVol + Time.deltaTime * m_turboVolSpeed).ClampToCeiling(1.0f);
            }
            else
            {
                m_turboVol = (m_turboVol - Time.deltaTime * m_turboVolSpeed).ClampToFloor(0.0f);
            }

            // --- Coast Sound ---
            if(m_coast == null)
            {
                // Retried every call until MasterAudio reports the sound played, so a failed start
                // is attempted again next step.
                PlaySoundResult res = MasterAudio.PlaySound(m_car.m_soundCoast);
                if(res != null && res.SoundPlayed)
                    m_coast = res.ActingVariation;
            }
            if(m_coast)
            {
                m_coast.AdjustVolume(m_coastSoundVolumeMap.GetOutput(speed));
                m_coast.VarAudio.pitch = m_coastSoundPitchMap.GetOutput(speed);
            }

            // --- Turbo Drive ---
            if(m_turbo)
            {
                // The turbo loop is stopped only after its volume has faded to zero, so the
                // release fades out instead of cutting off.
                if(m_turboVol <= 0)
                {
                    m_turbo.Stop();
                    m_turbo = null;
                }
                else
                {
                    m_turbo.AdjustVolume(m_turboVol);
                }
            }

            // --- Terrain Drive ---
            if(m_terrain)
            {
                // Below 0.01 speed the terrain loop is silenced instead of using the mapping.
                // m_terrain is only set together with m_lastTerrain, so the mappings exist here.
                float newVolume = speed <= 0.01f ? 0.0f : m_lastTerrain.m_loopSpeedVolumeMapping.GetOutput(speed);
                m_terrain.AdjustVolume(newVolume);
                m_terrain.VarAudio.pitch = m_lastTerrain.m_loopSpeedPitchMapping.GetOutput(speed);
            }
        }
        /// <summary>
        /// Called every physics step from UpdateTerrain; loops restart only when a different
        /// terrain props object is passed.
        /// </summary>
        public void SetTerrainSounds( TerrainSkidProps terrain )
        {
            if(terrain != m_lastTerrain)
            {
                // Skid
                if(m_skid != null)
                {
                    m_skid.Stop();
                }
                PlaySoundResult res = MasterAudio.PlaySound(terrain.m_soundLoopSkid);
                if(res != null && res.SoundPlayed)
                    m_skid = res.ActingVariation;
                // Terrain
                if(m_terrain != null)
                {
                    m_terrain.Stop();
                }
                res = MasterAudio.PlaySound(terrain.m_soundLoop);
                if(res != null && res.SoundPlayed)
                    m_terrain = res.ActingVariation;

                // Stored even if a sound failed to start, so a failed loop is not retried until
                // the terrain changes.
                m_lastTerrain = terrain;
            }
        }
    }
    /// <summary>
    /// Each meta field takes one decimal digit, so car and colour indices above 9 wrap.
    /// </summary>
    const int META_DIGITS_CAR_VARIATION = 10;
    const int META_DIGITS_CAR = 10;
    
    /// <summary>
    /// Value the stuck timer is reset to when leaving a hard collider.
    /// </summary>
    [SerializeField] private float            m_stuckTime = 0.2f;
    [SerializeField] private DriftCarParticles[] m_carParticles;
    private ParticleSystem              m_turboParticles;
    private DriftCarPhysicsBase[]       m_physicsModels;
    /// <summary>
    /// Index into m_physicsModels used after InitPhysics; clamped there to a valid terrain index.
    /// </summary>
    [SerializeField] private int              m_startingPhysics;
    private CarWheel[]                  m_wheels;
    [SerializeField] private SpriteRenderer    m_spriteRender;
    [SerializeField] private float             m_checkpointCloseRadius = 3;

    private Texture2D                   m_selectedCarImage;
    private DriftCarPhysicsBase         m_currentPhysics;
    private bool  m_isCarGoing;
    private bool  m_stuck;
    private float m_stuckTimer;
    private float m_lastSpeed;

    private Drive       m_playerInput    = new Drive();
    private PlayStats   m_carStats       = new PlayStats();

    private Rigidbody2D m_rigidbody2D;
    [SerializeField] private CameraNudgeParams m_cameraBumpHard;
    [SoundGroupAttribute, SerializeField] private string m_soundHitHard;
    private float       m_normalParticleSpeed;
    private TerrainType m_currentTerrainType;
    /// <summary>
    /// Per-step buffer filled by OnTriggerStay2D and emptied by SelectTerrainFromDetected.
    /// </summary>
    private TerrainType[] m_collidedTerrainType = new TerrainType[10];
    private int         m_collidedTerrainTypeCount = 0;
    /// <summary>
    /// Terrain chosen from this step's contacts; compared with m_detectedTerrainTypePrev so a
    /// switch needs two agreeing steps.
    /// </summary>
    private TerrainType m_detectedTerrainType = TerrainType.ROAD;
    private TerrainType m_detectedTerrainTypePrev;
    private Transform   m_transform;
    private CarDefinition m_carDefinition;
    private CarMenuDriver m_menuDriver;

    /// <summary>
    /// Buffer for OverlapCircleNonAlloc; at most five colliders are examined per query.
    /// </summary>
    private Collider2D[]  m_checkpointProximityColliders = new Collider2D[5];

    [SerializeField] private TerrainSkidProps[]   m_skidProps;
    private Color       m_skidColour = Color.black;
    [SerializeField] private SpriteRenderer       m_shadowRenderer;

    /// <summary>
    /// One blend weight per skid props entry; the current terrain's weight is 1 minus the sum of
    /// the others.
    /// </summary>
    private float[]     m_skidColourFadeValues;
    [SerializeField] private float m_carVolumeNormal = 1.0f;
    [SerializeField] private float m_carVolumeBackground = 0.2f;

    /// <summary>
    /// Tilt change applied per physics step; the targets and thresholds below are in the same
    /// units.
    /// </summary>
    [SerializeField] private float m_tiltSpeed = 1.0f;
    public float m_tiltLateralForceApplied = 0.5f;
    public float m_tiltThresh1 = 4.0f;
    public float m_tiltThresh2 = 7.0f;
    public float m_tiltTarg1   = 5.0f;
    public float m_tiltTarg2   = 9.0f;
    private float m_tilt;
    private float m_tiltTarget;

    /// <summary>
    /// Position at the end of the previous physics step, used to measure distance travelled.
    /// </summary>
    private Vector3 m_posPrev = Vector3.zero;
    [SerializeField] private CarSoundHandles m_sounds;
    private bool    m_visible;

    public Drive    Driver          { get { return m_playerInput; } }
    public PlayStats Stats          { get { return m_carStats; } }
    public CarDefinition CarDefinition { get { return m_carDefinition; } }
    public Texture GetCarMenuImage()
    {
        return m_selectedCarImage;
    }

    public float GetSlipMag()
    {
        return m_currentPhysics.GetSlipMag();
    }

    /// <summary>
    /// Called when the object is initialized. The object may be inactive at this point.
    /// </summary>
    void Awake()
    {
        // Only the rigidbody is cached here; everything else waits for Init.
        m_rigidbody2D = rigidbody2D;
    }

    /// <summary>
    /// Must run before FixedUpdate and the public queries, since it sets m_transform and m_wheels
    /// and builds the physics models.
    /// </summary>
    public void Init( )
    {
        m_menuDriver    = GetComponent<CarMenuDriver>();
        m_transform     = transform;

        m_wheels        = gameObject.GetComponentsInChildren<CarWheel>();
        for( int i=0; i<m_wheels.Length; i++ )
        { 
            m_wheels[i].Init(this);
        }

        int carIndex=0, colourIndex=0;
        // The saved car and colour indices drive which definition is loaded.
        GameSave.LoadCarSelection( ref carIndex, ref colourIndex );
        CarDefinition carDef = DriftGame.Instance.ItemManager.GetCarDefinition(carIndex);
        carDef.UISetSelectedColour(colourIndex);
        // Sized before UISetCarDefinition, which leads to code that indexes it.
        m_skidColourFadeValues = new float[m_skidProps.Length];
        m_tilt = 0;

        UISetCarDefinition(carDef);
    }

    /// <summary>
    /// Saves the selection, swaps sprites and assets, rebuilds physics for the new car, and
    /// restarts engine effects with the car stopped.
    /// </summary>
    public void UISetCarDefinition( CarDefinition carDef )
    {
        m_carDefinition         = carDef;
        GameSave.SaveCarSelection(carDef.Index, carDef.GetSelectedColour());
        m_spriteRender.sprite   = carDef.GetSelectedSprite();
        // Assets are compared by name so reselecting the same car keeps the loaded texture; the
        // old one is unloaded before loading its replacement.
        if(m_selectedCarImage == null || m_selectedCarImage.name != m_carDefinition.GetSelectedUISpriteResource())
        {
            if(m_selectedCarImage != null)
            {
                Resources.UnloadAsset(m_selectedCarImage);
            }
            m_selectedCarImage      = Resources.Load<Texture2D>(m_carDefinition.GetSelectedUISpriteResource());
        } 
        if(carDef.m_turboParticle != null)
        {
            // The turbo particle system is recreated only when the prefab name differs, and the
            // old instance is destroyed first.
            if(m_turboParticles == null || carDef.m_turboParticle.name != m_turboParticles.name)
            {
                if(m_turboParticles != null)
                    Destroy(m_turboParticles.gameObject);
                m_turboParticles        = Instantiate(carDef.m_turboParticle) as ParticleSystem;
                m_turboParticles.name   = carDef.m_turboParticle.name;
                m_turboParticles.transform.parent                 = m_transform;
                m_turboParticles.transform.localRotation          = Quaternion.identity;
                m_turboParticles.transform.localPosition          = Vector3.zero;
                m_turboParticles.Play(true);
                // The system keeps playing with emission off; UpdateParticles toggles emission
                // when turbo is active.
                m_turboParticles.EnableEmission(false);
            }
        }
        m_shadowRenderer.sprite = m_carDefinition.ShadowSprite;

        InitPhysics();
        m_isCarGoing = false;
        StopAllParticles(TerrainType.TOTAL);
        m_stuck = false;
        StartEngineEffects();
    }

    /// <summary>
    /// Example: leaderboard index 3 and colour 7 give 3 * 10 + 7 = 37.
    /// </summary>
    private int GetCarSelectionMeta()
    {
        int meta = 0;
        meta += (m_carDefinition.LeaderboardMetaIndex % META_DIGITS_CAR_VARIATION) * META_DIGITS_CAR_VARIATION;
        meta += (m_carDefinition.GetSelectedColour() % META_DIGITS_CAR_VARIATION);
        return meta;
    }

    /// <summary>
    /// Returns 100, the factor that leaves two free decimal digits below the score.
    /// </summary>
    private int GetCarSelectionMetaNumDigits()
    {
        return META_DIGITS_CAR_VARIATION * META_DIGITS_CAR;
    }

    /// <summary>
    /// Reverses AddScoreMeta by peeling one decimal digit at a time: 123437 gives colour 7, car 3
    /// and score 1234.
    /// </summary>
    public static void InterpretScoreMeta( int scoreAndMeta, out int scoreOut, out int carLeaderboardIndex, out int carColourIndex )
    {
        carColourIndex           = scoreAndMeta % META_DIGITS_CAR_VARIATION; 
        scoreAndMeta            /= META_DIGITS_CAR_VARIATION;
        carLeaderboardIndex      = scoreAndMeta % META_DIGITS_CAR_VARIATION;
        scoreAndMeta            /= META_DIGITS_CAR_VARIATION;
        scoreOut                 = scoreAndMeta;
    }

    /// <summary>
    /// Example: score 1234 with meta 37 gives 1234 * 100 + 37 = 123437. The score must be below
    /// int.MaxValue / 100 for the product to fit in an int.
    /// </summary>
    public int AddScoreMeta( int score )
    {
        int scoreWithMeta = (score * GetCarSelectionMetaNumDigits());
        scoreWithMeta += GetCarSelectionMeta();
        return scoreWithMeta;
    }

    /// <summary>
    /// Turning menu mode on also starts the car so the menu driver's input moves it.
    /// </summary>
    public void SetMenuMode(bool active)
    {
        if(m_menuDriver != null)
        {
            m_menuDriver.SetActive(active);
            if(m_menuDriver.IsActive())
            {
                StartGoing();
            }
        }
    }
    public bool IsMenuMode
    {
        get { return m_menuDriver != null && m_menuDriver.IsActive(); }
    }

    // --- Accessors ---
    public Vector3  Position        { get { return m_transform.localPosition; } }
    public  bool    IsCarGoing()    { return m_isCarGoing; }
    public Vector3  ForwardVector   { get { return m_transform.up; } }
    public Vector3  LeftVector      { get { return -m_transform.right; } }
    public Vector3  RightVector     { get { return  m_transform.right; } }


    // --- Init ---
    private void InitPhysics()
    {
        // Previous models are destroyed immediately so only the new car's models remain.
        if(m_physicsModels != null)
        {
            for(int i=0; i<m_physicsModels.Length; i++)
            {
                if(m_physicsModels[i] != null)
                    DestroyImmediate(m_physicsModels[i].gameObject); 
            }
        }
        // One slot per terrain type; a missing prefab leaves that slot null and logs it.
        m_physicsModels = new DriftCarPhysicsBase[(int)TerrainType.TOTAL];
        for(int i=0; i<(int)TerrainType.TOTAL; i++)
        {
            DriftCarPhysicsBase physicsPrefab = m_carDefinition.GetPhysicsPrefab( (TerrainType)i );
            if(physicsPrefab != null)
            {
                m_physicsModels[i] = Instantiate(physicsPrefab) as DriftCarPhysicsBase;
                m_physicsModels[i].Init( this );
            }
            else
            {
                DebugLog.LogMissingReference("Car:InitPhysics",((TerrainType)i).ToString());
            }

        }
        // Clamped so an inspector value outside the array cannot index past it.
        m_startingPhysics   = Mathf.Clamp(m_startingPhysics, 0, m_physicsModels.Length-1);
        m_currentPhysics    = m_physicsModels[m_startingPhysics];
    }

    public void StartGoing()
    {
        if(!m_isCarGoing)
        {
            m_isCarGoing = true;
        }
    }

    /// <summary>
    /// The coast loop is stopped by sound name here, separately from the CarSoundHandles handle.
    /// </summary>
    public void StopGoing()
    {
        if(m_isCarGoing)
        {
            m_isCarGoing = false;
            MasterAudio.StopAllOfSound(m_carDefinition.m_soundCoast);
        }
    }
    /// <summary>
    /// Plays the one-shot start sound, then clears and re-arms the looping sounds.
    /// </summary>
    private void StartEngineEffects()
    {  
        MasterAudio.PlaySound(m_carDefinition.m_soundStart);
        m_sounds.StartSounds(m_carDefinition);
    }

    private void Update()
    {
        // Full volume only during unpaused play, countdown or test drive; otherwise the car bus
        // drops to the background level. The bus is written only when the value differs.
        float newVol = (!DriftGame.Instance.Paused && (DriftGame.Instance.IsTestDriving || DriftGame.Instance.InPlay || DriftGame.Instance.IsCountingDown)) ? m_carVolumeNormal : m_carVolumeBackground;
        var groupBus = MasterAudio.GrabBusByName("Car");
        if (groupBus != null && groupBus.volume != newVol)
        {
            MasterAudio.SetBusVolumeByName("Car", newVol);
        }
    }
    // ---  UPDATE  ---
    private void FixedUpdate()
    {
        // Hidden cars skip all physics, input, sound and terrain updates.
        if(!m_visible) return;

        // Speed is sampled before the physics model updates, so it reflects the previous step.
        m_lastSpeed = m_rigidbody2D.velocity.magnitude;
        m_currentPhysics.UpdateRigidBody();

        if(DriftGame.Instance.InPlay)
        {
            // Distance counts only in play, but m_posPrev is updated every step so no jump is
            // added when play starts.
            m_carStats.AddDistance((m_transform.localPosition - m_posPrev).magnitude);
        }
        m_posPrev = m_transform.localPosition;

        // Player movement input
        if(m_menuDriver != null && m_menuDriver.IsActive())
        {
            m_playerInput.UpdateDriveState( m_menuDriver.GetDriveInput() );
        }
        else
        {
            m_playerInput.UpdateDriveState();
            if(m_isCarGoing)
            {
                m_carStats.UpdateDriveStats(m_playerInput);
            }
        }

        // Update stuck state
        if(m_isCarGoing)
        {
            // While stuck, the timer counts down from m_stuckTime; at -0.5 stuck clears, e.g. 0.2
            // s plus 0.5 s. OnCollisionStay2D sets it again on the next step if the contact
            // continues.
            if(m_stuck)
            {
                m_stuckTimer -= Time.deltaTime;
                if(m_stuckTimer <= -0.5f)
                {
                    m_stuck = false;
                    m_stuckTimer = m_stuckTime;
                }
            }
        }
        else
        {
            // A stopped car below 0.1 speed is held at rest, which also lets IsStopped return
            // true.
            StopAllParticles(TerrainType.TOTAL);
            if(m_lastSpeed < 0.1f){
                m_rigidbody2D.velocity = Vector2.zero;
                m_rigidbody2D.angularVelocity = 0;
            }
        }

        // Update things dependent on movement
        UpdateSkidFade();
        m_currentPhysics.UpdateMovement(  );
        UpdateSpriteTilt();
        UpdateSound();
        UpdateParticles();
        UpdateTerrain();
    }
    /// <summary>
    /// Steering pushes the target to full tilt each step. Reaching full tilt sets a rebound target
    /// of m_tiltTarg1 on the opposite side, and reaching that sets the target to 0, giving a
    /// swing-back motion once steering stops.
    /// </summary>
    private void UpdateSpriteTilt()
    {
        if(IsCarGoing())
        {
            if(Driver.DriveState == DriveStateType.LEFT)
            {
                m_tiltTarget = m_tiltTarg2;
            }
            else if(Driver.DriveState == DriveStateType.RIGHT)
            {
                m_tiltTarget = -m_tiltTarg2;
            }
        }

        // Moves a fixed m_tiltSpeed per step toward the target, not proportionally.
        if(m_tilt != m_tiltTarget)
        {
            m_tilt += m_tiltSpeed * (m_tiltTarget - m_tilt).Sign();
        }
        m_tilt = m_tilt.Clamp(-m_tiltTarg2, m_tiltTarg2);
        // Snaps to the target when reached or overshot, then picks the next target.
        if(m_tilt == m_tiltTarget || (m_tiltTarget - m_tilt).Sign() != m_tiltTarget.Sign())
        {
            m_tilt = m_tiltTarget;
            if(Mathf.Abs(m_tiltTarget) == m_tiltTarg2)
            {
                m_tiltTarget = (m_tiltTarg1 * -m_tiltTarget.Sign());
            }
            else
            {
                m_tiltTarget = 0;
            }
        }
        // With the defaults: tilt at or below -7 uses sprite 0, down to -4 sprite 1, between -4
        // and 4 sprite 2, from 4 sprite 3 and from 7 sprite 4; e.g. tilt 5 picks sprite 3.
        if(m_tilt <= -m_tiltThresh1)
        {
            if(m_tilt <= -m_tiltThresh2)
            {
                m_spriteRender.sprite = m_carDefinition.GetTiltSprite(0);
            }
            else
            {
                m_spriteRender.sprite = m_carDefinition.GetTiltSprite(1);
            }
        }
        else if(m_tilt >= m_tiltThresh1)
        {
            if(m_tilt >= m_tiltThresh2)
            {
                m_spriteRender.sprite = m_carDefinition.GetTiltSprite(4);
            }
            else
            {
                m_spriteRender.sprite = m_carDefinition.GetTiltSprite(3);
            }
        }
        else
        {
            m_spriteRender.sprite = m_carDefinition.GetTiltSprite(2);
        }
    }

    /// <summary>
    /// With all weights zero, the next UpdateSkidFade gives the current terrain weight 1, so skids
    /// start in its colour only.
    /// </summary>
    private void ResetSkidFade()
    {
        for(int i=0; i<m_skidProps.Length; i++)
        {
            m_skidColourFadeValues[i] = 0;
        }
        m_skidColour = m_skidProps[(int)m_currentTerrainType].m_drawCol;
    }

    /// <summary>
    /// Blends skid colour after a terrain change. Example: leaving terrain A at weight 1 with
    /// fadeTime 0.5 and a 0.02 s step, A drops to 0.96 and the new terrain gets 0.04, so colour =
    /// 0.96 * A + 0.04 * new.
    /// </summary>
    private void UpdateSkidFade()
    {
        float colourFadeMag = 0;
        Color ourColWhenFullMag = m_skidProps[(int)m_currentTerrainType].m_drawCol;
        Vector4 finalColFromOlderSkids = Vector4.zero;
        for(int i=0; i<m_skidProps.Length; i++)
        {
            if(i == (int)m_currentTerrainType)
                continue;

            // Sort out the skid fade
            if(m_skidProps[i].m_fadeTime > 0.001f)
            {
                // A fade time near zero drops the old colour at once instead of dividing by a tiny
                // number.
                m_skidColourFadeValues[i] -= (Time.deltaTime / m_skidProps[i].m_fadeTime);
            }
            else
            {
                m_skidColourFadeValues[i] = 0;
            }
            m_skidColourFadeValues[i] = m_skidColourFadeValues[i].ClampToFloor(0);
            // Apply this colour
            finalColFromOlderSkids += (Vector4)(m_skidProps[i].m_drawCol * m_skidColourFadeValues[i]);
            colourFadeMag += m_skidColourFadeValues[i];
        }
        
        // Calculate amount of current skid is applied and add
        float currentSkidTypeMag = 1.0f - colourFadeMag;
        currentSkidTypeMag    = currentSkidTypeMag.ClampToFloor(0);
        m_skidColourFadeValues[(int)m_currentTerrainType] = currentSkidTypeMag;
        Vector4 thisSkidCol = (Vector4)(ourColWhenFullMag * currentSkidTypeMag);
        m_skidColour        = (Color)(thisSkidCol + finalColFromOlderSkids);
    }
    /// <summary>
    /// Alpha is interpolated by skid degree between the blended alpha and that alpha times the
    /// terrain's m_alphaFullSkid.
    /// </summary>
    public Color32 GetSkidColor()
    {
        TerrainSkidProps handle   = m_skidProps[(int)m_currentTerrainType];
        float degree              = GetSkidDegree();
        Color skidColour          = m_skidColour;
        float skidColourA = skidColour.a;
        skidColourA      = ExtensionsFloat.Lerp(skidColourA, m_skidColour.a * handle.m_alphaFullSkid, degree );
        skidColourA.ClampToCeiling(1.0f);
        skidColour.a      = skidColourA;
        return skidColour;
    }

    // Gets how close to perpendicular (90 degrees) the wheel sets
    // 1 == perpendicular, 0 = anything else
    private float GetSkidDegree()
    {
        float averageAngle, angleDiff;
        m_currentPhysics.GetWheelAngleDiff( out averageAngle, out angleDiff );
        // Depends only on the average wheel angle and falls off linearly: 90 gives 1, 45 or 135
        // gives 0.5, 0 or 180 gives 0.
        return (1.0f - ((90.0f - Mathf.Abs(averageAngle)).Abs() / 90.0f));
    }
    internal float GetSkidWidth()
    {
        TerrainSkidProps handle   = m_skidProps[(int)m_currentTerrainType];
        float degree              = GetSkidDegree();
        // Linear between the normal and full-skid multipliers, e.g. 1 and 2 at degree 0.5 give
        // 1.5.
        return handle.m_widthMultNormal + (degree * (handle.m_widthMultFullSkid - handle.m_widthMultNormal));
    }

    private void UpdateSound()
    {
        // A car that is not going reports COAST, so the turbo sound fades out even if turbo is
        // held.
        m_sounds.UpdateSounds( m_isCarGoing ? m_playerInput.DriveState : DriveStateType.COAST, m_currentPhysics.GetSlipMag(), m_lastSpeed );
    }
    private void UpdateParticles()
    {
        // Every terrain's particles stop except the current terrain's, whose rate is then set from
        // the drive state.
        StopAllParticles( m_currentTerrainType );

        if( m_isCarGoing )
        {
            switch(Driver.DriveState)
            {
                case DriveStateType.COAST: m_carParticles[(int)m_currentTerrainType].SetParticleSpeed((int)ParticleType.IDLE); break;
                case DriveStateType.LEFT:
                case DriveStateType.RIGHT: m_carParticles[(int)m_currentTerrainType].SetParticleSpeed((int)ParticleType.NORMAL); break;
                case DriveStateType.TURBO: m_carParticles[(int)m_currentTerrainType].SetParticleSpeed((int)ParticleType.TURBO); break;
                default: break;
            }
        }
        
        if(m_turboParticles != null)
        {
            // Emission is changed only when it differs from the wanted state.
            bool particleOn = m_isCarGoing && Driver.DriveState == DriveStateType.TURBO;
            if(particleOn != m_turboParticles.enableEmission)
            {
                m_turboParticles.EnableEmission(particleOn);
            }
        }
    }

    private void OnDrawGizmos()
    {
        if(m_currentPhysics)
        {
            m_currentPhysics.DrawGizmos();
        }
    }
    public void ClearTracks()
    {
        for(int i=0; i<m_wheels.Length; i++)
        {
            m_wheels[i].ClearTracks();
        }
    }

    /// <summary>
    /// Order matters: the terrain must be set before ResetSkidFade reads it, and stats are cleared
    /// before engine effects restart.
    /// </summary>
    public void SetupForStart( Vector3 pos, float angle )
    {
        StopGoing();
        m_tilt = m_tiltTarget = 0;
        for(int i=0; i<m_wheels.Length; i++)
        {
            m_wheels[i].TerminateTracks();
        }
        m_rigidbody2D.angularVelocity = 0;
        m_rigidbody2D.velocity        = Vector2.zero;
        m_transform.localRotation     = Quaternion.AngleAxis(angle, Vector3.forward);
        m_transform.position          = pos;
        m_posPrev                     = pos;
        
        if(m_menuDriver != null)
        {
            m_menuDriver.SetActive(false);
        }
        Driver.Reset();

        // Previous and current detections are seeded with the default terrain so the first steps
        // do not trigger a terrain switch.
        m_currentTerrainType = m_detectedTerrainTypePrev = m_detectedTerrainType     = DriftGame.Instance.MapControl.CurrentArea.DefaultTerrain;
        m_currentPhysics                                 = m_physicsModels[(int)m_currentTerrainType];
        ResetSkidFade();
        m_carStats.Clear();

        StartEngineEffects();
    }

    // --- COLLISIONS ---
    private void OnTriggerStay2D( Collider2D col )
    {
        // Holds at most nine entries per step; further contacts are dropped until
        // SelectTerrainFromDetected empties the buffer.
        if(m_collidedTerrainTypeCount < m_collidedTerrainType.Length-1)
        {
            m_collidedTerrainType[m_collidedTerrainTypeCount++] = GameDefines.GetTerrainType(col);
        }
    }
    /// <summary>
    /// Runs once per physics step, after the previous step's trigger contacts have been collected.
    /// </summary>
    private void UpdateTerrain()
    {
        m_detectedTerrainType = SelectTerrainFromDetected();
        // Are we changing physics?
        if(m_detectedTerrainType < TerrainType.TOTAL 
           && m_detectedTerrainType == m_detectedTerrainTypePrev
           && m_detectedTerrainType != m_currentTerrainType)
        {
            // Entering or leaving road kicks the tilt to m_tiltTarg1, randomly signed if the car
            // was already tilting.
            if(m_currentTerrainType == TerrainType.ROAD || m_detectedTerrainType == TerrainType.ROAD)
            {
                if(m_tiltTarget != 0.0f)
                {
                    m_tiltTarget = (Random.Range(0.0f, 1.0f) < 0.5f) ? m_tiltTarg1 : -m_tiltTarg1;
                }
                else
                {
                    m_tiltTarget = (m_tiltTarg1 * -m_tiltTarget.Sign());
                }
            }

            // Exit effects use the old terrain's props, then the physics model switches and entry
            // effects use the new terrain's props.
            SoundManager.PlaySound( m_skidProps[(int)m_currentTerrainType].m_soundExit );
            if(!string.IsNullOrEmpty(m_skidProps[(int)m_currentTerrainType].m_particleExit))
            {
                Singleton<EntityManager>.Instance.SpawnParticle(m_skidProps[(int)m_currentTerrainType].m_particleExit, m_transform.localPosition, m_transform.localRotation);
            }
            m_currentTerrainType = m_detectedTerrainType;
            m_currentPhysics = m_physicsModels[(int)m_currentTerrainType];
            SoundManager.PlaySound( m_skidProps[(int)m_currentTerrainType].m_soundEntry );
            if(!string.IsNullOrEmpty(m_skidProps[(int)m_currentTerrainType].m_particleEntry))
            {
                Singleton<EntityManager>.Instance.SpawnParticle(m_skidProps[(int)m_currentTerrainType].m_particleEntry, m_transform.localPosition, m_transform.localRotation);
            }
        }
        m_sounds.SetTerrainSounds(m_skidProps[(int)m_currentTerrainType]);
        // Prepare for next frame
        m_detectedTerrainTypePrev = m_detectedTerrainType;
        // Reset to the default so a step with no contacts reads as the area default terrain.
        m_detectedTerrainType     = DriftGame.Instance.MapControl.CurrentArea.DefaultTerrain;
    }
    /// <summary>
    /// Highest priority wins and ties keep the first contact seen; with no contacts the area
    /// default is returned. The buffer is emptied here.
    /// </summary>
    private TerrainType SelectTerrainFromDetected()
    {
        TerrainType terrain = DriftGame.Instance.MapControl.CurrentArea.DefaultTerrain;
        int highestPriority = -1;
        for(int i=0; i<m_collidedTerrainTypeCount; i++)
        {
            int priority = GameDefines.GetTerrainPriority( m_collidedTerrainType[i] );
            if(priority > highestPriority)
            {
                highestPriority = priority;
                terrain         = m_collidedTerrainType[i];
            }
        }
        m_collidedTerrainTypeCount = 0;
        return terrain;
    }

    /// <summary>
    /// Passing TOTAL matches no index, so every particle set stops.
    /// </summary>
    private void StopAllParticles(TerrainType exception = TerrainType.TOTAL)
    {
        for(int i=0; i<m_carParticles.Length; i++)
        {
            if(i != (int)exception)
                m_carParticles[i].StopParticles();
        }
    }

    public bool IsStopped()
    {
        // Exact zero holds when FixedUpdate forced the velocity to zero while the car was stopped.
        return m_rigidbody2D.velocity.magnitude == 0.0f;
    }
    public bool IsStuck()
    {
        return m_stuck;
    }
    private void OnCollisionStay2D( Collision2D col )
    {
        // Stuck is reasserted on every step of contact with a HARD-tagged collider.
        if(col.gameObject.tag == GameDefines.GetTerrainString(TerrainType.HARD) )
        {
            m_stuck = true;
        }
    }
    private void OnCollisionExit2D( Collision2D col )
    {
        if(col.gameObject.tag == GameDefines.GetTerrainString(TerrainType.HARD))
        {
            // Leaving a hard collider clears stuck and rearms the countdown.
            m_stuck = false;
            m_stuckTimer = m_stuckTime;
        }
    }

    private void OnCollisionEnter2D( Collision2D col )
    {
        // Camera nudge and impact sound need speed above 2 from the previous step and no active
        // menu driver.
        if(col.gameObject.tag == GameDefines.GetTerrainString(TerrainType.HARD)
           && m_lastSpeed > 2.0f
           && (m_menuDriver == null || !m_menuDriver.IsActive()))
        {
            DriftGame.Instance.Camera.Nudge.StartNudge( col.contacts[0].normal, m_cameraBumpHard, 1.0f );
            MasterAudio.PlaySound(m_soundHitHard);
        }
    }


    internal void OnEventCompleted( bool success )
    {
        // Removes this car from the camera, then reports the run distance in kilometres toward
        // distance unlock progress.
        DriftGame.Instance.Camera.RemoveObject(gameObject);
        DriftGame.Instance.Camera.RemoveObject(gameObject);
        DriftGame.Instance.ItemManager.Unlocks.ReportGrind(UnlockConditionGrindey.GrindType.DISTANCE, m_carStats.DistanceKM );
    }

    internal void SetVisible( bool visible )
    {
        // Hiding also stops particles, and m_visible gates all FixedUpdate work.
        m_spriteRender.enabled      = visible;
        m_shadowRenderer.enabled    = visible;
        if(!visible) { StopAllParticles(TerrainType.TOTAL); }
        m_visible                   = visible;
    }

    internal void SetHQMode( bool hq )
    {
        // Re-initialises each wheel with this car.
        for(int i=0; i<m_wheels.Length; i++)
        {
            m_wheels[i].Init(this);
        }
    }

    /// <summary>
    /// Uses FIXED UPDATE position data
    /// </summary>
    internal bool IsNearFinalCheckpoint()
    {
        // Searches a circle of m_checkpointCloseRadius on the Entities layer; true if any hit is a
        // time-extending or final checkpoint.
        int numHitCols = Physics2D.OverlapCircleNonAlloc( (Vector2)m_transform.localPosition, m_checkpointCloseRadius, m_checkpointProximityColliders, (1<<LayerMask.NameToLayer("Entities")) );
        for( int i=0; i<numHitCols; i++ )
        {
            DriftTarget checkpoint = m_checkpointProximityColliders[i].gameObject.GetComponent<DriftTarget>();
            if(checkpoint != null && checkpoint.IsTimeExtendingOrFinal())
            {
                return true;
            }
        }
        return false;
    }
}
