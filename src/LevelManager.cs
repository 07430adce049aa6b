/*
 * Holds the current level, 1 until changed, and a static Score; Awake publishes this instance as
 * THIS.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {
    public static LevelManager THIS;
    public static int Score;
    public int currentLevel = 1;

    void Awake()
    {
        THIS = this;
    }
}
