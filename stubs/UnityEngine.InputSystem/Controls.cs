// Stand-in for the Input System package's controls and pointer devices (UnityEngine.InputSystem): InputControl,
// InputDevice, Pointer, Mouse, and ButtonControl, KeyControl, AxisControl, Vector2Control (namespace
// UnityEngine.InputSystem.Controls), reading the state that StandIn.InputSimulation sets.
using StandIn;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        protected InputControl() { }
        internal InputControl(string name, string displayName, InputDevice device)
        {
            this.name = name;
            this.displayName = displayName;
            this.device = device;
        }
        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public InputDevice device { get; internal set; }
        public string path => device == null || device == this ? "/" + name : "/" + device.name + "/" + name;
        public abstract object ReadValueAsObject();
        public override string ToString() => path;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal InputControl(string name, string displayName, InputDevice device) : base(name, displayName, device) { }
        public abstract TValue ReadValue();
        public override object ReadValueAsObject() => ReadValue();
    }

    public class InputDevice : InputControl
    {
        protected InputDevice() { }
        public override object ReadValueAsObject() => null;
    }

    public class Pointer : InputDevice
    {
        protected Pointer() { }
        public Vector2Control position { get; protected set; }
        public Vector2Control delta { get; protected set; }
        public ButtonControl press { get; protected set; }
    }

    public class Mouse : Pointer
    {
        static Mouse current_;
        public static Mouse current => current_ ??= new Mouse();

        sealed class MouseButtonControl : ButtonControl
        {
            readonly int button;
            public MouseButtonControl(string n, string d, InputDevice dev, int button) : base(n, d, dev) { this.button = button; }
            internal override InputSimulation.ButtonState State => InputSimulation.MouseButtonState(button);
        }

        Mouse()
        {
            name = "Mouse";
            displayName = "Mouse";
            device = this;
            position = new Vector2Control("position", this, () => InputSimulation.mousePosition);
            delta = new Vector2Control("delta", this, () => InputSimulation.MouseDelta);
            scroll = new Vector2Control("scroll", this, () => InputSimulation.ScrollDelta);
            leftButton = new MouseButtonControl("leftButton", "Left Button", this, 0);
            rightButton = new MouseButtonControl("rightButton", "Right Button", this, 1);
            middleButton = new MouseButtonControl("middleButton", "Middle Button", this, 2);
            backButton = new MouseButtonControl("backButton", "Back", this, 3);
            forwardButton = new MouseButtonControl("forwardButton", "Forward", this, 4);
            press = leftButton;
        }

        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl backButton { get; }
        public ButtonControl forwardButton { get; }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        readonly System.Func<float> read;
        internal AxisControl(string name, InputDevice device, System.Func<float> read) : base(name, name, device) { this.read = read; }
        public override float ReadValue() => read();
    }

    public class ButtonControl : AxisControl
    {
        internal ButtonControl(string name, string displayName, InputDevice device) : base(name, device, null) { this.displayName = displayName; }
        internal virtual InputSimulation.ButtonState State => default;
        public bool isPressed => State.IsPressed;
        public bool wasPressedThisFrame => State.WasPressed;
        public override float ReadValue() => isPressed ? 1f : 0f;
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(Key key, Keyboard keyboard) : base(Keyboard.controlNames[(int)key], Keyboard.displayNames[(int)key], keyboard) { keyCode = key; }
        public Key keyCode { get; }
        internal override InputSimulation.ButtonState State => InputSimulation.KeyState(keyCode);
    }

    public class Vector2Control : InputControl<Vector2>
    {
        readonly System.Func<Vector2> read;
        internal Vector2Control(string name, InputDevice device, System.Func<Vector2> read) : base(name, name, device)
        {
            this.read = read;
            x = new AxisControl("x", device, () => read().x);
            y = new AxisControl("y", device, () => read().y);
        }
        public AxisControl x { get; }
        public AxisControl y { get; }
        public override Vector2 ReadValue() => read();
    }
}
