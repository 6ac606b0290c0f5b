// Stand-in for the Unity engine (not Unity's code): sphere colliders, overlap and ray tests, the
// camera's perspective projection, and the plain renderer, sprite and audio parts. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// The enabled colliders on active objects.
        /// </summary>
        private static IEnumerable<SphereCollider> Colliders()
        {
            return Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<SphereCollider>())
                .Where(c => c.enabled);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.worldRadius).ToArray();
        }

        /// <summary>
        /// Gives the nearest collider that the ray enters or starts in.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (var c in Colliders())
            {
                var toOrigin = ray.origin - c.transform.position;
                float b = Vector3.Dot(toOrigin, ray.direction);
                float discriminant = b * b - toOrigin.sqrMagnitude + c.worldRadius * c.worldRadius;
                if (discriminant < 0)
                {
                    continue;
                }
                float root = (float)Math.Sqrt(discriminant);
                // A ray that starts inside a sphere takes the far root and still hits it; Unity's
                // Physics.Raycast does not report colliders the ray starts inside.
                float distance = -b - root >= 0 ? -b - root : -b + root;
                if (distance >= 0 && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The screen is fixed at 800 by 600 with a 60-degree vertical field of view; Unity uses
        /// the real screen size and the camera's own fieldOfView.
        /// </summary>
        private const float screenWidth = 800, screenHeight = 600, fieldOfView = 60;

        /// <summary>
        /// The enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                return Engine.objects.Where(o => o.CompareTag("MainCamera") && o.activeInHierarchy)
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        private float halfHeight
        {
            get { return (float)Math.Tan(fieldOfView * Math.PI / 360); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3(
                (position.x - screenWidth / 2) / (screenHeight / 2) * halfHeight,
                (position.y - screenHeight / 2) / (screenHeight / 2) * halfHeight,
                1);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>
        /// The inverse of ScreenPointToRay; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                screenWidth / 2 + local.x / local.z / halfHeight * (screenHeight / 2),
                screenHeight / 2 + local.y / local.z / halfHeight * (screenHeight / 2),
                local.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
