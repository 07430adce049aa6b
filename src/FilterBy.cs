/// <summary>
/// Two filter kinds, Global (0) and Level (1).
/// </summary>
public enum FilterBy { Global, Level }
