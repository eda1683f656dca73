/*
 * Shows a fake player name above the droid, built from the game's player name prefab with the
 * prefab's own name script removed. Each frame it smoothly follows the head anchor, places the
 * label on the world-space canvas and fades it in while the camera looks at the droid. The tag
 * destroys itself once its head or text is gone, and Disguise.TakeOff also destroys it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FellowDroid
{
    internal class NameTag : MonoBehaviour
    {
        /// <summary>
        /// The name stays up for ShowTime after the last successful look check, and checks run
        /// every CheckEvery seconds.
        /// </summary>
        const float ViewDistance = 15f;
        const float ViewRadius = 0.25f;
        const float ShowTime = 0.5f;
        const float CheckEvery = 0.25f;
        const float HeadOffset = 0.35f;

        private RectTransform rect;
        private TextMeshProUGUI text;
        private Transform head;
        private EnemyParent owner;
        private Vector3 followTarget;
        private float showTimer;
        private float checkTimer;

        /// <summary>
        /// Returns null without the UI parent, the prefab or a head. The text starts fully
        /// transparent, so it only appears once LateUpdate fades it in.
        /// </summary>
        internal static NameTag Create(string playerName, Transform head, EnemyParent owner)
        {
            WorldSpaceUIParent parent = WorldSpaceUIParent.instance;
            if (parent == null || parent.playerNamePrefab == null || head == null) return null;

            GameObject go = UnityEngine.Object.Instantiate(parent.playerNamePrefab, parent.transform);
            WorldSpaceUIPlayerName wsName = go.GetComponent<WorldSpaceUIPlayerName>();
            if (wsName != null) UnityEngine.Object.DestroyImmediate(wsName);

            NameTag tag = go.AddComponent<NameTag>();
            tag.rect = go.GetComponent<RectTransform>();
            tag.text = go.GetComponentInChildren<TextMeshProUGUI>(true);
            tag.head = head;
            tag.owner = owner;
            tag.followTarget = head.position;
            if (tag.text != null)
            {
                tag.text.text = playerName;
                tag.text.color = new Color(1f, 1f, 1f, 0f);
            }
            return tag;
        }

        private void LateUpdate()
        {
            if (head == null || rect == null || text == null)
            {
                Destroy(gameObject);
                return;
            }

            if (Allowed())
            {
                checkTimer -= Time.deltaTime;
                if (checkTimer <= 0f)
                {
                    checkTimer = CheckEvery;
                    if (LookedAt()) showTimer = ShowTime;
                }
            }
            else
            {
                showTimer = 0f;
            }

            bool show = showTimer > 0f;
            Color target = new Color(1f, 1f, 1f, show ? 0.5f : 0f);
            // Fades toward half opacity at rate 5 when shown and toward zero at rate 20, so the
            // name appears gently and vanishes fast.
            text.color = Color.Lerp(text.color, target, Time.deltaTime * (show ? 5f : 20f));
            if (show) showTimer -= Time.deltaTime;

            followTarget = Vector3.Lerp(followTarget, head.position, Time.deltaTime * 30f);
            Vector3 at = followTarget + Vector3.up * HeadOffset;
            rect.anchoredPosition = SemiFunc.UIWorldToCanvasPosition(at);

            Camera cam = Camera.main;
            // The font shrinks one point per metre of distance, so 5 metres gives 15.
            if (cam != null) text.fontSize = 20f - Vector3.Distance(at, cam.transform.position);
        }

        /// <summary>
        /// Names show only in the main game state, with the map closed, player names enabled and no
        /// spectate camera.
        /// </summary>
        private static bool Allowed()
        {
            if (GameDirector.instance == null || GameDirector.instance.currentState != GameDirector.gameState.Main) return false;
            if (Map.Instance != null && Map.Instance.Active) return false;
            if (GameplayManager.instance == null || !GameplayManager.instance.playerNames) return false;
            if (SpectateCamera.instance != null) return false;
            return true;
        }

        /// <summary>
        /// Sphere-casts along the camera view. For each hit on this droid, it casts back from the
        /// hit point to the camera against vision-obstructing layers except Player, and an
        /// unblocked line counts as looked at.
        /// </summary>
        private bool LookedAt()
        {
            Camera cam = Camera.main;
            if (cam == null) return false;

            Vector3 origin = cam.transform.position;
            RaycastHit[] hits = Physics.SphereCastAll(origin, ViewRadius, cam.transform.forward, ViewDistance, ~0, QueryTriggerInteraction.Collide);
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider == null) continue;
                if (hit.collider.GetComponentInParent<EnemyParent>() != owner) continue;

                LayerMask mask = SemiFunc.LayerMaskGetVisionObstruct() - LayerMask.GetMask("Player");
                Vector3 toHit = origin - hit.point;
                if (!Physics.Raycast(hit.point, toHit, out _, toHit.magnitude, mask, QueryTriggerInteraction.Collide)) return true;
            }
            return false;
        }
    }
}
