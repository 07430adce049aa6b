/*
 * A notification popup that also holds a text field, and its confirm click refuses to close while
 * the field is empty. The typed value reaches inputValue when editing ends, or is pushed into the
 * field from outside through the setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputPopup : NotificationPopup {

	[SerializeField]
	private InputField field;
	bool _repeatClick = false;
	string _inputValue = null;

	bool _isNotNull = true;

	// Use this for initialization
	void Start () {
		field.onEndEdit.AddListener (OnEndEdit);
	}

	void OnEndEdit(string value){
		_inputValue = value;
	}

	public override void OnClick ()
	{
		// Because of the trailing check, any empty text shows the notification and keeps the popup
		// open; otherwise base handling runs the stored callback and hides InputPopup.
		if ((_isNotNull && !_repeatClick && field.text == string.Empty) || field.text == string.Empty) {
			Debug.Log (field.text);
			_repeatClick = true;
			PopupManager.instance.ShowNotificationPopup ("Field cannot be empty",null);
		} else {
			Debug.Log ("click after input");
			base.OnClick ();
			PopupManager.instance.HidePopups ("InputPopup");
		}
	}

	/// <summary>
	/// Setting writes both the stored value and the visible field text.
	/// </summary>
	public string inputValue{ set {
			_inputValue = value;
			@field.text = _inputValue;
		} get{ return _inputValue; }
	}
}
