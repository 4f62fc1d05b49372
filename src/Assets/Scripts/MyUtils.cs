/*
 * Keeps level progress in PlayerPrefs: the highest unlocked level, which is 1 until set and only
 * raised by SetLevelUnlockValue, and whether the last level was passed, stored as 1 or 0.
 */
using UnityEngine;

public static class MyUtils
{
    public static int GetLevelUnlockValue()
    {
        return PlayerPrefs.GetInt("levelUnlock", 1);
    }

    public static void SetLevelUnlockValue(int level)
    {
        if (level <= GetLevelUnlockValue()) return; // replaying a passed level keeps the later ones open
        PlayerPrefs.SetInt("levelUnlock", level);
    }

    public static void SetLastLevelUnlock(bool passed)
    {
        PlayerPrefs.SetInt("lastLevelUnlock", passed ? 1 : 0);
    }
}
