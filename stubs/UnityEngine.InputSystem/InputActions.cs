// Stand-in for the Input System package's actions (UnityEngine.InputSystem): InputActionAsset, InputActionMap
// and InputAction as plain holders (no bindings are resolved; an action reports nothing pressed).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public InputAction() : this(null) { }
        public InputAction(string name) { this.name = name; id = Guid.NewGuid(); }
        public string name { get; }
        public Guid id { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public void Enable() => enabled = true;
        public bool IsPressed() => false;
        public override string ToString() => name;
    }

    public sealed class InputActionMap
    {
        readonly List<InputAction> list = new List<InputAction>();
        public InputActionMap() : this(null) { }
        public InputActionMap(string name) { this.name = name; id = Guid.NewGuid(); }
        public string name { get; }
        public Guid id { get; }
        public InputActionAsset asset { get; internal set; }
        public bool enabled { get; private set; }
        public InputAction AddAction(string name)
        {
            var a = new InputAction(name) { actionMap = this };
            list.Add(a);
            return a;
        }
        public InputAction FindAction(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var a in list)
                if (string.Equals(a.name, nameOrId, StringComparison.OrdinalIgnoreCase) || a.id.ToString() == nameOrId) return a;
            if (throwIfNotFound) throw new ArgumentException($"No action '{nameOrId}' in map '{name}'");
            return null;
        }
        public void Enable() { enabled = true; foreach (var a in list) a.Enable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        public bool enabled { get; private set; }
        public InputActionMap AddActionMap(string name)
        {
            var m = new InputActionMap(name) { asset = this };
            maps.Add(m);
            return m;
        }
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var m in maps)
                if (string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase) || m.id.ToString() == nameOrId) return m;
            if (throwIfNotFound) throw new ArgumentException($"No action map '{nameOrId}'");
            return null;
        }
        // "map/action" or a bare action name searched in every map.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash > 0)
            {
                var a = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                if (a != null) return a;
            }
            else
                foreach (var m in maps)
                {
                    var a = m.FindAction(actionNameOrId);
                    if (a != null) return a;
                }
            if (throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}'");
            return null;
        }
        public void Enable() { enabled = true; foreach (var m in maps) m.Enable(); }
    }
}
