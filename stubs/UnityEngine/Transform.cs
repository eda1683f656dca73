/*
 * Stand-in for the engine's Transform and RectTransform: the hierarchy with its sibling order, local
 * and world position, rotation and scale, and enumeration of the children.
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return parentTransform; } }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var position = this.position;
            var rotation = this.rotation;
            var scale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (!worldPositionStays) return;
            this.position = position;
            this.rotation = rotation;
            localScale = newParent == null ? scale : Vector3.Divide(scale, newParent.lossyScale);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>True when this is parent itself or lies anywhere under it.</summary>
        public bool IsChildOf(Transform parent)
        {
            for (var node = this; node != null; node = node.parentTransform)
                if (node == parent) return true;
            return false;
        }

        public Vector3 lossyScale
        {
            // Axis scales just multiply here, unlike Unity, whose lossyScale also folds in the
            // parents' rotations, so the two differ under rotated non-uniform scale.
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPosition;
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                localPosition = Vector3.Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}
