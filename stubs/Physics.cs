// Stand-in for the Unity engine's physics (UnityEngine): rigidbodies moved by velocity, forces and drag; rays and spheres against box colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        Vector3 force, change;

        /// <summary>
        /// Force and Impulse ignore mass in this stub, so they act like Acceleration and
        /// VelocityChange; in Unity, both Force and Impulse are divided by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
            {
                this.force += force;
            }
            else
            {
                change += force;
            }
        }

        internal void Step()
        {
            if (!isKinematic)
            {
                velocity = (velocity + force * Time.deltaTime + change) * Mathf.Clamp01(1 - drag * Time.deltaTime);
                transform.position += velocity * Time.deltaTime;
            }
            force = change = Vector3.zero;
        }
    }

    /// <summary>A box: its object's position and scale.</summary>
    public class Collider : Component
    {
        internal Vector3 min => transform.position - transform.lossyScale / 2;
        internal Vector3 max => transform.position + transform.lossyScale / 2;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Engine.objects.Where(g => g.inPlay && !g.destroyed && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .Select(g => g.GetComponent<Collider>()).Where(c => c != null);
        }

        internal static void Step()
        {
            foreach (Rigidbody rb in Engine.objects.Where(g => g.inPlay && !g.destroyed && g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList())
            {
                rb.Step();
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        /// <summary>The nearest box the ray enters within maxDistance; boxes the ray starts inside are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            Vector3 d = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
            foreach (Collider c in Colliders(layerMask))
            {
                float[] lo = { c.min.x, c.min.y, c.min.z }, hi = { c.max.x, c.max.y, c.max.z };
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i])
                        {
                            exit = -1;
                        }
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                    if (Math.Min(t1, t2) > enter)
                    {
                        enter = Math.Min(t1, t2);
                        axis = i;
                    }
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance && enter < hitInfo.distance)
                {
                    float[] n = new float[3];
                    n[axis] = -Math.Sign(dir[axis]);
                    hitInfo = new RaycastHit { point = origin + d * enter, normal = new Vector3(n[0], n[1], n[2]), distance = enter, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c =>
            {
                var closest = new Vector3(Math.Clamp(position.x, c.min.x, c.max.x), Math.Clamp(position.y, c.min.y, c.max.y), Math.Clamp(position.z, c.min.z, c.max.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class AudioListener : Behaviour
    {
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }
}
