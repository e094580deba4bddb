// Stand-in for the engine's EventSystem (UnityEngine.EventSystems): the current event system and its selected object.
// No pointer exists here, so raycasts find nothing; the first use of EventSystem.current makes one when the scene has none.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        private GameObject selected;
        private bool selecting;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = FindObjectOfType<EventSystem>();
                    if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set => s_Current = value;
        }

        public GameObject currentSelectedGameObject => selected;

        protected override void OnEnable()
        {
            if (s_Current == null) s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this) s_Current = null;
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // Deselects the old object and selects the new one, sending OnDeselect and OnSelect to their handlers.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == this.selected) return;
            selecting = true;
            try
            {
                if (this.selected != null)
                    foreach (var h in Handlers<IDeselectHandler>(this.selected)) h.OnDeselect(pointer);
                this.selected = selected;
                if (selected != null)
                    foreach (var h in Handlers<ISelectHandler>(selected)) h.OnSelect(pointer);
            }
            finally
            {
                selecting = false;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        // The enabled components of the object that implement T.
        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || (b.enabled && go.activeInHierarchy))) list.Add(h);
            }
            return list;
        }
    }
}
