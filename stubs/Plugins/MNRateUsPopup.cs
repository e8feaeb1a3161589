// Stand-in for the native rate-us dialog. Show puts it up as `shown`; the host presses its buttons
// with the Press methods, as a player would on the device.
using System;
using UnityEngine;

public class MNRateUsPopup {

    /// <summary>The dialog on screen, or null once a button has closed it.</summary>
    public static MNRateUsPopup shown;

    readonly string title, message;
    Action onRate, onDecline, onRemind, onDismiss;

    public MNRateUsPopup(string title, string message, string rate, string decline, string remind) {
        this.title = title;
        this.message = message;
    }

    public void SetAppleId(string id) { }

    public void SetAndroidAppUrl(string url) { }

    public void AddRateUsListener(Action listener) => onRate += listener;
    public void AddDeclineListener(Action listener) => onDecline += listener;
    public void AddRemindListener(Action listener) => onRemind += listener;
    public void AddDismissListener(Action listener) => onDismiss += listener;

    public void Show() {
        shown = this;
        Debug.Log("MNRateUsPopup: " + title + " - " + message);
    }

    public void PressRate() => Close(onRate);
    public void PressDecline() => Close(onDecline);
    public void PressRemind() => Close(onRemind);
    public void PressDismiss() => Close(onDismiss);

    void Close(Action listener) {
        shown = null;
        listener?.Invoke();
    }
}
