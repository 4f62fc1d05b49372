using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Tip : MonoBehaviour
{
    public Text tipTv;

    // the level's goal, then play opens
    public void Init(string describe)
    {
        Show(describe, () =>
        {
            LevelHitUp.instance.GoAnim();
            LevelHitUp.instance.SetClickEnable(true);
        });
    }

    // the win, or the reason of the fail (a text id), then the result dialog
    public void LevelComplete(bool win, string des)
    {
        Show(TextManager.instance.GetTxt(win ? "99013" : des), LevelHitUp.instance.GameOver);
    }

    void Show(string text, Action done)
    {
        tipTv.text = text;
        transform.localScale = Vector3.zero;
        Sequence s = DOTween.Sequence();
        s.Append(transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        s.AppendInterval(1.5f);
        s.Append(transform.DOScale(0f, 0.3f));
        s.OnComplete(() =>
        {
            done();
            Destroy(gameObject);
        });
        s.Play();
    }
}
