/*
 * BepInEx calls Awake once. It publishes the logger for the other classes, binds the config and,
 * only when the mod is enabled, creates a Harmony instance and applies the patches. The soft
 * dependency lets the plugin load even when WesleysEnemies is absent.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace FellowDroid
{
    /// <summary>
    /// Дроид среди своих.
    ///
    /// Читает конфиг и, если мод включён и WesleysEnemies найден,
    /// ставит патчи на их LostDroid.
    /// </summary>
    [BepInPlugin(Guid, Name, Version)]
    [BepInDependency("WesleysEnemies", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "sweet.fellowdroid";
        public const string Name = "Fellow Droid";
        public const string Version = "1.0.2";

        internal static ManualLogSource Log;
        private static Harmony harmony;

        private void Awake()
        {
            // Log has to be set before TryPatch runs, because Patches reports failures through it.
            Log = Logger;
            Cfg.Bind(Config);

            if (!Cfg.Enabled.Value)
            {
                Log.LogInfo(Name + " disabled in config, patches not applied.");
                return;
            }

            // The plugin Guid is reused as the Harmony id, so these patches stay grouped under one
            // owner.
            harmony = new Harmony(Guid);
            if (!Patches.TryPatch(harmony))
            {
                Log.LogWarning(Name + ": мод Wesleys Enemies не найден, делать нечего.");
                return;
            }
            Log.LogInfo(Name + " " + Version + " loaded.");
        }
    }
}
