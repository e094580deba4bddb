using UnityEngine;

namespace EyeSim.Utils
{
    /// <summary>
    /// Base for components that exist once in the scene and are reached through Instance.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;

        /// <summary>
        /// The live instance. Before its Awake has run (or once it is destroyed) the scene is
        /// searched; null when the scene holds none.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>();
                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
        }
    }
}
