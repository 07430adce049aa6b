/*
 * A popup whose Show simply defers to the base object activation.
 */
using UnityEngine;

public class LoadingPopup : Popup {

	public override void Show ()
	{
		base.Show ();
	}
}
