/*
 * Declares the mod's user settings as BepInEx config entries under the General section. Bind must
 * run before anything reads an entry's Value, because the static fields stay null until then.
 */
using BepInEx.Configuration;

namespace FellowDroid
{
    internal static class Cfg
    {
        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<bool> CopyNameTag;
        public static ConfigEntry<bool> KeepDisguiseAfterTransform;
        public static ConfigEntry<float> Scale;

        /// <summary>
        /// Each Bind call either creates the entry or loads the value already stored in the file.
        /// The third argument is the default, used when nothing is stored.
        /// </summary>
        public static void Bind(ConfigFile c)
        {
            Enabled = c.Bind("General", "Enabled", true,
                "Master switch for the whole mod. Off means the droid stays exactly as Wesleys Enemies made it.");
            CopyNameTag = c.Bind("General", "CopyNameTag", true,
                "Show the stolen player name above the droid, exactly the way real player names show up. Turn it off if a fake name feels like too much.");
            KeepDisguiseAfterTransform = c.Bind("General", "KeepDisguiseAfterTransform", true,
                "Keep the stolen look after the droid turns into its second form. On by default: the copied outfit is not visible on that form anyway, but the copied colours are, and the creature staying the player's colour reads better than it snapping back to a stock one. Turn it off for a completely plain fight.");
            // Disguise.Attach multiplies each copied item's local scale by this value, so a 0.5
            // scaled item becomes 0.6 at a setting of 1.2.
            Scale = c.Bind("General", "Scale", 1f,
                "Size correction for the copied cosmetics. The droid rig matches the player rig, so 1.0 should be right; raise or lower it only if things sit visibly too big or too small.");
        }
    }
}
