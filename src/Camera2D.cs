/*
 * Fades the camera's background colour after a flash and tests 2D positions against the
 * orthographic view rectangle. Awake caches the transform and the starting background colour.
 * BackgroundFlash only stores flash state, and Update decays that state every frame and lerps the
 * colour back toward the cached base. The bounds helpers use a half-width of orthographicSize
 * times aspect and a half-height of orthographicSize around the camera's local position.
 */
using UnityEngine;

public class Camera2D : MonoBehaviour 
{
    private Transform m_transform;

    private Color m_baseBgCol;
    private Color m_flashCol;
    private float m_flashTime;
    private float m_flashAmount;
    private float m_flashTicker;

    private void Awake()
    {
        m_transform = transform;
        // Captured once, so Update restores this colour whenever no flash is running.
        m_baseBgCol = camera.backgroundColor;
    }

    private void Update()
    {
        if (m_flashTicker > 0)
        {
            m_flashTicker -= Time.deltaTime;
            // The blend factor is amount times the remaining fraction. For example, time 0.5,
            // amount 1 and ticker 0.25 give a half blend. Color.Lerp clamps the factor, so an
            // amount above 1 holds the full flash colour for a while, and a ticker that dips below
            // zero gives the base colour.
            camera.backgroundColor = Color.Lerp(m_baseBgCol, m_flashCol, m_flashAmount * m_flashTicker / m_flashTime);
        }
        else
        {
            camera.backgroundColor = m_baseBgCol;
        }
    }

    /// <summary>
    /// Replaces any flash in progress and restarts it at full strength. With time zero the ticker
    /// stays at zero, so Update never reaches the division.
    /// </summary>
    public void BackgroundFlash(float time, Color col, float amount = 1f)
    {
        m_flashAmount = amount;
        m_flashCol = col;
        m_flashTime = time;
        m_flashTicker = m_flashTime;
    }

    public bool InBounds2D(Vector2 pos)
    {
        Vector2 cameraPos = transform.localPosition;
        // For example, orthographicSize 5 and aspect 1.6 accept x within 8 of the camera and y
        // within 5. The comparisons are strict, so a point exactly on an edge counts as outside.
        return pos.x > cameraPos.x - camera.orthographicSize * camera.aspect && pos.x < cameraPos.x + camera.orthographicSize * camera.aspect &&
               pos.y > cameraPos.y - camera.orthographicSize && pos.y < cameraPos.y + camera.orthographicSize;
    }

    public bool InBoundsPadded2D(Vector2 pos, float padding)
    {
        Vector2 cameraPos = transform.localPosition;
        // Padding is added to every half-extent, so a negative padding shrinks the accepted area.
        return pos.x > cameraPos.x - (camera.orthographicSize * camera.aspect + padding) && pos.x < cameraPos.x + (camera.orthographicSize * camera.aspect + padding) &&
               pos.y > cameraPos.y - (camera.orthographicSize + padding) && pos.y < cameraPos.y + (camera.orthographicSize + padding);
    }

    /// <summary>
    /// The out value can combine one horizontal and one vertical bit. Unlike the first overload, a
    /// point exactly on an edge counts as inside here.
    /// </summary>
    public bool InBounds2D(Vector2 pos, out MapDirection.Bits violatingDir)
    {
        Vector2 cameraPos = transform.localPosition;
        violatingDir = MapDirection.Bits.NONE;

        if(pos.x < cameraPos.x - camera.orthographicSize * camera.aspect)
        {
            violatingDir |= MapDirection.Bits.WEST;
        }
        else if (pos.x > cameraPos.x + camera.orthographicSize * camera.aspect)
        {
            violatingDir |= MapDirection.Bits.EAST;
        }

        if (pos.y < cameraPos.y - camera.orthographicSize)
        {
            violatingDir |= MapDirection.Bits.SOUTH;
        }
        else if (pos.y > cameraPos.y + camera.orthographicSize)
        {
            violatingDir |= MapDirection.Bits.NORTH;
        }

        return (violatingDir == MapDirection.Bits.NONE);
    }

    /// <summary>
    /// These properties read m_transform, which is set in Awake, so they need Awake to have run
    /// first.
    /// </summary>
    public float BoundEast { get { return (m_transform.localPosition.x + camera.orthographicSize * camera.aspect); } }
    public float BoundWest { get { return (m_transform.localPosition.x - camera.orthographicSize * camera.aspect); } }

    public float BoundSouth { get { return (m_transform.localPosition.y - camera.orthographicSize); } }
    public float BoundNorth { get { return (m_transform.localPosition.y + camera.orthographicSize); } }
}
