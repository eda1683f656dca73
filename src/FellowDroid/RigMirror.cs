/*
 * Maps bones between two transform hierarchies. Path gives a slash-joined chain of names from the
 * root. Mirror walks a source bone up to its root and then descends the target rig, matching each
 * step by name and by its index among same-named siblings. Steps the target lacks are created with
 * the source's local pose and added to created, so the caller can remove them later. Path uses
 * names only, while Mirror also tells apart siblings that share a name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FellowDroid
{
    /// <summary>
    /// Зеркалирование костей между rig'ом жертвы и rig'ом обманщика по ПОРЯДКОВОМУ
    /// пути от корня rig'а: имя узла плюс его номер среди братьев с тем же именем.
    /// </summary>
    internal static class RigMirror
    {
        /// <summary>Путь узла от корня rig'а — «Hips/Spine_01/.../Head».
        /// null, если узел не в этом rig'е.</summary>
        internal static string Path(Transform root, Transform node)
        {
            if (root == null || node == null) return null;
            var parts = new List<string>();
            var current = node;
            // The walk stops at root; if the parent chain runs out first, node is not inside this
            // rig.
            while (current != root)
            {
                if (current == null) return null;
                // Inserting at the front keeps the order root-first: Head under Spine under Hips
                // gives "Hips/Spine/Head".
                parts.Insert(0, current.name);
                current = current.parent;
            }
            return string.Join("/", parts.ToArray());
        }

        /// <summary>Найти в rig'е обманщика узел, соответствующий кости жертвы,
        /// и достроить недостающие узлы пути, копируя локальную позу жертвы.
        /// Созданные объекты добавляются в created.</summary>
        internal static Transform Mirror(Transform sourceRoot, Transform targetRoot,
            Transform sourceNode, List<GameObject> created)
        {
            if (sourceRoot == null || targetRoot == null || sourceNode == null) return null;
            // The source root maps straight to the target root, with no steps.
            if (sourceNode == sourceRoot) return targetRoot;

            var steps = new List<Transform>();
            var current = sourceNode;
            while (current != sourceRoot)
            {
                if (current == null) return null;
                steps.Add(current);
                current = current.parent;
            }
            // Steps were collected leaf-first; reversing them lets the descent start just under
            // the root.
            steps.Reverse();

            var parent = targetRoot;
            for (var i = 0; i < steps.Count; i++)
            {
                var source = steps[i];
                var occurrence = Occurrence(source);

                var existing = ChildAt(parent, source.name, occurrence);
                // If this step is missing but the next one already sits directly under the current
                // parent, the step is skipped and parent stays the same. For source
                // Hips/Spine/Chest and target Hips/Chest, Spine is skipped and Chest is found
                // under Hips.
                if (existing == null && i + 1 < steps.Count)
                {
                    // Уже есть нужный ПОТОМОК этой кости — промежуточный узел пропускаем.
                    var next = steps[i + 1];
                    if (ChildAt(parent, next.name, Occurrence(next)) != null) continue;
                }

                if (existing == null)
                {
                    // The new node gets the source's local position, rotation and scale, so the
                    // rest of the chain built under it keeps the source's offsets.
                    var node = new GameObject(source.name);
                    existing = node.transform;
                    existing.SetParent(parent, false);
                    existing.localPosition = source.localPosition;
                    existing.localRotation = source.localRotation;
                    existing.localScale = source.localScale;
                    if (created != null) created.Add(node);
                }
                parent = existing;
            }
            // This is the deepest matched or created node, which corresponds to sourceNode.
            return parent;
        }

        /// <summary>Сколько братьев с тем же именем стоит перед узлом.</summary>
        private static int Occurrence(Transform node)
        {
            // A node with no parent counts as the first of its name.
            var parent = node.parent;
            if (parent == null) return 0;
            var occurrence = 0;
            for (var i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                // Siblings named A, B, A, with node as the second A, give 1.
                if (child == node) return occurrence;
                if (child.name == node.name) occurrence++;
            }
            return occurrence;
        }

        private static Transform ChildAt(Transform parent, string name, int occurrence)
        {
            var seen = 0;
            for (var i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (child.name != name) continue;
                // This returns the child at index occurrence among children with this name, or
                // null if there are fewer of them.
                if (seen == occurrence) return child;
                seen++;
            }
            return null;
        }
    }
}
