/*
 * Runs the tutorial step for a downgrade prop on a small grid of Block objects with preset values
 * from demoBlockVal. propHelpClick arms the prop: each block above 1 starts a looping wobble,
 * shows its prop child and gets a glow behind it. A click then calls BlockValDown on the clicked
 * block and collects connected neighbours one value lower. With three or more blocks in all,
 * CancelAnim stops the wobble and glows. Deletion, column refilling and chain checks then follow
 * the same counted-callback cycle through OnDoDelBlockEnd, TidyBoard, OnTidyEnd and AutoCheck,
 * with numNeedToMove tracking pending animations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using System;

public class HitUpProp : MonoBehaviour
{
    /// <summary>
    /// The default 2 by 2 board has four cells, and a merge needs three of them.
    /// </summary>
    public int boardHNum = 2;
    public int boardVNum = 2;
    public Transform board;
    public GameObject block;

    public List<int> demoBlockVal;
    /// <summary>
    /// Front-consumed copy of demoBlockVal, rebuilt by ReNew, so a replay deals the same values.
    /// </summary>
    List<int> demoBlockValCache;

    float boardWidth, boardHeight, blockWidth, blockSpace;

    List<Vector3> blockPoses;
    List<Vector3> blockSpawners;

    List<Block> blocks;
    public float audioVolume = 0.5f;

    bool canClick;
    /// <summary>
    /// Pending delete and tidy animations; callbacks decrement it and act only when it reaches
    /// zero.
    /// </summary>
    int numNeedToMove;
    int comboNum;
    int comboGameOver;
    public GameObject finger;
    /// <summary>
    /// finger hints the normal click, and fingerProp hints a click while the prop is armed.
    /// </summary>
    public GameObject fingerProp;
    public static HitUpProp instance;
    /// <summary>
    /// The button image shows propSp until the prop is used, then propNoSp.
    /// </summary>
    public Image propHelpImg;
    public Sprite propNoSp;
    public Sprite propSp;
    public GameObject glowPfbs;
    /// <summary>
    /// Glow objects from propHelpClick, destroyed by CancelAnim.
    /// </summary>
    List<GameObject> pfbs;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        canClick = false;
        blockPoses = new List<Vector3>();
        blockSpawners = new List<Vector3>();
        blocks = new List<Block>();
        numNeedToMove = 0;
        demoBlockValCache = new List<int>();
        Debug.Log("renew demoBlockValCache");
        Init();
    }

    private void Start()
    {
        ReNew();
    }

    private void Update()
    {
      
    }
    void Init()
    {
        blockPoses.Clear();
        blockSpawners.Clear();

        RectTransform boardRect = board.GetComponent<RectTransform>();
        RectTransform blockRect = block.GetComponent<RectTransform>();
        boardWidth = boardRect.rect.size.x;
        boardHeight = boardRect.rect.size.y;
        blockWidth = blockRect.rect.size.x;
        // For a 300-wide board of 2 columns with 100-wide blocks: (300 - 200) / 3 ≈ 33.3 per gap.
        blockSpace = (boardWidth - blockWidth * boardHNum) / (boardHNum + 1);

        for (int iy = 0; iy < boardVNum; iy++)
        {
            for (int ix = 0; ix < boardHNum; ix++)
            {
                blockPoses.Add(new Vector3(
                    blockSpace + blockWidth / 2.0f + (blockSpace + blockWidth) * ix - boardWidth / 2.0f,
                    blockSpace + blockWidth / 2.0f + (blockSpace + blockWidth) * iy - boardHeight / 2.0f,
                    0f));
            }
        }

        for (int i = 0; i < boardHNum; i++)
        {
            // One spawn point per column, one block width above the top row's first cell.
            blockSpawners.Add(new Vector3(blockPoses[i].x, blockPoses[boardHNum * (boardVNum - 1)].y + blockWidth, 0f));
        }
    }

   
    public void ReNew()
    {
        Debug.Log("renew hitupHelp");
        demoBlockValCache.Clear();
        for(int i = 0; i < demoBlockVal.Count; i++)
        {
            demoBlockValCache.Add(demoBlockVal[i]);
        }

        // Emptied cells are null and are skipped.
        foreach (Block blk in blocks)
        {
            if (blk != null)
            {
                UnityEngine.Object.Destroy(blk.gameObject);
            }
        }
        blocks.Clear();

        for (int iy = 0; iy < boardVNum; iy++)
        {
            for (int ix = 0; ix < boardHNum; ix++)
            {
                GameObject blk = UnityEngine.Object.Instantiate(block, board);
                // isHelp is set false here, where HitUpHelp sets it true.
                blk.tag = "BlockProp";
                blk.GetComponent<Block>().moveTime = 1f;
                blk.GetComponent<Button>().enabled = true;
                blk.GetComponent<Block>().isHelp = false;
                int idx = ix + iy * boardHNum;
                blk.transform.localPosition = blockPoses[idx];

                blocks.Add(blk.GetComponent<Block>());
                blocks[idx].Init(idx, GetNewBlockValue());
            }
        }

        // Resetting the sprite makes the prop look unused again.
        propHelpImg.sprite = propSp;
        // Input opens 0.1 s later, with the normal finger shown.
        Invoke("TimerCallCanClick", 0.1f);
    }

    void TimerCallCanClick()
    {
        finger.SetActive(true);
        canClick = true;
    }

    /// <summary>
    /// Arms the prop: swaps in the used-prop icon, moves the hint to fingerProp and marks every
    /// block above 1 as a target.
    /// </summary>
    public void propHelpClick()
    {
        // A new list each call, replacing any earlier one.
        pfbs = new List<GameObject>();
        propHelpImg.sprite = propNoSp;
        finger.gameObject.SetActive(false);
        fingerProp.gameObject.SetActive(true);
        canClick = true;

        for (int i = 0; i < blocks.Count; i++)
        {
            // Blocks at 1 or below get no wobble and no glow.
            if (blocks[i].blockValue > 1)
            {
                float animSpd = 0.1f;

                Sequence action = DOTween.Sequence();
                // Rotates to -3 degrees over 0.1 s, then to +3 over the next 0.1 s.
                action.Insert(0f, blocks[i].transform.DORotate(new Vector3(0, 0, -3), animSpd));
                action.Insert(animSpd, blocks[i].transform.DORotate(new Vector3(0, 0, 3), animSpd));
                // Stored on the block so CancelAnim can kill it.
                blocks[i].s = action;
                // -1 repeats the sway without end.
                action.SetLoops(-1);
                // A random start delay of up to 0.1 s keeps the blocks from swaying in step.
                action.SetDelay(UnityEngine.Random.Range(0f, 1.0f * animSpd));
                action.Play();
                //浮现红色光
                blocks[i].prop.gameObject.SetActive(true);
                
                // Parented to this object and placed at the block's world position;
                // SetAsFirstSibling draws it before its siblings.
                GameObject go = GameObject.Instantiate(glowPfbs,transform);
                pfbs.Add(go);
                go.transform.position = blocks[i].transform.position;
                go.transform.SetAsFirstSibling();
                // Fades the glow image's alpha to 0.6 over 0.5 s.
                go.GetComponent<Image>().DOFade(0.6f,0.5f);
            }
        }
    }
    int GetNewBlockValue()
    {
        int newval = 0;
        if (demoBlockValCache.Count > 0)
        {
            newval = demoBlockValCache[0];
            demoBlockValCache.RemoveAt(0);
        }

        return newval;
    }

    /// <summary>
    /// Input is closed at once and both hints hidden; a failed click reopens it.
    /// </summary>
    public void OnBlockHit(int bidx, int bval)
    {
        Debug.Log("OnBlockHit");
        if (!canClick) return;

        canClick = false;
        finger.SetActive(false);
        fingerProp.SetActive(false);
        comboNum = 0;
        SoundController.instance.PlayOther(SoundController.Others.hitfirst, 1);


        int len = boardHNum * boardVNum;
        bool[] mark = new bool[len];
        for (int i = 0; i < len; ++i)
        {
            mark[i] = false;
        }

        List<Block> blks = new List<Block>();
        // Neighbours must be one below the clicked value: clicking a 4 beside two connected 3s
        // collects three blocks. The clicked cell joins regardless of its value.
        CleanBlock(bidx, bidx, bval - 1, mark, blks);

        if (blks.Count > 2)
        {
            blocks[bidx].RenderLayerUp();
            // Lowered here; OnDoDelBlockEnd raises it once when the merge ends.
            blocks[bidx].BlockValDown();
            // The wobble and glows are cleared only after a valid merge, so a failed click leaves
            // the prop armed.
            CancelAnim();
            numNeedToMove = blks.Count - 1;
            foreach (Block value in blks)
            {
                if (bidx != value.blockIdx)
                {
                    value.DoDel(bidx, OnDoDelBlockEnd);
                    HelpController.instance.canOprate = false;
                }
            }           
        }
        else
        {
            canClick = true;
            // The prop hint returns, since the prop is still in use.
            fingerProp.SetActive(true);
        }
    }

    /// <summary>
    /// Same search as HitUpHelp: visited cells are marked in bs, neighbour values must equal bval
    /// except at the start cell, and each movePath extends its predecessor's path.
    /// </summary>
    void CleanBlock(int bidx, int lastidx, int bval, bool[] bs, List<Block> blks)
    {
        if (bs[bidx] == true) return;
        if (blocks[bidx] == null) return;
        if (blocks[bidx].blockValue != bval && lastidx != bidx) return;

        blks.Add(blocks[bidx]);

        blocks[bidx].movePath.Clear();
        if (lastidx != bidx) blocks[bidx].movePath.AddRange(blocks[lastidx].movePath);
        // Each path ends at this block's own world position.
        blocks[bidx].movePath.Add(blocks[bidx].transform.position);

        bs[bidx] = true;

        int idxH, idxV;
        idxH = bidx % boardHNum;
        idxV = bidx / boardHNum;
        if (idxH - 1 >= 0)
        {
            CleanBlock(idxH - 1 + idxV * boardHNum, bidx, bval, bs, blks);
        }
        if (idxH + 1 < boardHNum)
        {
            CleanBlock(idxH + 1 + idxV * boardHNum, bidx, bval, bs, blks);
        }
        if (idxV - 1 >= 0)
        {
            CleanBlock((idxH) + (idxV - 1) * boardHNum, bidx, bval, bs, blks);
        }
        if (idxV + 1 < boardVNum)
        {
            CleanBlock((idxH) + (idxV + 1) * boardHNum, bidx, bval, bs, blks);
        }
    }

    /// <summary>
    /// Each arriving block is destroyed and its cell cleared; the last arrival raises the core
    /// block and starts the refill.
    /// </summary>
    public void OnDoDelBlockEnd(int coreidx, int bidx)
    {
        numNeedToMove--;

        UnityEngine.Object.Destroy(blocks[bidx].gameObject);
        blocks[bidx] = null;

        if (numNeedToMove >= 1) return;

        blocks[coreidx].BlockValUp();
        blocks[coreidx].RenderLayerDown();
        comboNum++;
        TidyBoard();
    }

    /// <summary>
    /// Pulls blocks down into the lowest empty cells of each column, then fills the freed top cells
    /// from the spawner with queued values, counting every move.
    /// </summary>
    void TidyBoard()
    {
        List<int> spaceIdx = new List<int>();
        numNeedToMove = 0;

        for (int idxH = 0; idxH < boardHNum; idxH++)
        {
            spaceIdx.Clear();
            for (int idxV = 0; idxV < boardVNum; idxV++)
            {
                int bidx = idxH + idxV * boardHNum;
                if (blocks[bidx] == null) spaceIdx.Add(bidx);
                else
                {
                    if (spaceIdx.Count > 0)
                    {
                        blocks[bidx].movePath.Clear();
                        blocks[bidx].movePath.Add(board.TransformPoint(blockPoses[spaceIdx[0]]));
                        blocks[bidx].TidyMove(OnTidyEnd);
                        // The moving block takes its new index before its old slot is cleared.
                        blocks[bidx].Init(spaceIdx[0]);

                        blocks[spaceIdx[0]] = blocks[bidx];
                        blocks[bidx] = null;

                        spaceIdx.RemoveAt(0);
                        // The vacated cell is queued, so emptiness moves up the column.
                        spaceIdx.Add(bidx);

                        numNeedToMove++;
                    }
                }
            }

            for (int i = 0; i < spaceIdx.Count; i++)
            {
                GameObject blk = UnityEngine.Object.Instantiate(block, board);
                int idx = spaceIdx[i];
                // New blocks start above the column and slide into place.
                blk.transform.localPosition = blockSpawners[idxH];
                blk.GetComponent<Block>().moveTime = 1f;
                blocks[idx] = blk.GetComponent<Block>();
                blocks[idx].Init(idx, GetNewBlockValue());
                blocks[idx].movePath.Clear();
                blocks[idx].movePath.Add(board.TransformPoint(blockPoses[spaceIdx[i]]));
                blocks[idx].TidyMove(OnTidyEnd);

                numNeedToMove++;
            }
        }
    }
    /// <summary>
    /// When the last move ends, checks for chains; the operation lock opens only if none started.
    /// </summary>
    public void OnTidyEnd(int coreidx, int bidx)
    {
        numNeedToMove--;
        if (numNeedToMove >= 1) return;
        AutoCheck();
        if (numNeedToMove < 1) HelpController.instance.canOprate = true;
    }

    /// <summary>
    /// Looks for any group of three or more equal values, in index order; the first one found
    /// merges toward its cell and the method returns until that chain settles.
    /// </summary>
    void AutoCheck()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            int len = boardHNum * boardVNum;
            bool[] mark = new bool[len];
            for (int j = 0; j < len; ++j)
            {
                mark[j] = false;
            }

            List<Block> blks = new List<Block>();
            int ix = blocks[i].blockIdx;
            int iv = blocks[i].blockValue;
            CleanBlock(ix, ix, iv, mark, blks);

            if (blks.Count > 2)
            {
                blocks[ix].RenderLayerUp();
                numNeedToMove = blks.Count - 1;
                foreach (Block value in blks)
                {
                    if (ix != value.blockIdx)
                    {
                        value.DoDel(ix, OnDoDelBlockEnd);
                    }
                }
                return;
            }
        }
        Debug.Log("demoBlockValCache.Count:" + demoBlockValCache.Count);
        // The demo ends when no preset values are left; otherwise the normal finger hint comes
        // back, not fingerProp.
        if (demoBlockValCache.Count == 0)
        {
            //helpend

            canClick = false;

        }
        else
        {
            canClick = true;
            finger.SetActive(true);
        }


    }



    void PlayClearBlkSnd(int idx)
    {
        SoundController.instance.PlayCombo(idx,1f);

    }

    /// <summary>
    /// Stops the prop effect: for each block above 1, hides its prop child, kills its wobble and
    /// resets its rotation, then removes the glows.
    /// </summary>
    public void CancelAnim()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].blockValue > 1)
            {
                blocks[i].prop.gameObject.SetActive(false);
                blocks[i].s.Kill();
                // A killed tween stays wherever it stopped, so the block is turned back to zero.
                blocks[i].transform.localRotation = Quaternion.Euler(0,0,0);
                blocks[i].prop.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < pfbs.Count; i++)
        {
            // Glows already destroyed are skipped.
            if (pfbs[i] != null)
            {
                Destroy(pfbs[i]);

            }
           
        }


    }
}
