/*
 * Turns a LevelConfig into the level's goal panel and checks the level's win and fail state.
 * SetLevelConfig stores the config and SetColRowReachCallback creates the row and column flag
 * lists, and both must run before init, which clears those lists and reads the config. init resets
 * per-run state, shows the widgets for the first two win conditions and the fail conditions,
 * builds a summary string into condi, and may start a countdown coroutine. The game then calls
 * isWinState and isFailGame, which report through the stored Action<bool,string>: true with an
 * empty string for a win, or false with a LevelGameController reason for a loss. Reached goals get
 * a check-mark prefab whose fill is tweened with DOTween, either at once or after an Invoke delay,
 * with the delayed positions held in checkPois.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Text;

public class config : MonoBehaviour
{
    public Text condi;
    public Text tmLmt;
    public Image timeImg;

    /// <summary>
    /// Awake assigns this only if it is still null, so a later instance does not replace the first
    /// one.
    /// </summary>
    public static config instance;
    /// <summary>
    /// Rebuilt by every init; WinCond and FailCond append to it, and FailCond writes the result
    /// into condi.
    /// </summary>
    private StringBuilder winstxt;

    private LevelConfig lvlConfig;
    public GameObject maxLbkLmt;
    public GameObject blkComboLmt;
    public GameObject comboLmt;
    public GameObject rowLmt;
    public GameObject colLmt;
    public GameObject scoreLmt;
    public GameObject failMinblk;

    public Text fialMinTv;
    public GameObject limitObj;



    public Text levelTv;
    public Text maxBlkTv;


    public Text blkValTv;
    public Text blkCountTv;

    public Text comboCount;

    public Text[] rowcombotvs;
    public Text[] colComboTvs;
    public Text scoretv;

    /// <summary>
    /// These four widths size the row and column goal panels in WinCond as start + blkFixWidth*n +
    /// boaderWidth*(n+1) for n pattern values. For example, 100, 80 and 10 with n=3 give
    /// 100+240+40=380, and the inner "rowblk" gets 280.
    /// </summary>
    public int rowStartWidth;
    public int colStartWidth;
    public int boaderWidth;
    public int blkFixWidth;

    public GameObject comboValPfb;
    /// <summary>
    /// Second merge-goal widget, created only when two type-5 conditions are paired; init destroys
    /// it.
    /// </summary>
    private GameObject blkValObj;
    /// <summary>
    /// Required merge counts, one for each merge goal shown, in display order.
    /// </summary>
    public List<int> blkComboVals;

    /// <summary>
    /// Text transforms of the merge target values: first blkValTv, then the value text inside
    /// blkValObj if there is one.
    /// </summary>
    public List<Transform> movePoi;


    public Action<bool, string> callback;

    /// <summary>
    /// Receives a map from each pattern slot's world position to the board index of the block that
    /// matched it; WinColRow always passes false as the flag.
    /// </summary>
    public Action<Dictionary<Vector3, int>, bool> colRowReachCallback;

    /// <summary>
    /// Used as once-only markers: WinColRow acts on a row (or column) match only while its list is
    /// empty, and it reports a win when each list's count equals the number of row (or column)
    /// patterns.
    /// </summary>
    List<bool> rowflag;
    List<bool> colflag;
    void Awake()
    {
        if (instance == null) instance = this;
        // Must exist before init, because init calls DestroyCheck, which iterates this list.
        checkObjs = new List<GameObject>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetLevelConfig(LevelConfig lvlConfig)
    {
        this.lvlConfig = lvlConfig;
        // Label is a TextManager string looked up by key, followed by the level number.
        levelTv.text = TextManager.instance.GetTxt("99048") + this.lvlConfig.levelNum;
    }

    public void SetColRowReachCallback(Action<Dictionary<Vector3, int>, bool> colRowReachCallback)
    {
        this.colRowReachCallback = colRowReachCallback;
        // init calls Clear on these lists, so this method has to run before init.
        rowflag = new List<bool>();
        colflag = new List<bool>();
    }


    public void init(Action<bool, string> callback)
    {
        // Per-run reset: flags, the pending check parent, the timeout flag and any existing check
        // marks.
        rowflag.Clear();
        colflag.Clear();
        checkParent = null;
        isTimeOut = false;
        DestroyCheck();
        this.callback = callback;
        gameObject.SetActive(true);

        maxLbkLmt.SetActive(false);
        blkComboLmt.SetActive(false);
        comboLmt.SetActive(false);
        rowLmt.SetActive(false);
        colLmt.SetActive(false);
        scoreLmt.SetActive(false);
        failMinblk.SetActive(false);

        if (blkValObj != null) Destroy(blkValObj);

        // Default size of the limit panel; a type-7 fail condition widens it to 550.
        limitObj.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
        winstxt = new StringBuilder();


        // The summary starts with power_max followed by three commas, and then "win:".
        winstxt.Append(lvlConfig.power_max + ",,,");
        List<Condition> conLists = lvlConfig.winConds;
        winstxt.Append("win:");
        // Hides every row and column slot. The loop bound comes from rowcombotvs but also indexes
        // colComboTvs, so colComboTvs needs at least as many entries.
        for (int i = 0; i < rowcombotvs.Length; i++)
        {
            rowcombotvs[i].transform.parent.gameObject.SetActive(false);
            colComboTvs[i].transform.parent.gameObject.SetActive(false);
        }
        // Reads winConds[0] and [1], so winConds needs two entries; either may be null.
        WinCond(conLists[0], conLists[1]);
        List<Condition> faillists = lvlConfig.failConds;
        // A null first fail condition means no time limit, so the clock image is shown instead of
        // the timer text. Otherwise slots 0 and 2 are handled, which needs at least three entries.
        if (faillists[0] == null)
        {
            timeImg.gameObject.SetActive(true);
            tmLmt.gameObject.SetActive(false);
        }
        else
        {
            FailCond(faillists[0], callback, 0);
            FailCond(faillists[2], callback, 2);
        }

    }


    /// <summary>
    /// Type 1 is a time limit and type 7 a cap on the largest block. condi is refreshed whatever
    /// the type, including an unknown type.
    /// </summary>
    public void FailCond(Condition con, Action<bool, string> callback, int index)
    {
        if (con == null) return;
        if (con.condi_type == 1)
        {
            winstxt.Append("  limit time:" + con.time_total);
            tmLmt.gameObject.SetActive(true);
            tmLmt.text = con.time_total+ "";
            // TimeFail takes the time from failConds[index], or from failConds[index+1] when the
            // first has none.
            TimeFail(index, lvlConfig, callback);
            timeImg.gameObject.SetActive(false);
        }
        else if (con.condi_type == 7)
        {
            failMinblk.SetActive(true);

            limitObj.GetComponent<RectTransform>().sizeDelta = new Vector2(550, 100);

            fialMinTv.text = con.maxBlkVal.ToString();
            // The badge colour comes from the block value through ColorUtil, as in the other goal
            // widgets.
            fialMinTv.transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.maxBlkVal);
            // Appends a label for the maximum-number cap; the cap value itself is not added to the
            // text.
            winstxt.Append("本局游戏最大数字达小于:");
        }
        condi.text = winstxt.ToString();
        Debug.Log("condi:" + winstxt.ToString());
    }

    /// <summary>
    /// Shows the widget for one win condition: 2 score, 3 row pattern, 4 column pattern, 5 merge
    /// count, 6 total merges, 7 largest block reached, and 1 shows nothing. nextCon is read only by
    /// types 4 and 5.
    /// </summary>
    public void WinCond(Condition con, Condition nextCon)
    {
        if (con == null) return;
        if (con.condi_type == 1)
        {

        }
        else if (con.condi_type == 2)
        {
            scoreLmt.SetActive(true);
            scoretv.text = con.score_goal.ToString();

            winstxt.Append("  Reach Score:" + con.score_goal);
        }
        else if (con.condi_type == 3)
        {
            rowLmt.SetActive(true);
            winstxt.Append("  any row comb:");

            int row = con.rowBlkNum.Count;
            // Outer width includes rowStartWidth, while the inner "rowblk" gets only the slots and
            // borders. Both keep the current height.
            rowLmt.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(rowStartWidth + blkFixWidth * row + (boaderWidth) * (row + 1), rowLmt.transform.GetComponent<RectTransform>().sizeDelta.y);
            rowLmt.transform.Find("rowblk").transform.GetComponent<RectTransform>().sizeDelta = new Vector2(blkFixWidth * row + (boaderWidth) * (row + 1), rowLmt.transform.GetComponent<RectTransform>().sizeDelta.y);
            // Pattern position j uses slot j, so a pattern longer than rowcombotvs would index
            // past the array.
            for (int j = 0; j < con.rowBlkNum.Count; j++)
            {
                rowcombotvs[j].transform.parent.gameObject.SetActive(true);
                rowcombotvs[j].text = con.rowBlkNum[j].ToString();
                rowcombotvs[j].transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.rowBlkNum[j]);
                winstxt.Append("  " + con.rowBlkNum[j] + ",");

            }
        }
        else if (con.condi_type == 4)
        {
            winstxt.Append("  any column comb:");

            colLmt.SetActive(true);
            int col = con.colBlkNum.Count;
            // Same formula as the row panel, applied to height, so the column panel grows
            // downward.
            colLmt.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(colLmt.transform.GetComponent<RectTransform>().sizeDelta.x, colStartWidth + blkFixWidth * col + (boaderWidth) * (col + 1));
            for (int j = 0; j < con.colBlkNum.Count; j++)
            {
                colComboTvs[j].transform.parent.gameObject.SetActive(true);
                colComboTvs[j].text = con.colBlkNum[j].ToString();
                colComboTvs[j].transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.colBlkNum[j]);
                winstxt.Append("  " + con.colBlkNum[j] + ",");

            }
            if (nextCon != null)
            {
                // With both a column goal and a row goal, the column panel is moved to y -260 so
                // both can be shown. Here nextCon.rowBlkNum must be non-null.
                colLmt.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -260);
                rowLmt.SetActive(true);
                int row = nextCon.rowBlkNum.Count;
                rowLmt.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(rowStartWidth + blkFixWidth * row + (boaderWidth) * (row + 1), rowLmt.transform.GetComponent<RectTransform>().sizeDelta.y);
                rowLmt.transform.Find("rowblk").transform.GetComponent<RectTransform>().sizeDelta = new Vector2(blkFixWidth * row + (boaderWidth) * (row + 1), rowLmt.transform.GetComponent<RectTransform>().sizeDelta.y);
                for (int j = 0; j < nextCon.rowBlkNum.Count; j++)
                {
                    rowcombotvs[j].transform.parent.gameObject.SetActive(true);
                    rowcombotvs[j].text = nextCon.rowBlkNum[j].ToString();
                    rowcombotvs[j].transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(nextCon.rowBlkNum[j]);
                    winstxt.Append("  " + nextCon.rowBlkNum[j] + ",");

                }
                // Drops the comma after the last value, so "  2,  4," becomes "  2,  4".
                winstxt.Remove(winstxt.Length - 1, 1);
                winstxt.Append(" sequentially in one row");
            }
        }
        else if (con.condi_type == 5)
        {
            blkComboLmt.SetActive(true);
            // Replaces LevelHitUp's counter dictionary with the target value as key and 0 as
            // count. WinCon later indexes the dictionary it is given by that value, so the key
            // must be present there.
            LevelHitUp.instance.comboValCount = new Dictionary<int, int>();
            // comboValCount[0] is the block value to merge into and [1] is the required number of
            // merges.
            LevelHitUp.instance.comboValCount.Add(con.comboValCount[0], 0);

            blkComboVals = new List<int>();
            blkComboVals.Add(con.comboValCount[1]);
            blkValTv.text = con.comboValCount[0].ToString();

            blkValTv.transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.comboValCount[0]);
            blkCountTv.text = GetFormatVal(0) + "/" + con.comboValCount[1];
            blkComboLmt.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 100);
            movePoi = new List<Transform>();
            movePoi.Add(blkValTv.transform);
            winstxt.Append("合成" + con.comboValCount[0] + "[" + con.comboValCount[1] + "]" + "次");

            if (nextCon != null && nextCon.condi_type == 5)
            {
                LevelHitUp.instance.comboValCount.Add(nextCon.comboValCount[0], 0);

                blkComboVals.Add(nextCon.comboValCount[1]);
                // The second merge widget is created under blkComboLmt, and the panel is widened
                // from 250 to 500.
                blkValObj = Instantiate(comboValPfb, blkComboLmt.transform);
                blkValObj.SetActive(true);
                blkValObj.transform.localScale = Vector3.one;
                blkComboLmt.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 100);
                movePoi.Add(blkValObj.transform.Find("blockbg").transform.Find("blkVal").transform);
                blkValObj.transform.Find("blkVal").GetComponent<Text>().text = GetFormatVal(0) + "/" + nextCon.comboValCount[1];
                blkValObj.transform.Find("blockbg").transform.Find("blkVal").GetComponent<Text>().text = nextCon.comboValCount[0] + "";
                winstxt.Append("Merge " + nextCon.comboValCount[0] + " for " + nextCon.comboValCount[1] + " times");

            }
        }
        else if (con.condi_type == 6)
        {
            comboLmt.SetActive(true);
            // GetFormatVal returns the plain number in both branches, so this shows "0/N".
            comboCount.text = GetFormatVal(0) + "/" + con.comboNum;
            winstxt.Append("合成" + con.comboNum + "次");

        }
        else if (con.condi_type == 7)
        {
            maxLbkLmt.SetActive(true);
            maxBlkTv.text = con.maxBlkVal.ToString();
            maxBlkTv.transform.parent.gameObject.GetComponent<Image>().color = ColorUtil.ColorHex2Color32(con.maxBlkVal);
            winstxt.Append("本局游戏最大数字达到:");


        }
    }

    public void EnableTime()
    {
        tmLmt.gameObject.SetActive(true);
    }
    public void DisableTime()
    {
        tmLmt.gameObject.SetActive(false);
    }


    /// <summary>
    /// Counts down by Time.deltaTime once per frame, at WaitForEndOfFrame, until the time goes
    /// negative, showing mm:ss (75.4 shows "01:15"). When it finishes it reports levelTimeOut and
    /// sets isTimeOut, but only if a callback was given.
    /// </summary>
    IEnumerator TimeCountDown(float remainTime, Action<bool, string> callback)
    {
        while (remainTime >= 0)
        {
            remainTime -= Time.deltaTime;
            if (remainTime >= 0)
            {
                // The cast happens before the division, so the minutes come from integer division.
                tmLmt.text = getTimeFormatVal((int)remainTime / 60) + ":" + getTimeFormatVal((int)Math.Floor(remainTime % 60)) + "";
            }
            else { tmLmt.text = "00:00"; }
            yield return new WaitForEndOfFrame();
        }
        if (callback != null)
        {
            callback(false, LevelGameController.levelTimeOut);
            Debug.Log("--------levelTimeOut-------");
            isTimeOut = true;
        }
    }

    bool isTimeOut;

    /// <summary>
    /// Looks for a non-zero time_total at index and then at index+1. If both are zero the timer
    /// text is hidden and no countdown starts.
    /// </summary>
    private void TimeFail(int index, LevelConfig lvlConfig, Action<bool, string> callback)
    {
        float time = 0;
        if (lvlConfig.failConds[index] != null && lvlConfig.failConds[index].time_total != 0)
        {
            time = lvlConfig.failConds[index].time_total;
        }
        else if (lvlConfig.failConds[index + 1] != null && lvlConfig.failConds[index + 1].time_total != 0)
        {
            time = lvlConfig.failConds[index + 1].time_total;

        }
        if (time != 0)
        {

            instance.EnableTime();
            // One second is added, so a 60-second limit first shows "01:00" (61 - dt) and fails
            // about 61 s after the start. StopTime stops this coroutine.
            StartCoroutine(TimeCountDown(time + 1, callback));
        }
        else instance.DisableTime();
    }

    /// <summary>
    /// 检查功能块的胜利条件
    /// </summary>
    public void isWinState(List<Block> blocks, int boardSize, int score,
        int comboNum, Dictionary<int, int> comboValCount, int bestBlockValue)
    {

        // After a timeout, every call reports the timeout again instead of checking the win goals.
        if (isTimeOut)
        {
            callback(false, LevelGameController.levelTimeOut);
            return;
        }
        int scoregoal = 0;


        // Row and column patterns (types 3 and 4) go through the board scan; every other first
        // condition goes through WinCon.
        if (lvlConfig.winConds[0].condi_type == 3 || lvlConfig.winConds[0].condi_type == 4)
            WinColRow(0, blocks, boardSize, lvlConfig.winConds, callback, true);
        else WinCon(blocks, boardSize, score, comboNum, comboValCount, bestBlockValue, callback, 0, lvlConfig.winConds, true, scoregoal);
    }

    /// <summary>
    /// 检查失败条件
    /// </summary>
    public void isFailGame(int bestBlockValue, Action<bool, string> callback)
    {

        // The two slots are checked one after the other, so the callback can fire twice in a
        // single call.
        FailCon(lvlConfig.failConds, bestBlockValue, 0, callback);
        FailCon(lvlConfig.failConds, bestBlockValue, 2, callback);
    }

    /// <summary>
    /// Collects the row and column patterns from conditions index and index+1, then scans the board
    /// for each one. blocks is read row-major as i*boardSize+j, so it needs boardSize² entries.
    /// </summary>
    public void WinColRow(int index, List<Block> blocks, int boardSize, List<Condition> conLists, Action<bool, string> callback, bool win)
    {
        List<List<int>> rowblk = new List<List<int>>();
        List<List<int>> colblk = new List<List<int>>();

        Dictionary<Vector3, int> colRowIndex = new Dictionary<Vector3, int>();

        if (conLists[index] != null)
        {
            if (conLists[index].rowBlkNum != null) rowblk.Add(conLists[index].rowBlkNum);
            if (conLists[index].colBlkNum != null) colblk.Add(conLists[index].colBlkNum);
        }
        if (conLists[index + 1] != null)
        {
            if (conLists[index + 1].rowBlkNum != null) rowblk.Add(conLists[index + 1].rowBlkNum);
            if (conLists[index + 1].colBlkNum != null) colblk.Add(conLists[index + 1].colBlkNum);
        }
        if (rowblk.Count > 0)
        {
            Debug.Log("====rowblk1======" + rowblk.Count);
            foreach (var item in rowblk)
            {
                for (int i = 0; i < boardSize; i++)
                {
                    // Cleared for every row, so after a match the map holds only that row's cells.
                    colRowIndex.Clear();
                    int colRownum1 = 0;
                    // Matches the pattern in order, skipping cells that don't fit, so the matched
                    // cells need not be next to each other. For pattern [2,4] and row [2,8,4,16],
                    // cells 0 and 2 match and cell 1 is skipped.
                    for (int j = 0; j < boardSize;)
                    {
                        if (colRownum1 >= item.Count) break;
                        if (blocks[i * boardSize + j].blockValue == item[colRownum1])
                        {
                            colRowIndex.Add(rowcombotvs[colRownum1].transform.position, i * boardSize + j);
                            ++colRownum1;
                            ++j;
                        }
                        else j++;
                    }
                    // Only the first full match counts, because rowflag must still be empty.
                    if (colRownum1 == item.Count && rowflag.Count == 0)
                    {
                        rowflag.Add(true);
                        colRowReachCallback(colRowIndex, false);
                        checkParent = transform;
                        checkPoi = rowLmt.transform.localPosition;
                        // The check mark appears 1.4 s later, and its position is queued now, so a
                        // later change to checkPoi does not move it.
                        AddCheckSuccess(1.4f);
                        break;
                    }
                }
                Debug.Log("====rowblk==foreach====" + rowblk.Count);
            }
            Debug.Log("====rowblk======" + rowblk.Count);
        }
        Debug.Log("====colblk1======" + colblk.Count);
        if (colblk.Count > 0)
        {
            foreach (var item in colblk)
            {


                // Columns are read bottom to top; with boardSize 4, column 1 visits indexes 13, 9,
                // 5 and 1.
                for (int i = 0; i < boardSize; i++)
                {
                    colRowIndex.Clear();
                    int index1 = 0;
                    for (int j = boardSize - 1; j >= 0;)
                    {
                        if (index1 >= item.Count) break;
                        if (blocks[i + j * boardSize].blockValue == item[index1])
                        {
                            colRowIndex.Add(colComboTvs[index1].transform.position, i + j * boardSize);
                            ++index1;
                            --j;
                        }
                        else j--;
                    }
                    Debug.Log("index1:" + index1);
                    if (index1 == item.Count && colflag.Count == 0)
                    {
                        colflag.Add(true);
                        checkParent = transform;
                        // The check mark goes 30 units left of the column panel, at the panel's
                        // bottom edge (centre y minus half the height).
                        checkPoi = new Vector3(colLmt.transform.localPosition.x - 30, colLmt.transform.localPosition.y - colLmt.GetComponent<RectTransform>().rect.height / 2, 1);
                        
                        AddCheckSuccess(1.4f);
                        colRowReachCallback(colRowIndex, false);
                        break;
                    }
                }
            }
        }

        // With no patterns of one kind, 0 == 0 holds for that kind. Once both kinds are met, every
        // later call reports the win again.
        if (colflag.Count == colblk.Count && rowflag.Count == rowblk.Count)
        {
            callback(true, string.Empty);
        }
    }

    /// <summary>
    /// 处理胜利条件
    /// </summary>
    public bool WinCon(List<Block> blocks, int boardSize, int score,
        int comboNum, Dictionary<int, int> comboValCount, int bestBlockValue, Action<bool, string> callback, int index, List<Condition> conLists, bool win, int scoregoal = 0)
    {
        // The scoregoal argument is overwritten here; the goal comes from condition index, or from
        // index+1 if that one has none.
        scoregoal = 0;
        if (conLists[index] != null && conLists[index].score_goal != 0)
        {
            scoregoal = conLists[index].score_goal;
        }
        else if (conLists[index + 1] != null && conLists[index + 1].score_goal != 0)
        {
            scoregoal = conLists[index + 1].score_goal;
        }

        // A score below the goal returns false before any merge or total-merge goal is checked.
        if (scoregoal != 0) if (score < scoregoal) return false;

        // The dictionary passed in must contain the target value as a key, or the indexer throws
        // KeyNotFoundException.
        if (conLists[index].comboValCount != null)
        {
            Condition nextcon = conLists[index + 1];
            // The progress text is updated only up to the target, so it stays at "N/N" once the
            // count goes past it.
            if (comboValCount[conLists[index].comboValCount[0]] <= conLists[index].comboValCount[1])
            {

                Debug.Log("========" + conLists[index].comboValCount[0] + "," + comboValCount[conLists[index].comboValCount[0]]);
                blkCountTv.text = GetFormatVal(comboValCount[conLists[index].comboValCount[0]]) + "/" + conLists[index].comboValCount[1];
                if (checkParent != null) Debug.Log("transform:" + checkParent.transform.gameObject);
            }

            // A single merge goal wins as soon as the count reaches or passes the target.
            if (comboValCount[conLists[index].comboValCount[0]] >= conLists[index].comboValCount[1] && nextcon == null)
            {
                checkParent = transform;
                checkPoi = blkComboLmt.transform.localPosition;
                AddCheckSuccess(0);
                callback(true, string.Empty);
                return true;
            }

            // With two merge goals, the first goal's check mark is added when its count equals the
            // target exactly and checkParent is still null. Nothing here sets checkParent back to
            // null, so this also acts as a once-only guard until the next init.
            if (nextcon != null && checkParent == null && comboValCount[conLists[index].comboValCount[0]] == conLists[index].comboValCount[1])
            {

                checkParent = transform;
                checkPoi = new Vector3(-250, blkComboLmt.transform.localPosition.y, 1);
                AddCheckSuccess(0);
            }
            else if (nextcon == null) return false;
            if (nextcon != null && nextcon.comboValCount != null)
            {
                // The win here depends only on the second counter equalling its target exactly. If
                // that counter goes past the target, control falls through to the total-merge
                // check.
                if (comboValCount[nextcon.comboValCount[0]] <= nextcon.comboValCount[1])
                {
                    blkValObj.transform.Find("blkVal").GetComponent<Text>().text = GetFormatVal(comboValCount[nextcon.comboValCount[0]]) + "/" + nextcon.comboValCount[1];
                    if (comboValCount[nextcon.comboValCount[0]] == nextcon.comboValCount[1])
                    {
                        checkParent = transform;
                        checkPoi = blkComboLmt.transform.localPosition;
                        AddCheckSuccess(0);
                        callback(true, string.Empty);
                        return true;
                    }
                    else return false;
                }
            }
        }

        // Total-merge goal (type 6). Its check mark uses the immediate overload, placed at the
        // prefab's position under comboLmt.
        if (conLists[index].comboNum != 0)
        {
            if (comboNum <= conLists[index].comboNum)
            {
                comboCount.text = GetFormatVal(comboNum) + "/" + conLists[index].comboNum;
            }
            if (comboNum >= conLists[index].comboNum)
            {
                AddCheckSuccess(comboLmt.transform, comboLmt.transform.localPosition);

                callback(true, string.Empty);
                return true;
            }
            else return false;
        }
        Debug.Log("scoregoal:" + scoregoal);
        // Reaching this point with a score goal means the score is already at or above the goal,
        // because the check at the top returned otherwise.
        if (win&&scoregoal!=0)
        {
            AddCheckSuccess(scoreLmt.transform, scoreLmt.transform.localPosition);
            callback(true, string.Empty);
            Debug.Log("scoregoal:" + win);
            return true;
        }
        return false;
    }


    public void FailCon(List<Condition> conLists, int bestBlockValue, int index, Action<bool, string> callback)
    {
        // Fails only when the best block is strictly above the cap: with a cap of 512, a best
        // block of 512 passes and 1024 fails.
        if (conLists[index] != null && conLists[index].maxBlkVal != 0
               && bestBlockValue > conLists[index].maxBlkVal)
        {
            Debug.Log("fail:" + bestBlockValue);
            callback(false, LevelGameController.levelLarge);
            return;
        }
    }


    /// <summary>
    /// Pads to two digits: 5 gives "05" and 12 gives "12".
    /// </summary>
    public string getTimeFormatVal(int val)
    {
        if (val < 10) return "0" + val;
        else return val + "";
    }

    public string GetFormatVal(int val)
    {
        if (val < 10) return val + "";
        else return val + "";
    }




    public void StopTime()
    {
        // Stops the countdown. Check marks already scheduled with Invoke are not coroutines, so
        // they still appear.
        StopAllCoroutines();
    }


    /// <summary>
    /// Every check mark created; DestroyCheck removes them all at init.
    /// </summary>
    List<GameObject> checkObjs;
    public GameObject checkPfb;
    /// <summary>
    /// Callers set checkParent and checkPoi before calling AddCheckSuccess(float). The position is
    /// copied into the queue, but the parent is read when AddSuccess runs.
    /// </summary>
    Transform checkParent;
    Vector3 checkPoi;
    Queue<Vector3> checkPois = new Queue<Vector3>(); // checkPoi of each pending AddSuccess

    private void DestroyCheck()
    {
        foreach (var item in checkObjs)
        {
            Destroy(item);
        }
        checkObjs.Clear();
    }

    /// <summary>
    /// The check mark is parented to the given transform at the prefab's own position, and its fill
    /// goes from 0 to 1 over 1 s.
    /// </summary>
    public void AddCheckSuccess(Transform parent, Vector3 Poi)
    {
        Debug.Log("AddCheckSuccess============");
        GameObject check = Instantiate(checkPfb, parent);
        check.transform.localScale = Vector3.one;

        float fill = 0;
        DOTween.To(() => fill, x => fill = x, 1f, 1f).OnUpdate(() =>
        {
            check.GetComponent<Image>().fillAmount = fill;
        });
        checkObjs.Add(check);
    }

    /// <summary>
    /// Each call queues one position and schedules one AddSuccess, which dequeues one, so the queue
    /// and the scheduled calls stay balanced.
    /// </summary>
    public void AddCheckSuccess(float delay)
    {
        checkPois.Enqueue(checkPoi);
        Invoke("AddSuccess", delay);
    }

    /// <summary>
    /// Uses whatever checkParent is set to at the moment it runs, and the queued position as the
    /// anchored position; the fill takes 0.8 s.
    /// </summary>
    private void AddSuccess()
    {
        Debug.Log("AddCheckSuccess----------------");
        GameObject check = Instantiate(checkPfb, checkParent);
        check.transform.localScale = Vector3.one;
        check.GetComponent<RectTransform>().anchoredPosition = checkPois.Dequeue();
        float fill = 0;
        DOTween.To(() => fill, x => fill = x, 1f, .8f).OnUpdate(() =>
        {
            check.GetComponent<Image>().fillAmount = fill;
        });
        checkObjs.Add(check);
    }


}
