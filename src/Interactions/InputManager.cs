using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

namespace EyeSim.Interactions
{
    /// <summary>
    /// Application-wide input: the actions of the input asset, and the keys the Controls settings
    /// bind by name.
    /// </summary>
    public static class InputManager
    {
        private const string FocusActionName = "Focus";

        private static InputAction focusAction;

        /// <summary>
        /// True while the asset's Focus action is held; a click on an object then also focuses the
        /// camera on it.
        /// </summary>
        public static bool focus => focusAction != null && focusAction.IsPressed();

        /// <summary>
        /// True while a text field has the keyboard, so key shortcuts leave its typing alone.
        /// </summary>
        public static bool typing
        {
            get
            {
                GameObject focused = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
                return focused != null && (focused.GetComponent<TMP_InputField>() != null || focused.GetComponent<InputField>() != null);
            }
        }

        public static void LoadActionAsset(InputActionAsset asset)
        {
            // Without an asset, or without a Focus action in it, focus stays false.
            focusAction = null;
            if (asset == null) return;
            focusAction = asset.FindAction(FocusActionName);
            asset.Enable();
        }

        /// <summary>True while the key bound under this name is held.</summary>
        public static bool KeyHeld(string keyName)
        {
            KeyControl key = FindKey(keyName);
            return key != null && key.isPressed;
        }

        /// <summary>True in the frame the key bound under this name goes down.</summary>
        public static bool KeyPressed(string keyName)
        {
            KeyControl key = FindKey(keyName);
            return key != null && key.wasPressedThisFrame;
        }

        /// <summary>
        /// The Controls settings store a key by its control name ("leftBracket", "r"); the Key enum
        /// name ("LeftBracket", "R") finds it too.
        /// </summary>
        private static KeyControl FindKey(string keyName)
        {
            Keyboard keyboard = Keyboard.current;
            if (keyboard == null || string.IsNullOrEmpty(keyName)) return null;
            foreach (KeyControl key in keyboard.allKeys)
            {
                if (key == null) continue;
                if (string.Equals(key.name, keyName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(key.keyCode.ToString(), keyName, StringComparison.OrdinalIgnoreCase))
                    return key;
            }
            return null;
        }
    }
}
