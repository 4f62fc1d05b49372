/*
 * Shows the end-of-level result panel for a win or a loss, all of it driven by InitResult.
 * InitResult first hides the next and restart buttons and makes the return button transparent. It
 * then sets up the win or loss visuals, loading a per-level sprite from Resources, and plays a
 * DOTween sequence that scales and fades each piece in turn. When that sequence completes, both
 * branches request an ad and send an analytics event. A win also spawns fireworks, unlocks the
 * following level and schedules DestroySp to remove the fireworks five seconds later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelGameOverDlg : MonoBehaviour
{
    public Image titleBg;
    public Text titleTv;
    public Text nextTxt;
    public Text reStartTxt;
    public Image levelFailImg;

    public Image levelSuccImg;
    public GameObject successBg;
    public Image light;

    public GameObject nextObj;
    public GameObject reStartObj;

    public Sprite titleBgSucc;

    public Sprite titleBgFail;

    public Text failTv;

    public Text succTv;

    public GameObject returnBtn;

    private Tween lightTween;

    private Tween lightShineTw;

    public GameObject fireworksPS;

    private GameObject fireworkObj;

    void Start()
    {

    }

    void Update() {
    
    }

    /// <summary>
    /// Each animated element is set to zero scale or zero alpha before its sequence is built, so
    /// the tweens always start from hidden, even when the panel is shown again.
    /// </summary>
    public void InitResult(bool isWin,int levelNum)
    {
        nextTxt.text = TextManager.instance.GetTxt("99050");
        reStartTxt.text = TextManager.instance.GetTxt("99037");
        nextObj.SetActive(false);
        reStartObj.SetActive(false);
        // Only alpha is zeroed, keeping the button's RGB; the last tween of either sequence fades
        // it back to 1.
        returnBtn.GetComponent<Image>().color = new Color(returnBtn.GetComponent<Image>().color.r, returnBtn.GetComponent<Image>().color.g, returnBtn.GetComponent<Image>().color.b, 0);
        light.transform.localRotation = Quaternion.Euler(Vector3.zero);
        if (isWin)
        {
            SoundController.instance.PlayGifBox(SoundController.GifBox.box4, 1f);
            titleBg.sprite = titleBgSucc;
            titleTv.text = TextManager.instance.GetTxt("99013");
            light.gameObject.SetActive(true);
            light.transform.localScale = Vector3.zero;
            light.color = new Color(1, 1, 1, 1);
            successBg.gameObject.SetActive(true);
            // When levelNum equals the number of entries in lcon_list, no next button is shown and
            // SetLastLevelUnlock(true) is called instead.
            if (levelNum != FileController.instance.lcon_list.Count)
            {
                nextObj.SetActive(true);
            }
            else {
                MyUtils.SetLastLevelUnlock(true);
            }
            reStartObj.SetActive(false);
            nextObj.GetComponent<Image>().color = new Color(nextObj.GetComponent<Image>().color.r, nextObj.GetComponent<Image>().color.g, nextObj.GetComponent<Image>().color.b, 0);
            succTv.color = new Color(1, 1, 1, 0);
            // For levelNum 3 this loads "success/success3".
            levelSuccImg.sprite = Resources.Load<Sprite>("success/success" + levelNum);
            successBg.transform.localScale = Vector3.zero;
            levelFailImg.gameObject.SetActive(false);
            titleBg.gameObject.transform.localScale = new Vector3(0, 1, 1);

            // Timeline: successBg 0–0.4s, light 0.4–0.8s, next button 0.8–1.2s, title width
            // 1.2–1.6s. The text is inserted at 0.8–1.2s, which does not extend the end, so the
            // return button fades at 1.6–2.0s.
            Sequence s = DOTween.Sequence();
            s.Insert(0, successBg.transform.DOScale(1,0.4f).SetEase(Ease.OutElastic));
            s.Append(light.transform.DOScale(Vector3.one,0.4f));
            s.Append(nextObj.GetComponent<Image>().DOFade(1,0.4f));
            s.Append(titleBg.gameObject.transform.DOScaleX(1, 0.4f));
            s.Insert(0.8f,succTv.DOFade(1,0.4f));
            s.Append(returnBtn.GetComponent<Image>().DOFade(1, 0.4f));
            s.Play().OnComplete(()=> {
                UnityCallAndroid.instance.RequestAdmob();
                UnityCallAndroid.instance.AnalyticsEvent("interstitial", "level_finish", "ad_event");
            });

            // Parented to this panel; the reference is kept so DestroySp can remove it.
            fireworkObj = Instantiate(fireworksPS, transform);
            fireworkObj.transform.localScale = Vector3.one;
            fireworkObj.GetComponent<ParticleSystem>().Play();

            // Unlocks the level after the one just won, for example level 5 after level 4.
            MyUtils.SetLevelUnlockValue(levelNum+1);
            Invoke("DestroySp",5);
        }
        else
        {
            titleBg.sprite = titleBgFail;
            titleTv.text = TextManager.instance.GetTxt("99064");
            light.gameObject.SetActive(false);
            levelFailImg.gameObject.SetActive(true);
            successBg.gameObject.SetActive(false);
            nextObj.SetActive(false);
            reStartObj.SetActive(true);
            reStartObj.GetComponent<Image>().color = new Color(reStartObj.GetComponent<Image>().color.r, reStartObj.GetComponent<Image>().color.g, reStartObj.GetComponent<Image>().color.b, 0);
            failTv.color = new Color(1, 1, 1, 0);
            titleBg.gameObject.transform.localScale = new Vector3(0, 1, 1);
            levelFailImg.transform.localScale = Vector3.zero;
            levelFailImg.sprite = Resources.Load<Sprite>("fail/fail" + levelNum);

            // Timeline: fail image 0–0.4s, title 0.4–0.7s, restart button 0.7–1.0s, text inserted
            // at 0.6–0.9s, return button 1.0–1.3s.
            Sequence s = DOTween.Sequence();
            s.Insert(0, levelFailImg.transform.DOScale(1, 0.4f).SetEase(Ease.OutElastic));
            s.Append(titleBg.gameObject.transform.DOScaleX(1, 0.3f));
            s.Append(reStartObj.GetComponent<Image>().DOFade(1, 0.3f));
            s.Insert(0.6f, failTv.DOFade(1, 0.3f));
            s.Append(returnBtn.GetComponent<Image>().DOFade(1, 0.3f));
            s.Play().OnComplete(() => {
                UnityCallAndroid.instance.RequestAdmob();
                UnityCallAndroid.instance.AnalyticsEvent("interstitial", "level_finish", "ad_event");
            });
        }
    }

    /// <summary>
    /// Called only through the five-second Invoke that InitResult's win branch schedules.
    /// </summary>
    void DestroySp() {
        Destroy(fireworkObj);
    }

    private void OnDisable()
    {

    }
}
