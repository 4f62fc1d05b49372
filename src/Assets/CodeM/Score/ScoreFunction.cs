/*
 * Loads the saved best score, best block and combo counts from a file under persistentDataPath,
 * shows them with looked-up labels, and toggles the pause panel. Start runs loadData, which reads
 * the save through LoadGameData and then fills the best-score widgets, before loadTxt sets the
 * labels. ShowPauseUI flips showPauseUI and animates the panel in or out, turning board clicks off
 * while it is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
public class ScoreFunction : MonoBehaviour
{

    public Image bestScoreBlk;
    public Text bestScoreBlkVal;
    public Text bestScoreText;
    public string nameOfSaveData;
    public bool result2 = false;
    public int historyPureScore = 0;
    public int historyPureBlock = 0;
    public GameObject bestScoreBg;
    public GameObject gameContol;
    //游戏最高分
    public Text ComboTxt5;
    public Text ComboTxt10;
    public Text ComboTxt15;
    public Text ComboTxt20;
    //五连击个数
    public Text bestScoreTxt;
    public Text bestScoreBlkTxt;
    public int historyCombo5;
    public int historyCombo10;
    public int historyCombo15;
    public int historyCombo20;

    public GameObject pauseUI;
    public GameObject mask;

    public static ScoreFunction instance;
    public Text bestScoreTv;
    public Text combo5Tv;
    public Text combo10Tv;
    public Text combo15Tv;
    public Text combo20Tv;
    public Text heightestTv;
    public Text LargestTv;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
            
    }
    /// <summary>
    /// Unpacks a 32-bit value laid out as 0xRRGGBBAA, one byte per channel; for example, 0x11223344
    /// gives r 0x11, g 0x22, b 0x33, a 0x44.
    /// </summary>
    public static Color32 ColorHex2Color32(uint c)
    {
        return new Color32((byte)(c >> 24), (byte)((c & 0x00ffffff) >> 16), (byte)((c & 0x0000FFFF) >> 8), (byte)(c & 0x000000FF));
    }
    public bool showPauseUI = false;
    public static uint[] blockColors = {
0x00AA90FF,0xFB9966FF,0x2EA9DFFF,0x8B81C3FF,0xFFB11BFF,0x7BA23FFF,0xC1328EFF,0xBDC0BAFF,
0xA8D8B9FF,0xE1A679FF,0x81C7D4FF,0x986DB2FF,0x405B55FF,0xF7D94CFF,0xF596AAFF,0x89916BFF,
0x5DAC81FF,0xEB7A77FF,0x64363CFF,0x7B90D2FF,0xFAD689FF,0xE03C8AFF,0x86C166FF,0x8F77B5FF,
0x66BAB7FF,0xFFFFFFFF
    };
    // Use this for initialization
    void Start ()
    {
        loadData();
        loadTxt();
    }
    void loadTxt()
    {
        bestScoreTv.text = TextManager.instance.GetTxt("99001");
        combo5Tv.text = TextManager.instance.GetTxt("99002");
        combo10Tv.text = TextManager.instance.GetTxt("99003");
        combo15Tv.text = TextManager.instance.GetTxt("99004");
        combo20Tv.text = TextManager.instance.GetTxt("99005");
        heightestTv.text = TextManager.instance.GetTxt("99008");
        LargestTv.text = TextManager.instance.GetTxt("99010");
    }
    // Update is called once per frame
    void Update ()
    {

    }
    public void loadData()
    {
        LoadGameData();
        bestScoreText.text = historyPureScore.ToString();
        // A best block of zero, such as when no save file was read, is shown as 5.
        if (historyPureBlock == 0)
            historyPureBlock = 5;
        bestScoreBlk.color = ColorUtil.ColorHex2Color32(historyPureBlock);
        bestScoreBlkVal.text = historyPureBlock.ToString();
        // Widens the background by 30 per score digit over a base of 260 and keeps its height; a
        // score of 12345 gives width 410.
        bestScoreBg.GetComponent<RectTransform>().sizeDelta = new Vector2(260+ historyPureScore.ToString().Length*30, bestScoreBg.GetComponent<RectTransform>().sizeDelta.y);
    }
    public void LoadGameData()
    {
        // When the save file is absent or loads as null, the fields keep their current values, and
        // neither the sound setting nor the history labels are updated.
        string path = Application.persistentDataPath + "/" + nameOfSaveData + ".uml";
        if (System.IO.File.Exists(path))
        {
            SaveData sd = SaveData.Load(path);
            if (sd == null)
                return;

            sd.TryGetValue<bool>("sndEnable", out result2);
            sd.TryGetValue<int>("historyPureScore", out historyPureScore);
            sd.TryGetValue<int>("historyPureBlock", out historyPureBlock);
            sd.TryGetValue<int>("historyCombo5", out historyCombo5);
            sd.TryGetValue<int>("historyCombo10", out historyCombo10);
            sd.TryGetValue<int>("historyCombo15", out historyCombo15);
            sd.TryGetValue<int>("historyCombo20", out historyCombo20);


            // The sndEnable entry read above is handed to SoundController before the labels are
            // filled.
            SoundController.instance.UpdateSetting(result2);
            ComboTxt5.text = historyCombo5.ToString();
            ComboTxt10.text = historyCombo10.ToString();
            ComboTxt15.text = historyCombo15.ToString();
            ComboTxt20.text = historyCombo20.ToString();
            bestScoreTxt.text = historyPureScore.ToString();
            bestScoreBlkTxt.text = historyPureBlock.ToString();

        }
    }
    public void ShowPauseUI()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1f);
        Debug.Log("showPauseUI" + showPauseUI);
        // Each call toggles the panel, so the same control both opens and closes it.
        showPauseUI = !showPauseUI;
        // Stops any running scale tween first, so a quick second tap does not let an old open or
        // close finish over the new one.
        pauseUI.transform.DOKill();
        if(showPauseUI)
        {
            pauseUI.transform.parent.gameObject.SetActive(true);
            pauseUI.SetActive(true);
            pauseUI.transform.localScale = Vector3.zero;
            pauseUI.transform.DOScale(1,0.3f).SetEase(Ease.InOutCirc);
            mask.SetActive(true);
            if (HitUp.instance != null)
                HitUp.instance.SetClickEnable(false);
            Debug.Log("canclick" + false);

        }
        else
        {
            // On close, the panel, its parent and the mask are deactivated only after the shrink
            // finishes, and clicks come back through HitUp.SetTimerClickTrue.
            pauseUI.transform.DOScale(0, 0.3f).SetEase(Ease.InOutCirc).OnComplete(( ) =>
            {
                pauseUI.SetActive(false);
                pauseUI.transform.parent.gameObject.SetActive(false);
                mask.SetActive(false);
                if (HitUp.instance != null)
                    HitUp.instance.SetTimerClickTrue();
                Debug.Log("canclick" + true);
            });
            
        }
    }
}
