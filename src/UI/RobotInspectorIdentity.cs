using EyeSim.Robots;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.UI
{
    // The identity badge: the window-title text line plus four coloured border
    // strips at the window's outer edge, built once the window exists. It reads
    // the robot's current colour and name and writes only to the badge.
    public class RobotInspectorIdentity : MonoBehaviour
    {
        private const float BorderThickness = 2f;
        private const string TitleObjectName = "Title";

        private Robot robot;

        private GameObject frame;
        private TMP_Text title;

        public Robot Robot => robot;

        public void Setup(Robot owner)
        {
            robot = owner;

            // Finds the first child text named "Title", hidden ones included; with none, the title
            // is left alone.
            foreach (TMP_Text label in GetComponentsInChildren<TMP_Text>(true))
            {
                if (label.name != TitleObjectName) continue;
                title = label;
                break;
            }

            // Built only once, so calling Setup again recolours the frame rather than adding a
            // second one.
            if (frame == null)
            {
                frame = BuildFrame((RectTransform)transform);
            }

            Refresh();
        }

        /// <summary>
        /// Re-read the colour and name each time the window reappears, as they may have changed
        /// while it was hidden.
        /// </summary>
        private void OnEnable()
        {
            Refresh();
        }

        private void Refresh()
        {
            // Before Setup there is no robot, so nothing is written.
            if (robot == null) return;

            if (title != null)
            {
                title.text = $"{ActionToast.DisplayName(robot)}, ID={robot.id}";
            }

            if (frame != null)
            {
                // Every strip, hidden ones too, takes the robot's highlight colour.
                foreach (Graphic graphic in frame.GetComponentsInChildren<Graphic>(true))
                {
                    graphic.color = robot.HighlightColor;
                }

                // Keep the coloured strips drawn above the window's other children.
                frame.transform.SetAsLastSibling();
            }
        }

        // ---- frame ------------------------------------------------------
        //
        // The colour frame is four strips along the edges of a holder that fills
        // the window, pulled in by the sprite's border (see ShadowInset).
        private static GameObject BuildFrame(RectTransform window)
        {
            var holder = new GameObject("RobotColourFrame", typeof(RectTransform));
            var rt = (RectTransform)holder.transform;
            rt.SetParent(window, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;

            // The inset is left, bottom, right, top, so offsetMax is negated to pull the top-right
            // corner inward.
            Vector4 inset = ShadowInset(window);
            rt.offsetMin = new Vector2(inset.x, inset.y);
            rt.offsetMax = new Vector2(-inset.z, -inset.w);

            // Each strip is anchored along one edge, BorderThickness wide across it and stretched
            // along it, with its pivot on that edge so it grows inward.
            float t = BorderThickness;
            AddStrip(rt, "Top",    new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0f, t), new Vector2(0.5f, 1f));
            AddStrip(rt, "Bottom", new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, t), new Vector2(0.5f, 0f));
            AddStrip(rt, "Left",   new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(t, 0f), new Vector2(0f, 0.5f));
            AddStrip(rt, "Right",  new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(t, 0f), new Vector2(1f, 0.5f));

            return holder;
        }

        // How far to pull the colour frame in from the window's rect so it clears
        // the sprite's drop shadow: the sliced sprite's border, if there is one.
        private static Vector4 ShadowInset(RectTransform window)
        {
            // Without a sliced sprite there is no border to clear, so the frame sits on the
            // window's rect.
            if (!window.TryGetComponent(out Image panel) ||
                panel.sprite == null ||
                panel.type != Image.Type.Sliced)
            {
                return Vector4.zero;
            }

            // Sprite Border is in sprite pixels; the panel draws pixelsPerUnit of
            // them to the unit.
            float scale = 1f / (panel.pixelsPerUnit * panel.pixelsPerUnitMultiplier);
            // For example, a 16-pixel border at 100 pixels per unit with multiplier 1 gives an
            // inset of 0.16.
            return panel.sprite.border * scale;
        }

        private static void AddStrip(
            RectTransform parent, string name,
            Vector2 anchorMin, Vector2 anchorMax,
            Vector2 sizeDelta, Vector2 pivot)
        {
            var strip = new GameObject(name, typeof(RectTransform), typeof(Image));
            var rt = (RectTransform)strip.transform;
            rt.SetParent(parent, false);

            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.pivot = pivot;
            rt.sizeDelta = sizeDelta;
            rt.anchoredPosition = Vector2.zero;

            // Strips ignore raycasts so clicks along the edge reach the window underneath.
            strip.GetComponent<Image>().raycastTarget = false;
        }
    }
}
