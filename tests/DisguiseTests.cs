/*
 * Jobs 2 and 3: a spawned droid dresses as a player, offline and through the room's RPC, and the
 * rules that rests on (victim choice, rig mirroring, the checked mistakes).
 */
using System.Collections.Generic;
using System.Linq;
using FellowDroid.Example;
using UnityEngine;
using Xunit;

namespace FellowDroid.Tests
{
    /// <summary>
    /// The tests that drive the host call Host.Load and build a fresh Level first, so a droid or
    /// player from an earlier test does not carry over; the RigMirror and Victims tests call their
    /// helpers directly.
    /// </summary>
    public class DisguiseTests
    {
        /// <summary>
        /// Two droids picking variants 0 and 1 must each wear a different one of the two players,
        /// and the test does not fix which droid gets which name.
        /// </summary>
        [Fact]
        public void SpawnedDroidsDressAsTwoDifferentPlayers()
        {
            Host.Load();
            // Cfg.Scale is shared static state, so the finally block sets it back to 1 even when
            // an assert fails; the 1.50 scales below come from this setting.
            Cfg.Scale.Value = 1.5f;
            try
            {
                var level = Level.Build(new[] { "Alice", "Bob" }, false);
                var a = level.SpawnDroid(Vector3.zero, Quaternion.identity);
                var b = level.SpawnDroid(new Vector3(6f, 0f, 0f), Quaternion.identity);
                var log = Host.Capture(() => { level.Fire(a, "PickRandomVariantRPC", 0); level.Fire(b, "PickRandomVariantRPC", 1); });

                // The names are sorted before comparing, so either assignment of players to droids
                // passes.
                Assert.Equal(new[] { "Alice", "Bob" }, new[] { level.Tag(a).text, level.Tag(b).text }.OrderBy(n => n));
                // The droid dressed as Alice is found by its tag because the pick order is not
                // fixed.
                var alice = level.Tag(a).text == "Alice" ? a : b;
                var text = level.Describe(alice);
                Assert.Contains("+ [RIG]/Hips/Spine/Head/Hat scale 0.75\n", text);
                Assert.Contains("+ [RIG]/Hips/Spine/Cape scale 0.75 bones [RIG]/Hips/Spine, [RIG]/Hips\n", text);
                Assert.Contains("+ [RIG]/Hips/Spine/BackpackSocket scale 1.00\n", text);
                Assert.Contains("+ [RIG]/Hips/Spine/BackpackSocket/Backpack scale 0.75\n", text);
                Assert.Contains("+ [RIG]/Hips/Spine/Head/HeadDecorations/Flower scale 1.50\n", text);
                Assert.Contains("+ FellowDroidWorldDecorations/Halo scale 1.50\n", text);
                // Scarf must not appear in the description.
                Assert.DoesNotContain("Scarf", text);
                Assert.Contains("mesh_head_top hidden colour red\n", text);
                Assert.Contains("mesh_body_top colour blue\n", text);
                var hat = alice.GetComponentsInChildren<Renderer>(true).Single(r => r.name == "Hat");
                // The hat's shared material must have a red channel of 1, and the hat must sit on
                // the Enemy layer.
                Assert.Equal(1f, hat.sharedMaterial.GetColor(Shader.PropertyToID("_AlbedoColor")).r);
                Assert.Equal(LayerMask.NameToLayer("Enemy"), hat.gameObject.layer);
                Assert.Contains("на игроке Alice видно 5 вещей (одежда 3, украшения 2), на дроида надето 5", log);
                // The other droid's description must not mark any part as hidden.
                Assert.DoesNotContain("hidden", level.Describe(alice == a ? b : a));
            }
            finally
            {
                Cfg.Scale.Value = 1f;
            }
        }

