/*
 * Drives the car each physics step from the driver's state by adding torque and force to the body.
 * UpdateMovement resets angular drag, dispatches to Coast, TurnLeft, TurnRight or Turbo, adds
 * forward thrust when the car is going and not stuck, then applies lateral damping scaled by a
 * grip curve. The steering methods share m_turnVelocity, m_regripTimer and the wobble fields, and
 * the regrip and wobble values are clamped to 0..1 after every step.
 */
using UnityEngine;

public class DriftCarPhysicsBasic : DriftCarPhysicsBase {

    // Variables -------------------------------------
    [SerializeField]
    private float m_acceleration;

    [SerializeField]
    private float m_turnPower;

    [SerializeField]
    private float m_turnAcceleration;

    [SerializeField]
    private float m_turboPower;

    /// <summary>
    /// A negative value leaves angular drag alone during turbo.
    /// </summary>
    [SerializeField]
    private float m_turboAngularDragOverride = -1;

    [SerializeField]
    private float m_turboAngularSpinPower;

    [SerializeField]
    private float m_randomTurboTurnPower;

    [SerializeField]
    private float m_straightenSpeed = 1;

    [SerializeField]
    private AnimationCurvePrefab m_slipCurve;

    [SerializeField]
    private float m_slipMinGrip = 0.1f;

    [SerializeField]
    private float m_slipMaxGrip = 0.5f;

    [SerializeField]
    private float m_slipStart = 0.45f;

    [SerializeField]
    private float m_slipEnd = 0.55f;



    /// <summary>
    /// Magnitude of the last sliding force, signed like the lateral speed.
    /// </summary>
    private float m_lateralForce;

    /// <summary>
    /// Rises while coasting and falls while turning; ApplyLateralDampening feeds the grip curve
    /// with lateral speed times (1 - this), so at 1 the curve sees 0.
    /// </summary>
    private float m_regripTimer;

    private float m_wobbleAmount;
    private float m_wobbleTimer;

    private float m_turnVelocity;
    private float m_absSlipMag;


    // Functions -------------------------------------

    public override void Init(Car parent)
    {
        base.Init(parent);
        m_regripTimer = 0;

        m_turnVelocity = 0;
        m_wobbleAmount = 0;
        m_wobbleTimer = 0;
    }

    public void Coast()
    {
        m_turnVelocity = 0;
        m_regripTimer += Time.deltaTime;
        // Small torque opposing the current spin.
        m_body.AddTorque(-m_body.angularVelocity * 0.001f);

        m_wobbleAmount = 0;
        m_wobbleTimer = 0;
    }

    private float GetSlipValue(float slipAmount)
    {
        // Maps slip onto the curve's input, so with start 0.45 and end 0.55 a slip of 0.5 gives
        // 0.5 and anything below 0.45 gives 0.
        slipAmount -= m_slipStart;
        slipAmount = ExtensionsFloat.ClampToFloor(slipAmount, 0);
        slipAmount /= (m_slipEnd - m_slipStart);

        float grip = m_slipCurve.Evaluate(slipAmount);
        // Rescales the curve output from 0..1 into the min..max grip range.
        grip *= (m_slipMaxGrip - m_slipMinGrip);
        grip += m_slipMinGrip;

        return grip;
    }

    public void TurnLeft()
    {
        // Drops any rightward turn speed to zero first, so a direction change starts from rest,
        // then ramps up and clamps.
        m_turnVelocity = Mathf.Max(m_turnVelocity, 0);
        m_turnVelocity += m_turnAcceleration * Time.deltaTime;
        m_turnVelocity = Mathf.Clamp(m_turnVelocity, -m_turnPower, m_turnPower);

        m_body.AddTorque(m_turnVelocity * GetTurnModifier());
        m_regripTimer -= Time.deltaTime;
        
        m_wobbleAmount = 0;
        m_wobbleTimer = 0;
    }

