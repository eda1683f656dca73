/*
 * Stand-in for the engine's physics and camera: SphereCollider, Physics.SphereCastAll and
 * Physics.Raycast against the sphere colliders of active objects filtered by layer mask (a cast
 * that starts inside a collider does not hit it), RaycastHit, LayerMask over a fixed layer table,
 * and Camera.main.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        Collide = 2
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        /// <summary>The layer table: a layer's number is its index here.</summary>
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "Player", "Enemy", "UI" };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int bits) { return new LayerMask { value = bits }; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            var bits = 0;
            foreach (var layerName in layerNames)
            {
                var layer = NameToLayer(layerName);
                if (layer >= 0) bits |= 1 << layer;
            }
            return bits;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Only SphereColliders can be hit here, and queryTriggerInteraction is ignored.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = new List<RaycastHit>();
            foreach (var sphere in Spheres(layerMask))
            {
                RaycastHit hit;
                if (Cast(sphere, origin, radius, direction, maxDistance, out hit)) hits.Add(hit);
            }
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            var found = false;
            foreach (var sphere in Spheres(layerMask))
            {
                RaycastHit hit;
                if (!Cast(sphere, origin, 0f, direction, maxDistance, out hit)) continue;
                if (found && hit.distance >= hitInfo.distance) continue;
                hitInfo = hit;
                found = true;
            }
            return found;
        }

        private static IEnumerable<SphereCollider> Spheres(int layerMask)
        {
            return GameObject.all.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.GetComponents<SphereCollider>()).ToArray();
        }

        // Moves a sphere of castRadius along the ray; it touches the collider where the ray meets
        // the collider grown by castRadius.
        private static bool Cast(SphereCollider sphere, Vector3 origin, float castRadius, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var scale = sphere.transform.lossyScale;
            var radius = sphere.radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            var reach = radius + castRadius;
            var centre = sphere.transform.position;
            var toCentre = centre - origin;
            // A collider the cast starts inside is skipped here, unlike Unity's SphereCastAll,
            // which reports it with distance zero.
            if (toCentre.magnitude <= reach + 1e-4f) return false;

            var dir = direction.normalized;
            var along = Vector3.Dot(toCentre, dir);
            var gap = toCentre.magnitude * toCentre.magnitude - along * along;
            if (along <= 0f || gap > reach * reach) return false;
            var distance = along - (float)Math.Sqrt(reach * reach - gap);
            if (distance > maxDistance) return false;

            var touch = origin + dir * distance;
            hit.collider = sphere;
            hit.distance = distance;
            hit.point = centre + (touch - centre) * (radius / reach);
            return true;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                // Takes the first enabled camera found, unlike Unity, which looks for an enabled
                // camera tagged MainCamera.
                return GameObject.all.Where(go => go.activeInHierarchy)
                    .SelectMany(go => go.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);
            }
        }
    }
}
