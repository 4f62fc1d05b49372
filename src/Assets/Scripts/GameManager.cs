/*
 * Drives the home menu. On entry it slides six panels in from alternating sides, plays the home
 * background music and shows a floating ad if one has loaded. Its button handlers set the game
 * mode, switch scenes, open the remove-ad panel and send analytics events. The first GameManager
 * to run Awake becomes the static instance. Starting a game slides the panels out and loads the
 * play scene shortly after, and the menu object deactivates itself when the slide-out finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using ZKWCryptoPlayerPrefs;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
  

    public Image removeAd;
    public GameObject moveObj1;
    public GameObject moveObj2;
    public GameObject moveObj3;
    public GameObject moveObj4;
    public GameObject moveObj5;
    public GameObject moveObj6;
    public static GameManager instance;
    public GameObject PurNotesPanel;
    public GameObject quitDlg;
    void Awake()
    {
        if(instance==null)
        {
            instance = this;
        }

    }

    // Use this for initialization
    void Start()
    {
        // The button stays enabled only while UnityCallAndroid's removeAd flag is false.
        if (UnityCallAndroid.instance.removeAd)
        {
            removeAd.GetComponent<Button>().interactable = false;
        }
        else
        {
            removeAd.GetComponent<Button>().interactable = true;
        }

        SoundController.instance.PlayLoopingBg(SoundController.Others.BgHome, 0.5f);

        DoResetAnim();
    }

    void OnEnable()
    {
        Debug.Log("OnEnable");
        // The request is run 0.1 seconds later, not called directly, and RequestAd returns early
        // if UnityCallAndroid has no instance yet.
        Invoke("RequestAd", 0.1f);
        // The guard skips the music when there is no SoundController instance yet; Start plays the
        // same track again in that case.
        if (SoundController.instance != null)
        {
            SoundController.instance.PlayLoopingBg(SoundController.Others.BgHome, 0.5f);
        }
    }

    public void RequestAd()
    {
        if(UnityCallAndroid.instance==null)
        {
            return;
        }
        // Asks for the load state first and then reads the floatAdIsLoad flag, so the ad is shown
        // only when that flag is set.
        UnityCallAndroid.instance.FloatAdIsLoad();
        if (UnityCallAndroid.instance.floatAdIsLoad)
        {
            UnityCallAndroid.instance.ShowFloatAd();
        }
        
    }

    void OnDisable()
    {
        UnityCallAndroid.instance.HideFloatAd();
    }

    // Update is called once per frame
    void Update()
    {
        // On Android the back button arrives as Escape, so it also opens the quit dialog.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            quitDlg.SetActive(true);
        }
    }

    public void OnGameStart()
    {
        FileController.instance.gameMode = FileController.GameMode.EndlessMode;
        DoMoveAnim();
        // The 0.1-second delay is shorter than DoMoveAnim's 0.6-second tweens, so the play scene
        // begins loading before the panels finish moving.
        Invoke("StartGame", 0.1f);
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
        UnityCallAndroid.instance.AnalyticsEvent("view", "mode_classic", "fun_event");
    }

    void StartGame()
    {
        SceneManager.LoadScene("play");
    }

    public void DoMoveAnim()
    {
        // Every tween is inserted at time 0, so all six move together. Odd-numbered panels go to
        // local x -1000 and even-numbered ones go to 1000.
        Sequence s = DOTween.Sequence();
        s.Insert(0, moveObj1.transform.DOLocalMoveX(-1000, 0.6f));
        s.Insert(0, moveObj2.transform.DOLocalMoveX(1000, 0.6f));
        s.Insert(0, moveObj3.transform.DOLocalMoveX(-1000, 0.6f));
        s.Insert(0, moveObj4.transform.DOLocalMoveX(1000, 0.6f));
        s.Insert(0, moveObj5.transform.DOLocalMoveX(-1000, 0.6f));
        s.Insert(0, moveObj6.transform.DOLocalMoveX(1000, 0.6f));
        s.Play();
        s.OnComplete(() => {
            transform.gameObject.SetActive(false);
        }) ;
    }
    public void DoResetAnim()
    {
        // Each panel is first placed off screen on the side DoMoveAnim sends it to, keeping its y
        // and z. All six then slide to local x 0 together over 0.4 seconds.
        moveObj1.transform.localPosition = new Vector3(-1000, moveObj1.transform.localPosition.y, moveObj1.transform.localPosition.z);
        moveObj2.transform.localPosition = new Vector3(1000, moveObj2.transform.localPosition.y, moveObj2.transform.localPosition.z);
        moveObj3.transform.localPosition = new Vector3(-1000, moveObj3.transform.localPosition.y, moveObj3.transform.localPosition.z);
        moveObj4.transform.localPosition = new Vector3(1000, moveObj4.transform.localPosition.y, moveObj4.transform.localPosition.z);
        moveObj5.transform.localPosition = new Vector3(-1000, moveObj5.transform.localPosition.y, moveObj5.transform.localPosition.z);
        moveObj6.transform.localPosition = new Vector3(1000, moveObj6.transform.localPosition.y, moveObj6.transform.localPosition.z);
        Sequence s = DOTween.Sequence();
        s.Insert(0, moveObj1.transform.DOLocalMoveX(0, 0.4f));
        s.Insert(0, moveObj2.transform.DOLocalMoveX(0, 0.4f));
        s.Insert(0, moveObj3.transform.DOLocalMoveX(0, 0.4f));
        s.Insert(0, moveObj4.transform.DOLocalMoveX(0, 0.4f));
        s.Insert(0, moveObj5.transform.DOLocalMoveX(0, 0.4f));
        s.Insert(0, moveObj6.transform.DOLocalMoveX(0, 0.4f));
        s.Play();
    }


    public void OnGameMode()
    {
        // LoadScene switches scenes only after the current frame, so loadLevels runs on whatever
        // LevelManager.instance exists at this moment.
        SceneManager.LoadScene("Level");
        LevelManager.instance.loadLevels();
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    public void ShowScoreBoard()
    {
        UnityCallAndroid.instance.ShowScoreBoard();
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    /// <summary>
    /// This only opens the confirmation panel. LoadRemoveAd starts the removal, and CancelRemoveAd
    /// closes the panel with the cancel sound.
    /// </summary>
    public void RemoveAd()
    {
        UnityCallAndroid.instance.AnalyticsEvent("click", "removead", "fun_event");
        PurNotesPanel.SetActive(true);
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    public void CancelRemoveAd()
    {
        PurNotesPanel.SetActive(false);
        SoundController.instance.PlayOther(SoundController.Others.Cancel, 1);
    }

    public void LoadRemoveAd()
    {
        PurNotesPanel.SetActive(false);
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
        UnityCallAndroid.instance.ReMoveAd();
    }

    public void RateUs()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.number");
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    public void LoadLevel()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
        SceneManager.LoadScene("levelmap");
        UnityCallAndroid.instance.AnalyticsEvent("view", "mode_level", "fun_event");

    }

    void Loadmap()
    {
        SceneManager.LoadScene("levelmap");
    }
}
