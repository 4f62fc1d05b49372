/*
 * Runs the treasure-box reward popup. OnEnable shows localized text and sets up the open button:
 * it is always usable for VIP subscribers, and otherwise usable only when a rewarded video is
 * loaded. It then hides every visual (alpha 0 or scale zero) and sets the animator's loadAnim
 * flag. SetUpBoxLayer moves the box to the front and calls PlayOther, which fades the remaining
 * elements in, starts looping glow and shine tweens, and then asks for an interstitial ad.
 * OnDisable kills those tweens, and InitBox sets the box sprite and splits a localized string into
 * the title and notice.
 */
using DG.Tweening;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
public class TreBoxctol : MonoBehaviour
{
    public Image treBox;
    public Sprite[] boxSps;
    public Image openBtn;
    public Sprite openEnable;
    public Sprite openUnEnbale;
    public Sprite vipOpenSp;
    public GameObject scaleBoxBg;
    public GameObject glowObj;
    public GameObject glowColor;
    public GameObject shineObj;
    Tween glowTween;
    Tween shineTween;
    public GameObject surpriceObj;
    public Image closeBtn;
    public Text notice;
    public Text boxName;
    Sequence newSq;

    public Color[] boxColor;
    public string[] boxNames;
    private Animator animator;
    public Text surpriseTv;
    public Text openTv;
    public Text nothanksTv;
    public Sprite ad;
    public Sprite ad_ash;
    public Image adImg;
    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        surpriseTv.text = TextManager.instance.GetTxt("99016");
        openTv.text = TextManager.instance.GetTxt("99019");
        // VIP players skip the ad, so the ad icon is hidden and the button uses the VIP sprite.
        if (BgIAPController.instance.VipSub)
        {
            openBtn.gameObject.GetComponent<Button>().interactable = true;
            openBtn.sprite = vipOpenSp;
            adImg.gameObject.SetActive(false);
        }
        else
        {
            adImg.gameObject.SetActive(true);
            // Refreshes the load state before rewardIsLoad is read, so the button reflects whether
            // an ad can be shown right now.
            UnityCallAndroid.instance.UnityRewardVideoIsLoad();
            if (UnityCallAndroid.instance.rewardIsLoad)
            {
                openBtn.gameObject.GetComponent<Button>().interactable = true;
                openBtn.sprite = openEnable;
                adImg.sprite = ad;
            }
            else
            {
                openBtn.gameObject.GetComponent<Button>().interactable = false;
                openBtn.sprite = openUnEnbale;
                adImg.sprite = ad_ash;
            }
        }
        Debug.Log("Enable:==============");
        // Everything below starts invisible or scaled to zero, so PlayOther and the animator can
        // bring each element in from nothing every time the popup opens.
        GetComponent<Image>().color = new Color(0, 0, 0, 0);
        treBox.rectTransform.localScale = Vector3.zero;
        glowObj.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        glowColor.transform.localScale = Vector3.zero;
        glowColor.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        GetComponent<Animator>().SetBool("loadAnim", true);
        // Scaling only the X and Z axes to zero lets the later DOScale(1) make the banner widen
        // horizontally.
        surpriceObj.transform.localScale = new Vector3(0, 1, 0);
        notice.color = new Color(1, 1, 1, 0);
        boxName.color = new Color(boxName.color.r, boxName.color.g, boxName.color.b, 0);
        adImg.color = new Color(1, 1, 1, 0);
        openBtn.color = new Color(1, 1, 1, 0);
        closeBtn.color = new Color(1, 1, 1, 0);
        openTv.color = new Color(1, 1, 1, 0);
        glowObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
        shineObj.GetComponent<Image>().color = new Color(1, 1, 1, 0);
    }
    public void FixAnim()
    {
        // Disabling the animator and updating it with zero delta applies the current pose at once.
        // Re-enabling it from a zero-length DOTween sequence puts that step on a later tween
        // update instead of inside this call.
        animator.enabled = false;
        animator.Update(0f);
        DOTween.Sequence().AppendInterval(0f).AppendCallback(() =>
        {
            animator.enabled = true;
        }).Play();
    }
    public void PlayOther()
    {
        newSq = DOTween.Sequence();
        float insertTime = 0;
        // Each element fades or scales in over 0.3s at its own offset, for example 0.3s for the
        // banner, 0.6s for the text, 0.9s for the button and 1.2s for the close button. The
        // sequence therefore ends at 1.5s, and only then is the ad request made.
        newSq.Insert(insertTime + 0.3f, surpriceObj.transform.DOScale(1, 0.3f));
        newSq.Insert(insertTime + 0.6f, notice.DOFade(1, 0.3f));
        newSq.Insert(insertTime + 0.6f, boxName.DOFade(1, 0.3f));
        newSq.Insert(insertTime + 0.9f, openBtn.DOFade(1, 0.3f));
        newSq.Insert(insertTime + 0.9f, adImg.DOFade(1, 0.3f));
        newSq.Insert(insertTime + 0.9f, openTv.DOFade(1, 0.3f));
        newSq.Insert(insertTime + 1.2f, closeBtn.DOFade(1, 0.3f));
        newSq.OnComplete(() =>
        {
            UnityCallAndroid.instance.RequestAdmob();
            UnityCallAndroid.instance.AnalyticsEvent("interstitial", "classic_boxopen", "ad_event");
        });
        // The glow turns to -40° in Z over 0.6s and restarts with no end. The shine fades in and
        // out without end. Both keep running until OnDisable kills them.
        glowTween = glowObj.transform.DORotate(new Vector3(0, 0, -40), 0.6f, RotateMode.Fast).SetDelay(0.3f).SetLoops(-1).SetEase(Ease.Linear);
        shineTween = shineObj.GetComponent<Image>().DOFade(1, 0.3f).SetDelay(0.3f).SetLoops(-1, LoopType.Yoyo);

    }
    public void SetDownBoxLayer()
    {
        // Sending the box to the back of its siblings draws it behind the other popup elements.
        // SetUpBoxLayer reverses this.
        treBox.transform.SetAsFirstSibling();
    }
    public void SetUpBoxLayer()
    {
        treBox.transform.SetAsLastSibling();
        PlayOther();
    }

    private void Start()
    {

    }

    private void OnDisable()
    {
        glowTween.Kill();
        shineTween.Kill();
        newSq.Kill();
    }
    private void Update()
    {

    }
    public void InitBox(int box)
    {
        // Whatever box is passed in, the sprite and colour at index 4 are used, so boxSps and
        // boxColor need at least five entries.
        treBox.sprite = boxSps[4];
        boxName.color = boxColor[4];
        // The box value only picks the text key: 2 uses 99020, and any other value uses 99021.
        if (box == 2)
        {
            string noticeStr = TextManager.instance.GetTxt("99020");
            // The last space-separated word becomes the notice, and the words before it are joined
            // with single spaces to form the title. For example, "A B C" gives the notice "C" and
            // the title "A B". A single word gives an empty title.
            string[] strs = noticeStr.Split(' ');
            notice.text = strs[strs.Length - 1];
            StringBuilder strb = new StringBuilder();
            for (int i = 0; i < strs.Length - 1; i++)
            {
                if (i == strs.Length - 2)
                {
                    strb.Append(strs[i]);
                }
                else
                {
                    strb.Append(strs[i] + " ");
                }
            }
            boxName.text = strb.ToString();
        }
        else
        {
            string noticeStr = TextManager.instance.GetTxt("99021");
            string[] strs = noticeStr.Split(' ');
            notice.text = strs[strs.Length - 1];
            StringBuilder strb = new StringBuilder();
            for (int i = 0; i < strs.Length - 1; i++)
            {
                if (i == strs.Length - 2)
                {
                    strb.Append(strs[i]);
                }
                else
                {
                    strb.Append(strs[i] + " ");
                }
            }
            boxName.text = strb.ToString();
        }
    }
}
