/*
 * Drives the account flow at startup: it may first wipe saved preferences, then either shows the
 * email login popup or, for a saved Facebook login, starts Facebook initialisation. A saved email
 * login only logs a message. Popup callbacks copy the entered values into StaticData, show a
 * loading popup and call HSController. On success, all popups are hidden, the login type is stored
 * in PlayerPrefs and today's record for level 1 is requested. Facebook flows start in
 * FBAuthentication and return through FBResponse, where _actionType decides between registering
 * and logging in.
 */
using UnityEngine;

public class MainScene : MonoBehaviour {

    [SerializeField]
    private int restartCode;
    private LoginPopup _loginPopup;
    private RegisterPopup _registerPopup;
    private ActionType _actionType;

    public enum ActionType { None, Register, Login }

    void Start()
    {
        // This must run before SavedLoginType is read, because a wipe also removes the saved login
        // key.
        CheckRestartData();

        LoginType savedLogin = SavedLoginType;
        if (savedLogin == LoginType.NoData)
        {
            ShowLogin();
        }
        else
        {
            Debug.Log("player registered");
            StaticData.isNewPlayer = false;
            if (savedLogin == LoginType.Email)
            {
                Debug.Log("Login by email");
            }
            else
            {
                Debug.Log("Login by fb");
                InitScript.Instance.CallFBInit();
            }
        }
    }

    public void Register()
    {
        Debug.Log("New player");
        _registerPopup = PopupManager.instance.ShowPopup("RegisterPopup") as RegisterPopup;
        // The handler stays subscribed until OnRegisterSuccess removes it.
        _registerPopup.onFinished += RegisterEmail;
        StaticData.isNewPlayer = true;
    }

    private void ShowLogin()
    {
        Debug.Log("New player");
        _loginPopup = PopupManager.instance.ShowPopup("LoginPopup") as LoginPopup;
        _loginPopup.onFinished += LoginEmail;
    }

    void RegisterEmail()
    {
        StaticData.userName = _registerPopup.nameValue;
        StaticData.email = _registerPopup.emailValue;
        StaticData.password = _registerPopup.passwordValue;
        // The popup is deactivated, not destroyed, so OnFailed can show it again.
        _registerPopup.gameObject.SetActive(false);
        PopupManager.instance.ShowLoadingPopup();
        Register(LoginType.Email);
    }

    void LoginEmail()
    {
        Debug.Log("Login with email");
        StaticData.email = _loginPopup.emailValue;
        StaticData.password = _loginPopup.passwordValue;
        _loginPopup.gameObject.SetActive(false);
        PopupManager.instance.ShowLoadingPopup();
        Login(LoginType.Email);
    }

    public void FBResponse(Facebook.Unity.IResult result)
    {
        PopupManager.instance.ShowLoadingPopup();
        StaticData.userName = result.ResultDictionary["name"].ToString();
        StaticData.email = result.ResultDictionary["email"].ToString();

        if (_actionType == ActionType.Register)
        {
            if (_registerPopup)
            {
                _registerPopup.gameObject.SetActive(false);
            }
            Register(LoginType.Fb);
        }
        else
        {
            // When not registering, the login uses the saved type, which FBAuthentication has just
            // set to Fb.
            Login(SavedLoginType);
        }
        Debug.Log("Register/Login dengan FB sukses: " + StaticData.userName + " | " + StaticData.email);
    }

    void OnRegisterSuccess()
    {
        if (_registerPopup)
        {
            _registerPopup.onFinished -= RegisterEmail;
        }
        PopupManager.instance.HideAllPopups(string.Empty);

        Debug.Log("SavedName: " + StaticData.userName);
        HSController.Instance.UpdateGameData(1);
    }

    void OnLoginSuccess()
    {
        if (_loginPopup)
        {
            _loginPopup.onFinished -= LoginEmail;
        }
        PopupManager.instance.HideAllPopups(string.Empty);

        Debug.Log("SavedName: " + StaticData.userName);
        HSController.Instance.UpdateGameData(1);
    }

    void OnFailed()
    {
        if (_registerPopup)
        {
            _registerPopup.gameObject.SetActive(true);
        }
    }

    void OnLoginFailed()
    {
        if (_loginPopup)
        {
            _loginPopup.gameObject.SetActive(true);
        }
    }

    public void FBAuthentication(ActionType actionType)
    {
        _actionType = actionType;
        // The type is saved before the Facebook login completes, so the next start goes through
        // Facebook initialisation.
        SavedLoginType = LoginType.Fb;
        if (Facebook.Unity.FB.IsInitialized)
        {
            InitScript.Instance.CallFBLogin();
        }
        else
        {
            InitScript.Instance.CallFBInit();
        }
        
    }

    private void Register(LoginType loginType)
    {
        // The login type is saved only after the success handler has run, so a failed request
        // leaves the stored type unchanged.
        HSController.Instance.Register(
            () => { OnRegisterSuccess(); SavedLoginType = loginType; },
            OnFailed,
            loginType
        );
    }

    private void Login(LoginType loginType)
    {
        HSController.Instance.Login(
            () => { OnLoginSuccess(); SavedLoginType = loginType; },
            OnLoginFailed,
            loginType
        );
    }

    private LoginType SavedLoginType
    {
        get
        {

            // NoData is returned when the key is absent, as on first run or after CheckRestartData
            // has wiped the preferences.
            return (LoginType)PlayerPrefs.GetInt( "login", (int)LoginType.NoData);
            
        }
        set
        {
            // Only Email and Fb are written; any other value is only logged and the stored type
            // stays as it was.
            switch (value)
            {
                case LoginType.Email:
                    PlayerPrefs.SetInt("login", (int)value);
                    break;
                case LoginType.Fb:
                    PlayerPrefs.SetInt("login", (int)value);
                    break;
            }
            Debug.Log("Saved login type: " + value);
        }
    }

    private void CheckRestartData()
    {
        int restart = PlayerPrefs.GetInt("restart", 0);
        // The less-than comparison means the wipe happens once per increase of restartCode: a
        // stored 0 with a code of 1 clears everything and then stores 1.
        if (restart < restartCode)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("restart", restartCode);
        }
    }
}
