// Stand-in for the Unity engine's UI: Text, InputField and Dropdown hold what the scripts and the host set.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call)
        {
            calls += call;
        }

        public void Invoke(T0 arg0)
        {
            calls?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
        public readonly UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class Dropdown : MonoBehaviour
    {
        public int value;
    }
}
