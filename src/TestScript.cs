/*
 * Holds an ID, name and score behind a static Instance accessor.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {
	static TestScript instance;
	public string UniqueID;
	public string Name;
	public int Score;
	public static TestScript Instance{
		get{ return instance; }
	}
}
