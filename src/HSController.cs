/*
 * Keeps one persistent object that talks to the score server through GET requests: it registers
 * and logs in users, fetches leaderboard rows, posts scores and looks up today's record for a
 * level. Public methods start coroutines that build query strings from StaticData and their
 * arguments, wait on a WWW request, then split the semicolon-separated reply and hand it to a
 * callback. UpdateGameData stores the record id in StaticData.curLevelId, and UpdateScores reads
 * that value later to choose between creating and updating a record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Facebook.Unity;
using UnityEngine;


public class HSController : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake to run; null before any instance has woken.
    /// </summary>
    private static HSController instance;
    public string uniqueID;
    public string userName;
    private int score;
    private int level;
    /// <summary>
    /// Last leaderboard reply, one element per semicolon-separated field, kept so it can be read
    /// after the callback runs.
    /// </summary>
    public string[] onlineHighscore;
    private string secretKey = "YOUR_SECRET_KEY"; // Edit this value and make sure it's the same as the one stored on the  server
    private string highscoreURL = "game-scores.example/unity/php/display.php?"; // be sure to add a ? to your url
    private string updateScoreURL = "game-scores.example/unity/php/updateScore.php?";
    private string registerURL = "game-scores.example/unity/php/register.php?";
    private string loginURL = "game-scores.example/unity/php/login.php?";

    public static HSController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // Every copy is marked persistent before the check, and any later copy destroys its whole
        // object, so the first one survives scene loads.
        DontDestroyOnLoad(this.gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    void Start()
    {
    }

    public void Register(Action onGetData, NotificationPopup.OnFinished onFailed, LoginType regType)
    {
        StartCoroutine(IERegister(onGetData, onFailed, regType));
    }

    public void Login(Action onGetData, NotificationPopup.OnFinished onFailed, LoginType regType)
    {
        StartCoroutine(IELogin(onGetData, onFailed, regType));
    }

    public void GetScores(FilterBy by = FilterBy.Global, string user = "", int level = 0, string date = "")
    {
        Debug.Log("By: " + by);
        StartCoroutine(IEGetScores(UpdateLeaderboard, by, user, level, date));
        
    }

    public void UpdateScores()
    {
        // Score, level and name are refreshed first so the hash and the query use current values.
        updateOnlineHighscoreData();

        string post_url = string.Empty; //enter the variables in the order they appear in your database
        // The hash covers the name, the score and the shared key, while the query identifies the
        // player by userId.
        string hash = Md5Sum(userName + score + secretKey);

        // A value of -1 means UpdateGameData found no record for this level today, so the request
        // creates one and sends the level; otherwise it sends the record id and leaves the level
        // out.
        if (StaticData.curLevelId == -1)
        {
            Debug.Log("Create new score data");
            post_url = updateScoreURL + "user=" + WWW.EscapeURL(StaticData.userId)
                + "&score=" + score
                + "&level=" + level
                + "&hash=" + hash;
        }
        else
        {
            Debug.Log("Update score data");
            post_url = updateScoreURL + "id=" + StaticData.curLevelId
                    + "&user=" + WWW.EscapeURL(StaticData.userId)
                    + "&score=" + score
                    + "&hash=" + hash;
        }

        StartCoroutine(IEPostScores(post_url));
    }

    public void updateOnlineHighscoreData()
    {

        if (LevelManager.THIS)
        {
            uniqueID = StaticData.userId;
            userName = StaticData.userName;

            score = LevelManager.Score;
            level = LevelManager.THIS.currentLevel;
        }
        else
        {
            score = 7676;
            level = 2;
        }
    }

    /// <summary>
    /// Each digest byte becomes two lowercase hex digits, and the inner PadLeft keeps leading
    /// zeros, so byte 10 gives 0a; the 16 bytes give a 32-character string.
    /// </summary>
    public string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    IEnumerator IERegister(Action onGetData, NotificationPopup.OnFinished onFailed, LoginType regType)
    {
        // Name, email and password come from StaticData, which the caller fills just before; a
        // null password is sent as an empty value.
        string param = "name=" + WWW.EscapeURL(StaticData.userName)
                     + "&email=" + WWW.EscapeURL(StaticData.email)
                     + "&pass=" + WWW.EscapeURL(StaticData.password ?? string.Empty);
        param = "http://" + registerURL + param;

        WWW hs_get = new WWW(param);
        Debug.Log("Request: http://" + registerURL);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("There was an error getting the register: " + hs_get.error);
            PopupManager.instance.HidePopups("LoadingPopup");
            PopupManager.instance.ShowNotificationPopup("Register Failed\n" + hs_get.error, onFailed);
        }
        else
        {
            // Newlines are stripped before parsing. A reply containing success is split on
            // semicolons and its second field becomes the user id, so success;42 sets userId to
            // 42.
            string help = hs_get.text.Replace("\n", string.Empty);
            Debug.Log(help);

            if (help.Contains("success"))
            {
                Debug.Log("Register success");
                string[] regData = help.Split(';');
                StaticData.userId = regData[1];
                Debug.Log("User ID new: " + StaticData.userId + "@");
                onGetData();
            }
            else
            {
                Debug.Log("Register failed");
                PopupManager.instance.HidePopups("LoadingPopup");
                PopupManager.instance.ShowNotificationPopup("Name or Email already exist", onFailed);
            }
        }
    }

    IEnumerator IELogin(Action onGetData, NotificationPopup.OnFinished onFailed, LoginType regType)
    {
        string param = "email=" + WWW.EscapeURL(StaticData.email)
                     + "&pass=" + WWW.EscapeURL(StaticData.password ?? string.Empty);
        param = "http://" + loginURL + param;

        WWW hs_get = new WWW(param);
        Debug.Log("Request: http://" + loginURL);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("There was an error getting the login: " + hs_get.error);
            PopupManager.instance.HidePopups("LoadingPopup");
            PopupManager.instance.ShowNotificationPopup("Login Failed\n" + hs_get.error, onFailed);
        }
        else
        {
            string help = hs_get.text.Replace("\n", string.Empty);
            Debug.Log(hs_get.text);
            // A non-empty reply with at least two fields, id first and name second, counts as a
            // successful login; an empty or single-field reply counts as a failure.
            string[] regData = help.Split(';');

            if (help != string.Empty && regData.Length > 1)
            {
                
                Debug.Log("Login success: ");
                StaticData.userId = regData[0];
                StaticData.userName = regData[1];
                Debug.Log("User ID new: " + StaticData.userId + "@");
                onGetData();
            }
            else
            {
                // Email users see the reply text in a popup. Facebook users without an account are
                // sent into Facebook registration instead, and no failure popup is shown.
                if (regType == LoginType.Email)
                {
                    Debug.Log("Login failed");
                    PopupManager.instance.HidePopups("LoadingPopup");
                    PopupManager.instance.ShowNotificationPopup("Login Failed\n" + help, onFailed);
                }
                else if (regType == LoginType.Fb)
                {
                    Debug.Log("Register with Facebook instead");
                    MainScene ms = FindObjectOfType<MainScene>();
                    ms.FBAuthentication(MainScene.ActionType.Register);
                }
            }
        }
    }

    IEnumerator IEGetScores(Action<string[]> onGetData, FilterBy by, string user = "", int level = 0, string date = "")
    {
        // Marks the list as loading; only UpdateLeaderboard clears the flag, and it runs only
        // after a successful reply.
        Scrolllist.Instance.loading = true;
        // Filters are appended only when set, so by 1, user 42 and level 3 give
        // by=1&user=42&level=3; the date is added without escaping.
        string param = "by=" + ((int)by);
        Debug.Log(date);
        if (user != string.Empty)
        {
            param += "&user=" + WWW.EscapeURL(user);
        }

        if (level > 0)
        {
            param += "&level=" + level.ToString();
        }

        if (date != string.Empty)
        {
            param += "&date=" + date;
        }

        Debug.Log(param);
        param = "http://" + highscoreURL + param;

        Debug.Log("Request: " + param);
        WWW hs_get = new WWW(param);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("There was an error getting the high score: " + hs_get.error);
            Debug.Log("There was an error getting the high score: " + hs_get.text);
        }
        else
        {
            string help = hs_get.text;
            Debug.Log(help);
            // The raw reply is split with no trimming, so a trailing separator yields an empty
            // last element.
            onlineHighscore = help.Split(';');
            onGetData(onlineHighscore);
        }
    }

    IEnumerator IEPostScores(string post_url)
    {
        WWW hs_post = new WWW("http://" + post_url);
        Debug.Log("Post syntax:\nhttp://" + post_url);
        yield return hs_post; // Wait until the download is done

        Debug.Log("Post score is done, return:\n" + hs_post.text);

        if (hs_post.error != null)
        {
            print("There was an error posting the high score: " + hs_post.error);
        }
    }

    /// <summary>
    /// The result argument is not read here; the same rows are already stored in onlineHighscore.
    /// </summary>
    void UpdateLeaderboard(string[] result)
    {
        Scrolllist.Instance.loading = false;
        Scrolllist.Instance.getScrollEntrys();
    }

    /// <summary>
    /// Get leaderboard progress by data user
    /// </summary>
    /// <param name="thisLevel">target level which is get and update level today</param>
    public void UpdateGameData(int thisLevel)
    {
        Debug.Log(DateTime.Now.Date.ToString("yyyy/MM/dd") );
        // Requests the current user's row for this level on today's local date; the invariant
        // culture keeps the slashes literal instead of using the device's date separator.
        StartCoroutine(IEGetScores(UpdateGameData, FilterBy.Level, StaticData.userId, thisLevel, DateTime.Now.Date.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)));
    }

    private void UpdateGameData(string[] result)
    {
        Debug.Log("Target: " + result[0]);
        // Split always returns at least one element, so result[0] exists. TryParse writes straight
        // into curLevelId; if the text is not an integer, for example an empty reply, the value
        // becomes -1 and the next UpdateScores creates a new record.
        if (int.TryParse(result[0], out StaticData.curLevelId))
        {
            Debug.Log("Cur levelID: " + StaticData.curLevelId);
        }
        else
        {
            StaticData.curLevelId = -1;
        }
    }
}
