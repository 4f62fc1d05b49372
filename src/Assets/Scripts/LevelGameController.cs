using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelGameController : MonoBehaviour
{
    // why a level was lost: ids of texts in textdata, shown by the end tip
    public const string levelTimeOut = "99051";
    public const string levelLarge = "99053";
    public const string levelOutMove = "99059";

    public static LevelGameController instance;
    public LevelGameOverDlg gameOverDlg;
    public LevelHelpDlg levelHelpDlg;   // the next level's goals and boosters, before it starts

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        LevelHitUp.instance.DoStartAnim();
        UnityCallAndroid.instance.ShowBanner();
    }

    public void ShowGameOverUI(bool isWin, int levelNum)
    {
        gameOverDlg.gameObject.SetActive(true);
        gameOverDlg.InitResult(isWin, levelNum);
    }

    public void NextLevel()
    {
        LevelHitUp.instance.LoadNextLevelConfig();
        levelHelpDlg.gameObject.SetActive(true);
        levelHelpDlg.Init();
    }

    public void RestartLevel()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
        SceneManager.LoadScene("playlevel");
    }
}
