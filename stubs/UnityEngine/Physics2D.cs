// Stand-in for Unity's 2D physics: Rigidbody2D integration (no gravity), overlap tests between
// circle and box colliders, trigger/collision messages and Physics2D.OverlapCircleNonAlloc.
// BoxCollider2D is an oriented box that turns with its transform. The only collision response: a
// body touching a solid collider without a body is moved out and loses its velocity into it.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class Rigidbody2D : Component
{
    [SerializeField] private float m_mass = 1f;
    [SerializeField] private float m_drag;
    [SerializeField] private float m_angularDrag = 0.05f;
    [SerializeField] private float m_gravityScale = 1f;
    [SerializeField] private bool m_isKinematic;
    [SerializeField] private float m_inertia;
    [SerializeField] private bool m_inertiaSet;
    private Vector2 m_velocity;
    private float m_angularVelocity;
    private Vector2 m_force;
    private float m_torque;

    public Vector2 velocity { get => m_velocity; set => m_velocity = value; }

    // Degrees per second.
    public float angularVelocity { get => m_angularVelocity; set => m_angularVelocity = value; }
    public float mass { get => m_mass; set => m_mass = value; }
    public float drag { get => m_drag; set => m_drag = value; }
    public float angularDrag { get => m_angularDrag; set => m_angularDrag = value; }

    // Stored only: the game is top-down and Physics2D has no gravity here.
    public float gravityScale { get => m_gravityScale; set => m_gravityScale = value; }
    public bool isKinematic { get => m_isKinematic; set => m_isKinematic = value; }

    // Until set, derived from the mass (mass * 0.5).
    public float inertia
    {
        // Unity computes the inertia from the attached colliders' shapes and the mass instead of
        // using a fixed rule.
        get { return m_inertiaSet ? m_inertia : m_mass * 0.5f; }
        set
        {
            m_inertia = value;
            m_inertiaSet = true;
        }
    }

    public Vector2 position
    {
        get { return transform.position; }
        // The transform moves at once here, while Unity moves the body and updates the Transform
        // only after the next physics step.
        set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    // Z rotation in degrees.
    public float rotation
    {
        get { return transform.eulerAngles.z; }
        set
        {
            Vector3 euler = transform.eulerAngles;
            transform.eulerAngles = new Vector3(euler.x, euler.y, value);
        }
    }

    public void AddForce(Vector2 force)
    {
        m_force += force;
    }

    public void AddTorque(float torque)
    {
        m_torque += torque;
    }

    internal void Integrate(float dt)
    {
        if (!m_isKinematic)
        {
            if (m_mass > 0f)
            {
                m_velocity += m_force / m_mass * dt;
            }
            m_velocity *= 1f / (1f + m_drag * dt);
            float i = inertia;
            if (i > 0f)
            {
                m_angularVelocity += m_torque / i * dt * Mathf.Rad2Deg;
            }
            m_angularVelocity *= 1f / (1f + m_angularDrag * dt);
            Transform t = transform;
            t.position += (Vector3)(m_velocity * dt);
            t.rotation = Quaternion.AngleAxis(m_angularVelocity * dt, Vector3.forward) * t.rotation;
        }
        m_force = Vector2.zero;
        m_torque = 0f;
    }
}

// A collider's world shape: a circle, or an oriented box (centre, unit axes, half extents).
internal struct Shape2D
{
    public bool IsCircle;
    public Vector2 Center;
    public float Radius;
    public Vector2 AxisX;
    public Vector2 AxisY;
    public Vector2 Half;
}

public abstract class Collider2D : Behaviour
{
    [SerializeField] private bool m_isTrigger;
    [SerializeField] private Vector2 m_offset;

    public bool isTrigger { get => m_isTrigger; set => m_isTrigger = value; }
    public Vector2 offset { get => m_offset; set => m_offset = value; }

    // The Rigidbody2D on this object or the nearest ancestor.
    public Rigidbody2D attachedRigidbody
    {
        get
        {
            for (Transform t = transform; t != null; t = t.m_parent)
            {
                Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    return body;
                }
            }
            return null;
        }
    }

    public Bounds bounds
    {
        get
        {
            Shape2D s = GetShape();
            Vector3 size = s.IsCircle
                ? new Vector3(s.Radius * 2f, s.Radius * 2f, 0f)
                : new Vector3(
                    2f * (Math.Abs(s.AxisX.x) * s.Half.x + Math.Abs(s.AxisY.x) * s.Half.y),
                    2f * (Math.Abs(s.AxisX.y) * s.Half.x + Math.Abs(s.AxisY.y) * s.Half.y), 0f);
            return new Bounds(new Vector3(s.Center.x, s.Center.y, transform.position.z), size);
        }
    }

    internal abstract Shape2D GetShape();
}

public sealed class CircleCollider2D : Collider2D
{
    [SerializeField] private float m_radius = 0.5f;

