/*
 * Runs Facebook sign-in as a chain of callbacks. CallFBInit initialises the SDK and then logs in.
 * A login that is neither cancelled nor failed asks for the player's name and email, and the
 * answer goes to FBResponse of the first active MainScene; a failed or cancelled login is only
 * logged.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class InitScript : MonoBehaviour {
    private static InitScript instance;

    public static InitScript Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    public void CallFBInit()
    {
        FB.Init(CallFBLogin);
    }

    public void CallFBLogin()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email" }, OnLogin);
    }

    void OnLogin(IResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("FB login failed: " + (result.Cancelled ? "cancelled" : result.Error));
            return;
        }
        FB.API("/me?fields=name,email", HttpMethod.GET, FindObjectOfType<MainScene>().FBResponse);
    }
}
