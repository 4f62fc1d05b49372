/*
 * Pre-level dialog that shows the current level's goals, limits and booster slots, and then either
 * starts the level or closes. Init must run first. It reads the level config from FileController
 * and hides most goal and limit panels. WinCond then lays out the first win condition and any
 * paired second one, and FailCond adds time or block limits; both resize the shared dialog
 * RectTransform. WinCond also writes the goal summary into winstxt and the config's describe
 * field. Taps on booster slots with nothing stocked go through a rewarded-video flow: a click
 * handler records currentProp, PropDlg offers the booster, AddProp plays the ad, and AddPropVal
 * stocks the booster when the reward event fires.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelHelpDlg : MonoBehaviour
{
    public LevelConfig curLvlCfg;
    /// <summary>
    /// Goal text built by WinCond during Init and shown by HelpClick, so it is null until Init has
    /// run.
    /// </summary>
    private StringBuilder winstxt;

    /// <summary>
    /// Dialog heights in UI units. fixHeight is for the column layout before column blocks are
    /// added, noLimitHeight is for the plain layout, and commonHieght is the minimum once any limit
    /// is shown.
    /// </summary>
    public int fixHeight = 1330;
    public int noLimitHeight = 1100;
    public int commonHieght = 1330;
    public int blkHeight = 70;
    public static config instance;
    public Text tmLmt;//时间
    public Text tmlmt2;//无棋盘时时间
    public GameObject colTimeLmt;
    public GameObject noColTimeLmt;
    public GameObject talColLmt;//顶部和棋盘
    public GameObject talnoColLmt;
    public GameObject blkLessColLmt; //消除方块数量
    public GameObject blkLessNoColLmt;
    public Text blkLessValTv;
    public Text blkLessNoColValTv;

    public GameObject maxLbkLmt;//消除最大方块
    public GameObject blkComboLmt;//方块combo
    public GameObject comboLmt;//combo消除
    public GameObject scoreLmt;//分数限制
    public GameObject rowLmt;//全行限制
    public GameObject colLmt;//全列限制
    public GameObject colRowLmt;
    public Text levelTv;
    public Text maxBlkTv;
    public Text blkValTv;
    public Text blkCountTv;
    public Text comboCount;
    public Text[] colcombotvs;
    public Text[] rowcombotvs;
    public Text[] colRowcombotvs;
    public Text scoretv;

    public GameObject noColObj;
    public GameObject colObj;

    public Text dec1Tv;
    public Text add2Tv;
    public Text smashTv;

    public GameObject dec1Obj;
    public GameObject add2Obj;
    public GameObject smashObj;

    public GameObject helpDlg;
    public GameObject propDlg;

    /// <summary>
    /// Block cell size and gap used to size row and column strips: n cells take blkFixWidth * n +
    /// boaderWidth * (n + 1).
    /// </summary>
    public int blkFixWidth;
    public int boaderWidth;
    /// <summary>
    /// Booster index 0 to 2, set by the slot click handlers and read by AddPropVal when the reward
    /// arrives.
    /// </summary>
    private int currentProp = 0;
    public GameObject videoloadingObj;

    public GameObject comboValPfb;

    public Transform helpDlgObj;
    /// <summary>
    /// Second combo-goal widget cloned from comboValPfb when two type 5 goals are paired; OnDisable
    /// destroys it.
    /// </summary>
    private GameObject blkValObj;

    public Text goalTv;
    public Text goalcolTv;
    public Text limitTv;
    public Text limitcolTv;
    public Text selectboosterTv;
    public Text startTv;

    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Init()
    {
        curLvlCfg = FileController.instance.curLvlCfg;
        loadText();
        maxLbkLmt.SetActive(false);
        blkComboLmt.SetActive(false);
        comboLmt.SetActive(false);
        rowLmt.SetActive(false);
        scoreLmt.SetActive(false);
        blkLessColLmt.SetActive(false);
        blkLessNoColLmt.SetActive(false);
        colTimeLmt.SetActive(false);
        noColTimeLmt.SetActive(false);

        UpdatePropState();

        // Assumes colcombotvs and colRowcombotvs are at least as long as rowcombotvs, since one
        // index walks all three arrays.
        for (int i = 0; i < rowcombotvs.Length; i++)
        {
            rowcombotvs[i].transform.parent.gameObject.SetActive(false);
            colcombotvs[i].transform.parent.gameObject.SetActive(false);
            colRowcombotvs[i].transform.parent.gameObject.SetActive(false);
        }

        // winConds needs at least two entries and failConds at least three, because fixed indexes
        // are read below.
        List<Condition> wincons = curLvlCfg.winConds;
        // Created fresh on each Init so goal lines do not pile up across openings.
        winstxt = new StringBuilder();

        List<Condition> failcons = curLvlCfg.failConds;
        // WinCond runs before FailCond because it sets the dialog height outright, while FailCond
        // only raises it to commonHieght; in the reverse order that minimum would be overwritten.
        WinCond(wincons[0], wincons[1]);
        // With no first limit, the top limit bars are hidden and the column goal panel is
        // centered; otherwise the panel sits 180 units left. FailCond below turns the bars back on
        // if index 2 holds a limit.
        if (failcons[0] == null)
        {
            talColLmt.gameObject.SetActive(false);
            talnoColLmt.gameObject.SetActive(false);
            this.colLmt.transform.parent.localPosition = Vector3.zero;
        }
        else
        {
            this.colLmt.transform.parent.localPosition = new Vector3(-180, 0, 0);
        }
        // Only indexes 0 and 2 are passed in; index 2 also moves the no-column time panel.
        FailCond(failcons[0], 0);
        FailCond(failcons[2], 2);

    }

    private void loadText()
    {
        // The level label is the localized word plus the level number; the booster prompt uses a
        // different text key when BgIAPController.instance.VipSub is set.
        levelTv.text = TextManager.instance.GetTxt("99048") + " " + curLvlCfg.levelNum;
        goalTv.text = TextManager.instance.GetTxt("99044");
        goalcolTv.text = TextManager.instance.GetTxt("99044");
        limitTv.text = TextManager.instance.GetTxt("99045");
        limitcolTv.text = TextManager.instance.GetTxt("99045");
        selectboosterTv.text = TextManager.instance.GetTxt(BgIAPController.instance.VipSub ? "99060" : "99046");
        startTv.text = TextManager.instance.GetTxt("99030");

    }

    private void UpdatePropState()
    {
        // Listeners added in code are cleared first, so repeated calls from Init and AddPropVal
        // never stack duplicate handlers.
        dec1Obj.GetComponent<Button>().onClick.RemoveAllListeners();
        add2Obj.GetComponent<Button>().onClick.RemoveAllListeners();
        smashObj.GetComponent<Button>().onClick.RemoveAllListeners();

        // A slot is shown only when the level grants a nonzero amount of that booster.
        dec1Obj.transform.parent.gameObject.SetActive(curLvlCfg.boosters[0] == 0 ? false : true);
        add2Obj.transform.parent.gameObject.SetActive(curLvlCfg.boosters[1] == 0 ? false : true);
        smashObj.transform.parent.gameObject.SetActive(curLvlCfg.boosters[2] == 0 ? false : true);

        // With VipSub set, every granted booster is stocked without an ad.
        if(BgIAPController.instance.VipSub)
        {
            curLvlCfg.curBooster[0] = curLvlCfg.boosters[0];
            curLvlCfg.curBooster[1] = curLvlCfg.boosters[1];
            curLvlCfg.curBooster[2] = curLvlCfg.boosters[2];
        }
        // An unstocked slot shows "+" and a stocked one shows the granted amount; for example,
        // boosters[0] = 2 with curBooster[0] = 2 shows "2".
        dec1Tv.text = curLvlCfg.curBooster[0] == 0 ? "+" : curLvlCfg.boosters[0].ToString();
        add2Tv.text = curLvlCfg.curBooster[1] == 0 ? "+" : curLvlCfg.boosters[1].ToString();
        smashTv.text = curLvlCfg.curBooster[2] == 0 ? "+" : curLvlCfg.boosters[2].ToString();

        // Only unstocked slots get a click handler, so tapping a stocked slot does nothing here.
        if (curLvlCfg.curBooster[0] == 0)
        {
            dec1Obj.GetComponent<Button>().onClick.AddListener(Dec1Click);
        }
        if (curLvlCfg.curBooster[1] == 0)
        {
            add2Obj.GetComponent<Button>().onClick.AddListener(Add2Click);
        }
        if (curLvlCfg.curBooster[2] == 0)
        {
            smashObj.GetComponent<Button>().onClick.AddListener(SmashClick);
        }
    }

    public void FailCond(Condition con, int index)
    {
        // A null limit shows nothing; when index is 2 it only moves the no-column time panel to x
        // = -125.
        if (con == null)
        {
            if (index == 2)
            {
                noColTimeLmt.transform.localPosition = new Vector3(-125, noColTimeLmt.transform.localPosition.y, 1);
            }
            return;
        }
        // A real limit at index 2 places that panel further left, at x = -230.
        if (index == 2)
        {
            noColTimeLmt.transform.localPosition = new Vector3(-230, noColTimeLmt.transform.localPosition.y, 1);
        }
        talColLmt.gameObject.SetActive(true);
        talnoColLmt.gameObject.SetActive(true);
        // Height only grows: a dialog at 1100 rises to commonHieght 1330, while one at 1610 stays
        // at 1610.
        helpDlgObj.GetComponent<RectTransform>().sizeDelta = new Vector2(helpDlgObj.GetComponent<RectTransform>().sizeDelta.x, Mathf.Max(helpDlgObj.GetComponent<RectTransform>().sizeDelta.y, commonHieght));
        // Type 1 is a time limit shown in seconds; for example, time_total 90 gives "90s" in both
        // layouts.
        if (con.condi_type == 1)
        {
            tmLmt.text = con.time_total + "s";
            tmlmt2.text = con.time_total + "s";
            colTimeLmt.gameObject.SetActive(true);
            noColTimeLmt.gameObject.SetActive(true);
        }
        else if (con.condi_type == 7)
        {
            // The type 7 limit shows a block value and tints its cell with the color ColorUtil
            // derives from that value.
            blkLessColLmt.SetActive(true);
            blkLessNoColLmt.SetActive(true);
            blkLessValTv.text = con.maxBlkVal + string.Empty;
            blkLessNoColValTv.text = con.maxBlkVal + string.Empty;
            blkLessValTv.transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.maxBlkVal);
            blkLessNoColValTv.transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.maxBlkVal);
        }
    }

    public void WinCond(Condition con, Condition nextCon)
    {
        // A null goal returns at once, leaving the layout, winstxt and describe untouched.
        if (con == null)
        {
            return;
        }
        // The column layout is chosen when the goal is a column goal or when a row goal follows
        // it; by default fixHeight is 1330 and noLimitHeight is 1100.
        if (con.condi_type == 4 || ((nextCon != null) && (nextCon.condi_type == 3)))
        {
            colObj.SetActive(true);
            noColObj.SetActive(false);
            helpDlgObj.GetComponent<RectTransform>().sizeDelta = new Vector2(helpDlgObj.GetComponent<RectTransform>().sizeDelta.x, fixHeight);
        }
        else
        {
            noColObj.SetActive(true);
            colObj.SetActive(false);
            helpDlgObj.GetComponent<RectTransform>().sizeDelta = new Vector2(helpDlgObj.GetComponent<RectTransform>().sizeDelta.x, noLimitHeight);
        }
        // Type 1 adds nothing to the panels or the goal text.
        if (con.condi_type == 1)
        {
        }
        else if (con.condi_type == 2)
        {
            scoreLmt.SetActive(true);
            scoretv.text = con.score_goal.ToString();
            // The localized score line has "{}" replaced by the score goal.
            winstxt.AppendLine(TextManager.instance.GetTxt("99054").Replace("{}", con.score_goal.ToString()));
        }

        else if (con.condi_type == 3)
        {
            rowLmt.SetActive(true);
            // Row strip width uses the cell formula: 3 cells at blkFixWidth 100 and boaderWidth 10
            // give 300 + 40 = 340.
            int count = con.rowBlkNum.Count;
            rowLmt.transform.Find("rowbg").GetComponent<RectTransform>().sizeDelta = new Vector2(blkFixWidth * count + boaderWidth * (count + 1), rowLmt.transform.Find("rowbg").GetComponent<RectTransform>().sizeDelta.y);
            // The help marker moves 40 units right for each cell beyond two: 2 cells put it at
            // 160, 4 cells at 240.
            rowLmt.transform.Find("rowHelp").transform.localPosition = new Vector3(160 + (con.rowBlkNum.Count - 2) * 40, 0, 0);
            StringBuilder rowText = new StringBuilder();
            // The row may hold at most rowcombotvs.Length values. Each value fills and tints a
            // cell and adds "  value," to the text, and TrimEnd then drops the last comma, so 2,
            // 4, 8 becomes "  2,  4,  8".
            for (int i = 0; i < con.rowBlkNum.Count; i++)
            {
                rowcombotvs[i].transform.parent.gameObject.SetActive(true);
                rowcombotvs[i].text = con.rowBlkNum[i].ToString();
                rowcombotvs[i].transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.rowBlkNum[i]);
                rowText.Append("  " + con.rowBlkNum[i] + ",");
            }
            winstxt.AppendLine(TextManager.instance.GetTxt("99056").Replace("{}", rowText.ToString().TrimEnd(',')));
        }
        else if (con.condi_type == 4)
        {
            // A column goal grows its strip in height rather than width, using the same cell
            // formula.
            int count = con.colBlkNum.Count;
            colLmt.transform.Find("colbg").GetComponent<RectTransform>().sizeDelta = new Vector2(colLmt.transform.Find("colbg").GetComponent<RectTransform>().sizeDelta.x, blkFixWidth * count + boaderWidth * (count + 1));
            StringBuilder colText = new StringBuilder();
            for (int i = 0; i < con.colBlkNum.Count; i++)
            {
                colcombotvs[i].transform.parent.gameObject.SetActive(true);
                colcombotvs[i].text = con.colBlkNum[i].ToString();
                colcombotvs[i].transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.colBlkNum[i]);
                colText.Append("  " + con.colBlkNum[i] + ",");
            }
            // Dialog height adds one blkHeight per column cell plus one more: with the defaults, 3
            // cells give 1330 + 210 + 70 = 1610.
            helpDlgObj.GetComponent<RectTransform>().sizeDelta = new Vector2(helpDlgObj.GetComponent<RectTransform>().sizeDelta.x, fixHeight + blkHeight * con.colBlkNum.Count + blkHeight);
            winstxt.AppendLine(TextManager.instance.GetTxt("99055").Replace("{}", colText.ToString().TrimEnd(',')));


            // A row goal in the second slot is drawn inside the column layout through colRowLmt,
            // and the same builder is reused for its text.
            if (nextCon != null && nextCon.condi_type == 3)
            {
                colText = new StringBuilder();
                colRowLmt.SetActive(true);
                int rowcount = nextCon.rowBlkNum.Count;
                colRowLmt.transform.Find("rowbg").GetComponent<RectTransform>().sizeDelta = new Vector2(blkFixWidth * rowcount + boaderWidth * (rowcount + 1), colRowLmt.transform.Find("rowbg").GetComponent<RectTransform>().sizeDelta.y);
                for (int i = 0; i < nextCon.rowBlkNum.Count; i++)
                {
                    colRowcombotvs[i].transform.parent.gameObject.SetActive(true);
                    colRowcombotvs[i].text = nextCon.rowBlkNum[i].ToString();
                    colRowcombotvs[i].transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(nextCon.rowBlkNum[i]);
                    colText.Append("  " + nextCon.rowBlkNum[i] + ",");
                }
                winstxt.AppendLine(TextManager.instance.GetTxt("99056").Replace("{}", colText.ToString().TrimEnd(',')));
                // The pair adds a second extra blkHeight: 3 column cells give 1330 + 210 + 140 =
                // 1680.
                helpDlgObj.GetComponent<RectTransform>().sizeDelta = new Vector2(helpDlgObj.GetComponent<RectTransform>().sizeDelta.x, fixHeight + blkHeight * con.colBlkNum.Count + blkHeight * 2);
            }
            else
            {
                colRowLmt.SetActive(false);
            }
        }

        else if (con.condi_type == 5)
        {
            // In a type 5 goal, comboValCount[0] is the block value and comboValCount[1] is the
            // required count; they fill "[]" and "{}" in the template. Positions are reset on each
            // call because a paired call moves them.
            blkComboLmt.SetActive(true);
            blkComboLmt.transform.Find("blkcombo").GetComponent<RectTransform>().localPosition = Vector3.zero;
            blkComboLmt.transform.Find("blkhelp").GetComponent<RectTransform>().localPosition = new Vector3(100, 0);
            blkValTv.text = con.comboValCount[0].ToString();
            blkValTv.transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.comboValCount[0]);
            blkCountTv.text = "x" + con.comboValCount[1].ToString();
            winstxt.AppendLine(TextManager.instance.GetTxt("99057").Replace("[]", con.comboValCount[0].ToString()).Replace("{}", con.comboValCount[1].ToString()));
            // A second type 5 goal gets a cloned widget at x 140, placed first among its siblings
            // so it draws beneath later children. The original widget then shifts to -100 and the
            // help marker to 240.
            if(nextCon != null && nextCon.condi_type == 5)
            {
                blkValObj = Instantiate(comboValPfb, blkComboLmt.transform);
                blkValObj.SetActive(true);
                blkValObj.transform.localScale = Vector3.one;
                blkValObj.transform.localPosition = new Vector3(140, 0, 1);
                blkValObj.transform.SetAsFirstSibling();
                blkValObj.transform.Find("blkcomboTv").GetComponent<Text>().text = "x" + nextCon.comboValCount[1].ToString();
                blkValObj.transform.Find("block").transform.Find("blkVal").GetComponent<Text>().text = nextCon.comboValCount[0].ToString();
                blkComboLmt.transform.Find("blkcombo").GetComponent<RectTransform>().localPosition = new Vector3(-100, 0);
                blkComboLmt.transform.Find("blkhelp").GetComponent<RectTransform>().localPosition = new Vector3(240, 0);
                winstxt.AppendLine(TextManager.instance.GetTxt("99057").Replace("[]", nextCon.comboValCount[0].ToString()).Replace("{}", nextCon.comboValCount[1].ToString()));

            }
        }

        else if (con.condi_type == 6)
        {
            comboLmt.SetActive(true);
            // Shown as "x" plus the combo count, for example "x5".
            comboCount.text = "x" + con.comboNum.ToString();
            winstxt.AppendLine(TextManager.instance.GetTxt("99058").Replace("{}", con.comboNum.ToString()));
        }

        else if (con.condi_type == 7)
        {
            maxLbkLmt.SetActive(true);
            maxBlkTv.text = con.maxBlkVal.ToString();
            maxBlkTv.transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.maxBlkVal);
            // This line uses Append with fixed English text, so it ends without a newline.
            winstxt.Append("Merge: " + con.maxBlkVal);
        }

        // describe receives the whole goal summary built so far.
        curLvlCfg.describe = winstxt.ToString();
    }

    public string GetFormatVal(int val)
    {
        // Pads values below 10 with one zero: 5 gives "05", while 12 stays "12".
        if(val < 10)
        {
            return "0" + val;
        }
        return val.ToString();
    }
    public void CloseClick()
    {
        // Hides this dialog together with the booster and help dialogs it opens.
        this.gameObject.SetActive(false);
        SoundController.instance.PlayOther(SoundController.Others.Cancel);
        propDlg.SetActive(false);
        helpDlg.gameObject.SetActive(false);
    }

    public void LoadPlay()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok);
        this.gameObject.SetActive(false);
        // LoadScene replaces the current scene, and the hiding below still runs because the load
        // completes on a later frame.
        SceneManager.LoadScene("playlevel");
        propDlg.SetActive(false);
        helpDlg.gameObject.SetActive(false);
    }
    private void OnDisable()
    {
        // Detaches the booster click handlers and destroys the cloned combo widget, so a later
        // Init starts without a leftover clone.
        dec1Obj.GetComponent<Button>().onClick.RemoveListener(Dec1Click);
        add2Obj.GetComponent<Button>().onClick.RemoveListener(Add2Click);
        smashObj.GetComponent<Button>().onClick.RemoveListener(SmashClick);

        if (blkValObj != null)
        {
            Destroy(blkValObj);
        }
    }

    public void Dec1Click()
    {
        // currentProp records which booster AddPropVal will stock. The Android bridge is queried
        // about the rewarded video and its flag decides the outcome: a ready ad opens PropDlg with
        // the booster's index and granted amount, otherwise a loading overlay shows for one
        // second.
        currentProp = 0;
        SoundController.instance.PlayOther(SoundController.Others.Ok);
        UnityCallAndroid.instance.UnityRewardVideoIsLoad();
        if (UnityCallAndroid.instance.rewardIsLoad)
        {
            propDlg.gameObject.SetActive(true);
            propDlg.GetComponent<PropDlg>().InitProp(0, curLvlCfg.boosters[0]);
        }
        else
        {
            videoloadingObj.SetActive(true);
            this.Invoke("DismissVideoloading", 1f);
        }
    }

    public void Add2Click()
    {
        // Same flow as Dec1Click, for booster index 1.
        currentProp = 1;
        SoundController.instance.PlayOther(SoundController.Others.Ok);
        UnityCallAndroid.instance.UnityRewardVideoIsLoad();
        if (UnityCallAndroid.instance.rewardIsLoad)
        {
            propDlg.gameObject.SetActive(true);
            propDlg.GetComponent<PropDlg>().InitProp(1, curLvlCfg.boosters[1]);
        }
        else
        {
            videoloadingObj.SetActive(true);
            this.Invoke("DismissVideoloading", 1f);
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the one-second timeout.
    /// </summary>
    void DismissVideoloading()
    {
        videoloadingObj.SetActive(false);
    }

    public void SmashClick()
    {
        // Same flow as Dec1Click, for booster index 2.
        SoundController.instance.PlayOther(SoundController.Others.Ok);
        currentProp = 2;
        UnityCallAndroid.instance.UnityRewardVideoIsLoad();
        if (UnityCallAndroid.instance.rewardIsLoad)
        {
            propDlg.gameObject.SetActive(true);
            propDlg.GetComponent<PropDlg>().InitProp(2, curLvlCfg.boosters[2]);
        }
        else
        {
            videoloadingObj.SetActive(true);
            this.Invoke("DismissVideoloading", 1f);
        }
    }

    public void HelpClick()
    {
        // Shows the goal summary held in winstxt.
        helpDlg.gameObject.SetActive(true);
        helpDlg.GetComponent<ComDlg>().Init(winstxt.ToString());
        SoundController.instance.PlayOther(SoundController.Others.Ok);
    }

    public void AddProp()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok);
        UnityCallAndroid.instance.RewardVideoShow();
        UnityCallAndroid.instance.AnalyticsEvent("reward", "level_pregame", "ad_event");
        // Removing the handler before adding it keeps exactly one AddPropVal subscription even if
        // the button is pressed repeatedly.
        UnityCallAndroid.instance.rewardHandler -= AddPropVal;
        UnityCallAndroid.instance.rewardHandler += AddPropVal;
    }
    private void AddPropVal(object s, System.EventArgs e)
    {
        // Stocks the chosen booster at its granted amount, then refreshes the slots so its label
        // shows the count and its handler is removed. It then unsubscribes so a later reward
        // elsewhere does not stock the booster again.
        curLvlCfg.curBooster[currentProp] = curLvlCfg.boosters[currentProp];
        UpdatePropState();
        UnityCallAndroid.instance.rewardHandler -= AddPropVal;
        propDlg.gameObject.SetActive(false);
    }
    private void OnDestroy()
    {
        // Drops the subscription so the bridge never calls into a destroyed dialog.
        UnityCallAndroid.instance.rewardHandler -= AddPropVal;
    }

}