        [Theory]
        [InlineData("no players", "некого копировать")]
        [InlineData("cosmetics off", "в лобби выключена косметика")]
        [InlineData("no rig", "у дроида не нашёлся узел [RIG]")]
        public void MistakesLeaveTheDroidPlain(string mistake, string logged)
        {
            Host.Load();
            var level = Level.Build(mistake == "no players" ? new string[0] : new[] { "Alice" }, false);
            if (mistake == "cosmetics off") GameplayManager.instance.cosmetics = false;
            var droid = level.SpawnDroid(Vector3.zero, Quaternion.identity);
            // Renaming the node makes it impossible to find [RIG] by name, while the rest of the
            // hierarchy stays as it was.
            if (mistake == "no rig") droid.GetComponentsInChildren<Transform>(true).Single(t => t.name == "[RIG]").name = "Rig";
            // The snapshot is taken before the RPC, so the equal description after it shows that
            // nothing was added, hidden or recoloured.
            var plain = level.Describe(droid);

            Assert.Contains(logged, Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 0)));
            Assert.Equal(plain, level.Describe(droid));
        }

        [Fact]
        public void NewLevelFreesEveryPlayerAgain()
        {
            Host.Load();
            for (var round = 0; round < 12; round++)
            {
                var level = Level.Build(new[] { "Alice", "Bob" }, false);
                var a = level.SpawnDroid(Vector3.zero, Quaternion.identity);
                var b = level.SpawnDroid(new Vector3(6f, 0f, 0f), Quaternion.identity);
                Host.Capture(() => { level.Fire(a, "PickRandomVariantRPC", 0); level.Fire(b, "PickRandomVariantRPC", 0); });
                Assert.NotEqual(level.Tag(a).text, level.Tag(b).text);
            }
        }

        /// <summary>
        /// The rows show the fallback order. In the first row, living ids that are not yet used
        /// come first: {2} gives 2. In the second row every living id is used, so the pick falls
        /// back to the living ids {1,2}, and roll 1 gives 2, not the unused 3. In the fourth row
        /// the pool is all ids, and roll 9 is clamped to the last index, giving 2. In the fifth
        /// row, roll -3 is clamped to index 0, giving 4. Empty inputs give -1.
        /// </summary>
        [Theory]
        [InlineData(new[] { 1, 2 }, new[] { 1, 2, 3 }, new[] { 1 }, 0, 2)]
        [InlineData(new[] { 1, 2 }, new[] { 1, 2, 3 }, new[] { 1, 2 }, 1, 2)]
        [InlineData(new int[0], new[] { 1, 2 }, new[] { 1 }, 0, 2)]
        [InlineData(new int[0], new[] { 1, 2 }, new[] { 1, 2 }, 9, 2)]
        [InlineData(new[] { 4, 5 }, new[] { 4, 5 }, new int[0], -3, 4)]
        [InlineData(new int[0], new int[0], new int[0], 0, -1)]
        public void VictimsFallBackInOrderAndClampTheRoll(int[] alive, int[] all, int[] used, int roll, int expected)
        {
            Assert.Equal(expected, Victims.Pick(alive, all, used, n => roll));
        }

        [Fact]
        public void RigMirrorSkipsCreatesAndCountsSameNamedSiblings()
        {
            var source = new GameObject("Player").transform;
            var sourceHips = Child(source, "Hips");
            var head = Child(Child(Child(sourceHips, "Spine"), "Chest"), "Head");
            head.localPosition = new Vector3(0f, 2f, 0f);
            var firstArm = Child(sourceHips, "Arm");
            Child(sourceHips, "Leg");
            var secondArm = Child(sourceHips, "Arm");
            var target = new GameObject("Droid").transform;
            var targetHips = Child(target, "Hips");
            var chest = Child(targetHips, "Chest");
            var targetArm = Child(targetHips, "Arm");
            var created = new List<GameObject>();

            // The target has no Spine, so the mirrored Head is created under the target's Chest,
            // keeps its local y of 2 and is recorded as the only created object.
            var mirroredHead = RigMirror.Mirror(source, target, head, created);
            Assert.Same(chest, mirroredHead.parent);
            Assert.Equal(2f, mirroredHead.localPosition.y);
            Assert.Equal(new[] { mirroredHead.gameObject }, created);

            // The first Arm matches the Arm that already exists in the target, so nothing is
            // created.
            Assert.Same(targetArm, RigMirror.Mirror(source, target, firstArm, created));
            // The second Arm among Hips' children has no second match in the target, so a new node
            // is made under Hips and added to created.
            var mirroredSecond = RigMirror.Mirror(source, target, secondArm, created);
            Assert.Equal(new[] { mirroredHead.gameObject, mirroredSecond.gameObject }, created);
            Assert.Same(targetHips, mirroredSecond.parent);
        }

        [Fact]
        public void RoomMasterSendsTheChoiceThroughTheRpc()
        {
            Host.Load();
            // Passing true builds a level in a room, and the test must then log no Photon error
            // while the droid is still tagged with the player's name.
            var level = Level.Build(new[] { "Alice" }, true);
            var droid = level.SpawnDroid(Vector3.zero, Quaternion.identity);
            var log = Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 0));
            Assert.DoesNotContain("[Error:Photon]", log);
            Assert.Equal("Alice", level.Tag(droid).text);
        }

        [Fact]
        public void ClientWearsOnlyWhatTheRpcNames()
        {
            Host.Load();
            var level = Level.Build(new[] { "Alice" }, true);
            // As a non-master, the variant RPC alone must leave the droid plain. Only
            // FellowDroidWearRPC changes it: an unknown id (999) is logged and changes nothing,
            // while 1001 dresses the droid as the level's player.
            SemiFunc.IsMaster = false;
            var droid = level.SpawnDroid(Vector3.zero, Quaternion.identity);
            var plain = level.Describe(droid);
            Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 0));
            Assert.Equal(plain, level.Describe(droid));

            Assert.Contains("игрок 999 не найден", Host.Capture(() => level.Fire(droid, "FellowDroidWearRPC", 999)));
            Assert.Equal(plain, level.Describe(droid));

            Host.Capture(() => level.Fire(droid, "FellowDroidWearRPC", 1001));
            Assert.Equal("Alice", level.Tag(droid).text);
            Assert.Contains("/Hat ", level.Describe(droid));
        }

        /// <summary>
        /// With worldPositionStays false, the local values stay at their defaults, so the child
        /// starts at its parent's origin.
        /// </summary>
        private static Transform Child(Transform parent, string name)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent, false);
            return child;
        }
    }
}
