/// <summary>
/// Sign-in kinds NoData 0, Email 1 and Fb 2, which the tests read back as an int from PlayerPrefs
/// "login".
/// </summary>
public enum LoginType { NoData, Email, Fb }
