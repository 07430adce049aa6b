/*
 * Session-wide static values. userId and userName persist through PlayerPrefs keys "id" and
 * "user", defaulting to "-1" and "guest" when unset.
 */
using UnityEngine;

public class StaticData {

	public static string email = "@mail.com", password = "1234";

	public static int curLevelId = -1;

	public static string userId {
		get {
			return PlayerPrefs.GetString ("id", "-1");
		}

		set {
			PlayerPrefs.SetString ("id", value);
		}
	}

	//name player
	public static string userName {
		get {
			return PlayerPrefs.GetString ("user", "guest");
		}

		set {
			PlayerPrefs.SetString ("user", value);
		}
	}

	public static bool isNewPlayer = true;

}
