// The host's part: builds the sign-in scene's objects in code, as scene loading would, and feeds the player's
// typed actions, one a line: "<object> <member> [value]".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Each component built, under its GameObject's name; Act looks up its first word here. A later
    /// Add with the same name replaces the entry, as the second emailField does, so such inputs are
    /// reached through their popup, as in "LoginPopup emailField ann".
    /// </summary>
    public static readonly Dictionary<string, MonoBehaviour> Scene = new Dictionary<string, MonoBehaviour>();
    static readonly List<GameObject> roots = new List<GameObject>();

    static void Main()
    {
        Build();
        Console.WriteLine(State());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Act(line);
            Console.WriteLine(State());
        }
    }

    /// <summary>Builds the scene anew: serialized fields wired while its objects are inactive, then activated.</summary>
    public static void Build()
    {
        // Destroyed components count as null and drop out of FindObjectsOfType, and Scene is
        // cleared so that no name keeps pointing at one of them.
        roots.ForEach(Object.Destroy);
        roots.Clear();
        Scene.Clear();
        // Set while MainScene's GameObject is still inactive, so the value is in place before its
        // Awake and Start run.
        Set(Add<MainScene>("MainScene"), "restartCode", 1);
        Add<HSController>("HSController");
        Add<InitScript>("InitScript");
        Add<LevelManager>("LevelManager");
        Countdown countdown = Add<Countdown>("Countdown");
        Set(countdown, "_countdownText", Add<Text>("CountdownText", countdown));
        Leaderboard leaderboard = Add<Leaderboard>("Leaderboard");
        foreach (string filter in new[] { "OrderDropdown", "LevelDropdown", "DayDropdown", "MonthDropdown" })
        {
            Add<Dropdown>(filter, leaderboard);
        }
        Scrolllist scrolllist = Add<Scrolllist>("Scrolllist", leaderboard);
        Set(scrolllist, "_listText", Add<Text>("ScrolllistText", scrolllist));
        PopupManager popups = Add<PopupManager>("PopupManager");
        Fields(Add<LoginPopup>("LoginPopup", popups), "emailField", "passwordField");
        Fields(Add<RegisterPopup>("RegisterPopup", popups), "nameField", "emailField", "passwordField");
        NotificationPopup notification = Add<NotificationPopup>("NotificationPopup", popups);
        notification.NotificationText = Add<Text>("NotificationText", notification);
        notification.ButtonText = Add<Text>("ButtonText", notification);
        notification.ButtonText.text = "OK";
        Fields(Add<InputPopup>("InputPopup", popups), "field");
        Add<LoadingPopup>("LoadingPopup", popups);
        // Activation sends Awake then OnEnable to each component, parent objects before children,
        // in build order; popups keep their own inactive flag and stay asleep until shown.
        roots.ForEach(root => root.SetActive(true));
        Settle();
    }

    /// <summary>Types into an InputField, calls a method or sets a field or property, then runs the frames it takes.</summary>
    public static void Act(string line)
    {
        string[] words = line.Split(' ', 3);
        string value = words.Length > 2 ? words[2] : null;
        try
        {
            MonoBehaviour target = Scene[words[0]];
            // The value sets the argument count that Find wants: none for "LoginPopup OnClick",
            // one for "HSController UpdateGameData 5".
            switch (Find(target.GetType(), words[1], value == null ? 0 : 1))
            {
                case MethodInfo method:
                    object[] arguments = value == null ? null : new[] { Convert(value, method.GetParameters()[0].ParameterType) };
                    // DoNotWrapExceptions lets the catch print the method's own message rather
                    // than a TargetInvocationException's.
                    method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                    break;
                // An InputField is typed into, not replaced: its text is set and onEndEdit fired,
                // so listeners such as RegisterPopup's see the value; no value empties it.
                case FieldInfo field when field.GetValue(target) is InputField input:
                    input.text = value ?? string.Empty;
                    input.onEndEdit.Invoke(input.text);
                    break;
                case FieldInfo field:
                    field.SetValue(target, Convert(value, field.FieldType));
                    break;
                case PropertyInfo property:
                    property.SetValue(target, Convert(value, property.PropertyType));
                    break;
            }
        }
        catch (Exception e)
        {
            // An unknown object name (KeyNotFoundException) or member (MissingMemberException)
            // lands here too, and the frames below still run.
            Console.WriteLine(e.Message);
        }
        Settle();
    }

    /// <summary>The shown popups, then every enabled Text that shows, with its text.</summary>
    public static string State()
    {
        // Only popups active in the hierarchy are listed, in creation order, e.g. "Popups:
        // LoginPopup RegisterPopup"; with none shown the line is just "Popups:".
        string state = "Popups:" + string.Concat(Object.FindObjectsOfType<Popup>().Select(p => " " + p.gameObject.name));
        foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.enabled))
        {
            state += "\n" + text.gameObject.name + ": " + text.text;
        }
        return state;
    }

    static void Settle()
    {
        // At least one frame runs, so Start reaches newly activated components; more frames follow
        // 5 ms apart only while some coroutine waits on a WWW request, not on a timed wait.
        do
        {
            Engine.Frame();
            Thread.Sleep(5);
        } while (Engine.Pending);
    }

    /// <summary>
    /// Roots and popups start inactive and everything else hangs under a root, so no component
    /// wakes while Build is still wiring fields.
    /// </summary>
    static T Add<T>(string name, MonoBehaviour parent = null) where T : MonoBehaviour, new()
    {
        GameObject gameObject = new GameObject(name, parent?.gameObject);
        if (parent == null)
        {
            roots.Add(gameObject);
        }
        if (parent == null || typeof(Popup).IsAssignableFrom(typeof(T)))
        {
            gameObject.SetActive(false);
        }
        T component = gameObject.AddComponent<T>();
        Scene[name] = component;
        return component;
    }

    static void Fields(MonoBehaviour popup, params string[] names)
    {
        foreach (string name in names)
        {
            Set(popup, name, Add<InputField>(name, popup));
        }
    }

    /// <summary>
    /// The name must be a field: Find returns the first non-method member it meets, and any other
    /// kind makes the cast throw.
    /// </summary>
    static void Set(MonoBehaviour target, string name, object value)
    {
        ((FieldInfo)Find(target.GetType(), name, 1)).SetValue(target, value);
    }

    // Members of base classes too, private ones among them; a method must be public and take the arguments given.
    static MemberInfo Find(Type type, string name, int arguments)
    {
        // Walks from the type up its bases one level at a time, so the nearest declaration wins:
        // "RegisterPopup OnClick" reaches RegisterPopup's own OnClick, which checks the name,
        // before LoginPopup's.
        for (; type != null; type = type.BaseType)
        {
            foreach (MemberInfo member in type.GetMember(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                // Fields and properties match whatever the count; a non-public method or one with
                // another parameter count is skipped and the search goes on.
                if (!(member is MethodInfo method) || method.IsPublic && method.GetParameters().Length == arguments)
                {
                    return member;
                }
            }
        }
        throw new MissingMemberException(name);
    }

    static object Convert(string value, Type type)
    {
        // Enums parse by name or number; everything else goes through ChangeType, e.g. "false" to
        // bool for "Scrolllist global false".
        return type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type);
    }
}
