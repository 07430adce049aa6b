using UnityEngine;
using UnityEngine.UI;

public class Scrolllist : MonoBehaviour {
    public static Scrolllist Instance;
    public bool global;
    public bool loading;

    [SerializeField]
    private Text _listText;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Lists the rows of the last answer (id;name;score each), one a line: "1. name score"
    /// </summary>
    public void getScrollEntrys()
    {
        string[] rows = HSController.Instance.onlineHighscore;
        string list = string.Empty;
        for (int i = 0; i + 2 < rows.Length; i += 3)
        {
            list += (i / 3 + 1) + ". " + rows[i + 1] + " " + rows[i + 2] + "\n";
        }
        _listText.text = list;
    }
}
