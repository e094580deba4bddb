using TMPro;
using UnityEngine;

namespace EyeSim.UI
{
    /// <summary>
    /// Shows an error message and, when there is one, the log captured while the failing action
    /// ran.
    /// </summary>
    public class ErrorWindow : Window
    {
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private TMP_Text logText;

        public void SetMessageAndShow(string message, string log)
        {
            messageText.text = message;

            // The log area is shown only when a log was passed.
            bool hasLog = !string.IsNullOrEmpty(log);
            logText.text = hasLog ? log : "";
            logText.gameObject.SetActive(hasLog);

            Open();
        }
    }
}
