using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// The burst on a merged block: tinted with the block's colour, grows, fades, removes itself.
public class ComboAnim : MonoBehaviour
{
    public void DoExplo (Color32 color)
    {
        Image img = GetComponent<Image> ();
        img.color = color;
        transform.localScale = Vector3.one;
        Sequence sq = DOTween.Sequence ();
        sq.Insert (0, transform.DOScale (2f, 0.4f));
        sq.Insert (0, img.DOFade (0, 0.4f));
        sq.OnComplete (delegate {
            Destroy (gameObject);
        });
    }
}