    public void TurnRight()
    {
        m_turnVelocity = Mathf.Min(m_turnVelocity, 0);
        m_turnVelocity -= m_turnAcceleration * Time.deltaTime;
        m_turnVelocity = Mathf.Clamp(m_turnVelocity, -m_turnPower, m_turnPower);

        m_body.AddTorque(m_turnVelocity * GetTurnModifier());
        m_regripTimer -= Time.deltaTime;

        m_wobbleAmount = 0;
        m_wobbleTimer = 0;
    }

    private float GetTurnModifier()
    {
        if (m_parent.IsCarGoing())
        {
            return 1;
        }
        else
        {
            // When not going, torque scales with speed: 2.6 gives (2.6 - 0.1) / 5 = 0.5, and 0.1
            // or less gives 0.
            return ((m_body.velocity.magnitude - 0.1f).Clamp(0, 5)) / 5;
        }
    }

    public void Turbo()
    {
        m_turnVelocity = 0;
        m_body.AddTorque(-m_body.angularVelocity * 0.001f * m_straightenSpeed);

        if (m_turboAngularDragOverride >= 0)
        {
            m_appliedDragAngular = m_turboAngularDragOverride;
        }

        if (m_randomTurboTurnPower > 0)
        {
            m_wobbleAmount += Time.deltaTime;
            m_wobbleAmount.ClampToCeiling(1);
            m_wobbleTimer += Time.deltaTime;
            
            // Wobble torque follows a jittered sine of the timer, growing with m_wobbleAmount.
            m_body.AddTorque(Mathf.Sin((m_wobbleTimer + Random.Range(-0.1f, 0.1f)) * 10) 
                        * m_randomTurboTurnPower * m_wobbleAmount);
        }
        else
        {
            m_wobbleAmount = 0;
            m_wobbleTimer = 0;
        }

        if (CanAccelerate())
        {
            // This thrust adds to the normal acceleration that UpdateMovement applies in the same
            // step.
            m_body.AddForce(m_parent.ForwardVector * m_turboPower);
        }
    }

    private bool CanAccelerate()
    {
        return (!m_parent.IsStuck()
            && m_parent.IsCarGoing());
    }

	public override void UpdateMovement ()
    {
        // Reset every step, so the turbo override lasts only while turbo is held.
        m_appliedDragAngular = m_dragAngular;

        switch (DriveState)
        {
            case DriveStateType.COAST:
                Coast();
                break;
            case DriveStateType.LEFT:
                TurnLeft();
                break;
            case DriveStateType.RIGHT:
                TurnRight();
                break;
            case DriveStateType.TURBO:
                Turbo();
                break;
            default:
                break;
        }

        if (CanAccelerate())
        {
            m_body.AddForce(m_parent.ForwardVector * m_acceleration);
        }

        ApplyLateralDampening();

        m_regripTimer = Mathf.Clamp(m_regripTimer, 0, 1.0f);
        m_wobbleAmount = Mathf.Clamp(m_wobbleAmount, 0, 1.0f);
    }

    public override float GetLateralForce()
    {
        return m_lateralForce;
    }

    private void ApplyLateralDampening()
    {
        float angle;
        float wheelSpeed;
        GetWheelAngleDiff(out angle, out wheelSpeed);

        // Sideways part of the velocity; speed 10 at 30 degrees gives 5.
        float lateralSpeed = wheelSpeed * Mathf.Sin(ExtensionsFloat.ToRadians(angle));
        m_absSlipMag = (lateralSpeed).Abs();

        // Dividing by deltaTime makes the force's size lateral speed per step times grip.
        Vector2 slidingForce = transform.right * (lateralSpeed) / Time.deltaTime *
                               GetSlipValue(m_absSlipMag - m_regripTimer * (lateralSpeed).Abs());
        m_body.AddForce(slidingForce);

        m_lateralForce = slidingForce.magnitude * (lateralSpeed).Sign();
    }

    public override float GetSlipMag()
    {
        return m_absSlipMag;
    }
}
