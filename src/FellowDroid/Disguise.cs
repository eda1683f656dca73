/*
 * Disguises a droid as one player. On spawn, the master client or single player picks a player not
 * yet copied this level. In multiplayer it sends that player's view ID to every client by RPC, and
 * offline it applies the choice directly. Each client resolves the ID to its local avatar, hides
 * droid body meshes the player's outfit hides, clones the player's worn cosmetics and head
 * decorations onto the droid rig, recolours the droid's own meshes and adds a name tag. Everything
 * created or changed is recorded in instance lists so TakeOff can undo it. Static state shared by
 * all droids holds the per-level used players, a dormant holder for fresh clones and cached shader
 * IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

namespace FellowDroid
{
    // Добавляется на дроида.
    internal class Disguise : MonoBehaviour
    {
        /// <summary>
        /// View IDs of players already copied since the level object last changed. EnsureLevel
        /// clears this list, and ChooseVictim hands it to Victims.Pick with the candidates.
        /// </summary>
        private static readonly List<int> UsedThisLevel = new List<int>();
        /// <summary>
        /// The last LevelGenerator instance seen, compared by reference to detect a new level.
        /// </summary>
        private static object lastLevel;
        private static Transform holder;

        private const string DecorationFolder = "HeadDecorations";

        /// <summary>
        /// A decoration folder with an ancestor of this name counts as world-space. It is hung on a
        /// shared anchor instead of a mirrored bone.
        /// </summary>
        private const string WorldFollower = "WorldDecorationFollower";

        /// <summary>
        /// spawned holds the cloned items and created holds helper objects such as mirrored nodes
        /// and the world anchor. TakeOff destroys both.
        /// </summary>
        private readonly List<GameObject> spawned = new List<GameObject>();
        private readonly List<GameObject> created = new List<GameObject>();
        /// <summary>
        /// Parallel lists: index i holds a droid renderer and the albedo colour it had before
        /// Recolor, which TakeOff restores pair by pair.
        /// </summary>
        private readonly List<Renderer> tinted = new List<Renderer>();
        private readonly List<Color> tintedWas = new List<Color>();
        /// <summary>
        /// Droid renderers disabled by HideSameParts, so TakeOff re-enables exactly these.
        /// </summary>
        private readonly List<Renderer> hiddenParts = new List<Renderer>();
        private Transform worldAnchor;
        private NameTag nameTag;
        /// <summary>
        /// Counts of items seen on the player, which Report compares with what was actually
        /// attached.
        /// </summary>
        private int seenVanilla;
        private int seenDecorations;
        private Component droid;
        private PhotonView view;

        /// <summary>
        /// Filled once by EnsureShaderIds. Wear calls it before Tint and Recolor use the IDs, and
        /// TakeOff uses albedoId to restore colours.
        /// </summary>
        private static int albedoId;
        private static int emissionId;
        private static int fresnelId;
        private static bool shaderIdsReady;

        /// <summary>
        /// Adds the component only once and reuses it on later calls, so a droid that spawns again
        /// sheds its old disguise first. Only the master client or single player chooses a victim;
        /// other clients return early and wait for the RPC.
        /// </summary>
        internal static void OnDroidSpawn(Component lostDroid)
        {
            if (lostDroid == null) return;

            Disguise d = lostDroid.GetComponent<Disguise>();
            if (d == null)
            {
                d = lostDroid.gameObject.AddComponent<Disguise>();
                d.droid = lostDroid;
                d.view = lostDroid.GetComponent<PhotonView>();
                // The view may have cached its RPC receivers before this component existed, so
                // FellowDroidWearRPC could not be found without this refresh.
                if (d.view != null) d.view.RefreshRpcMonoBehaviourCache();
            }

            d.TakeOff();

            if (!SemiFunc.IsMasterClientOrSingleplayer()) return;

            EnsureLevel();

            int viewId = ChooseVictim();
            // A negative ID means no player was available, so the droid keeps its stock look.
            if (viewId < 0)
            {
                Plugin.Log.LogInfo("Fellow Droid: некого копировать, дроид остался обычным.");
                return;
            }
            // Recorded before sending so the next droid spawned this level treats this player as
            // used.
            UsedThisLevel.Add(viewId);

            // The RPC targets all clients, including the sender, so the master wears the disguise
            // through the same path as everyone else. Offline, or without a view, the disguise is
            // applied locally.
            if (SemiFunc.IsMultiplayer() && d.view != null)
            {
                d.view.RPC("FellowDroidWearRPC", RpcTarget.All, viewId);
            }
            else
            {
                d.WearRPC(viewId);
            }
        }

        internal static void OnDroidTransform(Component lostDroid)
        {
            // With KeepDisguiseAfterTransform on, the transform leaves the disguise untouched.
            if (lostDroid == null || Cfg.KeepDisguiseAfterTransform.Value) return;
            Disguise d = lostDroid.GetComponent<Disguise>();
            if (d != null) d.TakeOff();
        }

        private void OnDestroy()
        {
            TakeOff();
        }

        /// <summary>
        /// When LevelGenerator.Instance is a different object from last time, the used list is
        /// emptied so every player can be chosen again.
        /// </summary>
        private static void EnsureLevel()
        {
            object level = LevelGenerator.Instance;
            if (level != lastLevel)
            {
                UsedThisLevel.Clear();
                lastLevel = level;
            }
        }

        // живых предпочитаем, но брать из всех лучше, чем оставить дроида без одежды.
        private static int ChooseVictim()
        {
            // Builds two lists of view IDs: all listed players that have a view, and those among
            // them not disabled. Victims.Pick gets both, with Unity's Random supplying an index
            // from 0 to n-1. Returns -1 when there is no player list.
            GameDirector gd = GameDirector.instance;
            if (gd == null || gd.PlayerList == null) return -1;

            List<int> alive = new List<int>();
            List<int> everyone = new List<int>();
            foreach (PlayerAvatar p in gd.PlayerList)
            {
                if (p == null || p.photonView == null) continue;
                int id = p.photonView.ViewID;
                everyone.Add(id);
                if (!p.isDisabled) alive.Add(id);
            }

            return Victims.Pick(alive, everyone, UsedThisLevel, n => UnityEngine.Random.Range(0, n));
        }

        /// <summary>
        /// Linear search by view ID. Returns null when no local avatar has that ID.
        /// </summary>
        private static PlayerAvatar FindPlayer(int viewId)
        {
            GameDirector gd = GameDirector.instance;
            if (gd == null || gd.PlayerList == null) return null;
            foreach (PlayerAvatar p in gd.PlayerList)
            {
                if (p != null && p.photonView != null && p.photonView.ViewID == viewId) return p;
            }
            return null;
        }

        [PunRPC]
        private void FellowDroidWearRPC(int viewId)
        {
            WearRPC(viewId);
        }

        /// <summary>
        /// Shared by the RPC and the offline path. An unknown ID only logs a warning, and the droid
        /// keeps whatever look it has.
        /// </summary>
        private void WearRPC(int viewId)
        {
            PlayerAvatar victim = FindPlayer(viewId);
            if (victim == null)
            {
                Plugin.Log.LogWarning("Fellow Droid: игрок " + viewId + " не найден, маскировки не будет.");
                return;
            }
            Wear(victim);
        }

        private void Wear(PlayerAvatar victim)
        {
            // Clears the previous look before any check, so a failed attempt below leaves the
            // droid plain rather than half-dressed.
            TakeOff();

            if (victim.playerAvatarVisuals == null || victim.playerCosmetics == null) return;

            // Respects the lobby setting: with cosmetics off, nothing is copied.
            if (GameplayManager.instance != null && !GameplayManager.instance.cosmetics)
            {
                Plugin.Log.LogInfo("Fellow Droid: в лобби выключена косметика, дроид остался обычным.");
                return;
            }
            seenVanilla = 0;
            seenDecorations = 0;

            Transform source = victim.playerAvatarVisuals.transform;
            // The parent of the droid's [RIG] node. Every player transform is mirrored onto this
            // root.
            Transform targetRoot = RigRoot();
            if (targetRoot == null)
            {
                Plugin.Log.LogWarning("Fellow Droid: у дроида не нашёлся узел [RIG], маскировки не будет.");
                return;
            }

            // Must run before any cloning, because Tint and Recolor pass these IDs to the
            // materials.
            EnsureShaderIds();

            HideSameParts(source, targetRoot);

            List<Cosmetic> worn = victim.playerCosmetics.cosmeticEquipped;
            if (worn != null)
            {
                foreach (Cosmetic c in worn)
                {
                    if (c == null) continue;
                    // Inactive items are skipped and not counted, so Report expects only items the
                    // player visibly wears.
                    if (!c.gameObject.activeInHierarchy)
                    {
                        Plugin.Log.LogInfo("Fellow Droid: вещь \"" + c.name + "\" на игроке выключена, пропускаем.");
                        continue;
                    }
                    seenVanilla++;
                    // A null parent makes TryWear look up the mirrored attach point on the droid.
                    TryWear(c.transform, null, source, targetRoot, victim);
                }
            }
            WearDecorations(source, targetRoot, victim);
            Recolor(victim);
            WearNameTag(victim, source, targetRoot);
            Report(victim);
        }

        /// <summary>
        /// Logs a tally: wanted is what was counted on the player and spawned is what got attached.
        /// For example, 3 clothes and 2 decorations with 4 clones attached logs 1 missing.
        /// </summary>
        private void Report(PlayerAvatar victim)
        {
            int visible = 0;
            foreach (GameObject o in spawned)
            {
                if (o == null) continue;
                foreach (Renderer r in o.GetComponentsInChildren<Renderer>(true))
                {
                    if (r.enabled && r.gameObject.activeInHierarchy) visible++;
                }
            }
            int wanted = seenVanilla + seenDecorations;

            Plugin.Log.LogInfo("Fellow Droid: на игроке "
                + victim.playerName + " видно " + wanted + " вещей (одежда " + seenVanilla
                + ", украшения " + seenDecorations + "), на дроида надето " + spawned.Count
                + ", не доехало " + (wanted - spawned.Count) + ", видимых мешей на надетом " + visible
                + ", спрятано частей тела дроида " + hiddenParts.Count + ".");
        }

        /// <summary>
        /// Anchors the tag to the droid's counterpart of the player's head look-at transform. If
        /// that cannot be mirrored, it falls back to a node named code_head_top, then to the rig
        /// root itself.
        /// </summary>
        private void WearNameTag(PlayerAvatar victim, Transform sourceRoot, Transform targetRoot)
        {
            if (!Cfg.CopyNameTag.Value) return;

            Transform anchor = null;
            if (victim.playerAvatarVisuals != null)
            {
                anchor = RigMirror.Mirror(sourceRoot, targetRoot, victim.playerAvatarVisuals.headLookAtTransform, created);
            }
            if (anchor == null)
            {
                anchor = targetRoot;
                foreach (Transform t in targetRoot.GetComponentsInChildren<Transform>(true))
                {
                    if (t.name == "code_head_top") { anchor = t; break; }
                }
            }

            // The owning EnemyParent lets the tag tell which raycast hits belong to this droid.
            nameTag = NameTag.Create(victim.playerName, anchor, GetComponentInParent<EnemyParent>());
            if (nameTag == null) Plugin.Log.LogWarning("Fellow Droid: подпись над головой создать не вышло.");
        }

        /// <summary>
        /// wornParts lists body parts the player rig has a mesh for, and wanted lists the ones
        /// actually showing. A droid part the player also has but hides is disabled, so an outfit
        /// hiding the player's head hides the droid's too. Already disabled droid renderers are
        /// left alone, so TakeOff re-enables only what this method turned off.
        /// </summary>
        private void HideSameParts(Transform sourceRoot, Transform targetRoot)
        {
            List<string> wornParts = new List<string>();
            List<string> wanted = new List<string>();
            foreach (Renderer r in sourceRoot.GetComponentsInChildren<Renderer>(true))
            {
                string part = BodyPart(r.name);
                if (part == null) continue;
                if (!wornParts.Contains(part)) wornParts.Add(part);
                if (r.enabled && r.gameObject.activeInHierarchy && !wanted.Contains(part)) wanted.Add(part);
            }

            foreach (Renderer r in targetRoot.GetComponentsInChildren<Renderer>(true))
            {
                string part = BodyPart(r.name);
                if (part == null || !r.enabled) continue;
                if (!wornParts.Contains(part)) continue;
                if (wanted.Contains(part)) continue;
                r.enabled = false;
                hiddenParts.Add(r);
            }
        }

        /// <summary>
        /// Reduces a renderer name to a known body part: mesh_arm_l_sphere and mesh_arm_l_flat both
        /// give arm_l. Names without the mesh_ prefix, or not in BodyParts, give null.
        /// </summary>
        private static string BodyPart(string meshName)
        {
            if (meshName == null || !meshName.StartsWith("mesh_")) return null;
            string part = meshName.Substring(5);
            if (part.EndsWith("_sphere")) part = part.Substring(0, part.Length - 7);
            else if (part.EndsWith("_flat")) part = part.Substring(0, part.Length - 5);
            foreach (string p in BodyParts)
            {
                if (part == p) return part;
            }
            return null;
        }

        private static readonly string[] BodyParts =
        {
            "head_top", "head_bot", "body_top", "body_bot", "arm_l", "arm_r", "leg_l", "leg_r",
            "eye_l", "eye_r", "pupil_l", "pupil_r"
        };

        /// <summary>
        /// Clones every child of every HeadDecorations folder under the player visuals. Under a
        /// world follower, a child counts when it is active itself, whatever its parents' state;
        /// elsewhere it must be active in the hierarchy.
        /// </summary>
        private void WearDecorations(Transform sourceRoot, Transform targetRoot, PlayerAvatar victim)
        {
            foreach (Transform folder in sourceRoot.GetComponentsInChildren<Transform>(true))
            {
                if (folder.name != DecorationFolder) continue;
                bool world = InWorldSpace(folder);

                foreach (Transform decoration in folder)
                {
                    if (world ? !decoration.gameObject.activeSelf : !decoration.gameObject.activeInHierarchy)
                        continue;

                    seenDecorations++;
                    // World-space decorations go under the shared anchor. The others get a null
                    // parent so TryWear mirrors their player-side parent.
                    Transform parent = world ? WorldAnchorOn(targetRoot) : null;
                    TryWear(decoration, parent, sourceRoot, targetRoot, victim);
                }
            }
        }

        // Один якорь на всех: копий с мировым блоком у нас может оказаться несколько.
        private Transform WorldAnchorOn(Transform targetRoot)
        {
            // Built once per disguise at the rig root with an identity local transform. It is
            // listed in created so TakeOff destroys it, and TakeOff also resets the field.
            if (worldAnchor != null) return worldAnchor;
            GameObject go = new GameObject("FellowDroidWorldDecorations");
            go.transform.SetParent(targetRoot, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.AddComponent<WorldAnchor>().Root = targetRoot;
            created.Add(go);
            worldAnchor = go.transform;
            return worldAnchor;
        }

        private static bool InWorldSpace(Transform node)
        {
            // True when the node or any of its ancestors is the world follower.
            for (Transform t = node; t != null; t = t.parent)
            {
                if (t.name == WorldFollower) return true;
            }
            return false;
        }

        /// <summary>
        /// Each item gets its own try block, so one failing item is logged and skipped without
        /// stopping the rest of Wear.
        /// </summary>
        private void TryWear(Transform source, Transform parent, Transform sourceRoot, Transform targetRoot, PlayerAvatar victim)
        {
            try
            {
                if (parent == null)
                {
                    parent = RigMirror.Mirror(sourceRoot, targetRoot, source.parent, created);
                    if (parent == null)
                    {
                        Plugin.Log.LogWarning("Fellow Droid: вещи \"" + source.name + "\" не нашлось места на дроиде (на игроке она висит на "
                            + (source.parent == null ? "null" : source.parent.name) + ").");
                        return;
                    }
                }
                Attach(source, parent, sourceRoot, targetRoot, victim);
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("Fellow Droid: вещь \"" + source.name + "\" надеть не вышло: " + e);
            }
        }

        /// <summary>
        /// Searches from the EnemyParent when present, otherwise from this object, inactive
        /// children included. Returns the parent of the first [RIG] node found, or null.
        /// </summary>
        private Transform RigRoot()
        {
            EnemyParent ep = GetComponentInParent<EnemyParent>();
            Transform top = ep != null ? ep.transform : transform;
            foreach (Transform t in top.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == "[RIG]") return t.parent;
            }
            return null;
        }

        private void Attach(Transform source, Transform parent, Transform sourceRoot, Transform targetRoot, PlayerAvatar victim)
        {
            // Instantiated under the inactive holder, so the clone's scripts do not wake before
            // Strip removes them. Bones and colours are also fixed there, and only then is the
            // clone parented and posed like the source.
            GameObject clone = UnityEngine.Object.Instantiate(source.gameObject, Holder());
            clone.name = source.name;
            Strip(clone);
            RemapBones(clone, sourceRoot, targetRoot);
            Tint(clone, victim);

            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = source.localPosition;
            clone.transform.localRotation = source.localRotation;
            clone.transform.localScale = source.localScale * Cfg.Scale.Value;

            // Layer and lighting come from the droid, so the clone renders like the droid's own
            // meshes.
            SetLayer(clone, DroidLayer());
            MatchLighting(clone);

            spawned.Add(clone);
        }

        // Берём слой собственного меша дроида.
        private int DroidLayer()
        {
            // Uses the first non-null droid renderer and falls back to this object's layer.
            Renderer[] theirs = Patches.RenderersOf(droid);
            if (theirs != null)
            {
                foreach (Renderer r in theirs)
                {
                    if (r != null) return r.gameObject.layer;
                }
            }
            return gameObject.layer;
        }

        /// <summary>
        /// Clears any property block and probe anchor carried over from the player. If the droid
        /// has a renderer, its rendering layer mask, probe usage and shadow settings are copied to
        /// every renderer of the clone.
        /// </summary>
        private void MatchLighting(GameObject clone)
        {
            Renderer theirs = null;
            Renderer[] own = Patches.RenderersOf(droid);
            if (own != null)
            {
                foreach (Renderer r in own)
                {
                    if (r != null) { theirs = r; break; }
                }
            }

            foreach (Renderer r in clone.GetComponentsInChildren<Renderer>(true))
            {
                r.SetPropertyBlock(null);
                r.probeAnchor = null;
                if (theirs == null) continue;

                r.renderingLayerMask = theirs.renderingLayerMask;
                r.lightProbeUsage = theirs.lightProbeUsage;
                r.reflectionProbeUsage = theirs.reflectionProbeUsage;
                r.shadowCastingMode = theirs.shadowCastingMode;
                r.receiveShadows = theirs.receiveShadows;
            }
        }

        private static void SetLayer(GameObject go, int layer)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = layer;
        }

        /// <summary>
        /// Made once and kept across scene loads, inactive and hidden, so clones parked there stay
        /// dormant.
        /// </summary>
        private static Transform Holder()
        {
            if (holder == null)
            {
                GameObject go = new GameObject("FellowDroidHolder");
                go.SetActive(false);
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                holder = go.transform;
            }
            return holder;
        }

        /// <summary>
        /// Removes colliders and every script except PlayerMaterial. DestroyImmediate ensures they
        /// are gone before reparenting activates the clone.
        /// </summary>
        private static void Strip(GameObject clone)
        {
            foreach (Collider c in clone.GetComponentsInChildren<Collider>(true))
                UnityEngine.Object.DestroyImmediate(c);

            foreach (MonoBehaviour m in clone.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (m == null) continue;
                if (m is PlayerMaterial) continue;   // красит вещь цветом игрока
                UnityEngine.Object.DestroyImmediate(m);
            }
        }

        /// <summary>
        /// Bones outside the clone still point into the player's rig, so each is swapped for its
        /// mirrored droid transform; bones inside the clone are left alone. Unity returns a copy of
        /// the bones array, so it is written back only when something changed.
        /// </summary>
        private void RemapBones(GameObject clone, Transform sourceRoot, Transform targetRoot)
        {
            foreach (SkinnedMeshRenderer smr in clone.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                Transform[] bones = smr.bones;
                bool changed = false;
                for (int i = 0; i < bones.Length; i++)
                {
                    Transform b = bones[i];
                    if (b == null || b.IsChildOf(clone.transform)) continue;
                    Transform mapped = RigMirror.Mirror(sourceRoot, targetRoot, b, created);
                    if (mapped != null) { bones[i] = mapped; changed = true; }
                }
                if (changed) smr.bones = bones;

                Transform root = smr.rootBone;
                if (root != null && !root.IsChildOf(clone.transform))
                {
                    Transform mapped = RigMirror.Mirror(sourceRoot, targetRoot, root, created);
                    if (mapped != null) smr.rootBone = mapped;
                }
            }
        }

        /// <summary>
        /// Each PlayerMaterial on a renderer gets the player's colour for its cosmetic slot, with
        /// cosmeticType used as the index into colorsEquipped. A missing array or an out-of-range
        /// slot falls back to colour 0.
        /// </summary>
        private static void Tint(GameObject clone, PlayerAvatar victim)
        {
            int[] colors = victim.playerCosmetics.colorsEquipped;

            foreach (PlayerMaterial pm in clone.GetComponentsInChildren<PlayerMaterial>(true))
            {
                if (pm.GetComponent<Renderer>() == null) continue;
                pm.Setup();
                int slot = (int)pm.cosmeticType;
                int color = colors != null && slot >= 0 && slot < colors.Length ? colors[slot] : 0;
                pm.ColorSet(albedoId, emissionId, fresnelId, SafeColor(color));
            }
        }

        /// <summary>
        /// Sets each droid renderer's albedo to the player's colour for the slot its mesh name maps
        /// to, keeping the original alpha. The old colour is saved first so TakeOff can restore it.
        /// </summary>
        private void Recolor(PlayerAvatar victim)
        {
            Renderer[] own = Patches.RenderersOf(droid);
            if (own == null) return;

            int[] colors = victim.playerCosmetics.colorsEquipped;

            foreach (Renderer r in own)
            {
                if (r == null) continue;
                int slot = (int)SlotFor(r.name);
                int color = colors != null && slot >= 0 && slot < colors.Length ? colors[slot] : 0;

                Color desired = MetaManager.instance.colors[SafeColor(color)].color;
                Material m = r.material;                 // своя копия, общая только для этого меша
                Color was = m.GetColor(albedoId);
                tinted.Add(r);
                tintedWas.Add(was);
                m.SetColor(albedoId, new Color(desired.r, desired.g, desired.b, was.a));
            }
        }

        /// <summary>
        /// Eyes, pupils and unrecognised names fall through to Shirt.
        /// </summary>
        private static SemiFunc.CosmeticType SlotFor(string meshName)
        {
            switch (BodyPart(meshName))
            {
                case "head_top": return SemiFunc.CosmeticType.Hat;
                case "head_bot": return SemiFunc.CosmeticType.Mask;
                case "body_top": return SemiFunc.CosmeticType.Shirt;
                case "body_bot": return SemiFunc.CosmeticType.Pants;
                case "arm_l": return SemiFunc.CosmeticType.ArmRight;
                case "arm_r": return SemiFunc.CosmeticType.ArmLeft;
                case "leg_l": return SemiFunc.CosmeticType.LegRight;
                case "leg_r": return SemiFunc.CosmeticType.LegLeft;
                default: return SemiFunc.CosmeticType.Shirt;
            }
        }

        /// <summary>
        /// Returns the index when it is valid in the colour table, otherwise 0. For example, 7 with
        /// 5 colours gives 0.
        /// </summary>
        private static int SafeColor(int index)
        {
            MetaManager meta = MetaManager.instance;
            if (meta == null || meta.colors == null || meta.colors.Count == 0) return 0;
            if (index < 0 || index >= meta.colors.Count) return 0;
            return index;
        }

        private static void EnsureShaderIds()
        {
            if (shaderIdsReady) return;
            albedoId = Shader.PropertyToID("_AlbedoColor");
            emissionId = Shader.PropertyToID("_EmissionColor");
            fresnelId = Shader.PropertyToID("_FresnelColor");
            shaderIdsReady = true;
        }

        /// <summary>
        /// Undoes everything Wear recorded and may run any number of times. Null entries are
        /// skipped because those objects may already have been destroyed along with the droid.
        /// </summary>
        private void TakeOff()
        {
            for (int i = spawned.Count - 1; i >= 0; i--)
            {
                if (spawned[i] != null) UnityEngine.Object.Destroy(spawned[i]);
            }
            spawned.Clear();

            for (int i = created.Count - 1; i >= 0; i--)
            {
                if (created[i] != null) UnityEngine.Object.Destroy(created[i]);
            }
            created.Clear();

            for (int i = 0; i < tinted.Count; i++)
            {
                if (tinted[i] != null) tinted[i].material.SetColor(albedoId, tintedWas[i]);
            }
            tinted.Clear();
            tintedWas.Clear();

            for (int i = 0; i < hiddenParts.Count; i++)
            {
                if (hiddenParts[i] != null) hiddenParts[i].enabled = true;
            }
            hiddenParts.Clear();

            // The anchor itself was in created and is already destroyed above.
            worldAnchor = null;

            if (nameTag != null) UnityEngine.Object.Destroy(nameTag.gameObject);
            nameTag = null;
        }
    }
}