    public float radius { get => m_radius; set => m_radius = value; }

    // World radius scales with the larger of the x/y scales.
    internal override Shape2D GetShape()
    {
        Vector3 scale = transform.lossyScale;
        return new Shape2D
        {
            IsCircle = true,
            Center = transform.TransformPoint(offset),
            Radius = m_radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y))
        };
    }
}

public sealed class BoxCollider2D : Collider2D
{
    [SerializeField] private Vector2 m_size = Vector2.one;

    public Vector2 size { get => m_size; set => m_size = value; }

    internal override Shape2D GetShape()
    {
        Transform t = transform;
        Vector3 scale = t.lossyScale;
        Quaternion rotation = t.rotation;
        return new Shape2D
        {
            Center = t.TransformPoint(offset),
            AxisX = ((Vector2)(rotation * Vector3.right)).normalized,
            AxisY = ((Vector2)(rotation * Vector3.up)).normalized,
            Half = new Vector2(Math.Abs(m_size.x * scale.x) * 0.5f, Math.Abs(m_size.y * scale.y) * 0.5f)
        };
    }
}

public struct ContactPoint2D
{
    internal Vector2 m_point;
    internal Vector2 m_normal;
    internal Collider2D m_collider;
    internal Collider2D m_otherCollider;

    public Vector2 point => m_point;

    // Unit vector pointing from the other collider toward this one.
    public Vector2 normal => m_normal;
    public Collider2D collider => m_collider;
    public Collider2D otherCollider => m_otherCollider;
}

// What one side of a collision receives: the other object, its collider and body.
public class Collision2D
{
    internal GameObject m_gameObject;
    internal Collider2D m_collider;
    internal Rigidbody2D m_rigidbody;
    internal ContactPoint2D[] m_contacts;
    internal Vector2 m_relativeVelocity;

    public GameObject gameObject => m_gameObject;
    public Transform transform => (object)m_gameObject == null ? null : m_gameObject.transform;
    public Collider2D collider => m_collider;
    public Rigidbody2D rigidbody => m_rigidbody;
    public ContactPoint2D[] contacts => m_contacts;

    // The other body's velocity minus this body's.
    public Vector2 relativeVelocity => m_relativeVelocity;
}

public struct LayerMask
{
    private static readonly string[] s_names = new string[32];
    private static int s_nextUserLayer = 8;

    private int m_mask;

    static LayerMask()
    {
        s_names[0] = "Default";
        s_names[1] = "TransparentFX";
        s_names[2] = "Ignore Raycast";
        s_names[4] = "Water";
        s_names[5] = "UI";
    }

    public int value { get => m_mask; set => m_mask = value; }

    public static implicit operator int(LayerMask mask) => mask.m_mask;
    public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }

    // Built-in names have Unity's numbers; any other name gets the next free layer from 8 on.
    public static int NameToLayer(string layerName)
    {
        // Unity never registers names: a name not already set up in its tag manager gives -1
        // there. Here such a name takes the next free layer, until layers 8 to 31 are all used.
        lock (s_names)
        {
            int index = string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName);
            if (index >= 0 || string.IsNullOrEmpty(layerName))
            {
                return index;
            }
            if (s_nextUserLayer >= 32)
            {
                return -1;
            }
            s_names[s_nextUserLayer] = layerName;
            return s_nextUserLayer++;
        }
    }

    public static string LayerToName(int layer)
    {
        return layer >= 0 && layer < 32 && s_names[layer] != null ? s_names[layer] : "";
    }
}

public static class Physics2D
{
    public const int AllLayers = -1;

    // Overlap left between a separated body and the collider it rests on.
    private const float LinearSlop = 0.005f;

    private sealed class Contact
    {
        public long Key;
        public Collider2D A;
        public Collider2D B;
        public GameObject ObjectA;
        public GameObject ObjectB;
        public Rigidbody2D BodyA;
        public Rigidbody2D BodyB;
        public bool Trigger;
        public Vector2 Point;
        public Vector2 Normal;
        public Vector2 VelocityA;
        public Vector2 VelocityB;
    }

    private static List<Contact> s_contacts = new List<Contact>();

