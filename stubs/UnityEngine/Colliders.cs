// Stand-in for Unity's physics (colliders, rigidbodies, wheel colliders and joints): written from what the game's scripts call; plain, see DESIGN.md.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool enabledField = true;
        public bool isTrigger;
        public PhysicMaterial material, sharedMaterial;

        public Collider() { Physics.Register(this); }

        public bool enabled { get { return enabledField; } set { enabledField = value; } }
        public Bounds bounds { get { return GetShape().Bounds(); } }
        // The first rigidbody on this object or above it.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Active { get { return !destroyed && go != null && enabledField && !(this is WheelCollider) && go.activeInHierarchy; } }
        // A collider of no known kind is a unit box at its object.
        internal virtual PhysicsShape GetShape() { return PhysicsShape.Box(transform.position, transform.rotation, transform.lossyScale * 0.5f); }

        internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override PhysicsShape GetShape()
        {
            return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, transform.lossyScale) * 0.5f);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override PhysicsShape GetShape()
        {
            Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
            return PhysicsShape.Round(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;   // 0: X, 1: Y, 2: Z
        internal override PhysicsShape GetShape()
        {
            Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float across = direction == 0 ? MaxAbs(s.y, s.z) : direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z);
            float r = radius * across, half = Math.Max(height * Math.Abs(along) * 0.5f, r);
            Vector3 d = transform.rotation * axis * (half - r);
            return PhysicsShape.Round(c - d, c + d, r);
        }
    }

    // The box of its mesh if it has one with a size, else its renderer's bounds, else a unit box.
    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;
        internal override PhysicsShape GetShape()
        {
            if (sharedMesh != null && sharedMesh.bounds.size != Vector3.zero)
            {
                Bounds m = sharedMesh.bounds;
                return PhysicsShape.Box(transform.TransformPoint(m.center), transform.rotation, Vector3.Scale(m.size, transform.lossyScale) * 0.5f);
            }
            Renderer r = GetComponent<Renderer>();
            if (r != null) return PhysicsShape.Box(r.bounds.center, Quaternion.identity, r.bounds.extents);
            return base.GetShape();
        }
    }

    // A wheel: a sphere that holds its body up off the ground (no friction of its own, and no part in
    // queries or contacts). On the ground its motor drives the body along the wheel's forward turned
    // by steerAngle, its brake holds against the speed along it and its tyre grips sideways.
    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float mass = 20f;
        public float motorTorque, brakeTorque, steerAngle;
        [NonSerialized] float turns;
        public float rpm { get { return turns; } }
        internal override PhysicsShape GetShape()
        {
            Vector3 c = transform.TransformPoint(center);
            return PhysicsShape.Round(c, c, radius);
        }
        internal bool Rolling { get { return !destroyed && go != null && enabled && go.activeInHierarchy && attachedRigidbody != null && attachedRigidbody.Simulated; } }

        // One fixed step on ground of the given normal, the body's weight shared by its grounded wheels:
        // the impulse the tyre gives at r from the centre of mass (all wheels of a body are worked out
        // before any is given). The ground takes its roll and pitch, so it turns the body about the
        // normal only.
        internal Vector3 Grip(Rigidbody rb, Vector3 normal, int grounded, float dt, out Vector3 r)
        {
            Vector3 fwd = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;
            fwd = (fwd - normal * Vector3.Dot(fwd, normal)).normalized;
            Vector3 side = Vector3.Cross(normal, fwd);
            r = transform.TransformPoint(center) - rb.worldCenterOfMass;
            Vector3 v = rb.PointVelocity(r);
            float along = Vector3.Dot(v, fwd);
            turns = along / (2f * (float)Math.PI * radius) * 60f;
            // The tyre holds up to its share of the body's weight (a grip of 1), along and across together.
            float brake = brakeTorque / radius * dt, grip = rb.mass / grounded * Physics.gravity.magnitude * dt;
            float drive = motorTorque / radius * dt - Mathf.Clamp(along / rb.Yielding(r, fwd, normal) / grounded, -brake, brake);
            Vector3 push = fwd * drive - side * (Vector3.Dot(v, side) / rb.Yielding(r, side, normal) / grounded);
            return Vector3.ClampMagnitude(push, grip);
        }
    }

    // Joints hold their values; a hinge or fixed joint without a connected body holds its body in place.
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
    }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { }
    public class SpringJoint : Joint { public float spring = 2f, damper = 0.2f, minDistance, maxDistance; }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public Vector3 centerOfMass;
        [NonSerialized] public Vector3 velocity, angularVelocity;
        [NonSerialized] Vector3 force, acceleration, torque, angularAcceleration;   // gathered until the next step
        [NonSerialized] internal Vector3 preVelocity, lastMove;                      // of the last step, before push-out

        public Rigidbody() { Physics.Register(this); }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }
        // Back to the centre of the body's colliders (the local origin without any).
        public void ResetCenterOfMass()
        {
            Bounds? b = Physics.BodyBounds(this);
            centerOfMass = b.HasValue ? Quaternion.Inverse(transform.rotation) * (b.Value.center - transform.position) : Vector3.zero;
        }

        float Mass { get { return Mathf.Max(mass, 1e-7f); } }
        // The velocity of the body's point at r from its centre of mass.
        internal Vector3 PointVelocity(Vector3 r) { return velocity + Vector3.Cross(angularVelocity, r); }
        // How much the point at r gives to an impulse along d that turns the body about the axis only.
        internal float Yielding(Vector3 r, Vector3 d, Vector3 axis)
        {
            float arm = Vector3.Dot(Vector3.Cross(r, d), axis);
            return 1f / Mass + arm * arm / Inertia();
        }
        internal void PushAt(Vector3 impulse, Vector3 r, Vector3 axis)
        {
            velocity += impulse / Mass;
            angularVelocity += axis * (Vector3.Dot(Vector3.Cross(r, impulse), axis) / Inertia());
        }
        // A scalar moment of inertia from the body's bounds (a unit cube without colliders).
        float Inertia()
        {
            Bounds? b = Physics.BodyBounds(this);
            float size2 = b.HasValue ? b.Value.size.sqrMagnitude : 3f;
            return Mass * Mathf.Max(size2 / 18f, 0.01f);
        }

        // Force and Acceleration wait for the next fixed step; Impulse and VelocityChange apply at once.
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force) force += f;
            else if (mode == ForceMode.Acceleration) acceleration += f;
            else if (mode == ForceMode.Impulse) velocity += f / Mass;
            else velocity += f;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force) torque += t;
            else if (mode == ForceMode.Acceleration) angularAcceleration += t;
            else if (mode == ForceMode.Impulse) angularVelocity += t / Inertia();
            else angularVelocity += t;
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(t), mode); }
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeTorque(new Vector3(x, y, z), mode); }
        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            bool massless = mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange;
            ForceMode torqueMode = mode == ForceMode.Acceleration ? ForceMode.Force : mode == ForceMode.VelocityChange ? ForceMode.Impulse : mode;
            AddTorque(Vector3.Cross(position - worldCenterOfMass, massless ? f * Mass : f), torqueMode);
        }
        // Pushes away from the explosion (lowered by upwardsModifier), falling off linearly to nothing at the
        // radius, measured to the nearest point of the body's bounds.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = worldCenterOfMass, nearest = center;
            Bounds? b = Physics.BodyBounds(this);
            if (b.HasValue)
            {
                Vector3 lo = b.Value.min, hi = b.Value.max;
                nearest = new Vector3(Mathf.Clamp(explosionPosition.x, lo.x, hi.x), Mathf.Clamp(explosionPosition.y, lo.y, hi.y), Mathf.Clamp(explosionPosition.z, lo.z, hi.z));
            }
            float dist = (nearest - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            Vector3 dir = (center - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            if (dir.sqrMagnitude == 0f) dir = Vector3.up;
            AddForce(dir * explosionForce * (explosionRadius > 0f ? 1f - dist / explosionRadius : 1f), mode);
        }

        internal bool Simulated { get { return !destroyed && go != null && !isKinematic && go.activeInHierarchy; } }

        // One fixed step: gravity, gathered forces, drag, constraints, then the move.
        internal void Integrate(float dt)
        {
            Joint joint = GetComponent<Joint>();
            if (joint != null && !(joint is SpringJoint) && joint.connectedBody == null)
            {
                velocity = angularVelocity = preVelocity = lastMove = Vector3.zero;
                force = acceleration = torque = angularAcceleration = Vector3.zero;
                return;
            }
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += (force / Mass + acceleration) * dt;
            if (torque.sqrMagnitude > 0f) angularVelocity += torque / Inertia() * dt;
            angularVelocity += angularAcceleration * dt;
            force = acceleration = torque = angularAcceleration = Vector3.zero;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity = Vector3.ClampMagnitude(angularVelocity * (1f / (1f + angularDrag * dt)), maxAngularVelocity);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0f;
            preVelocity = velocity;

            Vector3 start = transform.position, pos = start + velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                Quaternion q = Quaternion.AngleAxis(angle, angularVelocity);
                Vector3 com = pos + transform.rotation * centerOfMass;
                pos = com + q * (pos - com);
                transform.rotation = q * transform.rotation;
            }
            transform.position = pos;
            lastMove = pos - start;
        }
    }
}
