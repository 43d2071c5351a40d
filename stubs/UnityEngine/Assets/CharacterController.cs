// Stand-in for UnityEngine's CharacterController: a capsule collider that moves its transform, first out of any
// collider that moved into it, and stops against other colliders' world bounds one axis at a time, sending OnControllerColliderHit for each collider it stops
// against and OnTriggerEnter/OnTriggerExit as it enters and leaves triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>
    /// There are no velocity, stepOffset, slopeLimit, skinWidth or detectCollisions members, as
    /// Unity's CharacterController has.
    /// </summary>
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        float _fallSpeed;
        List<Collider> _triggers = new List<Collider>();

        public bool isGrounded { get; private set; }

        public override Bounds bounds
        {
            get { return LocalBoxBounds(transform, center, CapsuleSize(radius, height, 1)); }
        }

        // Moves at speed (y ignored) under gravity, over one frame.
        public bool SimpleMove(Vector3 speed)
        {
            _fallSpeed = (isGrounded ? 0f : _fallSpeed) + Physics.gravity.y * Time.deltaTime;
            Move(new Vector3(speed.x, _fallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }

        /// <summary>
        /// With no stepOffset it never climbs a ledge as Unity does: any solid collider entered
        /// sideways stops that axis, however low it is.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 pos = transform.position;
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            List<Collider> others = Physics.Colliders();
            others.RemoveAll(c => c.gameObject == gameObject);
            // Overlap recovery (Unity's default): a collider that moved into the controller pushes it out the shortest way.
            foreach (Collider c in others)
            {
                Bounds b = c.bounds, me = BoundsAt(pos);
                if (c.isTrigger || !Overlaps(me, b))
                    continue;
                Vector3 push = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    foreach (float d in new[] { b.max[i] - me.min[i], b.min[i] - me.max[i] })
                    {
                        if (push == Vector3.zero || Math.Abs(d) < push.magnitude)
                        {
                            push = Vector3.zero;
                            push[i] = d;
                        }
                    }
                }
                pos += push;
            }
            foreach (int axis in new[] { 0, 2, 1 })
            {
                if (motion[axis] == 0f)
                    continue;
                Bounds before = BoundsAt(pos);
                pos[axis] += motion[axis];
                foreach (Collider c in others)
                {
                    Bounds b = c.bounds;
                    Bounds me = BoundsAt(pos);
                    if (c.isTrigger || !Overlaps(me, b) || Overlaps(before, b))
                        continue;
                    pos[axis] += motion[axis] > 0f ? b.min[axis] - me.max[axis] : b.max[axis] - me.min[axis];
                    flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                    Vector3 point = Vector3.Min(Vector3.Max(me.center, b.min), b.max);
                    point[axis] = motion[axis] > 0f ? b.min[axis] : b.max[axis];
                    hits.Add(new ControllerColliderHit(c, point));
                }
            }
            transform.position = pos;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            foreach (ControllerColliderHit hit in hits)
                gameObject.SendMessage("OnControllerColliderHit", hit);
            UpdateTriggers(others);
            return flags;
        }

        void UpdateTriggers(List<Collider> others)
        {
            Bounds me = bounds;
            List<Collider> now = others.FindAll(c => c.isTrigger && Overlaps(me, c.bounds));
            foreach (Collider c in _triggers.ToArray())
            {
                if (!now.Contains(c) && c)
                    Touch(c, "OnTriggerExit");
            }
            foreach (Collider c in now)
            {
                if (!_triggers.Contains(c))
                    Touch(c, "OnTriggerEnter");
            }
            _triggers = now;
        }

        void Touch(Collider trigger, string message)
        {
            trigger.gameObject.SendMessage(message, this);
            gameObject.SendMessage(message, trigger);
        }

        Bounds BoundsAt(Vector3 position)
        {
            Bounds b = bounds;
            b.center += position - transform.position;
            return b;
        }

        // Strict overlap: boxes that only touch do not overlap.
        static bool Overlaps(Bounds a, Bounds b)
        {
            const float skin = 0.0001f;
            for (int i = 0; i < 3; i++)
            {
                if (a.max[i] <= b.min[i] + skin || a.min[i] >= b.max[i] - skin)
                    return false;
            }
            return true;
        }
    }

    public class ControllerColliderHit
    {
        internal ControllerColliderHit(Collider collider, Vector3 point)
        {
            this.collider = collider;
            this.point = point;
        }

        public Collider collider { get; private set; }
        public Vector3 point { get; private set; }

        public Transform transform
        {
            get { return collider.transform; }
        }
    }
}
