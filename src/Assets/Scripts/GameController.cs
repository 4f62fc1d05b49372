/*
 * Drives the gameplay scene's UI around the HitUp game table: starting, restarting, game-over and
 * revive dialogs, help overlays, the menu, sound and banner layout. Start calls startGame, which
 * shows the play UI, starts the table animation and positions the table and prop panel for the
 * banner. A game over opens ShowGameOverUI, and restart paths end in ShowGameUI(false), which
 * calls HitUp.ReNew. Reviving goes through ShowAddPower, then WatchView, and then either an
 * immediate power grant or a rewarded-video callback. Dialogs block table input through
 * HitUp.SetClickEnable and release it when they close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

using UnityEngine.SceneManagement;
using ZKWCryptoPlayerPrefs;

public class GameController : MonoBehaviour
{
    public GameObject gameOverPanel;

    public static GameController instance;

    public Text scoreTv;

    public static bool isSoundPlay = true;

    public GameObject GameTable;
    public GameObject GameOverUI;
    public GameObject buttonPause;

    public Sprite sndOn;
    public Sprite sndOff;
    public Image sndBtnPauseImg;
    public GameObject rewardBtn;

    public GameObject gamePlayUI;

    public Transform helpParent;

    public GameObject singlehelpObj;
    private GameObject singlehelpUINew;
    private GameObject singlePropUINew;
    private GameObject helpUINew;

    public GameObject addPowerUI;

    public GameObject resetDlg;

    public GameObject memuObj;
    public bool isShowMemu;

    public GameObject ContinueDlg;

    /// <summary>
    /// Only the first controller becomes the static instance; later ones leave it unchanged.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        memuObj.SetActive(false);
        isShowMemu = false;
        startGame();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Saves game data to slot 0, hides the game-over UI and blocks table clicks while the help
    /// overlay grows in over 0.3 s.
    /// </summary>
    public void ShowSingleHelpUI()
    {

        Debug.Log("ShowHelpUI");
        singlehelpUINew = Instantiate(singlehelpObj, helpParent);

        singlehelpUINew.transform.Find("HelpUIDlg").DOScale(1, 0.3f);
        HitUp.instance.SaveGameData(0);
        GameOverUI.SetActive(false);
        HitUp.instance.showHelpUI = true;
        HitUp.instance.SetClickEnable(false);
    }

    /// <summary>
    /// restore true passes the restore flag through to ReNew without resetting rewardTimes or
    /// logging the start event.
    /// </summary>
    public void ShowGameUI(bool restore)
    {
        if (!restore)
        {
            HitUp.instance.rewardTimes = 0;
            UnityCallAndroid.instance.AnalyticsEvent("view", "classic_count", "fun_event");
        }
        GameTable.SetActive(true);
        Debug.Log("showGameUI" + restore);
        buttonPause.SetActive(true);
        resetDlg.SetActive(false);
        GameTable.GetComponent<HitUp>().ReNew(restore);
    }

    public void RestartGame()
    {
        UnityCallAndroid.instance.RequestAdmob();
        UnityCallAndroid.instance.AnalyticsEvent("interstitial", "classic_restart", "ad_event");
        ShowGameUI(false);
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    /// <summary>
    /// The panel shrinks over 0.3 s, and only when that finishes is the UI hidden and a fresh game
    /// started.
    /// </summary>
    public void DoOverAnim()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
        GameOverUI.transform.Find("GameOverPanel").transform.DOScale(0, 0.3f).OnComplete(() =>
        {
            GameOverUI.SetActive(false);

            ShowGameUI(false);
        });
    }

    public void HideGameOver()
    {
        gameOverPanel.SetActive(false);
        GameOverUI.SetActive(false);

    }

    public void ShowGameUIFirst()
    {
        GameTable.GetComponent<HitUp>().FirstStart();
        ShowGameUI(false);
    }


    /// <summary>
    /// reRenewFirst is consumed once here, so GoAnim plays only on the first close after the flag
    /// is set.
    /// </summary>
    public void helpCloseClick()
    {
        CloseHelpUI();
        if (HitUp.instance.reRenewFirst)
        {
            HitUp.instance.reRenewFirst = false;
            HitUp.instance.GoAnim();
        }
        SoundController.instance.PlayOther(SoundController.Others.Cancel, 1);
        HitUp.instance.showHelpUI = false;
        HitUp.instance.SetTimerClickTrue();
    }

    /// <summary>
    /// Each reference is destroyed only if it exists, so closing works whichever overlay was
    /// opened.
    /// </summary>
    public void CloseHelpUI()
    {
        if (singlehelpUINew != null)
        {
            Destroy(singlehelpUINew);

        }
        if (singlePropUINew != null)
        {
            Destroy(singlePropUINew);

        }
        if (helpUINew != null)
        {
            Destroy(helpUINew);

        }

    }

    /// <summary>
    /// The panel grows from zero with an elastic ease over 0.6 s. The ad request is made only after
    /// that animation completes.
    /// </summary>
    public void ShowGameOverUI(int score)
    {
        GameOverUI.SetActive(true);
        gameOverPanel.SetActive(true);
        gameOverPanel.transform.localScale = Vector3.zero;
        gameOverPanel.transform.DOScale(1, 0.6f).SetEase(Ease.OutElastic).OnComplete(() =>
        {
            UnityCallAndroid.instance.RequestAdmob();
            UnityCallAndroid.instance.AnalyticsEvent("interstitial", "classic_finish", "ad_event");
        });

        scoreTv.text = "" + score;

        HitUp.instance.showHelpUI = false;

    }

    public void ShowAddPower(int rewardTimes)
    {
        HitUp.instance.showHelpUI = false;
        addPowerUI.SetActive(true);
        addPowerUI.GetComponent<AddPower>().SetAddPowerVal(rewardTimes);
        addPowerUI.transform.Find("GameOverPanel").transform.localScale = Vector3.zero;
        addPowerUI.transform.Find("GameOverPanel").transform.DOScale(1, 0.6f).SetEase(Ease.OutElastic);
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    /// <summary>
    /// Declining the revive closes the dialog and hands settlement to HitUp.SettleOver.
    /// </summary>
    public void SkipClick()
    {
        HideAddPowerView();
        HitUp.instance.SettleOver();
        SoundController.instance.PlayOther(SoundController.Others.Cancel, 1);
    }

    public void HideAddPowerView()
    {
        addPowerUI.SetActive(false);
        SoundController.instance.PlayOther(SoundController.Others.Cancel, 1);
    }

    public void OnSndBtnClick()
    {
        SetSndEnable(!isSoundPlay);
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    /// <summary>
    /// isSoundPlay is static, so the setting outlives this controller and is seen by any later
    /// instance.
    /// </summary>
    public void SetSndEnable(bool b)
    {
        isSoundPlay = b;
        if (isSoundPlay)
        {
            sndBtnPauseImg.sprite = sndOff;
            SoundController.instance.UpdateSetting(true);
        }
        else
        {
            sndBtnPauseImg.sprite = sndOn;
            SoundController.instance.UpdateSetting(false);
        }
    }

    public void OnGameStartPlay()
    {
        gamePlayUI.SetActive(true);
    }

    public void NextClick()
    {
    }

    /// <summary>
    /// VIP subscribers get the power at once. Otherwise the reward callback is removed before it is
    /// added, which keeps at most one subscription however often the button is pressed. rewardTimes
    /// is incremented and saved on every call, whichever branch ran and even when no video was
    /// loaded.
    /// </summary>
    public void WatchView()
    {
        if(BgIAPController.instance.VipSub)
        {
            HitUp.instance.addPower();
        }
        else { 
        UnityCallAndroid.instance.UnityRewardVideoIsLoad();
        if (UnityCallAndroid.instance.rewardIsLoad)
        {
            UnityCallAndroid.instance.AnalyticsEvent("reward", "classic_revive", "ad_event");
            UnityCallAndroid.instance.RewardVideoShow();
            UnityCallAndroid.instance.rewardHandler -= AddNewPower;
            UnityCallAndroid.instance.rewardHandler += AddNewPower;
        }
        }


        HitUp.instance.rewardTimes++;
        HitUp.instance.SaveGameData(0);
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    /// <summary>
    /// Unsubscribes itself, so one finished reward grants power once.
    /// </summary>
    public void AddNewPower(object s, EventArgs e)
    {
        HitUp.instance.addPower();
        UnityCallAndroid.instance.rewardHandler -= AddNewPower;

    }

    /// <summary>
    /// Detaches the reward callback so the ad bridge stops calling into this destroyed controller.
    /// </summary>
    void OnDestroy()
    {
        UnityCallAndroid.instance.rewardHandler -= AddNewPower;
    }

    public void startGame()
    {
        gamePlayUI.SetActive(true);
        HitUp.instance.DoStartAnim();
        UnityCallAndroid.instance.ShowBanner();

        UpdateBannerState();
    }

    /// <summary>
    /// Players with ads removed or a VIP subscription get the table at y -90 and the prop panel at
    /// y 180; all others get -60 and 220.
    /// </summary>
    public void UpdateBannerState()
    {
        if (BgIAPController.instance.removeAds || BgIAPController.instance.VipSub)
        {
            GameTable.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, -90f, 0);
            propParent.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 180f, 0);
        }
        else
        {
            GameTable.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, -60f, 0);
            propParent.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 220f, 0);

        }
    }



    /// <summary>
    /// SceneManager.LoadScene takes effect after the current frame, so the lines below still act on
    /// this scene's objects.
    /// </summary>
    public void showHomeUI()
    {
        SceneManager.LoadScene("home");
        gamePlayUI.SetActive(false);
        memuObj.SetActive(false);
        isShowMemu = false;

        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
        UnityCallAndroid.instance.CloseBanner();
    }

    public void ShowResetDlog()
    {
        HitUp.instance.SetClickEnable(false);
        resetDlg.SetActive(true);
        resetDlg.transform.localScale = Vector3.one;
        resetDlg.transform.Find("ResetPanel").transform.localScale = Vector3.zero;
        resetDlg.transform.Find("ResetPanel").transform.DOScale(1, 0.6f).SetEase(Ease.OutElastic);

        memuObj.SetActive(false);
        isShowMemu = false;
    }

    /// <summary>
    /// Table clicks are re-enabled only after the 0.3 s shrink finishes, so input stays blocked
    /// during the animation.
    /// </summary>
    public void hideResetDlog()
    {
        resetDlg.transform.Find("ResetPanel").transform.DOScale(0, 0.3f).OnComplete(() =>
        {
            HitUp.instance.SetClickEnable(true);
            resetDlg.SetActive(false);
        });
        SoundController.instance.PlayOther(SoundController.Others.Cancel, 1);
    }

    /// <summary>
    /// Toggles the menu. Opening it blocks table clicks, and closing it restores them through
    /// SetTimerClickTrue.
    /// </summary>
    public void ShowMemu()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
        isShowMemu = !isShowMemu;

        if (isShowMemu)
        {
            memuObj.SetActive(true);
            HitUp.instance.SetClickEnable(false);
        }
        else
        {
            memuObj.SetActive(false);
            HitUp.instance.SetTimerClickTrue();
        }
    }

    public void ShowContiDlg()
    {
        ContinueDlg.SetActive(true);
        HitUp.instance.showHelpUI = true;
        HitUp.instance.SetClickEnable(false);
    }

    /// <summary>
    /// Panel that UpdateBannerState moves together with GameTable.
    /// </summary>
    public GameObject propParent;
}
