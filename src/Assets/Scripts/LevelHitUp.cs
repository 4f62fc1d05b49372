/*
 * Runs one level of a tap-to-merge board: a square grid of numbered Block objects, a row of power
 * pips that act as remaining moves, a score readout and three boosters. Start loads the level
 * config, computes layout positions, then builds the pips and blocks. Taps go from Update to
 * OnBlockHit, which gathers a group with the CleanBlock flood fill. A group of three or more is
 * pulled into the tapped block through DoDel and OnDoDelBlockEnd; TidyBoard then drops blocks down
 * and spawns new ones, and OnTidyEnd calls AutoCheck, which repeats merges, flies combo blocks to
 * goals and finally re-enables input. These callbacks share the numNeedToMove counter, and while
 * IsCombo marks a running chain, CompleteGame only records the result so AutoCheck can replay it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Text;
using UnityEngine.UI;
using System.Linq;
/// <summary>
/// Scene controller reachable through the static instance field. Block indexes everywhere are x + y
/// * boardSize, and row 0 sits at the lowest local height on the board.
/// </summary>
public class LevelHitUp : MonoBehaviour
{
    public GameObject block;

    public Transform board;

    public Transform hpBar;
    public GameObject hp;
    /// <summary>
    /// Live pip objects; the last one is removed first. Its Count is the number of moves left, and
    /// OnBlockHit ignores taps once it reaches zero.
    /// </summary>
    private List<GameObject> hps;
    public GameObject scoreBg;

    /// <summary>
    /// Layout measurements filled in by Init from the RectTransforms; blockSpace and hpSpace are
    /// derived gaps.
    /// </summary>
    float boardWidth;
    float blockWidth;
    float blockSpace;
    float hpWidth;
    float hpSpace;

    /// <summary>
    /// hpPoses holds pip anchored positions and referPoses the centred coordinate of each column,
    /// which is reused for rows. blockPoses holds the local position of every board index, and
    /// blockSpawners the drop-in point above each column.
    /// </summary>
    List<Vector3> hpPoses;
    List<Vector3> referPoses;

    List<Vector3> blockPoses;
    List<Vector3> blockSpawners;

    private List<Block> blocks;
    public int boardSize=5;
    private Sprite[] numSprites;

    public static LevelHitUp instance;
    bool canClick = false;

    /// <summary>
    /// Animations still running in the current step: deletions after a merge, or moves and drops
    /// after TidyBoard. Each callback decrements it, and the one that brings it below 1 moves the
    /// chain on.
    /// </summary>
    int numNeedToMove = 0;

    private List<int> inputIdxCache;
    private Dictionary<int, List<int>> gameoverIdxCache;

    private bool isGameing = false;
    /// <summary>
    /// Current score; change it through SetScore so the text and the background width stay in step.
    /// </summary>
    [HideInInspector]
    public int score;
    int bestScore;

    /// <summary>
    /// Highest block value reached so far. ReNew starts it at 5 and only UpdateCrown raises it. The
    /// Add2 booster is limited to blocks at most two below it.
    /// </summary>
    private int bestBlockValue;

    bool isNewBestScore = false;

    public string nameOfSaveData;
    public GameOverDlg gameoverUI;
    int historyPureScore;
    int historyPureBlock;
    public Text scoreText;
    /// <summary>
    /// Merges in the current tap's chain. OnBlockHit resets it, and PlayClearBlkSnd uses it to pick
    /// hit and combo sounds.
    /// </summary>
    int comboNum = 0;
    int comboGameOver = 0;
    /// <summary>
    /// How many times each combo milestone fired this attempt (clip 0, 1, 2, and 3 or higher).
    /// PlayClearBlkSnd counts them and ReNew zeroes them.
    /// </summary>
    int curCombo5 = 0;
    int curCombo10 = 0;
    int curCombo15 = 0;
    int curCombo20 = 0;

    /// <summary>
    /// Number of pips, copied from the level config in Init. It also selects the bar sprite and pip
    /// width at index powerMax - 3.
    /// </summary>
    public int powerMax;

    public int timeRemain = 0;

    public int scoreGoal;

    public GameObject flyScore;
    bool winState;

    Sequence editSq;
    /// <summary>
    /// Result text kept by CompleteGame so DelayOver and AutoCheck can pass it on later.
    /// </summary>
    string des = String.Empty;
    public Image goAnim;
    public ParticleSystem comboPS;
    /// <summary>
    /// Combo banners indexed by the capped clip index from PlayClearBlkSnd, so the array needs an
    /// entry for every index that cap allows.
    /// </summary>
    public Image[] comboAnim;

    /// <summary>
    /// Only the first instance becomes the static instance; later ones keep running but cannot be
    /// reached through it. The lists are created here because Init and ReNew clear, iterate and
    /// fill them without allocating.
    /// </summary>
    private void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }
        if (numSprites == null)
        {
            numSprites = Resources.LoadAll<Sprite>("Numbers");
        }

        // finishGame is still false here, so this simply turns input off until a tap is allowed
        // later.
        SetClickEnable(false);

        hpPoses = new List<Vector3>();
        referPoses = new List<Vector3>();
        blockPoses = new List<Vector3>();
        blockSpawners = new List<Vector3>();


        blocks = new List<Block>();

        hps = new List<GameObject>();

        numNeedToMove = 0;

        score = 0;
        inputIdxCache = new List<int>();
        gameoverIdxCache = new Dictionary<int, List<int>>();
        bixs = new Dictionary<Vector3, int>();
    }




    void Start()
    {
        InitLoad();
    }

    /// <summary>
    /// These steps must run in this order. Init needs the level config and boardSize that
    /// LoadLvlCond sets, and ReNew needs the positions that Init computes.
    /// </summary>
    public void InitLoad()
    {
        LoadLvlCond();//加载关卡条件
        Init();
        ReNew(false);
    }

    /// <summary>
    /// Takes the current level config from FileController and sends a view analytics event. It
    /// loads the background named after the level number, hands the three booster counts to
    /// PropController and registers ColRowReachCallback with config. It must run before Init
    /// because powerMax and boardSize come from here.
    /// </summary>
    public void LoadLvlCond()
    {
        lvlConfig = FileController.instance.curLvlCfg;
        UnityCallAndroid.instance.AnalyticsEvent("view", "level" + (lvlConfig.levelNum), "fun_event");
        bg.sprite = Resources.Load<Sprite>("success/success" + (lvlConfig.levelNum));
        // curBooster holds the Des, Add2 and Smash counts in that order; DoGameOverEnd and
        // CompleteGame zero the same three slots.
        PropController.instance.desPropVal = lvlConfig.curBooster[0];
        PropController.instance.Add2PropVal = lvlConfig.curBooster[1];
        PropController.instance.SmashPropVal = lvlConfig.curBooster[2];
        PropController.instance.ResetProp();

        config.instance.SetLevelConfig(lvlConfig);
        config.instance.SetColRowReachCallback(ColRowReachCallback);
        LoadLevelEdit();
        Debug.Log("initConfig");
    }

    /// <summary>
    /// If a level asset exists, it sets boardSize. Its blockValues become the starting layout only
    /// when initEdit is set, and ReNew then reads boardSize * boardSize entries, so the list must
    /// be at least that long. Without an asset, boardSize and boarddata keep their previous values.
    /// </summary>
    private void LoadLevelEdit()
    {
        LevelScriptable levelEi = Resources.Load<LevelScriptable>("Levels/level" + lvlConfig.levelNum);
        if (levelEi != null)
        {
            boardSize = levelEi.boardSize;
            if (levelEi.initEdit)
            {
                boarddata = levelEi.blockValues;
                Debug.Log("=====boarddata======" + levelEi.blockValues.Count);
            }
        }
    }

    void OnDisable()
    {

    }

    /// <summary>
    /// Acts only on button release and only while clicks are enabled. The pointer is converted to a
    /// world point, and a 2D collider under it tagged Block gets OnHit with OnBlockHit as the
    /// callback.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonUp(0) && canClick)
        {

            Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (!col)
                return;
            if (col.gameObject.tag == "Block")
            {
                col.gameObject.GetComponent<Block>().OnHit(OnBlockHit);
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0) && canClick)
            {
                Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                if (!col)
                {
                }
            }
        }

    }

    /// <summary>
    /// Computes every layout position. Gaps between blocks are equal and also appear at both board
    /// edges. For boardWidth 1000, blockWidth 180 and boardSize 5, blockSpace = (1000 - 900) / 6 ≈
    /// 16.67, so referPoses run from -393.33 to 393.33 in steps of 196.67, centred on the board.
    /// </summary>
    void Init()
    {
        powerMax = lvlConfig.power_max;
        IsCombo = false;
        hpPoses.Clear();
        referPoses.Clear();
        blockPoses.Clear();
        blockSpawners.Clear();
        RectTransform boardRect = board.GetComponent<RectTransform>();
        RectTransform hpRect = hp.GetComponent<RectTransform>();
        // hpbarSp and hpWidths are indexed by powerMax - 3, so powerMax must be at least 3 and fit
        // both arrays; powerMax 5 uses entry 2.
        hpBar.GetComponent<Image>().sprite = hpbarSp[powerMax - 3];
        RectTransform hpBarRect = hpBar.GetComponent<RectTransform>();
        boardWidth = boardRect.rect.size.x;
        blockWidth = block.GetComponent<RectTransform>().rect.size.x;
        hpWidth = hpWidths[powerMax-3];
        hp.GetComponent<RectTransform>().sizeDelta = new Vector2(hpWidth, hp.GetComponent<RectTransform>().sizeDelta.y);
        // Pips touch both ends of the bar, so the leftover width is split into powerMax - 1 gaps
        // between them.
        hpSpace = (hpBarRect.rect.size.x - hpWidth * powerMax) / (powerMax - 1);

        blockSpace = (boardWidth - (blockWidth * boardSize)) / (boardSize + 1);
        for (int i = 0; i < boardSize; i++)
        {
            referPoses.Add(new Vector3(blockSpace + blockWidth / 2 + (blockSpace + blockWidth) * i - boardWidth / 2, 0, 0));
        }
        for (int i = 0; i < powerMax; i++)
        {
            // Pip positions are offsets from the first pip's anchor, each one pip width plus one
            // gap from the last.
            hpPoses.Add(new Vector3((hpSpace + hpWidth) * i, 0));
        }
        for (int y = 0; y < boardSize; y++)
        {
            for (int x = 0; x < boardSize; x++)
            {
                // Column coordinates double as row coordinates, so row y sits at local height
                // referPoses[y].x. The list order matches index x + y * boardSize.
                blockPoses.Add(new Vector3(referPoses[x].x, referPoses[y].x));
            }
        }
        for (int sp = 0; sp < boardSize; sp++)
        {
            // Each column's spawn point sits one block width above the top row's centre; TidyBoard
            // drops new blocks in from there.
            blockSpawners.Add(new Vector3(referPoses[sp].x, referPoses[boardSize - 1].x + blockWidth));
        }
    }
    /// <summary>
    /// Plays the start cue: particles, a sound, and the go image growing from scale 0 to 1.5 in 0.3
    /// s, then fading out over 0.3 s after a 0.3 s pause.
    /// </summary>
    public void GoAnim()
    {
        comboPS.Play();
        SoundController.instance.PlayGameStartReady();
        goAnim.gameObject.SetActive(true);
        goAnim.gameObject.transform.localScale = new Vector3(0, 0, 1);
        goAnim.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.3f).OnComplete(() =>
        {
            goAnim.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(() =>
            {
                goAnim.gameObject.SetActive(false);
                // Alpha is restored after hiding so the next GoAnim call starts fully opaque.
                goAnim.color = new Color(goAnim.color.r, goAnim.color.g, goAnim.color.b, 1);
            });
        });
    }

    /// <summary>
    /// Rebuilds the level from scratch. It resets combo and result state, score and best value,
    /// then recreates all pips and blocks. Clicks are left off at the end; SetTimerClickTrue or
    /// another SetClickEnable(true) call has to turn them on.
    /// </summary>
    public void ReNew(bool restore = false)
    {
        ResetLevelData();
        isGameing = true;
        treBoxMax = -1;
        PropController.instance.ResetProp();

        curCombo5 = 0;
        curCombo10 = 0;
        curCombo15 = 0;
        curCombo20 = 0;

        SetScore(0);
        // Baseline best value. UpdateCrown only reacts to values above it.
        bestBlockValue = 5;
        isNewBestScore = false;

        // Old pips and blocks are destroyed first, so rebuilding over an existing board leaves no
        // duplicates.
        foreach (GameObject g in hps)
        {
            if (g != null)
            {
                Destroy(g);
            }
        }
        hps.Clear();
        for (int i = 0; i < powerMax; i++)
        {
            GameObject g = GameObject.Instantiate(hp, hpBar);
            g.GetComponent<RectTransform>().anchoredPosition = hpPoses[i];
            // The first and last pips get their own end sprites.
            if (i == 0)
            {
                Debug.Log("----------hponeSp");
                g.GetComponent<Image>().sprite = hponeSp;
            }
            if (i == powerMax - 1)
            {
                g.GetComponent<Image>().sprite = hplastSp;
            }

            hps.Add(g);
        }

        foreach (Block g in blocks)
        {
            if (g != null)
            {
                Destroy(g.gameObject);
            }
        }
        blocks.Clear();

        // With edited data, the exact values are used; otherwise GetNewBlockValue picks each
        // value. blocks[bidx] is indexed right after Add, which works because blocks are created
        // in index order.
        if (boarddata != null)
        {
            for (int y = 0; y < boardSize; y++)
            {
                for (int x = 0; x < boardSize; x++)
                {
                    GameObject b = GameObject.Instantiate(block, board);
                    int bidx = x + y * boardSize;
                    b.transform.localPosition = blockPoses[bidx];
                    blocks.Add(b.GetComponent<Block>());
                    blocks[bidx].Init(bidx, boarddata[bidx]);
                }
            }
        }
        else
        {
            for (int y = 0; y < boardSize; y++)
            {
                for (int x = 0; x < boardSize; x++)
                {
                    GameObject b = GameObject.Instantiate(block, board);
                    int bidx = x + y * boardSize;
                    b.transform.localPosition = blockPoses[bidx];
                    blocks.Add(b.GetComponent<Block>());

                    blocks[bidx].Init(bidx, GetNewBlockValue(bidx));
                }
            }
        }
        SetClickEnable(false);
    }

    /// <summary>
    /// Clears the per-attempt result and combo state and registers CompleteGame with config as its
    /// end callback. comboValCount becomes null, so AutoCheck skips goal flights until it is filled
    /// again.
    /// </summary>
    public void ResetLevelData()
    {
        IsCombo = false;
        winState = false;
        totalCombo = 0;
        comboValCount = null;
        finishGame = false;
        config.instance.init(CompleteGame);
    }

    /// <summary>
    /// SetTimerClickTrue runs this by name through Invoke, so renaming it breaks that call. Input
    /// stays off while the help UI is showing.
    /// </summary>
    void TimerCallCanClick()
    {
        Debug.Log("showHelpUI"+showHelpUI);
        if (showHelpUI)
        {
            return;
        }
        SetClickEnable(true);
        Debug.Log("testTimerCallCanClick");
    }

    /// <summary>
    /// Picks a random value from 1 to boardSize that differs from the block in the previous row,
    /// the left neighbour and the right neighbour. During ReNew the current block was just added,
    /// so idx + 1 &gt;= blocks.Count holds and the right value is 0, which excludes nothing.
    /// Example: boardSize 5 with 2 in the previous row and 4 on the left gives candidates 1, 3 and
    /// 5. If every candidate is excluded, the result is 0.
    /// </summary>
    private int GetNewBlockValue(int idx)
    {
        int v = 0;

        int col = idx % boardSize;
        int row = idx / boardSize;
        int upVal = row - 1 < 0 ? 0 : blocks[col + boardSize * (row - 1)].blockValue;
        int leftVal = col - 1 < 0 ? 0 : blocks[col - 1 + boardSize * row].blockValue;
        int rightVal = col + 1 >= boardSize || idx + 1 >= blocks.Count ? 0 : blocks[col + 1 + boardSize * row].blockValue;

        List<int> vs = new List<int>();
        for (int i = 0; i < boardSize; i++)
        {
            int t = i + 1;
            if (t != upVal && t != leftVal && t != rightVal)
            {
                vs.Add(t);
            }
        }
        if (vs.Count > 0)
            v = vs[UnityEngine.Random.Range(0, vs.Count)];

        return v;
    }

    /// <summary>
    /// Once a game end is recorded in finishGame, requests to enable are ignored; disabling always
    /// goes through.
    /// </summary>
    public void SetClickEnable(bool can = true)
    {
        if (can == true && finishGame)
        {
            return;
        }
        this.canClick = can;
        if (canClick == true)
        {
        }
    }

    /// <summary>
    /// Enables clicks 0.1 s later through TimerCallCanClick, which may still refuse while the help
    /// UI is up.
    /// </summary>
    public void SetTimerClickTrue()
    {
        Invoke("TimerCallCanClick", 0.1f);
    }

    /// <summary>
    /// Removes the last pip and returns true, or returns false when none are left; callers treat
    /// false as game over.
    /// </summary>
    bool SubHp()
    {
        bool b = false;
        if (hps.Count > 0)
        {
            Destroy(hps[hps.Count - 1]);
            hps.RemoveAt(hps.Count - 1);
            b = true;
        }
        return b;
    }

    /// <summary>
    /// Adds one pip at the next free position unless the bar is full, and the pip that fills the
    /// bar gets the end sprite. Example: powerMax 5 with 3 pips places the new one at hpPoses[3].
    /// </summary>
    void AddHp()
    {
        if (hps.Count >= powerMax)
        {
            return;
        }
        GameObject g = GameObject.Instantiate<GameObject>(hp, hpBar);
        hps.Add(g);
        g.GetComponent<RectTransform>().anchoredPosition = hpPoses[hps.Count - 1];
        if (hps.Count == powerMax)
        {
            g.GetComponent<Image>().sprite = hplastSp;
        }
    }

    /// <summary>
    /// True while a chain of merges, drops or goal flights is running. CompleteGame then only
    /// records the result, and AutoCheck replays it when the chain ends.
    /// </summary>
    bool IsCombo
    {
        get
        {
            return isCombo;
        }
        set
        {
            isCombo = value;
        }
    }

    /// <summary>
    /// 消除块
    /// </summary>
    /// <param name="bidx"></param>
    /// <param name="bval"></param>
    public void OnBlockHit(int bidx, int bval)
    {
        // Ignored while input is off or no pips remain.
        if (!canClick || hps.Count < 1)
        {
            return;
        }
        // Input stays off for the whole animation. The paths below turn it back on or leave that
        // to AutoCheck at the end of the chain.
        SetClickEnable(false);
        IsCombo = false;
        comboNum = 0;
        int n = boardSize * boardSize;
        bool[] chk = new bool[n];
        for (int i = 0; i < n; i++)
        {
            chk[i] = false;
        }
        List<Block> blks = new List<Block>();
        // The value searched for depends on the active mode: one above the tapped value normally,
        // one below with the Des prop and two above with the Inc2 prop. A normal tap on a 3
        // gathers every 4 linked to it through other 4s. Smash searches nothing, so it always
        // takes the small-group branch.
        if (PropController.instance.Common())
        {
            CleanBlock(bidx, bidx, bval + 1, chk, blks);

        }
        else if (PropController.instance.DesPropActive())
        {
            CleanBlock(bidx, bidx, bval - 1, chk, blks);
        }
        else if (PropController.instance.Inc2PropActive())
        {
            CleanBlock(bidx, bidx, bval + 2, chk, blks);
        }
        else if (PropController.instance.SmashPropActive())
        {
        }
        // Three or more blocks, counting the tapped one, make a merge. A merge costs no pip, and a
        // merge with the Des or Inc2 prop also spends the prop and adds a pip.
        if (blks.Count > 2)
        {
            // The menu and VIP buttons stay disabled until AutoCheck ends the chain.
            vipButton.GetComponent<Button>().interactable = false;
            menuBtn.GetComponent<Button>().interactable = false;
            blocks[bidx].RenderLayerUp();
            if (PropController.instance.DesPropActive())
            {
                if (blocks[bidx].blockValue > 1)
                {
                    blocks[bidx].BlockValDown();
                    PropController.instance.CsumDesProp();
                    AddHp();
                }
                else
                {
                    blocks[bidx].BlockValUp();
                    SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1f);
                }
            }
            else if (PropController.instance.Inc2PropActive())
            {
                // The Inc2 prop applies only when the tapped value is at most bestBlockValue - 2;
                // with a best of 7, that means 5 or lower.
                if (blocks[bidx].blockValue <= bestBlockValue - 2)
                {
                    blocks[bidx].BlockValUp2();
                    PropController.instance.CsumDesProp();
                    AddHp();
                }
                else
                {
                    blocks[bidx].BlockValUp();
                    SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1f);
                }
            }
            else
            {
                blocks[bidx].BlockValUp();
                SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1f);
            }
            // After a quick squash of the tapped block, every other group member is sent to it
            // with DoDel. numNeedToMove is set first so OnDoDelBlockEnd can tell when the last one
            // has arrived. Props stay locked until AutoCheck unlocks them.
            blocks[bidx].gameObject.transform.DOScale(new Vector3(0.5f, 0.5f, 1), 0.05f).OnComplete(() =>
            {
                blocks[bidx].gameObject.transform.DOScale(new Vector3(1, 1, 1), 0.1f);
                numNeedToMove = blks.Count - 1;
                foreach (Block blk in blks)
                {
                    if (bidx != blk.blockIdx)
                    {
                        PropController.instance.lockingProp();
                        blk.DoDel(bidx, OnDoDelBlockEnd);
                    }
                }
            });
        }
        else
        {
            // Groups of one or two change only the tapped block; outside the prop modes, such a
            // tap costs a pip.
            numNeedToMove = 0;
            // A Des tap on a value of 1 or less, or an Inc2 tap too close to the best value, is
            // refused without spending the prop or a pip, and input comes straight back.
            if (PropController.instance.DesPropActive())
            {
                if (blocks[bidx].blockValue <= 1)
                {
                    SetClickEnable(true);
                    SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1f);
                    return;
                }
            }
            if (PropController.instance.Inc2PropActive())
            {
                if (blocks[bidx].blockValue > bestBlockValue - 2)
                {
                    SetClickEnable(true);
                    SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1f);
                    return;
                }
            }
            // Smash clears the prop highlights, spends the prop and hands off to
            // PlaySmashParticle, which removes the block and runs TidyBoard on timers.
            if (PropController.instance.SmashPropActive())
            {
                CancelAnim();
                PropController.instance.CsumDesProp();
                PlaySmashParticle(bidx);
            }
            else
            {
                Debug.Log("idssubup:" + bidx + "value:" + blocks[bidx].blockValue);
                blocks[bidx].gameObject.transform.DOScale(new Vector3(0.7f, 0.7f, 1), 0.1f).OnComplete(() =>
                {
                    blocks[bidx].gameObject.transform.DOScale(new Vector3(1, 1, 1), 0.1f);
                    // The prop conditions are checked again after the squash. Each prop path
                    // re-enables input and runs the win check without touching the pips.
                    if (PropController.instance.DesPropActive() && blocks[bidx].blockValue > 1)
                    {
                        blocks[bidx].BlockValDown();
                        blocks[bidx].isCombo = false;
                        PropController.instance.CsumDesProp();
                        SetClickEnable(true);
                        config.instance.isWinState(blocks, boardSize, score, totalCombo, comboValCount, bestBlockValue);
                    }
                    else if (PropController.instance.Inc2PropActive() && blocks[bidx].blockValue <= bestBlockValue - 2)
                    {
                        blocks[bidx].BlockValUp2();
                        blocks[bidx].isCombo = false;
                        PropController.instance.CsumDesProp();
                        SetClickEnable(true);
                        config.instance.isWinState(blocks, boardSize, score, totalCombo, comboValCount, bestBlockValue);
                        UpdateCrown();
                    }
                    else
                    {
                        // A normal tap spends one pip before the block changes. If that was the
                        // last pip, the win check still runs once, then the level ends as a loss
                        // with the out-of-moves reason.
                        if (SubHp())
                        {
                            blocks[bidx].BlockValUp();
                            if (hps.Count >= 1)
                            {
                                blocks[bidx].isCombo = false;
                                SetClickEnable(true);
                                config.instance.isWinState(blocks, boardSize, score, totalCombo, comboValCount, bestBlockValue);
                                UpdateCrown();
                                Debug.Log("testOnBlockHitsssss");
                            }
                            else
                            {
                                Debug.Log("gameOver");
                                config.instance.isWinState(blocks, boardSize, score, totalCombo, comboValCount, bestBlockValue);
                                CompleteGame(false, LevelGameController.levelOutMove);
                            }
                            SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1f);
                        }
                        else
                        {
                            // No pip could be removed, so the level ends as lost at once.
                            Debug.Log("gameOvertoo");
                            CompleteGame(false, LevelGameController.levelOutMove);
                            SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1f);
                        }
                    }


                });

            }
        }
    }


    /// <summary>
    /// Stops input and the game, then goes straight to the end sequence.
    /// </summary>
    public void GameOver()
    {
        SetClickEnable(false);
        isGameing = false;
        SettleOver();
    }

    /// <summary>
    /// Plays the clearing sound on a loss, then runs DoGameOverEnd.
    /// </summary>
    public void SettleOver()
    {
        int maxVal = 0;
        foreach (Block b in blocks)
        {
            if (b.blockValue > maxVal)
            {
                maxVal = b.blockValue;
            }
        }
        if (!winState)
        {
            SoundController.instance.PlayOther(SoundController.Others.Clearing, 1f);
        }
        DoGameOverEnd();
    }

    /// <summary>
    /// Shows the result UI for this level. It zeroes the three booster slots in the level config,
    /// the same slots LoadLvlCond reads.
    /// </summary>
    void DoGameOverEnd()
    {
        if (!winState)
        {
            SoundController.instance.PlayOther(SoundController.Others.game_over, 1f);
        }
        LevelGameController.instance.ShowGameOverUI(winState,lvlConfig.levelNum);
        lvlConfig.curBooster[0] = 0;
        lvlConfig.curBooster[1] = 0;
        lvlConfig.curBooster[2] = 0;
    }

    /// <summary>
    /// Depth-first flood fill from bidx. The starting block is always taken, because lastidx ==
    /// bidx holds only on the first call. Any other block joins when it holds bval and touches a
    /// member to its left, right, below or above. The visited array stops revisits, and empty slots
    /// and value 0 stop the walk. Each member's movePath is its parent's path plus its own world
    /// position, tracing the fill route from the tapped block. Recursion can go boardSize *
    /// boardSize deep.
    /// </summary>
    void CleanBlock(int bidx, int lastidx, int bval, bool[] bs, List<Block> blks)
    {
        if (bs[bidx] || blocks[bidx] == null)
        {
            return;
        }

        if ((blocks[bidx].blockValue == bval || lastidx == bidx) && blocks[bidx].blockValue != 0)
        {
            blks.Add(blocks[bidx]);
            blocks[bidx].movePath.Clear();
            if (lastidx != bidx)
            {
                blocks[bidx].movePath.AddRange(blocks[lastidx].movePath);
            }
            blocks[bidx].movePath.Add(blocks[bidx].transform.position);
            bs[bidx] = true;
            int col = bidx % boardSize;
            int row = bidx / boardSize;
            if (col - 1 >= 0)
            {
                CleanBlock(col - 1 + row * boardSize, bidx, bval, bs, blks);
            }
            if (col + 1 < boardSize)
            {
                CleanBlock(col + 1 + row * boardSize, bidx, bval, bs, blks);
            }
            if (row - 1 >= 0)
            {
                CleanBlock(col + (row - 1) * boardSize, bidx, bval, bs, blks);
            }
            if (row + 1 < boardSize)
            {
                CleanBlock(col + (row + 1) * boardSize, bidx, bval, bs, blks);
            }
        }
    }
    /// <summary>
    /// Called once for each block that finishes its DoDel. The removed block scores its value times
    /// 10 (a 4 gives 40) before it is destroyed, and its null slot is left as a hole for TidyBoard.
    /// </summary>
    public void OnDoDelBlockEnd(int coreidx, int bidx)
    {
        --numNeedToMove;

        SetScore(score + blocks[bidx].blockValue * 10);

        Destroy(blocks[bidx].gameObject);

        blocks[bidx] = null;
        // When the last block has arrived, the core block gets BlockValUp and is marked isCombo
        // for goal collection in AutoCheck. It pulses to 1.5 and back, spawns the explosion effect
        // behind itself and calls TidyBoard.
        if (numNeedToMove < 1)
        {
            blocks[coreidx].BlockValUp();
            blocks[coreidx].RenderLayerUp();
            blocks[coreidx].isCombo = true;
            blocks[coreidx].transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.1f).OnComplete(
            () =>
            {
                blocks[coreidx].transform.DOScale(new Vector3(1, 1, 1), 0.05f).OnComplete(()=> {
                    GameObject anim = GameObject.Instantiate<GameObject>(animPfb, blocks[coreidx].transform);
                    anim.transform.SetAsFirstSibling();
                    anim.GetComponent<ComboAnim>().DoExplo(blocks[coreidx].blockColor);
                TidyBoard();               
                });
            }

            );

            // The sound is chosen from comboNum before the increment, so the first merge of a tap
            // passes 0.
            PlayClearBlkSnd(comboNum);

            comboNum++;
            totalCombo++;
            IsCombo = true;

            // For win condition types 2 and 6, the win check also runs after every merge, not just
            // at the end of the chain.
            if (lvlConfig.winConds[0].condi_type == 2 || lvlConfig.winConds[0].condi_type == 6)
            {
                config.instance.isWinState(blocks, boardSize, score, totalCombo, comboValCount, bestBlockValue);
            }
        }
    }


    /// <summary>
    /// Applies gravity column by column. Scanning up from row 0, each block above a hole moves to
    /// the lowest open slot, and its old slot joins the queue of holes. Holes left at the top are
    /// filled with new blocks from the column's spawn point. Every move and drop counts in
    /// numNeedToMove so OnTidyEnd can start AutoCheck after the last one. Example: holes at rows 1
    /// and 2 of five rows move rows 3 and 4 down and drop two new blocks into rows 3 and 4, a count
    /// of 4.
    /// </summary>
    void TidyBoard()
    {
        List<int> emptyIdxs = new List<int>();
        numNeedToMove = 0;
        for (int x = 0; x < boardSize; x++)
        {
            emptyIdxs.Clear();
            for (int y = 0; y < boardSize; y++)
            {
                int idx = x + y * boardSize;
                if (blocks[idx] == null)
                {
                    emptyIdxs.Add(idx);
                    continue;
                }
                else
                {
                    if (emptyIdxs.Count > 0)
                    {
                        blocks[idx].movePath.Clear();
                        blocks[idx].movePath.Add(board.TransformPoint(blockPoses[emptyIdxs[0]]));
                        blocks[idx].TidyMove(OnTidyEnd);
                        // The block is re-indexed to its new slot before the list entry moves, so
                        // blockIdx keeps matching its position in blocks.
                        blocks[idx].Init(emptyIdxs[0], null);
                        blocks[emptyIdxs[0]] = blocks[idx];
                        blocks[idx] = null;
                        emptyIdxs.RemoveAt(0);
                        emptyIdxs.Add(idx);
                        numNeedToMove++;
                    }
                }
            }

            for (int m = 0; m < emptyIdxs.Count; m++)
            {
                GameObject b = GameObject.Instantiate(block, board);
                int idx = emptyIdxs[m];
                b.transform.localPosition = blockSpawners[x];
                blocks[idx] = b.GetComponent<Block>();
                // Integer Random.Range excludes the upper bound, so new values run from 1 through
                // boardSize.
                blocks[idx].Init(idx, UnityEngine.Random.Range(1, boardSize + 1));

                blocks[idx].movePath.Clear();
                blocks[idx].movePath.Add(board.TransformPoint(blockPoses[emptyIdxs[m]]));
                blocks[idx].TidyMove(OnTidyEnd);
                numNeedToMove++;
            }
        }
    }

    /// <summary>
    /// Counts down the tidy moves; the last one to finish runs AutoCheck.
    /// </summary>
    public void OnTidyEnd(int coreidx, int bidx)
    {
        IsCombo = true;
        numNeedToMove--;
        if (numNeedToMove < 1)
        {
            AutoCheck();
        }
    }

    /// <summary>
    /// Runs after every tidy. It looks for any group of three or more equal values, and the first
    /// one found in index order merges into its starting block, earns a pip and continues the chain
    /// through OnDoDelBlockEnd and TidyBoard. Only when no group remains is input re-enabled and
    /// combo goal collection tried.
    /// </summary>
    public void AutoCheck()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            int n = boardSize * boardSize;
            bool[] chk = new bool[n];
            for (int k = 0; k < n; k++)
            {
                chk[k] = false;
            }
            List<Block> blks = new List<Block>();
            // The search value is the block's own value, unlike a tap, which searches above or
            // below it.
            int bidx = blocks[i].blockIdx;
            int bval = blocks[i].blockValue;
            CleanBlock(bidx, bidx, bval, chk, blks);
            if (blks.Count > 2)
            {
                blocks[bidx].RenderLayerUp();
                numNeedToMove = blks.Count - 1;
                foreach (Block blk in blks)
                {
                    if (bidx != blk.blockIdx)
                    {
                        blk.DoDel(bidx, OnDoDelBlockEnd);
                    }
                }
                AddHp();
                return;
            }
        }
        // This has no effect if a game end was recorded during the chain, because finishGame is
        // still set here.
        SetClickEnable(true);
        Block moveblock = null;

        Transform moveTar = null;
        // comboValCount maps block values to how many have been collected. With one key, the
        // target is a combo block of that value. With more keys, each pair is compared against
        // config's blkComboVals, and later iterations overwrite earlier ones. The result therefore
        // comes from the last pair: the lower key while its count is below its goal, otherwise the
        // next key.
        if (comboValCount != null)
        {
            if (comboValCount.Count != 0)
            {
                Debug.Log("comboValCount.Keys" + comboValCount.Keys.Count);
                if (comboValCount.Keys.Count <= 1)
                {
                    // Find returns the first block in index order that has the value and was
                    // marked isCombo by a merge, or null if none.
                    moveblock = blocks.Find(elem => { return elem.blockValue == comboValCount.Keys.ElementAt(0) && elem.isCombo; });
                    moveTar = config.instance.movePoi[0];
                }
                else
                {
                    for (int i = 0; i < comboValCount.Keys.Count - 1; i++)
                    {
                        if (comboValCount.Values.ElementAt(i) < config.instance.blkComboVals[i])
                        {
                            moveblock = blocks.Find(elem => { return elem.blockValue == comboValCount.Keys.ElementAt(i) && elem.isCombo; });
                            moveTar = config.instance.movePoi[i];
                        }
                        else
                        {
                            moveblock = blocks.Find(elem => { return elem.blockValue == comboValCount.Keys.ElementAt(i + 1) && elem.isCombo; });
                            moveTar = config.instance.movePoi[i + 1];
                        }
                    }

                }

            }
        }

        // The chosen block flies to its goal after a 1 s pause, taking 0.5 s and shrinking to
        // 0.47. Its count rises at once. On completion it is destroyed and TidyBoard refills the
        // hole, which leads back here through OnTidyEnd.
        if (moveblock != null)
        {
            SetClickEnable(false);
            moveblock.transform.SetAsLastSibling();
            // Indexing throws if the value is not a key, but the Find above only looks for values
            // taken from the keys.
            comboValCount[moveblock.blockValue]++;

            Sequence sq = DOTween.Sequence();
            SoundController.instance.PlayGifBox(SoundController.GifBox.box1, 1f);
            moveblock.StartShine();
            sq.Insert(1f, moveblock.transform.DOMove(moveTar.position, 0.5f));
            sq.Insert(1f, moveblock.transform.DOScale(0.47f, 0.5f));
            sq.OnComplete(() =>
            {
                Destroy(moveblock.gameObject);
                config.instance.isWinState(blocks, boardSize, score, totalCombo, comboValCount, bestBlockValue);
                blocks[moveblock.blockIdx] = null;
                TidyBoard();
            });
            return;
        }
        else
        {
            // The chain is over. IsCombo is cleared first so that a CompleteGame call from here on
            // acts at once instead of only recording.
            IsCombo = false;
            bool recorded = finishGame; // an end that CompleteGame recorded during the chain
            // Clearing finishGame lets the win check below report a fresh end. If it does, that
            // call finishes the game; otherwise the recorded result is replayed with the saved
            // winState and des.
            finishGame = false;
            UpdateCrown();
            Debug.Log("IsCombo:" + IsCombo);
            PropController.instance.UnlockProp();
            config.instance.isWinState(blocks, boardSize, score, totalCombo, comboValCount, bestBlockValue);
            if (recorded && !finishGame) CompleteGame(winState, des);
            vipButton.GetComponent<Button>().interactable = true;
            menuBtn.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Plays the hit clip for this merge index, wrapping around hitClips. On merge indexes 4, 9,
    /// 14, 19 and so on, it also plays a combo clip and shows a banner and particles. (idx - 4) / 5
    /// gives 0, 1, 2, 3, capped at the last combo clip, so idx 24 with four clips still uses 3.
    /// </summary>
    void PlayClearBlkSnd(int idx)
    {
        if (idx >= 4)
        {
            int clipidx = (idx - 4) / 5;
            if ((idx - 4) % 5 == 0)
            {
                if (clipidx > SoundController.instance.comboClips.Length-1)
                {
                    clipidx = SoundController.instance.comboClips.Length-1;
                }
                switch (clipidx)
                {
                    // Milestone counters; every clip index above 2 counts toward curCombo20.
                    case 0:
                        curCombo5++;
                        break;
                    case 1:
                        curCombo10++;
                        break;
                    case 2:
                        curCombo15++;
                        break;
                    default:
                        curCombo20++;
                        break;
                }
                SoundController.instance.PlayCombo(clipidx, 1f);
                comboAnim[clipidx].gameObject.SetActive(true);
                comboAnim[clipidx].gameObject.transform.localScale = new Vector3(0, 0, 1);
                // The banner pops in from scale 0 and fades after a 0.3 s hold. It is then hidden
                // with alpha restored so it can show again.
                comboAnim[clipidx].gameObject.transform.DOScale(new Vector3(1f, 1f, 1), 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    comboAnim[clipidx].DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(() =>
                    {
                        comboAnim[clipidx].gameObject.SetActive(false);
                        comboAnim[clipidx].color = new Color(comboAnim[clipidx].color.r, comboAnim[clipidx].color.g, comboAnim[clipidx].color.b, 1);
                    });

                });
                comboPS.Play();
            }
        }
        // Wraps the merge index; with 8 hit clips, merge 10 uses clip 2.
        idx %= SoundController.instance.hitClips.Length;
        SoundController.instance.PlayHit(idx, 1f);
    }
    /// <summary>
    /// Formats the score with a comma every three digits from the right, never before the first
    /// digit, so 1234567 becomes 1,234,567. The background is 80 units per digit plus 50, not
    /// counting commas, so 7 digits give 610.
    /// </summary>
    void SetScore(int s)
    {
        score = s;
        int scoreL = s.ToString().Length;
        StringBuilder sb = new StringBuilder(s.ToString());
        StringBuilder bc = new StringBuilder();
        for (int i = sb.Length - 1; i >= 0; i--)
        {
            bc.Insert(0, sb[i]);
            if ((sb.Length - 1 - i) % 3 == 2 && i != 0)
            {
                bc.Insert(0, ',');
            }
        }
        scoreText.text = bc.ToString();
        scoreBg.GetComponent<RectTransform>().sizeDelta = new Vector2(scoreL * 80 + 50, scoreBg.GetComponent<RectTransform>().sizeDelta.y);
    }

    public void PlayBtnUpSnd()
    {
        SoundController.instance.PlayOther(SoundController.Others.sndBtnUp, 1f);
    }

    public void OnHomeUI()
    {
        GameController.instance.showHomeUI();
    }

    /// <summary>
    /// End callback for wins and losses, also handed to config. It stops the timer and records the
    /// result and finishGame. During a chain (IsCombo) nothing else happens, and AutoCheck replays
    /// the result later. Otherwise input is cut, DelayOver is invoked by name after 0.5 s on a win
    /// or with no delay on a loss, and the booster slots are zeroed.
    /// </summary>
    void CompleteGame(bool isWin, string des)
    {
        this.des = des;
        config.instance.StopTime();
        winState = isWin;
        Debug.Log("IsCombo:" + IsCombo);
        finishGame = true;
        if (IsCombo) { }
        else
        {
            SetClickEnable(false);
            if (isWin)
            {
                Invoke("DelayOver", 0.5f);
            }
            else
            {
                Invoke("DelayOver", 0f);
            }
            lvlConfig.curBooster[0] = 0;
            lvlConfig.curBooster[1] = 0;
            lvlConfig.curBooster[2] = 0;
        }
    }
    /// <summary>
    /// Invoked by name from CompleteGame, so renaming it breaks the delayed result.
    /// </summary>
    void DelayOver()
    {
        LevelComplete(winState, des);
    }

    public Image bg;
    public bool GetCanClick()
    {
        return canClick;
    }

    /// <summary>
    /// Enters prop selection: it requests an ad, logs an event, enables input and highlights every
    /// block the mode can act on. Those are values above 1 for Dec1, values from 1 to
    /// bestBlockValue - 2 for Add2, and any non-empty value for Smash. The glow list is replaced,
    /// so CancelAnim only clears glows from the latest call.
    /// </summary>
    public void StartPropAnim(PropController.PropMode curmode)
    {
        pfbs = new List<GameObject>();
        UnityCallAndroid.instance.RequestAdmob();
        UnityCallAndroid.instance.AnalyticsEvent("interstitial", "level_prop", "ad_event");
        SetClickEnable(true);
        for (int i = 0; i < blocks.Count; i++)
        {
            if (curmode == PropController.PropMode.Dec1Mode && blocks[i].blockValue > 1)
            {
                MakeProps(i, blocks[i].Dec1Prop);
            }
            else if (curmode == PropController.PropMode.Add2Mode && blocks[i].blockValue > 0 && blocks[i].blockValue <= bestBlockValue - 2)
            {
                MakeProps(i, blocks[i].Add2Prop);
            }
            else if (curmode == PropController.PropMode.SmashMode && blocks[i].blockValue > 0)
            {
                MakeProps(i, blocks[i].SmashProp);
            }
        }
    }

    public GameObject animPfb;

    public GameObject propGlow;
    public GameObject glowPfbs;
    public Transform glowPfbsPrent;
    /// <summary>
    /// Puts a glow behind the block and starts an endless ±3 degree wobble, 0.1 s per side. A
    /// random start delay of up to 0.1 s keeps the blocks out of step. The sequence is stored on
    /// the block so CancelAnim can kill it, and the prop icon shows the given sprite.
    /// </summary>
    public void MakeProps(int blk, Sprite propSp)
    {
        GameObject glowPfb = GameObject.Instantiate(glowPfbs, this.transform);
        pfbs.Add(glowPfb);
        glowPfb.transform.position = blocks[blk].transform.position;
        glowPfb.transform.SetAsFirstSibling();
        glowPfb.GetComponent<Image>().DOFade(0.6f, 0.5f);
        float t = 0.1f;

        Sequence s = DOTween.Sequence();
        s.Insert(0, blocks[blk].transform.DORotate(new Vector3(0, 0, -3f), t, RotateMode.Fast));
        s.Insert(t, blocks[blk].transform.DORotate(new Vector3(0, 0, 3), t, RotateMode.Fast));
        blocks[blk].s = s;
        s.SetLoops(-1);
        UnityEngine.Random.Range(0f, 0.1f);
        s.SetDelay(UnityEngine.Random.Range(0f, 0.1f));
        s.Play();

        blocks[blk].prop.gameObject.SetActive(true);
        blocks[blk].prop.sprite = propSp;
    }
    /// <summary>
    /// Does nothing if no glows were made. Otherwise every block loses its icon and wobble and is
    /// set upright, then the glows are destroyed.
    /// </summary>
    public void CancelAnim()
    {
        if (pfbs == null || pfbs.Count == 0)
        {
            return;
        }
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].prop.gameObject.SetActive(false);
            blocks[i].s.Kill();
            blocks[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
            blocks[i].prop.gameObject.SetActive(false);
        }
        for (int i = 0; i < pfbs.Count; i++)
        {
            if (pfbs[i] != null)
            {
                Destroy(pfbs[i]);
            }
        }
    }

    public GameObject[] scale;
    /// <summary>
    /// Intro animation: the table grows from 0.5 and the three scale objects from 0.3, with an
    /// overshoot ease over 0.5 s. Scale targets are 1 for VIP subscribers and 0.75 for others. The
    /// level tip appears when the sequence completes, and the buttons are enabled right away.
    /// </summary>
    public void DoStartAnim()
    {
        tableBg.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        scale[0].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        scale[1].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        scale[2].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

        Sequence s = DOTween.Sequence();
        s.Insert(0f, tableBg.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
        float scaleChange;
        if(BgIAPController.instance.VipSub)
        {
            scaleChange = 1;
        }
        else
        {
            scaleChange = 0.75f;
        }
        s.Insert(0f, scale[0].transform.DOScale(scaleChange, 0.5f).SetEase(Ease.OutBack));
        s.Insert(0.0f, scale[1].transform.DOScale(scaleChange, 0.5f).SetEase(Ease.OutBack));
        s.Insert(0.0f, scale[2].transform.DOScale(scaleChange, 0.5f).SetEase(Ease.OutBack));
        s.Play();
        s.OnComplete(()=> {
            LoadTip();
        });
        vipButton.GetComponent<Button>().interactable = true;
        menuBtn.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Places the smash effect over the block at z 89, lowered by blockWidth / 6 / 100 (180 gives
    /// 0.3), and tints it with the block colour. Invoke cannot pass arguments, so the index goes
    /// into the bidx field. Three named timers follow: remove the block at 0.42 s, tidy the board
    /// at 0.72 s and destroy the effect at 1 s. The field must not change before DestroyBlock runs.
    /// </summary>
    public void PlaySmashParticle(int bidx)
    {
        sp = GameObject.Instantiate(smashP);

        Vector3 bp = board.transform.TransformPoint(blockPoses[bidx]);

        sp.transform.position = new Vector3(bp.x, bp.y - blockWidth/6/100, 89f);
        
        sp.transform.Find("suikuai").GetComponent<ParticleSystem>().startColor = blocks[bidx].blockColor;
        sp.GetComponent<ParticleSystem>().Play();
        this.bidx = bidx;
        Invoke("DestroyBlock", 0.42f);
        Invoke("DesBlkTidy",0.72f);
        Invoke("DestroySp",1f);
    }
    /// <summary>
    /// Target of the pending smash, read by DestroyBlock.
    /// </summary>
    int bidx;
    /// <summary>
    /// Leaves a null slot that TidyBoard, run through DesBlkTidy, refills.
    /// </summary>
    public void DestroyBlock()
    {
        Destroy(blocks[bidx].gameObject);
        blocks[bidx] = null;
        SoundController.instance.PlayProp(SoundController.Prop.smash, 1f);
    }
    private void DestroySp()
    {
        Destroy(this.sp);
    }
    public void DesBlkTidy()
    {
        TidyBoard();
    }
    /// <summary>
    /// Backing field for IsCombo.
    /// </summary>
    bool isCombo;

    /// <summary>
    /// Current smash effect; DestroySp destroys it.
    /// </summary>
    GameObject sp;

    /// <summary>
    /// if best blocvalue change
    /// update crown
    /// </summary>
    public void UpdateCrown()
    {
        // Only strictly larger values replace the best, so the scan keeps the first index holding
        // the new highest value. With best 5 and values 6 at index 3 and 8 at indexes 10 and 12,
        // best becomes 8 and maxidx 10. Nothing changes unless the best rises.
        int oldBestValue = bestBlockValue;
        int maxidx = 0;
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].blockValue > bestBlockValue)
            {
                bestBlockValue = blocks[i].blockValue;
                maxidx = i;
            }
        }
        if (bestBlockValue > oldBestValue)
        {
            for (int i = 0; i < blocks.Count; i++)
            {
                if (i == maxidx)
                {
                    // A crown shows only for values above 7, on that block alone. PropController
                    // gets the new best, and the fail check then runs with CompleteGame as its
                    // callback.
                    if (bestBlockValue > 7)
                    {
                        blocks[i].crownImg.gameObject.SetActive(true);
                        treBoxMax = PropController.instance.ShowMaxBlkBox(bestBlockValue);
                    }
                    else
                    {
                        blocks[i].crownImg.gameObject.SetActive(false);
                    }
                }
                else
                {
                    blocks[i].crownImg.gameObject.SetActive(false);
                }
            }

            config.instance.isFailGame(bestBlockValue, CompleteGame);
        }
    }

    /// <summary>
    /// Passes the current level number to FileController.NextLevel.
    /// </summary>
    public void LoadNextLevelConfig()
    {
        int next = lvlConfig.levelNum;
        FileController.instance.NextLevel(next);
    }

    /// <summary>
    /// Registered with config in LoadLvlCond. It receives goal positions mapped to block indexes
    /// and marks a chain as running, so a game end is only recorded. It cuts input, copies the map
    /// into bixs, makes those blocks shine and starts their flight.
    /// </summary>
    public void ColRowReachCallback(Dictionary<Vector3, int> dicbixs,bool isWin)
    {
        IsCombo = true;
        this.SetClickEnable(false);
        bixs.Clear();
        for (int i = 0; i < dicbixs.Keys.Count; i++)
        {
            bixs.Add(dicbixs.Keys.ElementAt(i), dicbixs.Values.ElementAt(i));
            blocks[bixs.Values.ElementAt(i)].StartShine();
        }
        SoundController.instance.PlayGifBox(SoundController.GifBox.box1, 1f);
        StartMovePlay();
    }

    /// <summary>
    /// Goal position to block index for the blocks currently flying; ColRowReachCallback refills
    /// it.
    /// </summary>
    private Dictionary<Vector3, int> bixs;
    /// <summary>
    /// All listed blocks fly together after a 1 s pause, taking 0.5 s and shrinking to 0.47. On
    /// completion they are destroyed, their slots nulled and TidyBoard refills them, which resumes
    /// the chain through OnTidyEnd and AutoCheck.
    /// </summary>
    public void StartMovePlay()
    {
        Sequence sq = DOTween.Sequence();
        for (int i = 0; i < bixs.Keys.Count; i++)
        {
            // As the last sibling, the flying block draws above the others.
            blocks[bixs.Values.ElementAt(i)].transform.SetAsLastSibling();
            sq.Insert(1f, blocks[bixs.Values.ElementAt(i)].transform.DOMove(bixs.Keys.ElementAt(i), 0.5f));
            sq.Insert(1f, blocks[bixs.Values.ElementAt(i)].transform.DOScale(0.47f, 0.5f));
        }
        sq.OnComplete(() =>
        {
            for (int i = 0; i < bixs.Keys.Count; i++)
            {
                Destroy(blocks[bixs.Values.ElementAt(i)].gameObject);
                blocks[bixs.Values.ElementAt(i)] = null;
            }
            TidyBoard();
        });
        sq.Play();
    }

    public GameObject tipObj;
    public Transform tipParent;

    /// <summary>
    /// Shows the level description in a new tip under tipParent; called when the intro animation
    /// ends.
    /// </summary>
    public void LoadTip()
    {
        GameObject go = GameObject.Instantiate(tipObj, tipParent);
        go.transform.localScale = Vector3.one;
        go.GetComponent<Tip>().Init(lvlConfig.describe);
    }

    /// <summary>
    /// Shows the result in a new tip, reached from CompleteGame through DelayOver.
    /// </summary>
    public void LevelComplete(bool winState,string des)
    {
        GameObject go = GameObject.Instantiate(tipObj, tipParent);
        go.transform.localScale = Vector3.one;
        go.GetComponent<Tip>().LevelComplete(winState, des);
    }
    public GameObject mask;
    [HideInInspector]
    public bool showHelpUI ;

    public GameObject tableBg;

    /// <summary>
    /// Glows made by the latest StartPropAnim; CancelAnim destroys them.
    /// </summary>
    List<GameObject> pfbs;

    public Sprite hponeSp;
    public Sprite hplastSp;
    public Sprite[] hpbarSp;

    public GameObject vipButton;
    public GameObject menuBtn;

    int delBlkVal;
    LevelConfig lvlConfig;
    /// <summary>
    /// Edited starting values from the level asset, one per board index, or null for a random
    /// start.
    /// </summary>
    List<int> boarddata;
    /// <summary>
    /// Collected count per block value for combo goals. AutoCheck skips goal flights while it is
    /// null or empty, and ResetLevelData sets it to null.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, int> comboValCount;

    public GameObject smashP;

    /// <summary>
    /// Value returned by PropController.ShowMaxBlkBox for the latest crown; ReNew sets it back to
    /// -1.
    /// </summary>
    int treBoxMax = -1;
    /// <summary>
    /// Set by CompleteGame and blocks SetClickEnable(true); cleared by ResetLevelData and at the
    /// end of a chain in AutoCheck.
    /// </summary>
    public bool finishGame = false;
    /// <summary>
    /// Merges across the whole attempt, passed to every win check.
    /// </summary>
    int totalCombo = 0;

    /// <summary>
    /// Pip widths indexed by powerMax - 3.
    /// </summary>
    public int[] hpWidths;
}
