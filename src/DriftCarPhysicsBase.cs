/*
 * Holds the physics component that a Car attaches under itself, keeping drag and mass settings and
 * pushing them onto the car's Rigidbody2D. Init must run first, because it stores the parent and
 * body, moves the transform onto the car's origin and seeds the applied drag values.
 * UpdateRigidBody then copies the applied drag and the mass onto the body each time it is called,
 * while subclasses supply movement, slip and lateral force.
 */
using UnityEngine;

public class DriftCarPhysicsBase : MonoBehaviour {

    // Variables 
    protected Car m_parent;
    protected Rigidbody2D m_body;

    /// <summary>
    /// Drag values actually written to the body; a subclass may change these per step while m_drag
    /// and m_dragAngular keep the configured values.
    /// </summary>
    protected float m_appliedDrag;
    protected float m_appliedDragAngular;

    [SerializeField]
    protected float m_drag = 3;

    [SerializeField]
    protected float m_dragAngular = 4;

    [SerializeField]
    private float m_mass = 1.0f;



    protected DriveStateType DriveState
    {
        get
        {
            return m_parent.Driver.DriveState;
        }
    }
    protected DriveStateType DriveStatePrev
    {
        get
        {
            return m_parent.Driver.DriveStatePrev;
        }
    }

	// Functions -------------------------------------

    public virtual float GetSlipMag()
    {
        // Logs an error when a subclass does not override this, then reports zero slip.
        Debug.LogError("Not Defined.");
        return 0;
    }


    public virtual void Init(Car parent)
    {
        m_parent = parent;
        m_body = m_parent.rigidbody2D;

        transform.parent = parent.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        m_appliedDrag = m_drag;
        m_appliedDragAngular = m_dragAngular;
        m_body.inertia = 0.065f;
    }

    public void UpdateRigidBody()
    {
        m_body.drag = m_appliedDrag;
        m_body.angularDrag = m_appliedDragAngular;
        m_body.mass = m_mass;
    }

    public virtual void UpdateMovement()
    {
    }

    public virtual void DrawGizmos()
    {
    }

    /// <summary>
    /// Gives the signed angle from the transform's up axis to the velocity, wrapped once by 360;
    /// for example, 170 minus -170 is 340, which becomes -20.
    /// </summary>
    public void GetWheelAngleDiff(out float angle, out float wheelSpeed)
    {
        Vector2 velocity = m_body.velocity;
        wheelSpeed = velocity.magnitude;

        float velocityAngle = ExtensionsVector.ToDegrees(velocity);
        float fakeRightAngle = ExtensionsVector.ToDegrees(transform.up.ToVector2());
        angle = velocityAngle - fakeRightAngle;

        if (angle < -180)
        {
            angle += 360;
        }
        else if (angle > 180)
        {
            angle -= 360;
        }
    }

    public virtual float GetLateralForce()
    {
        return 0;
    }
}
