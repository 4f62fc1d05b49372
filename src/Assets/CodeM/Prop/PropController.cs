/*
 * Manages three consumable props and the treasure-box reward flow for the board. Clicking a prop
 * button toggles curPMode between Common and that prop's mode, and UpdatePropState redraws the
 * buttons from the mode and the counts. Board code asks the *Active methods whether a prop applies
 * and calls CsumDesProp once it is spent. ShowTreBox sets the draw count, BoxOpen rolls that many
 * rewards into tempval, and collectProp later adds them to the counts and score, so collectProp
 * must follow BoxOpen. Board calls go to HitUp when it exists, otherwise to LevelHitUp.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class PropController : MonoBehaviour {
    /// <summary>
    /// Box tier: MakeTreBox scales score rewards by 1.0 for LowTreBox, 1.1, 1.2, and 1.3 for
    /// MegaTreBox.
    /// </summary>
    public enum TreBox
    {
        LowTreBox,
        HighTreBox,
        SuperTreBox,
        MegaTreBox
    }
    /// <summary>
    /// Per-draw weights in reward order: score, minus-one prop, double prop, smash prop. Each array
    /// sums to 1, so MakeTreBox's cumulative ranges cover the whole roll; BoxOpen draws with
    /// randomNew.
    /// </summary>
    public float[] randomLow = { 0.70f,0.15f,0.1f,0.05f };
    public float[] randomHigh = { 0.50f, 0.25f, 0.1f, 0.15f };
    public float[] randomSuper = { 0.40f, 0.30f, 0.15f, 0.15f };
    public float[] randomMega = { 0.25f, 0.35f, 0.20f, 0.20f };
    public float[] randomNew = { 0.3f, 0.3f, 0.3f, 0.1f};
    public int desPropVal;//减号道具数量
    public int Add2PropVal;//两倍道具数量
    public int SmashPropVal;//粉碎道具数量
    public enum PropMode{//当前模式状态
        Common=0,
        Dec1Mode,
        Add2Mode,
        SmashMode
    }

    public PropMode curPMode;//当前模式
    public GameObject desPropParent;
    public GameObject Add2PropParent;
    public GameObject SmashPropParent;
    public static PropController instance;
    public Text smashTxt;
    public Text add2Txt;
    public Text dec1Txt;
    public GameObject dec1Bg;
    public GameObject add2Bg;
    public GameObject smashBG;
    public GameObject celDec1Bg;
    public GameObject celAdd2Bg;
    public GameObject celSmashBg;
    public GameObject TreBoxDlg;
    public GameObject TreCollectDlg;
    public Sprite[] gifBox;
    public Sprite[] gifBoxZero;
    /// <summary>
    /// propValNum and gifBoxImg are indexed 0 for minus-one, 1 for double and 2 for smash, matching
    /// gifBox and gifBoxZero.
    /// </summary>
    public Image[] propValNum;
    public Image[] gifBoxImg;
    private Color32 zeroColor;
    private Color32 commonColor;
    public Image largestAnim;
    public Text cancelTv1;
    public Text cancelTv2;
    public Text cancelTv3;


    public TreBox curTreBox;
    /// <summary>
    /// Number of reward draws BoxOpen makes; only ShowTreBox with index 4 sets it, otherwise it
    /// keeps its previous value.
    /// </summary>
    private int random;
    /// <summary>
    /// Tally from the last BoxOpen: [0] minus-one props, [1] double props, [2] smash props, [3]
    /// bonus score.
    /// </summary>
    private int[] tempval;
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
        curPMode = PropMode.Common;
        updateProp();
    }
    private void OnEnable()
    {
        // Runs on every enable, restarting the looping background sound at half volume and
        // refilling the cancel labels.
        SoundController.instance.PlayLoopingBg(SoundController.Others.Bg,0.5f);
        LoadText();
    }
    private void LoadText()
    {
        // All three cancel labels use the same text entry.
        cancelTv1.text = TextManager.instance.GetTxt("99018");
        cancelTv2.text = TextManager.instance.GetTxt("99018");
        cancelTv3.text = TextManager.instance.GetTxt("99018");
    }
    public void UpdatePropState()
    {
        zeroColor = new Color32(160, 160, 160, 255);
        commonColor = new Color32(140, 200, 250, 255); 
        // Only the prop whose mode is selected swaps its normal background for the cancel
        // background.
        switch(curPMode)
        {
            case PropMode.Common:
                dec1Bg.SetActive(true);
                add2Bg.SetActive(true);
                smashBG.SetActive(true);
                celDec1Bg.SetActive(false);
                celAdd2Bg.SetActive(false);
                celSmashBg.SetActive(false);
                break;
            case PropMode.Dec1Mode:
                dec1Bg.SetActive(false);
                add2Bg.SetActive(true);
                smashBG.SetActive(true);
                celDec1Bg.SetActive(true);
                celAdd2Bg.SetActive(false);
                celSmashBg.SetActive(false);
                break;
            case PropMode.Add2Mode:
                dec1Bg.SetActive(true);
                add2Bg.SetActive(false);
                smashBG.SetActive(true);
                celDec1Bg.SetActive(false);
                celAdd2Bg.SetActive(true);
                celSmashBg.SetActive(false);
                break;
            case PropMode.SmashMode:
                dec1Bg.SetActive(true);
                add2Bg.SetActive(true);
                smashBG.SetActive(false);
                celDec1Bg.SetActive(false);
                celAdd2Bg.SetActive(false);
                celSmashBg.SetActive(true);
                break;
        }
        // Runs after the mode switch so an empty prop always ends disabled with its normal
        // background and empty sprite, even while its mode is selected.
        if (desPropVal == 0)
        {
            desPropParent.GetComponent<Button>().interactable = false;
            //禁用道具，选择对应的箱子
            dec1Bg.SetActive(true);
            celDec1Bg.SetActive(false);
            gifBoxImg[0].sprite = gifBoxZero[0];
            propValNum[0].color = zeroColor;
        }
        else
        {
            desPropParent.GetComponent<Button>().interactable = true; 
            gifBoxImg[0].sprite = gifBox[0];
            propValNum[0].color = commonColor;

        }
        if (Add2PropVal == 0)
        {
            Add2PropParent.GetComponent<Button>().interactable = false;
            add2Bg.SetActive(true);
            celAdd2Bg.SetActive(false);
            gifBoxImg[1].sprite = gifBoxZero[1];
            propValNum[1].color = zeroColor;
        }
        else
        {
            Add2PropParent.GetComponent<Button>().interactable = true;
            gifBoxImg[1].sprite = gifBox[1];
            propValNum[1].color = commonColor;
        }
        if (SmashPropVal == 0)
        {
            SmashPropParent.GetComponent<Button>().interactable = false;
            smashBG.SetActive(true);
            celSmashBg.SetActive(false);
            gifBoxImg[2].sprite = gifBoxZero[2];
            propValNum[2].color = zeroColor;
        }
        else
        {
            SmashPropParent.GetComponent<Button>().interactable = true;
            gifBoxImg[2].sprite = gifBox[2];
            propValNum[2].color = commonColor;
        }


    }
    // Update is called once per frame
    void Update () {

    }

    void UpdateUI()
    {
    }
    /// <summary>
    /// 重置道具
    /// </summary>
    public void ResetProp()
    {
        // Only endless mode refills the counts: 2 each with a VIP subscription, 1 otherwise. Other
        // modes keep their counts and only refresh the display.
        if(FileController.instance.gameMode == FileController.GameMode.EndlessMode)
        {
            if (BgIAPController.instance.VipSub)
            {
                desPropVal = 2;
                Add2PropVal = 2;
                SmashPropVal = 2;
            }  else 
            {
                desPropVal = 1;
                Add2PropVal = 1;
                SmashPropVal = 1;
            }

        }
        updateProp();

    }
    /// <summary>
    /// 对应道具被激活状态检查,和被选中道具被使用状态检查
    /// </summary>
    /// <returns></returns>
    public bool DesPropActive()
    {
        // True only when the minus-one mode is selected and at least one of that prop remains;
        // Inc2PropActive and SmashPropActive apply the same rule to their props.
        bool ret = false;
        if(curPMode == PropMode.Dec1Mode)
        {
            if(desPropVal>0)
            {
                ret = true;
            }
        }
        return ret;
    }
    public bool Inc2PropActive()
    {
        bool ret = false;
        if (curPMode == PropMode.Add2Mode)
        {
            if (Add2PropVal > 0)
            {
                ret = true;
            }
        }
        return ret;
    }
    public bool SmashPropActive()
    {
        bool ret = false;
        if (curPMode == PropMode.SmashMode)
        {
            if (SmashPropVal > 0)
            {
                ret = true;
            }
        }
        return ret;
    }
    public bool Common()
    {
        return curPMode == PropMode.Common;
    }
    public void  CsumDesProp()
    {
        Debug.Log("CsumDesProp=====================");
        // Spends one of the selected prop; smash plays no sound here. In Common mode no count
        // changes, but the mode, display and board animation are still reset.
        if (curPMode == PropMode.Dec1Mode) {
            desPropVal--;
            SoundController.instance.PlayProp(SoundController.Prop.dec1, 1f);
        }
        else if (curPMode == PropMode.Add2Mode) {
            Add2PropVal--;
            SoundController.instance.PlayProp(SoundController.Prop.add2, 1f);
        }
        else if (curPMode == PropMode.SmashMode)
        {
            SmashPropVal--;
        }
        curPMode = PropMode.Common;
        updateProp();
        CancelAnim();
    }
    public void  lockingProp()
    {
        //禁用道具，选择对应的箱子
        desPropParent.GetComponent<Button>().interactable = false;
        Add2PropParent.GetComponent<Button>().interactable = false;
        SmashPropParent.GetComponent<Button>().interactable = false;
        // Only icons are swapped and counts are untouched, so UnlockProp can restore the real
        // state through updateProp; gifBoxImg and gifBoxZero must be at least as long as gifBox.
        for (int i = 0; i < gifBox.Length; i++){
            gifBoxImg[i].sprite = gifBoxZero[i];
        }
    }
    public void UnlockProp()
    {
        updateProp();
    }
    public void updateProp()
    {
        // Counts are written as text before UpdatePropState recolors and enables the controls from
        // the same counts.
        smashTxt.text =SmashPropVal + "";
        add2Txt.text =Add2PropVal + "";
        dec1Txt.text =desPropVal + "";
        UpdatePropState();
    }

    public void PropClick()
    {
        // Toggles between Common and minus-one mode; while another prop's mode is active the click
        // only redraws the state. PropSmashClick and PropAdd2Click follow the same pattern.
        if(curPMode == PropMode.Common)
        {
            curPMode = PropMode.Dec1Mode;
            StartAnim();
            SoundController.instance.PlayOther(SoundController.Others.Ok,1f);
        }
        else if(curPMode == PropMode.Dec1Mode)
        {
            curPMode = PropMode.Common;
            CancelAnim();
            SoundController.instance.PlayOther(SoundController.Others.Cancel,1f);
        }
        UpdatePropState();
    }
    public void PropSmashClick()
    {
        if(curPMode == PropMode.Common)
        {
            curPMode = PropMode.SmashMode;
            StartAnim();
            SoundController.instance.PlayOther(SoundController.Others.Ok,1f);
        }
        else if(curPMode ==PropMode.SmashMode)
        {
            curPMode = PropMode.Common;
            CancelAnim();
            SoundController.instance.PlayOther(SoundController.Others.Cancel,1f);
        }
        UpdatePropState();
    }
    public void PropAdd2Click()
    {
        if (curPMode == PropMode.Common)
        {
            curPMode = PropMode.Add2Mode;
            StartAnim();
            SoundController.instance.PlayOther(SoundController.Others.Ok,1f);
        }
        else if(curPMode ==PropMode.Add2Mode)
        {
            curPMode = PropMode.Common;
            CancelAnim();
            SoundController.instance.PlayOther(SoundController.Others.Cancel,1f);
        }
        UpdatePropState();
    }

    /// <summary>
    /// 展示箱子
    /// </summary>
    /// <param name="index"></param>
    public void ShowTreBox(int index)
    {
        // Any non-negative index shows the dialog and disables board clicks, but only index 4 sets
        // the draw count and the box contents.
        if (index < 0)
            return;
        switch (index)
        {
            case 4:
                // The integer Random.Range excludes its upper bound, so this box gives 2 or 3
                // draws.
                random = Random.Range(2, 4);
                TreBoxDlg.GetComponent<TreBoxctol>().InitBox(random);
                SoundController.instance.PlayGifBox(SoundController.GifBox.box2, 1f);
                break;
        }
        TreBoxDlg.SetActive(true);
        HitUp.instance.SetClickEnable(false);
    }
    public void WatchPropView()
    {
        // VIP subscribers open the box at once; others get it only after the rewarded video
        // reports completion.
        if (BgIAPController.instance.VipSub) {
            BoxOpen();
        }
        else {
            // Removing the handler before adding it keeps at most one subscription, so repeated
            // taps do not stack handlers.
            UnityCallAndroid.instance.rewardHandler -= GetPropReward;
            UnityCallAndroid.instance.rewardHandler += GetPropReward;
            UnityCallAndroid.instance.RewardVideoShow();
            UnityCallAndroid.instance.AnalyticsEvent("reward", "classic_openbox", "ad_event");
        }
    }
    public void GetPropReward(object s, System.EventArgs e) {
        BoxOpen();
        // Unsubscribes after one reward, so later rewarded videos do not open this box.
        UnityCallAndroid.instance.rewardHandler -= GetPropReward;
    }
    void OnDestroy()
    {
        UnityCallAndroid.instance.rewardHandler -= GetPropReward;
    }
    public void BoxOpen()
    {

        TreCollectDlg.SetActive(true);
        // Each opening starts a fresh tally; collectProp reads this same array afterwards.
        tempval = new int[4];
        Debug.Log("random:" + random);
        // With random 3 and rolls of 0.1, 0.5 and 0.95 against randomNew, the tally becomes one
        // score reward, one minus-one prop and one smash prop.
        for (int i = 0; i < random; i++) {
            MakeTreBox(randomNew);
        }
      
        SoundController.instance.PlayGifBox(SoundController.GifBox.box4, 1f);
        TreBoxDlg.SetActive(false);
        TreCollectDlg.GetComponent<PropCollectBox>().collectProps(tempval);
    }
    public void collectProp()
    {
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1f);
        desPropVal += tempval[0];
        Add2PropVal += tempval[1];
        SmashPropVal += tempval[2];
        // Score is added, with its sound, only when at least one score reward was drawn.
        if (tempval[3] != 0) {
            HitUp.instance.AddScore(tempval[3]);
            SoundController.instance.PlayOther(SoundController.Others.Awardmarks, 1f);
        }
        // Shrinks the dialog background over 0.3 s before hiding it and refreshing the counts;
        // board clicks return 0.1 s later through TimerCallCanClick.
        TreCollectDlg.transform.Find("bg").transform.DOScale(Vector3.zero,0.3f).OnComplete( ()=>
        {
            
            TreCollectDlg.SetActive(false);
            updateProp();
           
            Invoke("TimerCallCanClick",0.1f);
        });

       
    }
    /// <summary>
    /// Shared ending of collectProp and BoxClose: re-enables board clicks and calls
    /// GifBoxEnergy.ShowTreBoxIcon.
    /// </summary>
    void TimerCallCanClick()
    {
        HitUp.instance.SetClickEnable(true);
        GifBoxEnergy.instance.ShowTreBoxIcon();
    }

    public void BoxClose()
    {
        TreBoxDlg.SetActive(false);
        SoundController.instance.PlayOther(SoundController.Others.Cancel, 1f);
        Invoke("TimerCallCanClick", 0.1f);
    }
    public void MakeTreBox(float[] randomArr)
    {
        float random2 = Random.Range(0.0f, 1.0f);
        Debug.Log("random:" + random2);
        // Cumulative ranges: up to w0 gives score, up to w0+w1 a minus-one prop, below w0+w1+w2 a
        // double prop, and the rest a smash prop.
        if (random2 > 0.0f && random2 <=  randomArr[0])
        {
            // 2–4% of the current score, capped at 3500 before the tier factor, so at most 4550.
            // For example, score 50000 with factor 0.03 gives 1500, and MegaTreBox makes it 1950.
            float tempMark = HitUp.instance.score * Random.Range(0.02f,0.04f);
            if(tempMark>3500f)
            {
                tempMark = 3500f;
            }
            float ratiomi = 1f;
            switch (curTreBox)
            {
                case TreBox.LowTreBox:
                    ratiomi = 1f;
                    break;
                case TreBox.HighTreBox:
                    ratiomi = 1.1f;
                    break;
                case TreBox.SuperTreBox:
                    ratiomi = 1.2f;
                    break;
                case TreBox.MegaTreBox:
                    ratiomi = 1.3f;
                    break;
            }

            
            tempval[3] += Mathf.RoundToInt(tempMark*ratiomi);
        }
        else if (random2 > randomArr[0] && random2 <= randomArr[0]+randomArr[1])
        {
            tempval[0]++;
        }
        else if (random2 > randomArr[0]+ randomArr[1] && random2 < randomArr[0]+ randomArr[1]+randomArr[2])
        {
            tempval[1]++;
        }
        else
        {
            tempval[2]++;
        }
    }
    private void CancelAnim()
    {
        // Prefers HitUp and falls back to LevelHitUp; with neither present nothing happens.
        // StartAnim makes the same choice and passes along the newly selected mode.
        if(HitUp.instance!=null)
        {
            HitUp.instance .CancelAnim ();
        }else if(LevelHitUp.instance!=null)
        {
            LevelHitUp.instance.CancelAnim();
        }
    }
    private void StartAnim()
    {
        if (HitUp.instance != null)
        {
            HitUp.instance.StartPropAnim(curPMode );
        }
        else if (LevelHitUp.instance != null)
        {
            LevelHitUp.instance.StartPropAnim(curPMode );
        }
    }
    /// <summary>
    /// 展示空格盒子的动画
    /// </summary>
    public void LargestAnim()
    {
        // Board clicks stay off for the whole animation: a 0.3 s grow, a 0.3 s pause, then a 0.3 s
        // fade.
        if (HitUp.instance != null)
        {
            HitUp.instance.SetClickEnable(false);
        }
        else if (LevelHitUp.instance != null)
        {
            LevelHitUp.instance.SetClickEnable(false);
        }
        largestAnim.gameObject.SetActive(true);
        largestAnim.gameObject.transform.localScale = new Vector3(0, 0, 1);
        largestAnim.gameObject.transform.DOScale(new Vector3(1, 1, 1), 0.3f).OnComplete(()=>
        {
            largestAnim.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(() =>
            {
                if (HitUp.instance != null)
                {
                    HitUp.instance.SetClickEnable(true);
                }
                else if (LevelHitUp.instance != null)
                {
                    LevelHitUp.instance.SetClickEnable(true);
                }
                largestAnim.gameObject.SetActive(false);
                // Restores full alpha after the fade so the next LargestAnim starts visible.
                largestAnim.color = new Color(largestAnim.color.r, largestAnim.color.g, largestAnim.color.b, 1);
            });

        });
    }
    public int ShowMaxBlkBox(int blkval)
    {
        int temp = -1;
        // Maps a block value to a box tier and plays LargestAnim for any tier: below 8 gives -1,
        // 8–15 gives 0, 16–25 gives 1, 26–35 gives 2, and above 35 gives 3. For example, 20
        // returns 1.
        if (blkval < 8)
            return -1;
        if(blkval>=8 &&blkval<=15)
        {
            temp = 0;
            LargestAnim();
        }else if(blkval >15 && blkval <= 25)
        {
            temp = 1;
            LargestAnim();
        }
        else if (blkval > 25 && blkval <= 35)
        {
            temp = 2;
            LargestAnim();
        }
        else if ( blkval > 35)
        {
            temp = 3;
            LargestAnim();
        }
        return temp;
    }
}
