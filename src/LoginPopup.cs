/*
 * A login form with email and password fields whose confirm click checks both fields before
 * raising onFinished. The end-edit listeners copy each field into public string values. The click
 * checks read the live field text directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginPopup : Popup {

	[SerializeField]
	private InputField emailField;
	[SerializeField]
	private InputField passwordField;

	bool _repeatClick = false;
	public string nameValue, emailValue, passwordValue;
	bool _isNotNull = true;


	// Use this for initialization
	void Start () {
		emailField.onEndEdit.AddListener (delegate(string v) {
			emailValue = v;
		});
		passwordField.onEndEdit.AddListener (delegate(string v) {
			passwordValue = v;
		});
	}

	public delegate void OnFinished();
	public event OnFinished onFinished;

	public void OnClick ()
	{
		// An empty email or empty password alone counts as empty, and the popup shows the "Field
		// cannot be empty" notification.
		bool isEmpty = emailField.text == string.Empty ||
			               passwordField.text == string.Empty;

		if ((_isNotNull && !_repeatClick && isEmpty) || isEmpty)
		{
			Debug.Log (emailField.text);
			_repeatClick = true;
			PopupManager.instance.ShowNotificationPopup ("Field cannot be empty",null);

		}
		else if(!emailField.text.Contains("@")) 
		{
			_repeatClick = true;
			PopupManager.instance.ShowNotificationPopup ("The email is wrong\n Please check again",null);

		}
		
		else {
			Debug.Log ("click after input");

			// Reached only with both fields filled and an at sign in the email.
			onFinished ();
		}
	}
}
