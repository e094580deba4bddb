/*
 * Selection state lives in static members, so any caller can select or delete a piece. The first
 * Select creates a hidden host that survives scene loads, so that Update keeps running. Each frame
 * Update drops the selection when the piece is deactivated or a click lands elsewhere, and deletes
 * the piece on Delete or Backspace. Selecting adds an outline component to the piece if it lacks
 * one, and deselecting hides it.
 */
using System.Collections.Generic;
using EyeSim.Robots;
using EyeSim.UI;
using EyeSim.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace EyeSim.World
{
    /// <summary>
    /// Tracks the one environment piece currently selected (by clicking wall or shape). Selection shows
    /// the robot-style highlight outline and Delete removes the piece. Add new kinds of selectable
    /// pieces here, not at each call site.
    /// </summary>
    public class EnvironmentSelection : MonoBehaviour
    {
        public static MonoBehaviour Selected { get; private set; }

        private static readonly Color HighlightColour = new(0.2f, 0.9f, 0.3f);

        private static readonly List<RaycastResult> pointerHits = new();

        private static EnvironmentSelection instance;

        public static void Select(MonoBehaviour piece)
        {
            // Reselecting the current piece does nothing, so its outline is not rebuilt.
            if (piece == null || piece == Selected) return;
            Deselect();

            if (instance == null)
            {
                GameObject host = new("EnvironmentSelection");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<EnvironmentSelection>();
            }

            Selected = piece;
            RobotOutline outline = piece.GetComponent<RobotOutline>();
            if (outline == null) outline = piece.gameObject.AddComponent<RobotOutline>();
            RobotOutline.ShowSecondary(outline, HighlightColour);
        }

        public static void Deselect()
        {
            // Unity's overloaded null check is true for a destroyed piece, so this branch also
            // clears a stale reference to one.
            if (Selected == null)
            {
                Selected = null;
                return;
            }
            RobotOutline outline = Selected.GetComponent<RobotOutline>();
            Selected = null;
            if (outline != null) outline.Hide();
        }

        public static void Delete(MonoBehaviour piece)
        {
            if (piece == null) return;
            // Deselecting first hides the outline while the piece still exists.
            if (Selected == piece) Deselect();

            bool handled = false;
            string label = "Object";
            if (piece is Wall wall)
            {
                // WorldManager reports whether it removed the wall, and anything it does not
                // remove falls through to Destroy below.
                handled = WorldManager.Instance.DeleteWall(wall);
                label = "Wall";
            }
            else if (piece is Shape shape)
            {
                handled = WorldManager.Instance.DeleteShape(shape);
                label = "Shape";
            }

            // Anything WorldManager does not handle is destroyed here.
            if (!handled) Destroy(piece.gameObject);

            ActionToast.Show("Deleted " + label);
        }

        private void Update()
        {
            if (Selected == null) return;

            // A piece hidden by an undo ends the selection.
            if (!Selected.gameObject.activeInHierarchy)
            {
                Deselect();
                return;
            }

            // A newly pressed click that does not land on the selected piece ends the selection.
            if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
            {
                if (!PointerIsOver(Selected.gameObject))
                {
                    Deselect();
                    return;
                }
            }

            // Deletion is skipped while MouseController is busy.
            if (DeletePressed() && MouseController.Instance.available) Delete(Selected);
        }

        public static bool DeletePressed()
        {
            Keyboard keyboard = Keyboard.current;
            // Backspace counts as well as Delete, both ignored while a text field has focus.
            return keyboard != null && (keyboard.deleteKey.wasPressedThisFrame || keyboard.backspaceKey.wasPressedThisFrame) && !TextFieldFocused();
        }

        private static bool PointerIsOver(GameObject target)
        {
            if (EventSystem.current == null || Mouse.current == null) return false;
            pointerHits.Clear();
            PointerEventData data = new(EventSystem.current)
            {
                position = Mouse.current.position.ReadValue(),
            };
            EventSystem.current.RaycastAll(data, pointerHits);

            // Only the frontmost element matters.
            if (pointerHits.Count > 0 && pointerHits[0].gameObject != null)
            {
                // IsChildOf is also true for the target itself, so a hit on the piece's root
                // counts.
                return pointerHits[0].gameObject.transform.IsChildOf(target.transform);
            }
            return false;
        }

        // Delete is also a text-editing key; never steal it from a search box or field.
        private static bool TextFieldFocused()
        {
            GameObject focused = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            // Both TextMeshPro and legacy UI input fields are checked.
            return focused != null && (focused.GetComponent<TMP_InputField>() != null || focused.GetComponent<InputField>() != null);
        }
    }
}
