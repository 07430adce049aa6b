/*
 * Drives the scene only through Host.Act and Host.State, as a console player would, then checks
 * popups, texts, StaticData and PlayerPrefs. Before each test the constructor makes the in-process
 * ScoreServer HttpClient's proxy so HSController's requests reach it, clears saved prefs and
 * rebuilds the scene. The server keeps its players and rows for the whole run, so each test
 * registers a name of its own, and the global list may hold rows from other tests.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the game's singletons are one per process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job through the scene that the host builds, with the score server stand-in on a free loopback port.
public class SceneTests
{
    /// <summary>
    /// Port 0 lets the system pick a free port; the bound address is read back from Urls after
    /// Start has waited for StartAsync.
    /// </summary>
    static readonly string server = ScoreServer.Start("0").Urls.First();

    public SceneTests()
    {
        HttpClient.DefaultProxy = new WebProxy(server);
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
        // With "restart" saved as 0, the build is expected to forget the saved login: LoginPopup
        // shows again and "login" reads NoData.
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
        // The first click hides the popup and runs the callback; the second reaches the now hidden
        // popup through Scene, and calls must still be 1.
        Assert.DoesNotContain("NotificationPopup", Do("NotificationPopup OnClick", "NotificationPopup OnClick"));
        Assert.Equal(1, calls);

        Assert.Contains("Field cannot be empty", Do("LoginPopup OnClick"));
        // Each Do opens by closing the last notification; the email "ann" is expected to be
        // refused as wrong.
        Assert.Contains("The email is wrong", Do("NotificationPopup OnClick", "LoginPopup emailField ann", "LoginPopup passwordField pw", "LoginPopup OnClick"));
        Assert.Contains("Field cannot be empty", Do("NotificationPopup OnClick", "MainScene Register",
            "RegisterPopup emailField ann@example.org", "RegisterPopup passwordField pw", "RegisterPopup OnClick"));

        Assert.Contains("Field cannot be empty", Do("NotificationPopup OnClick", "PopupManager ShowPopup InputPopup", "InputPopup OnClick"));
        Assert.DoesNotContain("InputPopup", Do("InputPopup field 42", "InputPopup OnClick"));
        Assert.Equal("42", ((InputPopup)Host.Scene["InputPopup"]).inputValue);
        Assert.Contains("LoadingPopup", Do("PopupManager ShowLoadingPopup"));
    }

    /// <summary>
    /// Opens RegisterPopup through MainScene and fills in the name, an email built from the name,
    /// and the password "pw".
    /// </summary>
    static string Register(string name)
    {
        return Do("MainScene Register", "RegisterPopup nameField " + name, "RegisterPopup emailField " + name + "@example.org",
            "RegisterPopup passwordField pw", "RegisterPopup OnClick");
    }

    static string List()
    {
        Host.Act("Leaderboard GetScores");
        return ((Text)Host.Scene["ScrolllistText"]).text;
    }

    [Fact]
    public void RegisterKeepsTheNewPlayerOrRefusesATakenName()
    {
        // The server answers an unknown path with 404, and the notification is expected to show
        // WWW's error as "404 Not Found" under "Register Failed".
        Host.Act("HSController registerURL game-scores.example/unity/php/gone.php?");
        Assert.Contains("Register Failed\n404 Not Found", Register("reg"));
        Assert.StartsWith("Popups: LoginPopup RegisterPopup\n", Do("NotificationPopup OnClick"));
        // With the URL restored and the fields still filled, clicking again signs up and closes
        // every popup.
        Assert.StartsWith("Popups:\n", Do("HSController registerURL game-scores.example/unity/php/register.php?", "RegisterPopup OnClick"));
        Assert.Equal("reg", StaticData.userName);
        Assert.NotEqual("-1", StaticData.userId);
        Assert.Equal(LoginType.Email, (LoginType)PlayerPrefs.GetInt("login"));
        // The server refuses a taken name with "exists", which is expected to show as "Name or
        // Email already exist"; LoginPopup stays closed from the first sign-up.
        Assert.Contains("Name or Email already exist", Register("reg"));
        Assert.StartsWith("Popups: RegisterPopup\n", Do("NotificationPopup OnClick"));
    }

    [Fact]
    public void LoginKeepsThePlayerOrShowsTheServersRefusal()
    {
        Register("log");
        string id = StaticData.userId;
        PlayerPrefs.DeleteAll();
        Host.Build();
        Host.Act("HSController loginURL game-scores.example/unity/php/gone.php?");
        Assert.Contains("Login Failed\n404 Not Found", Do("LoginPopup emailField log@example.org", "LoginPopup passwordField no", "LoginPopup OnClick"));
        Assert.StartsWith("Popups: LoginPopup\n", Do("NotificationPopup OnClick", "HSController loginURL game-scores.example/unity/php/login.php?"));
        Assert.Contains("Login Failed\nwrong email or password", Do("LoginPopup OnClick"));
        Assert.StartsWith("Popups: LoginPopup\n", Do("NotificationPopup OnClick"));
        Assert.StartsWith("Popups:\n", Do("LoginPopup passwordField pw", "LoginPopup OnClick"));
        Assert.Equal(id, StaticData.userId);
        Assert.Equal("log", StaticData.userName);
        Assert.Equal(LoginType.Email, (LoginType)PlayerPrefs.GetInt("login"));
    }

    [Fact]
    public void UpdateGameDataFindsTodaysRowOfTheLevel()
    {
        Register("day");
        // The score 300 is saved for level 4 and dated today; looking up level 5 finds no row for
        // this player today, so curLevelId stays -1.
        Do("LevelManager Score 300", "LevelManager currentLevel 4", "HSController UpdateScores", "HSController UpdateGameData 5");
        Assert.Equal(-1, StaticData.curLevelId);
        Host.Act("HSController UpdateGameData 4");
        Assert.NotEqual(-1, StaticData.curLevelId);
    }

    [Fact]
    public void UpdateScoresAddsARowThenUpdatesIt()
    {
        Register("post");
        // UpdateGameData 2 fetches the new row's id, so the second UpdateScores is expected to
        // change that row to 900 rather than add one; global false keeps the list to this player's
        // rows.
        Do("LevelManager Score 300", "LevelManager currentLevel 2", "HSController UpdateScores", "HSController UpdateGameData 2",
            "LevelManager Score 900", "HSController UpdateScores", "Scrolllist global false");
        Assert.Equal("1. post 900\n", List());
    }

    [Fact]
    public void LeaderboardListsTheFilteredRowsBestFirst()
    {
        Register("ann");
        Do("LevelManager Score 500", "LevelManager currentLevel 1", "HSController UpdateScores",
            "LevelManager Score 100", "LevelManager currentLevel 2", "HSController UpdateScores", "Scrolllist global false");
        Assert.Equal("1. ann 500\n2. ann 100\n", List());
        // With by 1 the server sorts by level first, descending, then by score: the level 2 row
        // with 100 comes before the level 1 row with 500.
        Do("Leaderboard Order 1");
        Assert.Equal("1. ann 100\n2. ann 500\n", List());
        Do("Leaderboard Level 1", "Leaderboard Day " + DateTime.Now.Day, "Leaderboard Month " + DateTime.Now.Month);
        Assert.Equal("1. ann 500\n", List());
        // The next month, e.g. 12 % 12 + 1 = 1, holds no row, so the list is empty.
        Do("Leaderboard Month " + (DateTime.Now.Month % 12 + 1));
        Assert.Equal("", List());
        // Rows from other tests may rank above this one, so only the numbering and this row's
        // presence are checked.
        Do("Leaderboard ClearFilter", "Scrolllist global true");
        Assert.StartsWith("1. ", List());
        Assert.Contains(" ann 500\n", List());
    }

    [Fact]
    public void CountdownShowsTheTimeLeftInTheServersDay()
    {
        // Left is taken before and after the build, so the test still passes if a minute ticks
        // over in between.
        string before = Left();
        Host.Build();
        string state = Host.State();
        Assert.True(state.Contains("CountdownText: " + before) || state.Contains("CountdownText: " + Left()), state);
    }

    static string Left()
    {
        DateTime now = DateTime.Now;
        // The time from now, cut to whole seconds, until 23:59:59 today: at 10:15:30.7 it is
        // 13:44:29, shown as "13:44".
        TimeSpan left = DateTime.Today.AddSeconds(86399) - now.AddTicks(-now.Ticks % TimeSpan.TicksPerSecond);
        return left.Hours.ToString("00") + ":" + left.Minutes.ToString("00");
    }

    /// <summary>
    /// Sets what the FB class reads; a null name clears both, and a login is then answered as
    /// cancelled.
    /// </summary>
    static void Account(string name)
    {
        Environment.SetEnvironmentVariable("FB_NAME", name);
        Environment.SetEnvironmentVariable("FB_EMAIL", name == null ? null : name + "@example.org");
    }

    [Fact]
    public void FacebookRegistersThenSignsInOnStartAndOnLogin()
    {
        Account(null);
        Assert.StartsWith("Popups: LoginPopup\n", Do("MainScene FBAuthentication Register"));
        Assert.Equal("-1", StaticData.userId);
        Account("Fay");
        Host.Act("HSController registerURL game-scores.example/unity/php/gone.php?");
        Assert.Contains("Register Failed", Do("MainScene FBAuthentication Register"));
        Assert.StartsWith("Popups: LoginPopup\n", Do("NotificationPopup OnClick", "HSController registerURL game-scores.example/unity/php/register.php?"));
        Assert.StartsWith("Popups:\n", Do("MainScene FBAuthentication Register"));
        string id = StaticData.userId;
        Assert.Equal("Fay", StaticData.userName);
        Assert.Equal(LoginType.Fb, (LoginType)PlayerPrefs.GetInt("login"));
        // Clearing the id and rebuilding with the Fb login saved is expected to sign in on start,
        // with no popup and the same id.
        StaticData.userId = "-1";
        Host.Build();
        Assert.StartsWith("Popups:\n", Host.State());
        Assert.Equal(id, StaticData.userId);
        StaticData.userId = "-1";
        Assert.Contains("Login Failed", Do("HSController loginURL game-scores.example/unity/php/gone.php?", "MainScene FBAuthentication Login"));
        Assert.StartsWith("Popups:\n", Do("NotificationPopup OnClick", "HSController loginURL game-scores.example/unity/php/login.php?"));
        Assert.StartsWith("Popups:\n", Do("MainScene FBAuthentication Login"));
        Assert.Equal(id, StaticData.userId);
    }

    [Fact]
    public void FacebookLoginRegistersAnUnknownAccount()
    {
        // A login with an account the server has never seen is expected to register that account.
        Account("Gus");
        Assert.StartsWith("Popups:\n", Do("MainScene FBAuthentication Login"));
        Assert.Equal("Gus", StaticData.userName);
        Assert.NotEqual("-1", StaticData.userId);
    }
}
