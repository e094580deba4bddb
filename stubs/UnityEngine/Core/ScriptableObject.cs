// Stand-in for the engine's ScriptableObject (UnityEngine): a data object outside the scene.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            MessageDispatch.Call(o, "Awake");
            MessageDispatch.Call(o, "OnEnable");
            return o;
        }
    }
}
