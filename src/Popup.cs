/*
 * A base popup that shows and hides by toggling its object's active flag. isShow reads activeSelf,
 * so inactive parents are ignored.
 */
using UnityEngine;

public class Popup : MonoBehaviour {

	public virtual void Show(){
		gameObject.SetActive (true);
	}

	public virtual void Hide(){
		gameObject.SetActive (false);
	}

	public  bool isShow {
		get {
			 return gameObject.activeSelf;
		}
	}
}
