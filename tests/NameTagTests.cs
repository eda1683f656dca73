/*
 * Job 4: the name tag over a disguised droid fades in while the camera looks at it and out when
 * the look is blocked or names may not show; frames keep world decorations at the rig's position
 * and yaw.
 */
using System.Linq;
using FellowDroid.Example;
using UnityEngine;
using WesleysEnemies.AI;
using Xunit;

namespace FellowDroid.Tests
{
    public class NameTagTests
    {
        /// <summary>
        /// Builds a level with two players and spawns droids at the origin and 6 units along x. It
        /// then disguises both with PickRandomVariantRPC(0) inside Capture, which keeps the log out
        /// of the console.
        /// </summary>
        private static Level Dressed(out LostDroid seen, out LostDroid unseen)
        {
            Host.Load();
            var level = Level.Build(new[] { "Alice", "Bob" }, false);
            var a = seen = level.SpawnDroid(Vector3.zero, Quaternion.identity);
            var b = unseen = level.SpawnDroid(new Vector3(6f, 0f, 0f), Quaternion.identity);
            Host.Capture(() => { level.Fire(a, "PickRandomVariantRPC", 0); level.Fire(b, "PickRandomVariantRPC", 0); });
            return level;
        }

        /// <summary>
        /// Runs 60 frames of 1/60 s each, one simulated second.
        /// </summary>
        private static void Second()
        {
            for (var frame = 0; frame < 60; frame++) Engine.RunFrame(1f / 60f);
        }

        [Fact]
        public void TagFadesInWhileLookedAtAndOutAfter()
        {
            LostDroid seen, unseen;
            var level = Dressed(out seen, out unseen);
            Second();
            // After one second the seen droid's tag is expected near its full alpha of 0.5, while
            // the other stays near 0.
            Assert.InRange(level.Tag(seen).color.a, 0.48f, 0.5f);
            Assert.InRange(level.Tag(unseen).color.a, 0f, 0.01f);

            // A yaw of 180 degrees turns the camera away, and one more second should fade the tag
            // back to about 0.
            level.Camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Second();
            Assert.InRange(level.Tag(seen).color.a, 0f, 0.01f);
        }

        [Fact]
        public void NoTagWhenCopyNameTagIsOff()
        {
            // The setting is global, so it is reset in finally; the assembly-level attribute in
            // Host runs tests one at a time.
            Cfg.CopyNameTag.Value = false;
            try
            {
                LostDroid seen, unseen;
                var level = Dressed(out seen, out unseen);
                Assert.Null(level.Tag(seen));
                // No tag object may exist under the UI parent at all, not just a hidden one.
                Assert.Equal(0, level.UiParent.childCount);
            }
            finally
            {
                Cfg.CopyNameTag.Value = true;
            }
        }

        /// <summary>
        /// Each case adds one blocker; only a collider on the Player layer still lets the tag reach
        /// 0.5.
        /// </summary>
        [Theory]
        [InlineData("wall", 0f)]
        [InlineData("player in the way", 0.5f)]
        [InlineData("map open", 0f)]
        [InlineData("names off", 0f)]
        [InlineData("spectating", 0f)]
        public void OnlyAnOpenLookShowsTheTag(string blocker, float alpha)
        {
            LostDroid seen, unseen;
            var level = Dressed(out seen, out unseen);
            if (blocker == "wall" || blocker == "player in the way")
            {
                var wall = new GameObject(blocker);
                // The Default layer is expected to block the look, while the Player layer is not.
                wall.layer = LayerMask.NameToLayer(blocker == "wall" ? "Default" : "Player");
                // The sphere sits at (0, 0.5, -2.5), just in front of the seen droid at the
                // origin.
                wall.transform.position = new Vector3(0f, 0.5f, -2.5f);
                wall.AddComponent<SphereCollider>();
            }
            // Map, player-name and spectate state are global switches that the tag checks each
            // frame.
            if (blocker == "map open") Map.Instance.Active = true;
            if (blocker == "names off") GameplayManager.instance.playerNames = false;
            if (blocker == "spectating") new GameObject("Spectate").AddComponent<SpectateCamera>();
            Second();
            // The window of -0.02 to +0.01 allows for a fade that is not fully finished after one
            // second.
            Assert.InRange(level.Tag(seen).color.a, alpha - 0.02f, alpha + 0.01f);
        }

        [Fact]
        public void TagGoesWhenItsHeadIsGone()
        {
            LostDroid seen, unseen;
            var level = Dressed(out seen, out unseen);
            // GetComponentsInChildren(true) also finds an inactive Head; after one frame only that
            // droid's tag should be gone.
            Object.Destroy(seen.GetComponentsInChildren<Transform>(true).First(t => t.name == "Head").gameObject);
            Engine.RunFrame(1f / 60f);
            Assert.Null(level.Tag(seen));
            Assert.NotNull(level.Tag(unseen));
        }

        [Fact]
        public void WorldDecorationsKeepRigPositionAndYawOnly()
        {
            Host.Load();
            var level = Level.Build(new[] { "Alice" }, false);
            // The spawn has pitch 10 and roll 20, which the anchor is expected to drop while
            // keeping the yaw of 30.
            var droid = level.SpawnDroid(new Vector3(1f, 2f, 3f), Quaternion.Euler(10f, 30f, 20f));
            Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 0));
            // Single also asserts there is exactly one decorations anchor.
            var anchor = droid.GetComponentsInChildren<Transform>(true).Single(t => t.name == "FellowDroidWorldDecorations");
            Engine.RunFrame(1f / 60f);
            // Vector3.ToString prints two decimals, so these strings compare exact rounded values.
            Assert.Equal("(1.00, 2.00, 3.00)", anchor.position.ToString());
            Assert.Equal("(0.00, 30.00, 0.00)", anchor.eulerAngles.ToString());
        }
    }
}
