/*
 * Holds leaderboard filter values set through its write-only properties and turns them into an
 * HSController.GetScores request. ClearFilter resets the values and every child dropdown found in
 * Awake, including inactive ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard : MonoBehaviour {

    private int _order;
    private int _day;
    private int _month;
    private int _level;
    private Dropdown[] _filters;

    void Awake()
    {
        _filters = GetComponentsInChildren<Dropdown>(true);
    }

    public int Day
    {
        set { _day = value; }
    }

    public int Month
    {
        set { _month = value; }
    }

    public int Order
    {
        set { _order = value; }
    }

    public int Level
    {
        set { _level = value; }
    }

    public void GetScores()
    {
        // The global list is requested with no user; otherwise only the signed-in user's rows are
        // requested.
        string user = Scrolllist.Instance.global ? string.Empty :  StaticData.userId;
        string date = string.Empty;

        // A date filter needs both a day and a month. The current year is added and the parts are
        // not zero-padded, so month 3 and day 7 give year-3-7.
        if (_day > 0 && _month > 0)
        {
            Debug.Log("Request by date: " + date);
            date = DateTime.Now.Year + "-" + _month.ToString() + "-" + _day.ToString(); 
        }

        HSController.Instance.GetScores((FilterBy)_order, user, _level, date);
    }

    public void ClearFilter()
    {
        _order = 0;
        _day = 0;
        _month = 0;
        _level = 0;

        for (int x = 0; x < _filters.Length; x++)
        {
            _filters[x].value = 0;
        }
    }
}
