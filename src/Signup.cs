using UnityEngine;

/// <summary>
/// Empty component; Start and Update run but do nothing.
/// </summary>
public class Signup : MonoBehaviour
{
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}
}
