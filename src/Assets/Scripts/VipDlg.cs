/*
 * Animates the VIP subscription dialog while it is active. OnEnable restores the shine image,
 * starts the LightLamp blink loop and gives every lamp image an endless fade tween. It then reads
 * the dialog's size and sends each child drifting between random points near the edges, and fills
 * in the localized text. The fade tweens and the drift tweens all go into lightS, which OnDisable
 * kills after stopping the blink coroutine.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VipDlg : MonoBehaviour
{
    public Image shineImg;
    public List<Image> lights;
    /// <summary>
    /// lightS is recreated in StartLightShine. It must exist before SetUpAnimation runs, because
    /// setupMove adds to it.
    /// </summary>
    public List<Tweener> lightS;
    public int time = 5;
    public Transform[] childs;
    private float height = 0;
    private float width = 0;
    public Text diaTitleTv;
    public Text removeInterAdsTv;
    public Text removeRewardTv;
    public Text setUpItemTv;
    public Text freeBtnTv;
    public Text startTv;
    public Text subsTv;

    // Use this for initialization
    void Start()
    {
    }

    private void OnEnable()
    {
        shineImg.color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 1);
        StartCoroutine(LightLamp());
        StartLightShine();
        // The size is read before SetUpAnimation, because setupMove uses height and width to pick
        // its targets.
        height = gameObject.GetComponent<RectTransform>().rect.height;
        width = gameObject.GetComponent<RectTransform>().rect.width;
        SetUpAnimation();
        LoadTxtTv();
    }

    private void LoadTxtTv() {
        diaTitleTv.text = TextManager.instance.GetTxt("99026");
        removeInterAdsTv.text = TextManager.instance.GetTxt("99034");
        removeRewardTv.text = TextManager.instance.GetTxt("99035");
        setUpItemTv.text = TextManager.instance.GetTxt("99028");
        freeBtnTv.text = TextManager.instance.GetTxt("99031");
        startTv.text = TextManager.instance.GetTxt("99030");
        subsTv.text = TextManager.instance.GetTxt("99032");
    }

    private void SetUpAnimation()
    {
        for (int i = 0; i < childs.Length; i++)
        {
            setupMove(childs[i].gameObject);
        }
    }

    private void setupMove(GameObject target)
    {
        float moveY;

        // The target Y is within ±30 of either the bottom edge or the top edge. For example, a
        // height of 400 gives a range of [-230,-170] or [170,230]. Random.Range(0,2) returns only
        // 0 or 1, which picks between the two.
        float yt = Random.Range(-height / 2 - 30, -height / 2 + 30);
        float yd = Random.Range(height / 2 - 30, height / 2 + 30);
        int i = Random.Range(0, 2);
        if (i == 0)
        {
            moveY = yt;
        }
        else
        {
            moveY = yd;
        }

        float moveX;
        // X is chosen the same way, near the left or right edge. The four combinations place each
        // target close to one of the corners.
        float xt = Random.Range(-width / 2 - 30, -width / 2 + 30);
        float xd = Random.Range(width / 2 - 30, width / 2 + 30);
        int j =  Random.Range(0, 2);
        if (j == 0)
        {
            moveX = xt;
        }
        else
        {
            moveX = xd;
        }
        // Each move takes `time` seconds at constant speed. When it finishes it picks a new
        // target, so the drift continues until the tween is killed. Every new tween is also added
        // to lightS so that OnDisable can kill it.
        lightS.Add(target.transform.DOLocalMove(new Vector3(moveX, moveY, 0), time, false).SetEase(Ease.Linear).OnComplete(() =>
        {
            setupMove(target);

        }));

    }

    void AnimationComplete(GameObject target)
    {
        setupMove(target);
    }

    private void StartLightShine()
    {
        lightS = new List<Tweener>();
        lights.ForEach(img => {
            // A random start delay of up to 0.3s keeps the lamps from blinking together. Each
            // tween fades the lamp to 0 and back without end.
            lightS.Add(img.DOFade(0, 0.3f).SetDelay(Random.Range(0.0f,0.3f)).SetLoops(-1, LoopType.Yoyo));
        });
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        for (int i = 0; i < lights.Count; i++)
        {
            // Each lamp gets shineImg's RGB at full alpha, so the lamps are visible again when
            // their fade tweens start on the next enable.
            lights[i].color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 1);
        }
        for (int i = 0; i < lightS.Count; i++)
        {
            lightS[i].Kill();
        }
    }

    IEnumerator LightLamp()
    {
        // After 1s, the image turns off and on three times at 0.2s steps and ends visible. One
        // cycle lasts 2s, and then the coroutine starts itself again.
        yield return new WaitForSeconds(1);
        shineImg.color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 0);
        yield return new WaitForSeconds(0.2f);
        shineImg.color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 1);
        yield return new WaitForSeconds(0.2f);
        shineImg.color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 0);
        yield return new WaitForSeconds(0.2f);
        shineImg.color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 1);
        yield return new WaitForSeconds(0.2f);
        shineImg.color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 0);
        yield return new WaitForSeconds(0.2f);
        shineImg.color = new Color(shineImg.color.r, shineImg.color.g, shineImg.color.b, 1);
        //有几个闪关灯循环递归
        StartCoroutine(LightLamp());
    }

    // Update is called once per frame
    void Update()
    {

    }
}
