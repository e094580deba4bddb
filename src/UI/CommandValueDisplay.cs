/*
 * A row in a command list that shows one robot command's name and the local time the row was
 * initialized, with a hidden details panel holding one entry per command parameter. Clicking the
 * row toggles that panel, and a static reference to the last opened row lets a click on one row
 * hide the panel of the row opened before it. Set the public `command` field before calling
 * Initialize. Initialize can run again on a reused row: it detaches from the previous command's
 * completion event, clears the old parameter entries and fills the row from the current command,
 * while OnDestroy drops the subscription.
 */
using System;
using EyeSim.Robots.Commands;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EyeSim.UI
{
    public class CommandValueDisplay : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Shared by all rows: the row whose panel a click last opened, which OnPointerClick hides
        /// before another row acts.
        /// </summary>
        private static CommandValueDisplay _activeCommandValueDisplay;
        
        public IRobotCommand command;
        /// <summary>
        /// Kept apart from the public field, so a later Initialize or OnDestroy can unsubscribe
        /// from the old command even after `command` has been reassigned.
        /// </summary>
        private IRobotCommand subscribedCommand;
        private bool commandStatus;
        
        [SerializeField]
        private Image background;
        
        [SerializeField]
        private TextMeshProUGUI commandName;

        [SerializeField]
        private TextMeshProUGUI timestamp;
        
        [SerializeField]
        private CommandParameterDisplay parameterDisplayPrefab;
        
        [SerializeField]
        private GameObject parameterDetails;

        private bool parametersShown;
        
        public void Initialize()
        {
            // Unsubscribing first means re-initializing with a new command leaves no handler
            // behind on the old one.
            if (subscribedCommand != null)
            {
                subscribedCommand.OnCompleted -= SetCommandStatus;
            }
            
            // destroy existing parameter tooltips
            for (int i = parameterDetails.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(parameterDetails.transform.GetChild(i).gameObject);
            }
            parameterDetails.SetActive(false);
            parametersShown = false;
            
            // The panel was just hidden, so this row stops being the open one.
            if (_activeCommandValueDisplay == this)
            {
                _activeCommandValueDisplay = null;
            }
            
            if (command != null)
            {
                subscribedCommand = command;
                commandName.text = command.Name;
                // Local wall-clock time of this call in 24-hour form, for example 14:05:09, not a
                // time taken from the command.
                timestamp.text = DateTime.Now.ToString("HH:mm:ss");

                command.OnCompleted += SetCommandStatus;
                
                // One entry per parameter, parented under the details panel, which stays hidden
                // until a click.
                foreach (var parameter in command.Parameters)
                {
                    CommandParameterDisplay parameterDisplay = Instantiate(parameterDisplayPrefab, parameterDetails.transform);
                    parameterDisplay.SetParameter(parameter);
                }
            }
        }

        /// <summary>
        /// The command would otherwise keep a delegate pointing at a destroyed row.
        /// </summary>
        private void OnDestroy()
        {
            if (subscribedCommand != null)
            {
                subscribedCommand.OnCompleted -= SetCommandStatus;
            }
        }

        public void SetCommandStatus(bool status)
        {
            commandStatus = status;
        }

        private void ShowParameters()
        {
            _activeCommandValueDisplay = this;
            parameterDetails.SetActive(true);
            parametersShown = true;
        }

        private void HideParameters()
        {
            parameterDetails.SetActive(false);
            parametersShown = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The Unity null check, not ?., skips a row that was destroyed while it was the open one.
            if (_activeCommandValueDisplay != this && _activeCommandValueDisplay != null)
            {
                _activeCommandValueDisplay.HideParameters();
            }
            
            // An open panel is closed by the click and nothing more; a closed one opens and this
            // row becomes the active row.
            if (parametersShown)
            {
                HideParameters();
                return;
            }

            ShowParameters();
        }
    }
}
