// A stand-in for the Unity engine's physics module, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    /// Plain physics: bodies move by their velocity, rest on static colliders, and overlapping
    /// bounds send trigger and collision messages. Queries test the colliders' bounds.
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // Touching surfaces count as a contact.
        private const float k_ContactSlop = 1e-3f;

        private static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        private static readonly HashSet<(int, int)> s_IgnoredPairs = new HashSet<(int, int)>();
        private static Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();

        public static Vector3 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        public static bool queriesHitTriggers { get; set; } = true;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
            {
                return;
            }
            if (ignore)
            {
                s_IgnoredPairs.Add(PairKey(collider1, collider2));
            }
            else
            {
                s_IgnoredPairs.Remove(PairKey(collider1, collider2));
            }
        }

        // Queries

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out RaycastHit l_Hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            Vector3 l_Direction = direction.normalized;
            if (l_Direction.sqrMagnitude < 0.5f)
            {
                return false;
            }
            bool l_Found = false;
            foreach (Collider l_Collider in QueryColliders(layerMask, queryTriggerInteraction))
            {
                // The hit is taken where the ray enters the collider's world-aligned box, so its
                // point and normal lie on that box and the normal always runs along a world axis,
                // rather than on the collider's own surface as in Unity.
                if (IntersectRay(l_Collider.bounds, origin, l_Direction, out float l_Distance, out Vector3 l_Normal)
                    && l_Distance <= maxDistance && (!l_Found || l_Distance < hitInfo.m_Distance))
                {
                    l_Found = true;
                    hitInfo.m_Collider = l_Collider;
                    hitInfo.m_Distance = l_Distance;
                    hitInfo.m_Point = origin + l_Direction * l_Distance;
                    hitInfo.m_Normal = l_Normal;
                }
            }
            return l_Found;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out RaycastHit l_Hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out RaycastHit l_Hit, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 l_Delta = end - start;
            return Raycast(start, l_Delta, out hitInfo, l_Delta.magnitude, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> l_Result = new List<Collider>();
            foreach (Collider l_Collider in QueryColliders(layerMask, queryTriggerInteraction))
            {
                if (SqrDistance(l_Collider.bounds, position) <= radius * radius)
                {
                    l_Result.Add(l_Collider);
                }
            }
            return l_Result.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int l_Count = 0;
            foreach (Collider l_Collider in QueryColliders(layerMask, queryTriggerInteraction))
            {
                if (l_Count >= results.Length)
                {
                    break;
                }
                if (SqrDistance(l_Collider.bounds, position) <= radius * radius)
                {
                    results[l_Count++] = l_Collider;
                }
            }
            return l_Count;
        }

        /// The half extents of the axis-aligned box that holds a box of these half extents turned by i_Rotation.
        internal static Vector3 TurnedExtents(Quaternion i_Rotation, Vector3 i_HalfExtents)
        {
            Vector3 l_X = i_Rotation * new Vector3(i_HalfExtents.x, 0f, 0f);
            Vector3 l_Y = i_Rotation * new Vector3(0f, i_HalfExtents.y, 0f);
            Vector3 l_Z = i_Rotation * new Vector3(0f, 0f, i_HalfExtents.z);
            return new Vector3(
                Math.Abs(l_X.x) + Math.Abs(l_Y.x) + Math.Abs(l_Z.x),
                Math.Abs(l_X.y) + Math.Abs(l_Y.y) + Math.Abs(l_Z.y),
                Math.Abs(l_X.z) + Math.Abs(l_Y.z) + Math.Abs(l_Z.z));
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The turned box is widened to the axis-aligned box that holds it, so colliders near
            // its corners count as overlapping, unlike Unity, which tests the turned box itself.
            Bounds l_Box = new Bounds(center, TurnedExtents(orientation, halfExtents) * 2f);
            int l_Count = 0;
            foreach (Collider l_Collider in QueryColliders(layerMask, queryTriggerInteraction))
            {
                if (l_Count >= results.Length)
                {
                    break;
                }
                if (l_Box.Intersects(l_Collider.bounds))
                {
                    results[l_Count++] = l_Collider;
                }
            }
            return l_Count;
        }

        // Simulation

        /// One physics step: moves the bodies, sets those that sank into a static collider back on
        /// its top, then sends the trigger and collision messages of the overlaps.
        public static void Simulate(float step)
        {
            List<Collider> l_Colliders = LiveColliders();
            Dictionary<Collider, Rigidbody> l_BodyOf = new Dictionary<Collider, Rigidbody>();
            Dictionary<Rigidbody, List<Collider>> l_Solids = new Dictionary<Rigidbody, List<Collider>>();
            // Only colliders with no rigidbody go here, so a moving body passes through colliders
            // on kinematic bodies and on other moving bodies instead of being stopped by them as
            // in Unity.
            List<Collider> l_Statics = new List<Collider>();
            foreach (Collider l_Collider in l_Colliders)
            {
                Rigidbody l_Body = l_Collider.attachedRigidbody;
                l_BodyOf[l_Collider] = l_Body;
                if (l_Collider.isTrigger)
                {
                    continue;
                }
                if (l_Body == null)
                {
                    l_Statics.Add(l_Collider);
                }
                else
                {
                    if (!l_Solids.TryGetValue(l_Body, out List<Collider> l_List))
                    {
                        l_List = new List<Collider>();
                        l_Solids[l_Body] = l_List;
                    }
                    l_List.Add(l_Collider);
                }
            }

            foreach (Rigidbody l_Body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (l_Body.isKinematic)
                {
                    l_Body.Step(step, s_Gravity);
                    continue;
                }
                l_Solids.TryGetValue(l_Body, out List<Collider> l_Own);
                float l_CenterBefore = l_Own != null ? Union(l_Own).center.y : 0f;
                l_Body.Step(step, s_Gravity);
                if (l_Own != null)
                {
                    Land(l_Body, l_Own, l_CenterBefore, l_Statics);
                }
                l_Body.UpdateSleep();
            }

            SendContacts(l_Colliders, l_BodyOf);
        }

        /// A body that sank into a static collider from above is set back on its top; one that moved
        /// into its side (a wall standing above the body's center) is set back out by the shorter way.
        private static void Land(Rigidbody i_Body, List<Collider> i_Own, float i_CenterBefore, List<Collider> i_Statics)
        {
            float l_Lift = 0f;
            Vector3 l_Push = Vector3.zero;
            foreach (Collider l_Own in i_Own)
            {
                Bounds l_Bounds = l_Own.bounds;
                foreach (Collider l_Static in i_Statics)
                {
                    Bounds l_Ground = l_Static.bounds;
                    float l_Top = l_Ground.max.y;
                    if (s_IgnoredPairs.Contains(PairKey(l_Own, l_Static)))
                    {
                        continue;
                    }
                    if (l_Bounds.min.x < l_Ground.max.x && l_Bounds.max.x > l_Ground.min.x
                        && l_Bounds.min.z < l_Ground.max.z && l_Bounds.max.z > l_Ground.min.z
                        && l_Bounds.min.y < l_Top && l_Bounds.max.y > l_Ground.min.y)
                    {
                        if (i_CenterBefore >= l_Top)
                        {
                            l_Lift = Math.Max(l_Lift, l_Top - l_Bounds.min.y);
                        }
                        else
                        {
                            SidePush(l_Bounds, l_Ground, ref l_Push);
                        }
                    }
                }
            }
            if (l_Lift > 0f)
            {
                i_Body.Land(l_Lift);
            }
            if (l_Push != Vector3.zero)
            {
                i_Body.Block(l_Push);
            }
        }

        private static void SidePush(Bounds i_Bounds, Bounds i_Wall, ref Vector3 io_Push)
        {
            float l_ToMinX = i_Bounds.max.x - i_Wall.min.x;
            float l_ToMaxX = i_Wall.max.x - i_Bounds.min.x;
            float l_ToMinZ = i_Bounds.max.z - i_Wall.min.z;
            float l_ToMaxZ = i_Wall.max.z - i_Bounds.min.z;
            float l_X = l_ToMinX < l_ToMaxX ? -l_ToMinX : l_ToMaxX;
            float l_Z = l_ToMinZ < l_ToMaxZ ? -l_ToMinZ : l_ToMaxZ;
            if (Math.Abs(l_X) <= Math.Abs(l_Z))
            {
                io_Push.x = Math.Abs(l_X) > Math.Abs(io_Push.x) ? l_X : io_Push.x;
            }
            else
            {
                io_Push.z = Math.Abs(l_Z) > Math.Abs(io_Push.z) ? l_Z : io_Push.z;
            }
        }

        private static void SendContacts(List<Collider> i_Colliders, Dictionary<Collider, Rigidbody> i_BodyOf)
        {
            int l_Count = i_Colliders.Count;
            Bounds[] l_Bounds = new Bounds[l_Count];
            for (int i = 0; i < l_Count; i++)
            {
                l_Bounds[i] = i_Colliders[i].bounds;
            }

            Dictionary<(int, int), Contact> l_Current = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < l_Count; i++)
            {
                Collider a = i_Colliders[i];
                Rigidbody l_BodyA = i_BodyOf[a];
                for (int j = i + 1; j < l_Count; j++)
                {
                    Collider b = i_Colliders[j];
                    Rigidbody l_BodyB = i_BodyOf[b];
                    if ((l_BodyA == null && l_BodyB == null) || (l_BodyA != null && ReferenceEquals(l_BodyA, l_BodyB)))
                    {
                        continue;
                    }
                    // No layer check is made for pairs, so colliders on layers that Unity's layer
                    // collision settings keep apart still get trigger and collision messages here.
                    bool l_Trigger = a.isTrigger || b.isTrigger;
                    bool l_Dynamic = (l_BodyA != null && !l_BodyA.isKinematic) || (l_BodyB != null && !l_BodyB.isKinematic);
                    if (!l_Trigger && !l_Dynamic)
                    {
                        continue;
                    }
                    (int, int) l_Key = PairKey(a, b);
                    if (s_IgnoredPairs.Contains(l_Key) || !Touch(l_Bounds[i], l_Bounds[j]))
                    {
                        continue;
                    }
                    l_Current[l_Key] = new Contact { m_A = a, m_B = b, m_BodyA = l_BodyA, m_BodyB = l_BodyB, m_Trigger = l_Trigger, m_BoundsA = l_Bounds[i], m_BoundsB = l_Bounds[j] };
                }
            }

            Dictionary<(int, int), Contact> l_Previous = s_Contacts;
            s_Contacts = l_Current;
            foreach (KeyValuePair<(int, int), Contact> l_Pair in l_Previous)
            {
                Contact l_Old = l_Pair.Value;
                if (!l_Current.ContainsKey(l_Pair.Key) && l_Old.m_A.IsLive && l_Old.m_B.IsLive)
                {
                    Send(l_Old, l_Old.m_Trigger ? "OnTriggerExit" : "OnCollisionExit");
                }
            }
            foreach (KeyValuePair<(int, int), Contact> l_Pair in l_Current)
            {
                Contact l_Contact = l_Pair.Value;
                bool l_Stay = l_Previous.TryGetValue(l_Pair.Key, out Contact l_Old) && l_Old.m_Trigger == l_Contact.m_Trigger;
                if (l_Contact.m_Trigger)
                {
                    Send(l_Contact, l_Stay ? "OnTriggerStay" : "OnTriggerEnter");
                }
                else
                {
                    Send(l_Contact, l_Stay ? "OnCollisionStay" : "OnCollisionEnter");
                }
            }
        }

        private static void Send(Contact i_Contact, string i_Message)
        {
            if (i_Contact.m_Trigger)
            {
                SendTo(i_Contact.m_A, i_Contact.m_BodyA, i_Message, i_Contact.m_B);
                SendTo(i_Contact.m_B, i_Contact.m_BodyB, i_Message, i_Contact.m_A);
            }
            else
            {
                SendTo(i_Contact.m_A, i_Contact.m_BodyA, i_Message, MakeCollision(i_Contact.m_A, i_Contact.m_BodyA, i_Contact.m_BoundsA, i_Contact.m_B, i_Contact.m_BodyB, i_Contact.m_BoundsB));
                SendTo(i_Contact.m_B, i_Contact.m_BodyB, i_Message, MakeCollision(i_Contact.m_B, i_Contact.m_BodyB, i_Contact.m_BoundsB, i_Contact.m_A, i_Contact.m_BodyA, i_Contact.m_BoundsA));
            }
        }

        private static void SendTo(Collider i_Collider, Rigidbody i_Body, string i_Message, object i_Argument)
        {
            GameObject l_Object = i_Collider != null ? i_Collider.gameObject : null;
            if (l_Object != null)
            {
                l_Object.SendMessage(i_Message, i_Argument, SendMessageOptions.DontRequireReceiver);
            }
            if (i_Body != null && i_Body.gameObject != null && !ReferenceEquals(i_Body.gameObject, l_Object))
            {
                i_Body.gameObject.SendMessage(i_Message, i_Argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// The collision as the receiver sees it: the other collider, their relative velocity, and a
        /// contact in the middle of the overlap whose normal points towards the moving body.
        private static Collision MakeCollision(Collider i_Self, Rigidbody i_SelfBody, Bounds i_SelfBounds, Collider i_Other, Rigidbody i_OtherBody, Bounds i_OtherBounds)
        {
            Vector3 l_Min = Vector3.Max(i_SelfBounds.min, i_OtherBounds.min);
            Vector3 l_Max = Vector3.Min(i_SelfBounds.max, i_OtherBounds.max);
            Vector3 l_Depth = l_Max - l_Min;
            int l_Axis = 0;
            for (int i = 1; i < 3; i++)
            {
                if (l_Depth[i] < l_Depth[l_Axis])
                {
                    l_Axis = i;
                }
            }
            float l_Side = i_SelfBounds.center[l_Axis] >= i_OtherBounds.center[l_Axis] ? 1f : -1f;
            if (i_SelfBody == null || (i_SelfBody.isKinematic && i_OtherBody != null && !i_OtherBody.isKinematic))
            {
                l_Side = -l_Side;
            }
            Vector3 l_Normal = Vector3.zero;
            l_Normal[l_Axis] = l_Side;
            Vector3 l_SelfVelocity = i_SelfBody != null ? i_SelfBody.m_StepVelocity : Vector3.zero;
            Vector3 l_OtherVelocity = i_OtherBody != null ? i_OtherBody.m_StepVelocity : Vector3.zero;
            // A single contact point in the middle of the two boxes' overlap, with a normal along
            // one world axis, unlike Unity, which reports the contact points of the actual shapes.
            ContactPoint l_Point = new ContactPoint { m_Point = (l_Min + l_Max) * 0.5f, m_Normal = l_Normal, m_ThisCollider = i_Self, m_OtherCollider = i_Other };
            return new Collision { m_Collider = i_Other, m_Rigidbody = i_OtherBody, m_RelativeVelocity = l_OtherVelocity - l_SelfVelocity, m_Contacts = new[] { l_Point } };
        }

        // Helpers

        private class Contact
        {
            public Collider m_A;
            public Collider m_B;
            public Rigidbody m_BodyA;
            public Rigidbody m_BodyB;
            public bool m_Trigger;
            public Bounds m_BoundsA;
            public Bounds m_BoundsB;
        }

        private static (int, int) PairKey(Collider i_A, Collider i_B)
        {
            int a = i_A.GetInstanceID();
            int b = i_B.GetInstanceID();
            return a < b ? (a, b) : (b, a);
        }

        private static List<Collider> LiveColliders()
        {
            List<Collider> l_Result = new List<Collider>();
            foreach (Collider l_Collider in Object.FindObjectsOfType<Collider>())
            {
                if (l_Collider.IsLive)
                {
                    l_Result.Add(l_Collider);
                }
            }
            return l_Result;
        }

        private static IEnumerable<Collider> QueryColliders(int i_LayerMask, QueryTriggerInteraction i_Triggers)
        {
            bool l_HitTriggers = i_Triggers == QueryTriggerInteraction.Collide || (i_Triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider l_Collider in LiveColliders())
            {
                if ((i_LayerMask & (1 << l_Collider.gameObject.layer)) != 0 && (l_HitTriggers || !l_Collider.isTrigger))
                {
                    yield return l_Collider;
                }
            }
        }

        private static Bounds Union(List<Collider> i_Colliders)
        {
            Bounds l_Bounds = i_Colliders[0].bounds;
            for (int i = 1; i < i_Colliders.Count; i++)
            {
                l_Bounds.Encapsulate(i_Colliders[i].bounds);
            }
            return l_Bounds;
        }

        private static bool Touch(Bounds i_A, Bounds i_B)
        {
            Vector3 l_MinA = i_A.min, l_MaxA = i_A.max, l_MinB = i_B.min, l_MaxB = i_B.max;
            return l_MinA.x <= l_MaxB.x + k_ContactSlop && l_MaxA.x >= l_MinB.x - k_ContactSlop
                && l_MinA.y <= l_MaxB.y + k_ContactSlop && l_MaxA.y >= l_MinB.y - k_ContactSlop
                && l_MinA.z <= l_MaxB.z + k_ContactSlop && l_MaxA.z >= l_MinB.z - k_ContactSlop;
        }

        private static float SqrDistance(Bounds i_Bounds, Vector3 i_Point)
        {
            Vector3 l_Min = i_Bounds.min;
            Vector3 l_Max = i_Bounds.max;
            Vector3 l_Closest = new Vector3(Mathf.Clamp(i_Point.x, l_Min.x, l_Max.x), Mathf.Clamp(i_Point.y, l_Min.y, l_Max.y), Mathf.Clamp(i_Point.z, l_Min.z, l_Max.z));
            return (l_Closest - i_Point).sqrMagnitude;
        }

        /// Slab test of a ray against a box; a ray that starts inside the box does not hit it.
        private static bool IntersectRay(Bounds i_Bounds, Vector3 i_Origin, Vector3 i_Direction, out float o_Distance, out Vector3 o_Normal)
        {
            Vector3 l_Min = i_Bounds.min;
            Vector3 l_Max = i_Bounds.max;
            float l_Near = float.NegativeInfinity;
            float l_Far = float.PositiveInfinity;
            int l_Axis = -1;
            o_Distance = 0f;
            o_Normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(i_Direction[i]) < 1e-8f)
                {
                    if (i_Origin[i] < l_Min[i] || i_Origin[i] > l_Max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float l_T1 = (l_Min[i] - i_Origin[i]) / i_Direction[i];
                float l_T2 = (l_Max[i] - i_Origin[i]) / i_Direction[i];
                if (l_T1 > l_T2)
                {
                    float l_Swap = l_T1;
                    l_T1 = l_T2;
                    l_T2 = l_Swap;
                }
                if (l_T1 > l_Near)
                {
                    l_Near = l_T1;
                    l_Axis = i;
                }
                l_Far = Math.Min(l_Far, l_T2);
            }
            if (l_Axis < 0 || l_Near > l_Far || l_Near < 0f)
            {
                return false;
            }
            o_Distance = l_Near;
            o_Normal[l_Axis] = i_Direction[l_Axis] > 0f ? -1f : 1f;
            return true;
        }
    }
}
