// Stand-in for the engine's Component, Behaviour and MonoBehaviour (UnityEngine): the script base classes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;

        // The owner is known before any constructor body of a subclass runs (set by Lifecycle.Construct).
        public Component() { owner = Lifecycle.ConstructingOwner; Lifecycle.ConstructingOwner = null; }

        public GameObject gameObject => owner;
        public Transform transform => owner?.transformComponent;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => owner.GetComponentInChildren(t);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => owner.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => owner.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        // Whether OnEnable has been sent and not yet matched by OnDisable.
        internal bool enabledState;
        internal bool started;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Lifecycle.RefreshEnabled(this);
            }
        }
        public bool isActiveAndEnabled => !destroyed && enabledFlag && owner != null && owner.activeInHierarchy && awoken;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        /// <summary>
        /// Only the Coroutine overload exists here; Unity also stops a coroutine given its
        /// IEnumerator or its method name, and starts one by method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
    }
}
