/*
 * Shows the time left until the end of the server's current day as an hours:minutes label. On
 * enable it starts a loop that fetches the server clock every 59 real-time seconds and passes the
 * reply to SetText, which parses it and fills the label. The label stays hidden until a fetch
 * succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour
{
    [SerializeField]
    private Text _countdownText;
    private string serverTimeUrl = "http://game-scores.example/unity/php/servertime.php";
    private DateTime currentTime = DateTime.UtcNow;

    void Awake()
    {
        _countdownText.enabled = false;
    }

    void OnEnable()
    {
        _countdownText.enabled = false;
        // Stopping earlier coroutines first keeps a disable and enable cycle from leaving two
        // polling loops running.
        StopAllCoroutines();
        StartCoroutine(IEGetTime(SetText));
    }

    IEnumerator IEGetTime(Action<string> onGetData)
    {
        while(true)
        {
            WWW hs_get = new WWW(serverTimeUrl);
            yield return hs_get;

            if (hs_get.error != null)
            {
                Debug.Log("There was an error getting the high score: " + hs_get.error);
                Debug.Log("There was an error getting the high score: " + hs_get.text);
            }
            else
            {
                string help = hs_get.text;
                onGetData(help);
            }
            // The real-time wait is unaffected by Time.timeScale, so the countdown still refreshes
            // while the game is paused.
            yield return new WaitForSecondsRealtime(59f);
        }
    }

    void SetText(string time)
    {
        // The server text must match this pattern exactly, with a one- or two-digit hour; any
        // other shape makes ParseExact throw.
        currentTime = DateTime.ParseExact(time, "yyyy-MM-dd H:mm:ss", CultureInfo.InvariantCulture);
        // The target is 23:59:59 on the server's date, so a server time of 13:05:00 leaves
        // 10:54:59 and the label shows 10:54; seconds are dropped, not rounded.
        DateTime reset = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 23, 59, 59);
        Debug.Log("max: " + reset + " now: " + currentTime);
        TimeSpan remaining = reset.Subtract(currentTime);
        // Single digits are padded so that 9 hours shows as 09.
        string hour = remaining.Hours < 10 ? "0" + remaining.Hours.ToString() : remaining.Hours.ToString();
        string minutes = remaining.Minutes < 10 ? "0" + remaining.Minutes.ToString() : remaining.Minutes.ToString();
        _countdownText.text = string.Format("{0}:{1}", hour, minutes);
        _countdownText.enabled = true;
    }
}
