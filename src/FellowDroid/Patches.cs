/*
 * Looks up the other mod's enemy type by name at runtime and, if both RPC methods exist, attaches
 * postfixes that pass the enemy instance to Disguise once a variant is picked and again when a
 * transform fires. The renderers field is cached once during patching and read later through
 * RenderersOf, so TryPatch must run before RenderersOf can return anything. Errors in the
 * postfixes are logged, not rethrown, so the patched RPC is not broken by them.
 */
using System;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace FellowDroid
{
    /// <summary>
    /// Всё, что говорит с чужим модом WesleysEnemies (LostDroid) — и ничего больше:
    /// постфиксы на PickRandomVariantRPC и TransformImpulseRPC и чтение поля renderers.
    /// </summary>
    internal static class Patches
    {
        private const string TypeName = "WesleysEnemies.AI.LostDroid";
        private static FieldInfo renderersField;

        internal static bool TryPatch(Harmony harmony)
        {
            var type = AccessTools.TypeByName(TypeName);
            // A missing type returns false without touching Harmony, and Plugin logs that the
            // other mod was not found.
            if (type == null) return false;

            var pick = AccessTools.Method(type, "PickRandomVariantRPC");
            var transform = AccessTools.Method(type, "TransformImpulseRPC");
            if (pick == null || transform == null)
            {
                // Обновили чужой мод и переименовали — мод не должен из-за этого падать.
                Plugin.Log.LogWarning(
                    "Fellow Droid: в " + TypeName + " не нашлись PickRandomVariantRPC или TransformImpulseRPC. " +
                    "Похоже, чужой мод обновился и переименовал их.");
                return false;
            }

            // This may be null if the field is absent; patching still goes ahead, and RenderersOf
            // then returns null.
            renderersField = AccessTools.Field(type, "renderers");

            harmony.Patch(pick, postfix: new HarmonyMethod(AccessTools.Method(typeof(Patches), nameof(AfterPickVariant))));
            harmony.Patch(transform, postfix: new HarmonyMethod(AccessTools.Method(typeof(Patches), nameof(AfterTransformImpulse))));
            return true;
        }

        internal static Renderer[] RenderersOf(Component lostDroid)
        {
            if (renderersField == null || lostDroid == null) return null;
            // The as cast yields null when the field holds anything other than a Renderer array.
            return renderersField.GetValue(lostDroid) as Renderer[];
        }

        /// <summary>
        /// Harmony fills __instance by its parameter name; it is typed object because the enemy
        /// type is known only by name.
        /// </summary>
        private static void AfterPickVariant(object __instance)
        {
            try { Disguise.OnDroidSpawn(__instance as Component); }
            catch (Exception error) { Plugin.Log.LogError("Fellow Droid: не удалось надеть маскировку: " + error); }
        }

        private static void AfterTransformImpulse(object __instance)
        {
            try { Disguise.OnDroidTransform(__instance as Component); }
            catch (Exception error) { Plugin.Log.LogError("Fellow Droid: не удалось снять маскировку: " + error); }
        }
    }
}
