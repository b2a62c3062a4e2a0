// Stand-in for UnityEngine's Rigidbody2D, joints and effectors (engine not present): they hold their
// fields; nothing is simulated or solved, the host moves bodies.
namespace UnityEngine
{
    /// <summary>
    /// Rigidbody2D, joints and effectors only store their settings; nothing simulates bodies,
    /// solves joints or applies effector forces.
    /// </summary>
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    [System.Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    /// <summary>A body: position and rotation are the transform's; velocities are kept as set.</summary>
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public RigidbodyConstraints2D constraints;
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool simulated = true;
        private bool _sleeping;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        /// <summary>Changes the velocity by the force over one fixed step (or the impulse) per unit mass.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0f) return;
            // The velocity changes at once in this stub, unlike Unity, which applies the force at
            // the next physics step.
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
            _sleeping = false;
        }

        /// <summary>
        /// Moves the transform at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;
        public void Sleep() { _sleeping = true; velocity = Vector2.zero; angularVelocity = 0f; }
        public void WakeUp() => _sleeping = false;
        public bool IsSleeping() => _sleeping;
        public bool IsAwake() => !_sleeping;
    }

    [System.Serializable]
    public struct JointAngleLimits2D { public float min; public float max; }

    /// <summary>A joint: connection and settings only; it never breaks or pulls.</summary>
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public bool enableCollision;
        public float breakForce = float.PositiveInfinity;
        /// <summary>
        /// Always zero in this stub, unlike Unity, which reports the force the joint applied.
        /// </summary>
        public Vector2 reactionForce => Vector2.zero;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        public Vector2 GetReactionForce(float timeStep) => Vector2.zero;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useLimits;
        public JointAngleLimits2D limits;
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
        public bool maxDistanceOnly;
        public bool autoConfigureDistance = true;
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
        public float frequency = 1f;
        public float dampingRatio;
        public bool autoConfigureDistance = true;
    }

    public class Effector2D : Behaviour
    {
        public bool useColliderMask;
        public int colliderMask = -1;
    }

    /// <summary>An area force: settings only; bodies inside are not pushed.</summary>
    public class AreaEffector2D : Effector2D
    {
        public float forceAngle;
        public float forceMagnitude;
        public float forceVariation;
        public bool useGlobalAngle;
        public float drag;
        public float angularDrag;
    }
}
