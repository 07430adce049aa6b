/*
 * Adds a name field to the login popup: each edit is copied into nameValue, and an empty name is
 * refused before LoginPopup's own checks run.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterPopup : LoginPopup {

	[SerializeField]
	private InputField nameField;

	void Awake () {
		nameField.onEndEdit.AddListener (delegate(string v) {
			nameValue = v;
		});
	}

	public new void OnClick ()
	{
		if (nameField.text == string.Empty) {
			PopupManager.instance.ShowNotificationPopup ("Field cannot be empty",null);
		} else {
			base.OnClick ();
		}
	}
}
