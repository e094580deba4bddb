/*
 * Activates the target object whenever the Notifier singleton raises OnNotification, subscribing
 * in Start and unsubscribing in OnDestroy; Toggle only asks the notifier to dismiss the
 * notification.
 */
using UnityEngine;
using EyeSim.Logging;
using EyeSim.Utils;

public class ToggleNotification : MonoBehaviour {
    [SerializeField] public GameObject target;

    void Start() {
        if (Singleton<Notifier>.Instance != null) Singleton<Notifier>.Instance.OnNotification += Show;
    }

    private void OnDestroy() {
        if (Singleton<Notifier>.Instance != null) Singleton<Notifier>.Instance.OnNotification -= Show;
    }

    public void Toggle() {
        if (Singleton<Notifier>.Instance != null) Singleton<Notifier>.Instance.DismissNotification();
    }

    private void Show() {
        if (target != null) target.SetActive(true);
    }
}
