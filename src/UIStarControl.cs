/*
 * Animates a star rating rising one star at a time. UpdateStars stores the old and new ratings,
 * sets the starting sprite and arms a delay; Update waits out that delay, then tallies. Every
 * m_starSpawnTime seconds a particle and sound mark the next star and the sprite moves one frame
 * on, until the count reaches the new rating. At that point the buttons are shown and
 * OnStarsFinishedTallying fires. The arena flag, then the event flag, picks which sprite set and
 * particle are used.
 */
using UnityEngine;
using System.Xml.Serialization;

[RequireComponent (typeof(dfControl))]
public class UIStarControl : MonoBehaviour
{
    [SerializeField]
    private dfControl m_buttons;
    [SerializeField]
    private bool m_useArenaStars = false;
    [SerializeField]
    private bool m_isEventStar = false;
    public dfSprite m_starSprite;
    public dfControl[] m_particleSpawnPoints;
    public float m_starSpawnTime = 0.5f;
    private float m_timer;
    private int m_previousRating;
    private int m_newRating;
    private bool m_tallying;
    private bool m_waiting;
    private bool m_allowStarSpawn;
    public delegate void UIEvent();
    public event UIEvent OnStarsFinishedTallying;
    /// <summary>
    /// Indexed by the star being earned, so a rise from 0 to 3 plays star0, star1 and star2 in
    /// turn.
    /// </summary>
    private static string[] m_starSounds = { "star0", "star1", "star2" };

    void Awake()
    {
        m_tallying = false;
        m_waiting = false;
        m_timer = 0;
        m_allowStarSpawn = true;
    }
    void Update()
    {
        // Update checks waiting before tallying, so a new UpdateStars call during a tally pauses
        // it for the new delay.
        if (m_waiting)
        {
            // When the delay runs out the timer is at or below zero, so the first tally step fires
            // on the next frame.
            m_timer -= Time.deltaTime;
            if (m_timer <= 0)
            {
                m_tallying = true;
                m_waiting = false;
            }
        }
        else if (m_tallying)
        {
            if (m_timer <= 0f)
            {
                // Example: previous 1, new 3. Steps play star index 1 and then index 2, moving the
                // sprite to frames 1 and 2. A third step finds 3 < 3 false and finishes on frame
                // 3.
                if (m_previousRating < m_newRating)
                {
                    if (m_useArenaStars)
                    {
					    Singleton<EntityManager>.Instance.SpawnParticle("getStarArena", m_particleSpawnPoints[m_previousRating].transform.position, null);
                    }
                    else if (m_isEventStar)
                    {
                        // Event stars always use the first spawn point, whatever the star index.
                        Singleton<EntityManager>.Instance.SpawnParticle("getStar", m_particleSpawnPoints[0].transform.position, null);
                    }
                    else
                    {
					    Singleton<EntityManager>.Instance.SpawnParticle("getStar", m_particleSpawnPoints[m_previousRating].transform.position, null);
                    }
					MasterAudio.PlaySound(m_starSounds[m_previousRating]);
                }
                else
                {
                    // The finishing step still falls through to the sprite update below, which
                    // shows frame m_newRating and then moves m_previousRating past it.
                    m_tallying = false;
                    m_buttons.Show();
                    if(OnStarsFinishedTallying != null)
                    {
                        OnStarsFinishedTallying();//fire!
                    }
                }
                // Adding rather than assigning carries any overshoot from a long frame into the
                // next interval, which keeps the steps evenly spaced.
                m_timer += m_starSpawnTime;
                if (m_useArenaStars)
                {
                    m_starSprite.SpriteName = GameDefines.SPRITE_STARS_ARENA[m_previousRating];
                }
                else if (m_isEventStar)
                {
                    m_starSprite.SpriteName = GameDefines.SPRITE_STARS_EVENT[m_previousRating];
                }
                else
                {
                    m_starSprite.SpriteName = GameDefines.SPRITE_STARS[m_previousRating];
                }
                m_previousRating += 1;
            }
            m_timer -= Time.deltaTime;
        }
    }
    /// <summary>
    /// Both ratings index the sprite arrays, so they must be valid indices for the chosen set.
    /// </summary>
    public void UpdateStars(int previousRating, int newRating)
    {
        if (m_allowStarSpawn)
        {
            m_previousRating = previousRating;
            m_newRating = newRating;

            // If the ratings are equal, the buttons stay as they are, and after the delay one step
            // shows them and fires the event.
            if (newRating > previousRating)
            {
                m_buttons.Hide();
            }
            if (m_useArenaStars)
            {
                m_starSprite.SpriteName = GameDefines.SPRITE_STARS_ARENA[m_previousRating];
            }
            else if (m_isEventStar)
            {
                m_starSprite.SpriteName = GameDefines.SPRITE_STARS_EVENT[m_previousRating];
            }
            else
            {
                m_starSprite.SpriteName = GameDefines.SPRITE_STARS[m_previousRating];
            }
            m_waiting = true;

            m_timer = m_starSpawnTime;
        }
        else
        {
            // With spawning stopped, the final frame and the buttons appear at once; no particles,
            // sounds or finish event occur.
            if (m_useArenaStars)
            {
                m_starSprite.SpriteName = GameDefines.SPRITE_STARS_ARENA[newRating];
            }
            else if (m_isEventStar)
            {
                m_starSprite.SpriteName = GameDefines.SPRITE_STARS_EVENT[newRating];
            }
            else
            {
                m_starSprite.SpriteName = GameDefines.SPRITE_STARS[newRating];
            }
            m_buttons.Show();
        }
    }
    /// <summary>
    /// Only later UpdateStars calls check this flag; a tally that is already running carries on.
    /// </summary>
    public void StopStarsSpawning()
    {
        m_allowStarSpawn = false;
    }
    public void AllowStarsSpawning()
    {
        m_allowStarSpawn = true;
    }
}
