using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are one per process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
    public SceneTests()
    {
        PlayerPrefs.DeleteAll();
        Host.Build();
    }

    static string Do(params string[] lines)
    {
        lines.ToList().ForEach(Host.Act);
        return Host.State();
    }

    [Fact]
    public void StartOpensOnLoginUnlessAnEmailLoginIsSaved()
    {
        Assert.StartsWith("Popups: LoginPopup\n", Host.State());
        PlayerPrefs.SetInt("login", (int)LoginType.Email);
        Host.Build();
        Assert.StartsWith("Popups:\n", Host.State());
        PlayerPrefs.SetInt("restart", 0);
        Host.Build();
        Assert.StartsWith("Popups: LoginPopup\n", Host.State());
        Assert.Equal(LoginType.NoData, (LoginType)PlayerPrefs.GetInt("login"));
    }

    [Fact]
    public void PopupsRefuseEmptyOrWrongInput()
    {
        int calls = 0;
        PopupManager.instance.ShowNotificationPopup("Hello", () => calls++);
        Assert.Contains("NotificationText: Hello", Host.State());
        Assert.DoesNotContain("NotificationPopup", Do("NotificationPopup OnClick", "NotificationPopup OnClick"));
        Assert.Equal(1, calls);

        Assert.Contains("Field cannot be empty", Do("LoginPopup OnClick"));
        Assert.Contains("The email is wrong", Do("NotificationPopup OnClick", "LoginPopup emailField ann", "LoginPopup passwordField pw", "LoginPopup OnClick"));
        Assert.Contains("Field cannot be empty", Do("NotificationPopup OnClick", "MainScene Register",
            "RegisterPopup emailField ann@example.org", "RegisterPopup passwordField pw", "RegisterPopup OnClick"));

        Assert.Contains("Field cannot be empty", Do("NotificationPopup OnClick", "PopupManager ShowPopup InputPopup", "InputPopup OnClick"));
        Assert.DoesNotContain("InputPopup", Do("InputPopup field 42", "InputPopup OnClick"));
        Assert.Equal("42", ((InputPopup)Host.Scene["InputPopup"]).inputValue);
        Assert.Contains("LoadingPopup", Do("PopupManager ShowLoadingPopup"));
    }
}
