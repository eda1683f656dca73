/*
 * Stand-in for the engine's rendering types: Material with colour properties, Shader.PropertyToID,
 * MaterialPropertyBlock, Renderer (whose material is its own copy of the shared one on first use),
 * MeshRenderer, SkinnedMeshRenderer (bones handed out as a copy) and the lighting enums.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<int, Color>(source.colors);
        }

        /// <summary>A property never set reads as transparent black.</summary>
        public Color GetColor(int nameID)
        {
            Color color;
            return colors.TryGetValue(nameID, out color) ? color : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>One id per property name, the same on every call.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class MaterialPropertyBlock
    {
    }

    public class Renderer : Component
    {
        private Material shared;
        private bool ownsMaterial;
        internal MaterialPropertyBlock propertyBlock;

        public bool enabled { get; set; } = true;
        public Transform probeAnchor { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public LightProbeUsage lightProbeUsage { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }

        public Material sharedMaterial
        {
            get { return shared; }
            set { shared = value; ownsMaterial = false; }
        }

        /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    shared = shared == null ? new Material() : new Material(shared);
                    ownsMaterial = true;
                }
                return shared;
            }
        }

        internal override void Cloned()
        {
            ownsMaterial = false;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = properties;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] boneList = new Transform[0];

        public Transform rootBone { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])boneList.Clone(); }
            set { boneList = (Transform[])value.Clone(); }
        }
    }
}
