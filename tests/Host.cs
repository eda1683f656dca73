/*
 * Loads the plug-in once for the whole test run, as BepInEx does: first from a config with
 * Enabled = false, then from a fresh one. Captures what it logs.
 */
using System;
using System.IO;
using System.Linq;
using FellowDroid.Example;
using HarmonyLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FellowDroid.Tests
{
    /// <summary>
    /// Holds the results of two plug-in loads made once per process by the static constructor;
    /// tests read these fields instead of loading again.
    /// </summary>
    internal static class Host
    {
        internal static readonly string DisabledLog;
        internal static readonly bool PatchedWhenDisabled;
        internal static readonly string LoadLog;
        internal static readonly string ConfigText;

        /// <summary>
        /// The order matters: the disabled load runs first, and its patch check comes before the
        /// enabled load, because Harmony patches stay applied for the rest of the process.
        /// </summary>
        static Host()
        {
            var off = Root();
            Directory.CreateDirectory(Path.Combine(off, "BepInEx", "config"));
            // The config is written before loading, so the plug-in reads Enabled = false instead
            // of creating its defaults.
            File.WriteAllText(Path.Combine(off, "BepInEx", "config", Plugin.Guid + ".cfg"), "[General]\nEnabled = false\n");
            DisabledLog = Capture(() => Level.LoadPlugin(off));
            PatchedWhenDisabled = Harmony.GetAllPatchedMethods().Any();

            // This second root has no config file, so the load writes one with defaults, which is
            // read back afterwards.
            var on = Root();
            LoadLog = Capture(() => Level.LoadPlugin(on));
            ConfigText = File.ReadAllText(Path.Combine(on, "BepInEx", "config", Plugin.Guid + ".cfg"));
        }

        /// <summary>Makes sure the plug-in is loaded.</summary>
        internal static void Load()
        {
        }

        /// <summary>
        /// Runs the action with Console output redirected into a StringWriter and returns what was
        /// written.
        /// </summary>
        internal static string Capture(Action action)
        {
            Load();
            var old = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            // The finally block puts the old writer back even if the action throws, so later
            // output is not lost.
            try { action(); }
            finally { Console.SetOut(old); }
            return log.ToString();
        }

        /// <summary>
        /// Makes a new temp folder named with a 32-hex-digit GUID, so each load gets its own
        /// BepInEx tree.
        /// </summary>
        private static string Root()
        {
            var root = Path.Combine(Path.GetTempPath(), "fellowdroid-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }
    }
}
