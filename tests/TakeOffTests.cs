/*
 * Jobs 5 and 6: the transform, a second spawn and destroying the droid take the disguise off and
 * leave nothing behind.
 */
using FellowDroid.Example;
using UnityEngine;
using Xunit;

namespace FellowDroid.Tests
{
    /// <summary>
    /// Each test dresses a droid, then checks its look and the tag count under the UI parent after
    /// the disguise should come off.
    /// </summary>
    public class TakeOffTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TransformKeepsOrShedsTheDisguise(bool keep)
        {
            Host.Load();
            // This config value is global and is reset to true in finally so later tests see the
            // default.
            Cfg.KeepDisguiseAfterTransform.Value = keep;
            try
            {
                var level = Level.Build(new[] { "Alice" }, false);
                var droid = level.SpawnDroid(Vector3.zero, Quaternion.identity);
                // The plain description is saved so the look after TransformImpulseRPC can be
                // compared with it.
                var plain = level.Describe(droid);
                Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 0));
                var dressed = level.Describe(droid);
                Assert.NotEqual(plain, dressed);

                level.Fire(droid, "TransformImpulseRPC");
                // With keep, the dressed look and its one tag remain; without it, the droid is
                // plain again and no tag is left.
                Assert.Equal(keep ? dressed : plain, level.Describe(droid));
                Assert.Equal(keep ? 1 : 0, level.UiParent.childCount);
            }
            finally
            {
                Cfg.KeepDisguiseAfterTransform.Value = true;
            }
        }

        [Fact]
        public void RespawnReplacesTheOldLookWithNoLeftovers()
        {
            Host.Load();
            var level = Level.Build(new[] { "Alice" }, false);
            var droid = level.SpawnDroid(Vector3.zero, Quaternion.identity);
            Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 0));
            var dressed = level.Describe(droid);
            // A second PickRandomVariantRPC, here with argument 1, must leave the same dressed
            // description and still only one tag, so the old tag is replaced rather than added to.
            Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 1));
            Assert.Equal(dressed, level.Describe(droid));
            Assert.Equal(1, level.UiParent.childCount);
        }

        [Fact]
        public void DestroyingTheDroidTakesItsTagAlong()
        {
            Host.Load();
            var level = Level.Build(new[] { "Alice" }, false);
            var droid = level.SpawnDroid(Vector3.zero, Quaternion.identity);
            Host.Capture(() => level.Fire(droid, "PickRandomVariantRPC", 0));
            Assert.Equal(1, level.UiParent.childCount);
            // Destroying the droid's EnemyParent object must remove the tag at once, with no frame
            // run in between.
            Object.Destroy(droid.GetComponentInParent<EnemyParent>().gameObject);
            Assert.Equal(0, level.UiParent.childCount);
        }
    }
}
