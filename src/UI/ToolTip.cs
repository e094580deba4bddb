using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EyeSim.UI
{
    /// <summary>
    /// Shows a simple tooltip about the gameObject this component is attatched to.
    /// Attach to a gameObject with a raycastable component (like a button) for best results.
    /// </summary>
    public class Tooltip : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private float openTooltipDelay = 0.5f;

        [SerializeField] private OpenTooltipType openTooltipType;

        private bool tooltipOpen;

        [SerializeField] private string message;
        public string Message { get { return message; } }
        /// <summary>
        /// Pointer position in screen pixels, set only on click. A hover open reuses the last
        /// clicked values.
        /// </summary>
        public float x { get; private set; }
        public float y { get; private set; }

        /// <summary>
        /// Handles opening the tooltip by setting it as the active tooltip.
        /// </summary>
        public void OpenTooltip()
        {
            // Clearing the handle means a later pointer exit does not try to stop a coroutine that
            // has finished.
            openTooltipTimer = null;
            UIManager.Instance.SetTooltip(this);
        }

        /// <summary>
        /// Closes the tooltip. Currently does nothing.
        /// </summary>
        public void CloseTooltip()
        {
        }

        /// <summary>
        /// A simple coroutine that triggers the openTooltip function after a delay.
        /// </summary>
        /// <returns>A IEnumerator coroutine.</returns>
        private IEnumerator StartOpenTimer()
        {
            // WaitForSeconds uses scaled time, so the delay stretches or halts with
            // Time.timeScale.
            yield return new WaitForSeconds(openTooltipDelay);
            OpenTooltip();
        }

        /// <summary>
        /// IPointerClickHandler implementation. Calls the OpenTooltip function. Set the event
        /// trigger (in editor) on EventTrigger component to PointerClick to use.
        /// </summary>
        /// <param name="eventData">A PointerEventData parameter passed to handlers when an event is triggered.</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // ClickAndHover opens at once on click and after the delay on hover.
            if (openTooltipType == OpenTooltipType.Click || openTooltipType == OpenTooltipType.ClickAndHover)
            {
                if (!tooltipOpen)
                {
                    // A hover timer still pending is stopped here, as OpenTooltip drops its handle.
                    if (openTooltipTimer != null)
                    {
                        StopCoroutine(openTooltipTimer);
                    }
                    x = eventData.position.x;
                    y =eventData.position.y;
                    OpenTooltip();
                }
            }
        }

        /// <summary>
        /// IPointerEnterHandler implementation. Starts the timer that opens the tooltip. Set the event
        /// trigger (in editor) on EventTrigger component to PointerEnter to use.
        /// </summary>
        /// <param name="eventData">A PointerEventData parameter passed to handlers when an event is triggered.</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (openTooltipType == OpenTooltipType.Hover || openTooltipType == OpenTooltipType.ClickAndHover)
            {
                if (!tooltipOpen)
                {
                    // The handle is kept so that a pointer exit can cancel the pending open.
                    openTooltipTimer = StartCoroutine(StartOpenTimer());
                }
            }
        }

        /// <summary>
        /// IPointerExitHandler implementation. Stops a pending open timer. Set the event
        /// trigger (in editor) on EventTrigger component to PointerExit to use.
        /// </summary>
        /// <param name="eventData">A PointerEventData parameter passed to handlers when an event is triggered.</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit only cancels a pending open and leaves a tooltip that is already shown.
            if (openTooltipTimer != null)
            {
                StopCoroutine(openTooltipTimer);
                openTooltipTimer = null;
            }
        }



        /// <summary>
        /// Selects which pointer events open the tooltip. ClickAndHover enables both.
        /// </summary>
        public enum OpenTooltipType
        {
            Click,
            Hover,
            ClickAndHover
        }

        public enum TooltipMovement
        {
            Static,
            FollowMouse,
        }

        private Coroutine openTooltipTimer;
    }

}
