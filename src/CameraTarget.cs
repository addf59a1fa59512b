/*
 * Plain data holder pairing a target GameObject with primary, moving and anticipation values.
 */
using UnityEngine;

public class CameraTarget
{
    public GameObject m_targetObject;

    public bool m_isPrimaryTarget;

    public bool m_isMoving;

    public float m_anticipation;
}
