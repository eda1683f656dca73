/*
 * Job 1: the plug-in loads, writes its config and patches the droid's two RPCs, or patches nothing
 * when disabled in its config.
 */
using System.Linq;
using HarmonyLib;
using Xunit;

namespace FellowDroid.Tests
{
    /// <summary>
    /// These tests only inspect what Host recorded during its one-time load.
    /// </summary>
    public class LoadTests
    {
        [Fact]
        public void DisabledInConfigPatchesNothing()
        {
            // This call makes sure the static load has run before the recorded fields are read.
            Host.Load();
            Assert.Contains("[Info:Fellow Droid] Fellow Droid disabled in config, patches not applied.", Host.DisabledLog);
            // This flag was recorded before the enabled load, so patches from that load cannot
            // make it true.
            Assert.False(Host.PatchedWhenDisabled);
        }

        [Fact]
        public void LoadWritesConfigAndPatchesBothRpcs()
        {
            Host.Load();
            Assert.Contains("[Info:Fellow Droid] Fellow Droid 1.0.2 loaded.", Host.LoadLog);
            Assert.Contains("[General]", Host.ConfigText);
            // These are defaults and "##" description lines that a freshly written config is
            // expected to contain.
            foreach (var line in new[] { "Enabled = true", "CopyNameTag = true", "KeepDisguiseAfterTransform = true", "Scale = 1", "## Master switch", "## Size correction" })
                Assert.Contains(line, Host.ConfigText);
            // The names are sorted so the comparison does not depend on Harmony's order, and Equal
            // requires exactly these two methods and no others.
            var patched = Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.FullName + "." + m.Name).OrderBy(n => n);
            Assert.Equal(new[] { "WesleysEnemies.AI.LostDroid.PickRandomVariantRPC", "WesleysEnemies.AI.LostDroid.TransformImpulseRPC" }, patched);
        }
    }
}
