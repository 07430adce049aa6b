/*
 * A popup with text slots and a single-use click callback, closed on click.
 */
using UnityEngine;
using UnityEngine.UI;


public class NotificationPopup : Popup {
	public Text NotificationText;
	public Text ButtonText;

	public delegate void OnFinished();
	public event OnFinished onFinished;

	public virtual void OnClick(){
		if (onFinished != null) {
			onFinished ();
			// Clearing the callback after it runs means a reused popup does not fire it again.
			onFinished = null;
		}

		PopupManager.instance.HidePopups ("NotificationPopup");
	}

	public void SetButton(OnFinished finishCalled){
		// A null argument leaves any earlier callback in place.
		if (finishCalled != null) {
			onFinished = finishCalled;
		}
	}
}
