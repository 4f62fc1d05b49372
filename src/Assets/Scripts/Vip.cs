/*
 * Runs looping decorations on a VIP panel: a rocking diamond tween, sparkles that flash at random
 * spots, and three rings that spread and fade. loadAnim, called from Start, builds the tween and
 * the object lists, then starts both coroutines. Each coroutine starts a fresh copy of itself when
 * it finishes, so both repeat for as long as they run. OnDisable kills the tween.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Vip : MonoBehaviour
{
    public GameObject diaAnimObj;
    private float time;
    Sequence s;
    public GameObject shineObj;
    public Transform shineParent;
    public List<GameObject> shineObjs;
    public GameObject ringObj;
    public Transform ringParent;
    public List<GameObject> ringList;

    // Use this for initialization
    void Start()
    {
        loadAnim();
    }
    public void loadAnim()
    {//钻石动画
        // There are four 0.3 s steps placed back to back, turning the diamond to -20°, +20°, -20°,
        // then 0, for 1.2 s per cycle.
        time = 0.3f;
        s = DOTween.Sequence();
        s.Insert(0, diaAnimObj.transform.DORotate(new Vector3(0, 0, -20), time));
        s.Insert(time, diaAnimObj.transform.DORotate(new Vector3(0, 0, 20), time));
        s.Insert(time * 2, diaAnimObj.transform.DORotate(new Vector3(0, 0, -20), time));
        s.Insert(time * 3, diaAnimObj.transform.DORotate(Vector3.zero, time));
        s.SetEase(Ease.OutBounce);
        // A loop count of -1 repeats the sequence until Kill in OnDisable stops it.
        s.SetLoops(-1);
        s.Play();
        shineObjs = new List<GameObject>();
        ringList = new List<GameObject>();
        StartCoroutine(Shine());
        for (int i = 0; i < 3; i++)
        {
            if (ringList.Count < 3)
            {
                GameObject ringS = Instantiate(ringObj, ringParent);
                // The three rings start at 146, 156 and 166 units wide.
                ringS.GetComponent<RectTransform>().sizeDelta = new Vector2(146 + i * 10, 146 + i * 10);
                ringList.Add(ringS);
            }
        }
        StartCoroutine(Spread());
    }

    IEnumerator Spread()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each pass resets every ring to half alpha and scale 1, then fades it out while
            // growing it to 1.3 over 1 s. The 1.1 s wait lets these tweens finish before the next
            // pass.
            ringList[i].GetComponent<Image>().color = new Color(ringList[i].GetComponent<Image>().color.r, ringList[i].GetComponent<Image>().color.g, ringList[i].GetComponent<Image>().color.b, 0.5f);
            ringList[i].transform.localScale = Vector3.one;
            ringList[i].GetComponent<Image>().DOFade(0, 1);
            ringList[i].transform.DOScale(new Vector3(1.3f, 1.3f, 1), 1);
        }
        yield return new WaitForSeconds(1.1f);
        StartCoroutine(Spread());
    }

    /**
     * 闪烁
     */
    IEnumerator Shine()
    {
        for (int i = 0; i < 5; i++)
        {
            // Sparkles are created on the first pass and reused on later ones.
            if (shineObjs.Count <= i)
            {
                GameObject shine = Instantiate(shineObj, transform);
                shineObjs.Add(shine);
            }
            // The integer overload excludes the maximum, so x runs from -200 to 199 and y from -80
            // to 79.
            int x = Random.Range(-200, 200);
            int y = Random.Range(-80, 80);
            float scale = Random.Range(0.5f, 1f);
            shineObjs[i].transform.localScale = new Vector3(scale, scale, 1);
            shineObjs[i].GetComponent<Image>().color = new Color(shineObjs[i].GetComponent<Image>().color.r, shineObjs[i].GetComponent<Image>().color.g, shineObjs[i].GetComponent<Image>().color.b, 1);
            shineObjs[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y, 1);

            // Each sparkle stays fully visible for 0.6 s, then fades and shrinks over 0.5 s,
            // ending at 1.1 s, well inside the 2 s wait.
            shineObjs[i].GetComponent<Image>().DOFade(0, 0.5f).SetDelay(0.6f);
            shineObjs[i].transform.DOScale(Vector3.zero, 0.5f).SetDelay(0.6f);
        }
        yield return new WaitForSeconds(2);
        foreach (GameObject obj in shineObjs)
        {
            // Forces every sparkle to be transparent before the next pass repositions and reshows
            // it.
            obj.GetComponent<Image>().color = new Color(obj.GetComponent<Image>().color.r, obj.GetComponent<Image>().color.g, obj.GetComponent<Image>().color.b, 0);
        }
        StartCoroutine(Shine());
    }
    void OnDisable()
    {
        s.Kill();
    }
    // Update is called once per frame
    void Update()
    {
    }
}
