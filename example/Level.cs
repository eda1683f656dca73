/*
 * Plays the host's part for the plug-in: loads it as BepInEx does, builds a level of the game with
 * players and Lost Droids, fires the droids' RPCs through their PhotonViews as the game does, and
 * describes what a droid ended up with. The tests reuse it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx;
using FellowDroid;
using Photon.Pun;
using TMPro;
using UnityEngine;
using WesleysEnemies.AI;

namespace FellowDroid.Example
{
    public class Level
    {
        private static readonly string[] ColorNames = { "grey", "red", "green", "blue", "yellow" };
        private static readonly Color[] Colors =
        {
            new Color(0.5f, 0.5f, 0.5f, 1f), new Color(1f, 0f, 0f, 1f), new Color(0f, 1f, 0f, 1f),
            new Color(0f, 0f, 1f, 1f), new Color(1f, 1f, 0f, 1f)
        };
        private static readonly Color DroidColor = new Color(0.2f, 0.2f, 0.2f, 0.8f);

        public readonly List<PlayerAvatar> Players = new List<PlayerAvatar>();
        public readonly List<LostDroid> Droids = new List<LostDroid>();
        public Transform UiParent;
        public Camera Camera;

        private readonly Dictionary<LostDroid, HashSet<GameObject>> stock = new Dictionary<LostDroid, HashSet<GameObject>>();
        private readonly Dictionary<LostDroid, List<GameObject>> tags = new Dictionary<LostDroid, List<GameObject>>();

        /// <summary>
        /// Adds the plug-in as BepInEx does, with its config under root/BepInEx/config and the
        /// Wesleys Enemies assembly loaded first.
        /// </summary>
        public static void LoadPlugin(string root)
        {
            Paths.ConfigPath = Path.Combine(root, "BepInEx", "config");
            Assembly.Load("WesleysEnemies");
            var loader = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(loader);
            loader.AddComponent<Plugin>();
        }

        /// <summary>Loads a fresh level with one player per name; multiplayer makes this client the master of a room.</summary>
        public static Level Build(IList<string> names, bool multiplayer)
        {
            Engine.LoadScene();
            SemiFunc.InRoom = multiplayer;
            SemiFunc.IsMaster = true;
            var level = new Level();

            new GameObject("Level Generator").AddComponent<LevelGenerator>();
            var director = new GameObject("Game Director").AddComponent<GameDirector>();
            director.currentState = GameDirector.gameState.Main;
            var gameplay = new GameObject("Gameplay Manager").AddComponent<GameplayManager>();
            gameplay.cosmetics = true;
            gameplay.playerNames = true;
            var meta = new GameObject("Meta Manager").AddComponent<MetaManager>();
            foreach (var color in Colors) meta.colors.Add(new PlayerColor { color = color });
            new GameObject("Map").AddComponent<Map>();

            var prefab = new GameObject("Player Name", typeof(RectTransform), typeof(WorldSpaceUIPlayerName));
            var label = new GameObject("Text", typeof(TextMeshProUGUI));
            label.transform.SetParent(prefab.transform, false);
            var ui = new GameObject("World Space UI").AddComponent<WorldSpaceUIParent>();
            ui.playerNamePrefab = prefab;
            level.UiParent = ui.transform;

            level.Camera = new GameObject("Main Camera").AddComponent<Camera>();
            level.Camera.transform.position = new Vector3(0f, 0.5f, -4f);

            for (var i = 0; i < names.Count; i++)
            {
                var player = level.BuildPlayer(names[i], i);
                director.PlayerList.Add(player);
                level.Players.Add(player);
            }
            return level;
        }

        // The player's outfit: a hat on the first player (whose head_top is hidden), a skinned cape,
        // a backpack on a node the droid lacks, an inactive scarf, a flower in HeadDecorations and a
        // halo under a WorldDecorationFollower, all tinted by PlayerMaterial.
        private PlayerAvatar BuildPlayer(string playerName, int index)
        {
            var avatar = new GameObject("Player " + playerName).AddComponent<PlayerAvatar>();
            avatar.transform.position = new Vector3(-10f - 3f * index, 0f, 0f);
            avatar.gameObject.layer = LayerMask.NameToLayer("Player");
            avatar.playerName = playerName;
            avatar.photonView = avatar.gameObject.AddComponent<PhotonView>();
            avatar.photonView.ViewID = 1001 + index;

            var visuals = Node("Visuals", avatar.transform).gameObject.AddComponent<PlayerAvatarVisuals>();
            var rig = BuildRig(visuals.transform, Colors[1 + index % 4]);
            Transform hips = rig[0], spine = rig[1], head = rig[2];
            visuals.headLookAtTransform = head;
            avatar.playerAvatarVisuals = visuals;

            var cosmetics = avatar.gameObject.AddComponent<PlayerCosmetics>();
            cosmetics.colorsEquipped = new int[8];
            for (var slot = 0; slot < 8; slot++) cosmetics.colorsEquipped[slot] = 1 + (index + slot) % 4;
            avatar.playerCosmetics = cosmetics;

            if (index == 0)
            {
                var hat = Item("Hat", head, SemiFunc.CosmeticType.Hat, cosmetics);
                hat.gameObject.AddComponent<SphereCollider>();
                head.GetComponentsInChildren<Renderer>(true).First(r => r.name == "mesh_head_top").enabled = false;
            }
            var cape = Item("Cape", spine, SemiFunc.CosmeticType.Shirt, cosmetics, true);
            var skin = cape.GetComponent<SkinnedMeshRenderer>();
            skin.bones = new[] { spine, hips };
            skin.rootBone = hips;
            Item("Backpack", Node("BackpackSocket", spine), SemiFunc.CosmeticType.Pants, cosmetics);
            Item("Scarf", spine, SemiFunc.CosmeticType.Mask, cosmetics).gameObject.SetActive(false);

            Mesh("Flower", Node("HeadDecorations", head), Colors[4]);
            Mesh("Halo", Node("HeadDecorations", Node("WorldDecorationFollower", visuals.transform)), Colors[4]);
            return avatar;
        }

        /// <summary>Spawns a Lost Droid: EnemyParent > Enable > droid (LostDroid, PhotonView, SphereCollider) > Visuals > [RIG].</summary>
        public LostDroid SpawnDroid(Vector3 at, Quaternion rotation)
        {
            var parent = new GameObject("Enemy - Lost Droid").AddComponent<EnemyParent>();
            parent.transform.position = at;
            parent.transform.rotation = rotation;
            var body = Node("Lost Droid", Node("Enable", parent.transform)).gameObject;
            body.layer = LayerMask.NameToLayer("Enemy");
            var droid = body.AddComponent<LostDroid>();
            body.AddComponent<PhotonView>().ViewID = 2001 + Droids.Count;
            body.AddComponent<SphereCollider>().radius = 1f;
            BuildRig(Node("Visuals", body.transform), DroidColor);
            droid.renderers = body.GetComponentsInChildren<MeshRenderer>(true);
            foreach (var r in droid.renderers) r.gameObject.layer = body.layer;

            Droids.Add(droid);
            stock[droid] = new HashSet<GameObject>(parent.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject));
            tags[droid] = new List<GameObject>();
            return droid;
        }

        /// <summary>Fires one of the droid's RPCs through its PhotonView, as the game does, and notes any label that appears.</summary>
        public void Fire(LostDroid droid, string rpc, params object[] args)
        {
            var before = new HashSet<Transform>(UiParent.Cast<Transform>());
            droid.GetComponent<PhotonView>().RPC(rpc, RpcTarget.All, args);
            tags[droid].AddRange(UiParent.Cast<Transform>().Where(t => !before.Contains(t)).Select(t => t.gameObject));
        }

        /// <summary>The droid's live name label, or null.</summary>
        public TextMeshProUGUI Tag(LostDroid droid)
        {
            var tag = tags[droid].LastOrDefault(t => t != null);
            return tag == null ? null : tag.GetComponentInChildren<TextMeshProUGUI>(true);
        }

        /// <summary>Everything on the droid that its spawn did not give it, its hidden parts, colours and label.</summary>
        public string Describe(LostDroid droid)
        {
            var text = new StringBuilder();
            var visuals = droid.transform.GetChild(0);
            text.AppendLine("droid " + droid.GetComponent<PhotonView>().ViewID + ":");
            foreach (var t in visuals.GetComponentsInChildren<Transform>(true))
            {
                if (stock[droid].Contains(t.gameObject)) continue;
                text.Append("  + " + PathOf(t, visuals) + " scale " + t.localScale.x.ToString("0.00"));
                var skin = t.GetComponent<SkinnedMeshRenderer>();
                if (skin != null) text.Append(" bones " + string.Join(", ", skin.bones.Select(b => PathOf(b, visuals))));
                if (t.name == "FellowDroidWorldDecorations")
                    text.Append(" at " + t.position + " angles " + t.eulerAngles);
                text.AppendLine();
            }
            var albedo = Shader.PropertyToID("_AlbedoColor");
            foreach (var r in droid.renderers)
            {
                text.Append("  " + r.name + (r.enabled ? "" : " hidden") + " colour ");
                var color = r.sharedMaterial.GetColor(albedo);
                var known = Array.FindIndex(Colors, c => c.r == color.r && c.g == color.g && c.b == color.b);
                text.AppendLine(known >= 0 ? ColorNames[known] : color.ToString());
            }
            var label = Tag(droid);
            text.AppendLine(label == null ? "  no name tag" : "  name tag \"" + label.text + "\" alpha " + label.color.a.ToString("0.00"));
            return text.ToString();
        }

        /// <summary>The plug-in's own path from root, or the node's name marked outside.</summary>
        private static string PathOf(Transform node, Transform root)
        {
            return RigMirror.Path(root, node) ?? "outside:" + node.name;
        }

        /// <summary>Builds [RIG]/Hips/Spine/Head with the mesh_ body parts; returns hips, spine and head.</summary>
        private static Transform[] BuildRig(Transform visuals, Color color)
        {
            var hips = Node("Hips", Node("[RIG]", visuals));
            var spine = Node("Spine", hips);
            spine.localPosition = new Vector3(0f, 0.5f, 0f);
            var head = Node("Head", spine);
            head.localPosition = new Vector3(0f, 0.6f, 0f);
            foreach (var part in new[] { "body_bot", "leg_l", "leg_r" }) Mesh("mesh_" + part, hips, color);
            foreach (var part in new[] { "body_top", "arm_l", "arm_r" }) Mesh("mesh_" + part, spine, color);
            foreach (var part in new[] { "head_top", "head_bot", "eye_l", "eye_r" }) Mesh("mesh_" + part, head, color);
            return new[] { hips, spine, head };
        }

        private static Transform Node(string name, Transform parent)
        {
            var node = new GameObject(name).transform;
            node.SetParent(parent, false);
            return node;
        }

        private static Renderer Mesh(string name, Transform parent, Color color, bool skinned = false)
        {
            var node = Node(name, parent);
            var renderer = skinned ? (Renderer)node.gameObject.AddComponent<SkinnedMeshRenderer>() : node.gameObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material();
            renderer.sharedMaterial.SetColor(Shader.PropertyToID("_AlbedoColor"), color);
            return renderer;
        }

        private static Cosmetic Item(string name, Transform parent, SemiFunc.CosmeticType type, PlayerCosmetics wearer, bool skinned = false)
        {
            var item = Mesh(name, parent, Colors[0], skinned).gameObject.AddComponent<Cosmetic>();
            item.gameObject.AddComponent<PlayerMaterial>().cosmeticType = type;
            item.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            wearer.cosmeticEquipped.Add(item);
            return item;
        }
    }
}
