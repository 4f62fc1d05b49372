// Stand-in for the Android bridge (UnityCallAndroid: analytics, AdMob ads, Play Games leaderboard, billing): records each call in `calls`; a shown reward video pays `rewardHandler` 0.1 s later; nothing is bought.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UnityCallAndroid : MonoBehaviour
{
    public static UnityCallAndroid instance;
    public List<string> calls = new List<string>(); // "Name arg arg", in call order
    public int bestScore;
    public bool rewardIsLoad;
    public bool floatAdIsLoad;
    public bool removeAd;
    public bool showSubVip;
    public event EventHandler rewardHandler;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    void Record(string args = "", [CallerMemberName] string name = "") { calls.Add((name + " " + args).Trim()); }

    public void AnalyticsEvent(string type, string name, string category) { Record(type + " " + name + " " + category); }
    public void RequestAdmob() { Record(); }
    public void ShowBanner() { Record(); }
    public void CloseBanner() { Record(); }
    public void FloatAdIsLoad() { Record(); floatAdIsLoad = true; }
    public void ShowFloatAd() { Record(); }
    public void HideFloatAd() { Record(); }
    public void UnityRewardVideoIsLoad() { Record(); rewardIsLoad = true; }
    public void ShowScoreBoard() { Record(); }
    public void ReMoveAd() { Record(); } // the purchase is not made: removeAd stays false

    public void SubmitScore(int score)
    {
        Record(score.ToString());
        bestScore = Math.Max(bestScore, score);
    }

    // The game subscribes to rewardHandler after this call: the reward comes on a later frame.
    public void RewardVideoShow()
    {
        Record();
        Invoke("PayReward", 0.1f);
    }

    void PayReward()
    {
        if (rewardHandler != null)
            rewardHandler(this, EventArgs.Empty);
    }
}
