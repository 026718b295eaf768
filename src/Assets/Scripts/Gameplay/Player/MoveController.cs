/*
 * Turns the body toward the flattened input and steers the rigidbody's horizontal velocity toward
 * it, leaving vertical velocity to physics. MaxSpeed is the speed from Setup times five
 * multipliers, each 1 until its setter changes it. A horizontal speed above MaxSpeed marks the
 * body as pushed. While pushed, it eases toward the target velocity at m_PushedDeceleration rather
 * than m_Acceleration. Move uses Time.fixedDeltaTime, so it belongs in the physics step.
 */
using UnityEngine;

//Moves the character's rigidbody on the ground plane from the control's direction
public class MoveController : MonoBehaviour
{
    /// <summary>
    /// Compared with squared magnitudes, so input shorter than 0.1 counts as none.
    /// </summary>
    private const float MIN_DIRECTION = 0.01f;

    [SerializeField] private float m_Acceleration = 40f;
    [Tooltip("How fast the speed of a push (above the walking speed) runs out")]
    [SerializeField] private float m_PushedDeceleration = 10f;
    [SerializeField] private float m_RotationSpeed = 720f;

    private float m_Speed;
    private float m_SpeedMultiplier = 1f;
    private float m_DragMultiplier = 1f;
    private float m_IceMultiplier = 1f;
    private float m_ChargeMultiplier = 1f;
    private float m_MoveMultiplier = 1f;
    private bool m_IsPushed;

    private Rigidbody m_Rigidbody;

    private float MaxSpeed => m_Speed * m_SpeedMultiplier * m_IceMultiplier * m_ChargeMultiplier * m_MoveMultiplier;

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    public void Setup(float i_Speed)
    {
        m_Speed = i_Speed;
    }

    //i_IsGrounded: the character stands on something; i_CanMove: it may walk, else it only turns to face the direction
    public void Move(Vector3 i_Direction, bool i_IsGrounded, bool i_CanMove)
    {
        Vector3 direction = i_Direction;
        // Ignores vertical input so it neither tilts the character nor counts toward speed.
        direction.y = 0f;
        bool hasInput = direction.sqrMagnitude > MIN_DIRECTION;

        if (hasInput)
        {
            Quaternion target = Quaternion.LookRotation(direction.normalized);
            // At 720 degrees per second and a 0.02 s fixed step, it turns at most 14.4 degrees per
            // call.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target, m_RotationSpeed * Time.fixedDeltaTime);
        }

        // Turning is done before this check, so a character that cannot move or is airborne still
        // faces the input.
        if (!i_CanMove || !i_IsGrounded || m_Rigidbody.isKinematic)
        {
            return;
        }

        float maxSpeed = MaxSpeed;
        Vector3 velocity = m_Rigidbody.velocity;
        Vector3 planar = new Vector3(velocity.x, 0f, velocity.z);
        // ClampMagnitude keeps partial input: a direction of length 0.5 targets half of maxSpeed,
        // and no input targets a stop.
        Vector3 targetVelocity = hasInput ? Vector3.ClampMagnitude(direction, 1f) * maxSpeed : Vector3.zero;

        //A push slides out slowly, the walk only takes over once it is spent
        if (planar.sqrMagnitude > (maxSpeed * maxSpeed) + MIN_DIRECTION)
        {
            m_IsPushed = true;
        }
        else if (m_IsPushed && (planar - targetVelocity).sqrMagnitude <= MIN_DIRECTION)
        {
            // The push ends only once velocity is within 0.1 of the target.
            m_IsPushed = false;
        }

        // With a 0.02 s step and drag 1, a pushed body changes by 0.2 per step, while a walking
        // one changes by 0.8.
        float rate = m_IsPushed ? m_PushedDeceleration : m_Acceleration;
        planar = MoveTowards(planar, targetVelocity, rate * m_DragMultiplier * Time.fixedDeltaTime);

        m_Rigidbody.velocity = new Vector3(planar.x, velocity.y, planar.z);
    }

    private static Vector3 MoveTowards(Vector3 i_Current, Vector3 i_Target, float i_MaxDelta)
    {
        Vector3 delta = i_Target - i_Current;
        float distance = delta.magnitude;
        // Returns the target when it is within reach, which avoids overshooting and dividing by a
        // zero distance.
        return distance <= i_MaxDelta || distance <= 0f ? i_Target : i_Current + delta / distance * i_MaxDelta;
    }

    public void Stop()
    {
        if (m_Rigidbody == null || m_Rigidbody.isKinematic)
        {
            return;
        }

        Vector3 velocity = m_Rigidbody.velocity;
        // Vertical velocity is kept so a fall goes on. The push state is cleared.
        m_Rigidbody.velocity = new Vector3(0f, velocity.y, 0f);
        m_IsPushed = false;
    }

    public void SetSpeedMultiplier(float i_Multiplier)
    {
        m_SpeedMultiplier = i_Multiplier;
    }

    public void SetDragMultiplier(float i_Multiplier)
    {
        m_DragMultiplier = i_Multiplier;
    }

    public void SetIceMultiplier(float i_Multiplier)
    {
        m_IceMultiplier = i_Multiplier;
    }

    public void SetChargeMultiplier(float i_Multiplier)
    {
        m_ChargeMultiplier = i_Multiplier;
    }

    public void SetMoveMultiplier(float i_Multiplier)
    {
        m_MoveMultiplier = i_Multiplier;
    }
}