    // Scene colliders (triggers included) overlapping the circle, up to results.Length.
    public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = AllLayers)
    {
        Shape2D circle = new Shape2D { IsCircle = true, Center = point, Radius = radius };
        int count = 0;
        foreach (Collider2D c in LiveColliders())
        {
            if (count >= results.Length)
            {
                break;
            }
            Vector2 p;
            Vector2 n;
            // The default mask here takes every layer. Unity's default for this call is
            // Physics2D.DefaultRaycastLayers, which leaves out the Ignore Raycast layer (2).
            if ((layerMask & (1 << c.m_gameObject.layer)) != 0 && Overlap(c.GetShape(), circle, out p, out n))
            {
                results[count++] = c;
            }
        }
        return count;
    }

    internal static void Clear()
    {
        s_contacts = new List<Contact>();
    }

    private static List<Collider2D> LiveColliders()
    {
        List<Collider2D> colliders = new List<Collider2D>();
        foreach (GameObject go in Engine.s_objects.ToArray())
        {
            if (!Engine.IsLive(go))
            {
                continue;
            }
            foreach (Component c in go.m_components)
            {
                Collider2D collider = c as Collider2D;
                if (collider != null && !collider.m_destroyed && collider.enabled)
                {
                    colliders.Add(collider);
                }
            }
        }
        return colliders;
    }

    // One fixed step: integrate the bodies, then send Enter/Stay/Exit for overlapping pairs.
    internal static void Step(float dt)
    {
        foreach (GameObject go in Engine.s_objects.ToArray())
        {
            if (Engine.IsLive(go))
            {
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    body.Integrate(dt);
                }
            }
        }
        List<Collider2D> colliders = LiveColliders();
        int n = colliders.Count;
        Shape2D[] shapes = new Shape2D[n];
        Rigidbody2D[] bodies = new Rigidbody2D[n];
        for (int i = 0; i < n; i++)
        {
            shapes[i] = colliders[i].GetShape();
            bodies[i] = colliders[i].attachedRigidbody;
        }
        Dictionary<long, Contact> previous = new Dictionary<long, Contact>();
        foreach (Contact contact in s_contacts)
        {
            previous[contact.Key] = contact;
        }
        List<Contact> current = new List<Contact>();
        for (int i = 0; i < n; i++)
        {
            for (int j = i + 1; j < n; j++)
            {
                if ((bodies[i] == null && bodies[j] == null) || ReferenceEquals(bodies[i], bodies[j]))
                {
                    continue;
                }
                Vector2 point;
                Vector2 normal;
                if (Overlap(shapes[i], shapes[j], out point, out normal))
                {
                    Contact contact = MakeContact(colliders[i], colliders[j], bodies[i], bodies[j], point, normal);
                    current.Add(contact);
                    if (!contact.Trigger && bodies[j] == null)
                    {
                        Separate(bodies[i], normal, Depth(shapes[i], shapes[j], normal));
                    }
                    else if (!contact.Trigger && bodies[i] == null)
                    {
                        Separate(bodies[j], -normal, Depth(shapes[i], shapes[j], normal));
                    }
                }
            }
        }
        s_contacts = current;
        foreach (Contact contact in current)
        {
            // Stay is sent every step for each pair that still overlaps. Unity sends no
            // OnCollisionStay2D for sleeping bodies, and bodies never sleep here.
            Dispatch(contact, previous.Remove(contact.Key) ? "Stay" : "Enter");
        }
        foreach (Contact contact in previous.Values)
        {
            Dispatch(contact, "Exit");
        }
    }

    // Moves a moving body out along the normal (from the collider toward the body), leaving a
    // sliver of overlap so the contact stays, and drops its velocity into the collider.
    private static void Separate(Rigidbody2D body, Vector2 normal, float depth)
    {
        if (body.isKinematic)
        {
            return;
        }
        body.position += normal * (depth - LinearSlop);
        float into = Vector2.Dot(body.velocity, normal);
        if (into < 0f)
        {
            body.velocity -= normal * into;
        }
    }

    private static Contact MakeContact(Collider2D a, Collider2D b, Rigidbody2D bodyA, Rigidbody2D bodyB, Vector2 point, Vector2 normal)
    {
        int idA = a.GetInstanceID();
        int idB = b.GetInstanceID();
        return new Contact
        {
            Key = ((long)Math.Min(idA, idB) << 32) | (uint)Math.Max(idA, idB),
            A = a,
            B = b,
            ObjectA = a.m_gameObject,
            ObjectB = b.m_gameObject,
            BodyA = bodyA,
            BodyB = bodyB,
            Trigger = a.isTrigger || b.isTrigger,
            Point = point,
            Normal = normal,
            VelocityA = bodyA == null ? Vector2.zero : bodyA.velocity,
            VelocityB = bodyB == null ? Vector2.zero : bodyB.velocity
        };
    }

    // Messages go to each collider's object and, when different, to its body's object.
    private static void Dispatch(Contact c, string stage)
    {
        if (c.Trigger)
        {
            string message = "OnTrigger" + stage + "2D";
            SendBoth(c.ObjectA, c.BodyA, message, c.B, typeof(Collider2D));
            SendBoth(c.ObjectB, c.BodyB, message, c.A, typeof(Collider2D));
        }
        else
        {
            string message = "OnCollision" + stage + "2D";
            SendBoth(c.ObjectA, c.BodyA, message, MakeCollision(c.B, c.ObjectB, c.BodyB, c.A, c.Point, c.Normal, c.VelocityB - c.VelocityA), typeof(Collision2D));
            SendBoth(c.ObjectB, c.BodyB, message, MakeCollision(c.A, c.ObjectA, c.BodyA, c.B, c.Point, -c.Normal, c.VelocityA - c.VelocityB), typeof(Collision2D));
        }
    }

    private static Collision2D MakeCollision(Collider2D other, GameObject otherObject, Rigidbody2D otherBody, Collider2D self, Vector2 point, Vector2 normal, Vector2 relativeVelocity)
    {
        // Each Collision2D here holds exactly one contact point. Unity's can hold two, for example
        // for a box resting edge on edge.
        ContactPoint2D contact = new ContactPoint2D { m_point = point, m_normal = normal, m_collider = self, m_otherCollider = other };
        return new Collision2D
        {
            m_gameObject = otherObject,
            m_collider = other,
            m_rigidbody = otherBody,
            m_contacts = new[] { contact },
            m_relativeVelocity = relativeVelocity
        };
    }

    private static void SendBoth(GameObject go, Rigidbody2D body, string message, object argument, Type argumentType)
    {
        Engine.SendToObject(go, message, argument, argumentType);
        if ((object)body != null && (object)body.m_gameObject != go)
        {
            Engine.SendToObject(body.m_gameObject, message, argument, argumentType);
        }
    }

    // ---- Overlap tests; normal is a unit vector from b toward a ----------------------------

    private static bool Overlap(Shape2D a, Shape2D b, out Vector2 point, out Vector2 normal)
    {
        if (a.IsCircle && b.IsCircle)
        {
            Vector2 d = a.Center - b.Center;
            float r = a.Radius + b.Radius;
            normal = d.sqrMagnitude > 1e-12f ? d.normalized : Vector2.up;
            point = b.Center + normal * b.Radius;
            return d.sqrMagnitude < r * r;
        }
        if (a.IsCircle)
        {
            return CircleBox(a, b, out point, out normal);
        }
        if (b.IsCircle)
        {
            bool hit = CircleBox(b, a, out point, out normal);
            normal = -normal;
            return hit;
        }
        return BoxBox(a, b, out point, out normal);
    }

    // Normal from the box toward the circle; point is the box point nearest the circle centre.
    private static bool CircleBox(Shape2D circle, Shape2D box, out Vector2 point, out Vector2 normal)
    {
        Vector2 d = circle.Center - box.Center;
        float lx = Vector2.Dot(d, box.AxisX);
        float ly = Vector2.Dot(d, box.AxisY);
        float cx = Mathf.Clamp(lx, -box.Half.x, box.Half.x);
        float cy = Mathf.Clamp(ly, -box.Half.y, box.Half.y);
        point = box.Center + box.AxisX * cx + box.AxisY * cy;
        Vector2 diff = circle.Center - point;
        if (diff.sqrMagnitude > 1e-12f)
        {
            normal = diff.normalized;
            return diff.sqrMagnitude < circle.Radius * circle.Radius;
        }
        // Centre inside the box: push out along the axis of least penetration.
        normal = box.Half.x - Math.Abs(lx) < box.Half.y - Math.Abs(ly)
            ? box.AxisX * Mathf.Sign(lx)
            : box.AxisY * Mathf.Sign(ly);
        return true;
    }

    // Separating axis test on the four box axes.
    private static bool BoxBox(Shape2D a, Shape2D b, out Vector2 point, out Vector2 normal)
    {
        Vector2 d = b.Center - a.Center;
        // For two boxes the contact point is the midpoint of their centres rather than a point on
        // the touching edges, where Unity puts its contact points.
        point = (a.Center + b.Center) * 0.5f;
        normal = Vector2.up;
        float best = float.MaxValue;
        foreach (Vector2 axis in new[] { a.AxisX, a.AxisY, b.AxisX, b.AxisY })
        {
            float distance = Vector2.Dot(d, axis);
            float overlap = Extent(a, axis) + Extent(b, axis) - Math.Abs(distance);
            if (overlap <= 0f)
            {
                return false;
            }
            if (overlap < best)
            {
                best = overlap;
                normal = distance > 0f ? -axis : axis;
            }
        }
        return true;
    }

    // How far a must move along the normal (from b toward a) to clear b.
    private static float Depth(Shape2D a, Shape2D b, Vector2 normal)
    {
        return Extent(a, normal) + Extent(b, normal) - Vector2.Dot(a.Center - b.Center, normal);
    }

    // Half the shape's width along a unit axis.
    private static float Extent(Shape2D s, Vector2 axis)
    {
        return s.IsCircle ? s.Radius : Math.Abs(Vector2.Dot(s.AxisX, axis)) * s.Half.x + Math.Abs(Vector2.Dot(s.AxisY, axis)) * s.Half.y;
    }
}
