/*
 * Finds popups by their GameObject name among the children gathered once in Awake, and shows or
 * hides them. The notification popup gets its text and button callback before Show, so both are in
 * place when it appears.
 */
using System;
using UnityEngine;

public class PopupManager : MonoBehaviour {
    public static PopupManager instance;
    private Popup[] _popups;

    void Awake()
    {
        instance = this;
        // includeInactive is true because popups start hidden; a popup added under this object
        // after Awake is never found.
        _popups = GetComponentsInChildren<Popup>(true);
    }

    public Popup ShowPopup(string popupName)
    {
        Popup popup = GetPopup(popupName);
        popup.Show();
        return popup;
    }

    public void ShowLoadingPopup()
    {
        ShowPopup("LoadingPopup");
    }

    public void HidePopups(string popupName)
    {
        GetPopup(popupName).Hide();
    }

    public void HideAllPopups(string except)
    {
        foreach (Popup popup in _popups)
        {
            if (popup.gameObject.name != except)
            {
                popup.Hide();
            }
        }
    }

    public void ShowNotificationPopup(string text, NotificationPopup.OnFinished onFinished)
    {
        NotificationPopup popup = GetPopup("NotificationPopup") as NotificationPopup;
        popup.NotificationText.text = text;
        popup.SetButton(onFinished);
        popup.Show();
    }

    private Popup GetPopup(string popupName)
    {
        // Array.Find gives null for an unknown name, so ShowPopup and HidePopups then throw
        // NullReferenceException.
        return Array.Find(_popups, popup => popup.gameObject.name == popupName);
    }
}
