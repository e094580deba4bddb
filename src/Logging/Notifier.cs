/*
 * Shows one on-screen notification at a time, coloured and given an icon by severity. Success and
 * Warn also log through Logger, Info only changes the display, and Error goes to ErrorDisplay's
 * error window instead of this banner. Each message replaces the previous text, then
 * OnNotification fires.
 */
using System;

using EyeSim.UI;
using EyeSim.Utils;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace EyeSim.Logging
{
    public class Notifier : Singleton<Notifier>
    {
        [SerializeField]
        private GameObject notificationContainer;
        [SerializeField]
        private TextMeshProUGUI notificationText;
        [SerializeField]
        private Image notifcationIcon;

        public event Action OnNotification;

        private string notificationString;
        private bool hasNotification;

        /// <summary>
        /// Hides the banner at startup unless a message was already set before Awake ran.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (!hasNotification)
            {
                notificationContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Info messages get no icon and no log entry.
        /// </summary>
        public void Info(string text)
        {
            notifcationIcon.gameObject.SetActive(false);
            notificationText.color = Colors.Info;

            SetNotification(text);
        }

        public void Success(string text)
        {
            Logger.Success(text);

            notifcationIcon.gameObject.SetActive(true);
            // Icons come from the UIManager singleton, so it must exist when Success or Warn runs.
            notifcationIcon.sprite = UIManager.Instance.successIcon;

            notifcationIcon.color = Colors.Success;
            notificationText.color = Colors.Success;

            SetNotification(text);
        }

        public void Warn(string text)
        {
            Logger.Warn(text);

            notifcationIcon.gameObject.SetActive(true);
            notifcationIcon.sprite = UIManager.Instance.warningIcon;

            notifcationIcon.color = Colors.Warning;
            notificationText.color = Colors.Warning;

            SetNotification(text);
        }

        public void Error(string text)
        {
            ErrorDisplay.RaiseError(text);
        }

        private void SetNotification(string text)
        {
            hasNotification = true;
            notificationString = text;

            notificationText.text = notificationString;

            notificationText.gameObject.SetActive(true);
            notificationContainer.SetActive(true);

            OnNotification?.Invoke();
        }

        /// <summary>
        /// Only hides the banner; the next message shows it again.
        /// </summary>
        public void DismissNotification()
        {
            notificationContainer.SetActive(false);
        }
    }
}
