/*
 * A board tile that keeps its index and value and derives what it shows from them: Init stores
 * both, then takes the Image colour from ColorUtil and the text from the value, and the
 * value-changing methods all go back through Init so colour and text follow. Movement reads
 * movePath, which callers fill: DoDel slides back along it and TidyMove goes to its last point.
 * When the tween ends, both report indices through a callback. Tutorial and prop boards send their
 * Button clicks to the matching controller's OnBlockHit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// A board tile: its value (shown in valueTxt) and colour (its Image), its moves and shakes.
public class Block : MonoBehaviour
{
    [HideInInspector] public int blockIdx;
    [HideInInspector] public int blockValue;
    [HideInInspector] public Color32 blockColor;
    [HideInInspector] public bool isHelp;
    [HideInInspector] public bool isCombo;
    public List<Vector3> movePath = new List<Vector3> ();
    public float moveTime = 0.2f;
    public Sequence s;
    public Text valueTxt;
    public Image prop;
    public Image crownImg;
    public Sprite Dec1Prop;
    public Sprite Add2Prop;
    public Sprite SmashProp;

    void Awake ()
    {
        // tutorial boards click the block's Button; the main board taps its collider
        GetComponent<Button> ().onClick.AddListener (delegate {
            // Only these two tags get a click handler; a block with any other tag ignores its
            // Button.
            if (gameObject.tag == "BlockHelp")
                OnHit (HitUpHelp.instance.OnBlockHit);
            else if (gameObject.tag == "BlockProp")
                OnHit (HitUpProp.instance.OnBlockHit);
        });
    }

    public void Init (int idx, int? value = null)
    {
        blockIdx = idx;
        // A null value keeps the current blockValue, so Init(idx) only refreshes colour and text,
        // while Init(3, 7) sets both index and value.
        if (value.HasValue)
            blockValue = value.Value;
        blockColor = ColorUtil.ColorHex2Color32 (blockValue);
        GetComponent<Image> ().color = blockColor;
        valueTxt.text = blockValue.ToString ();
    }

    public void OnHit (Action<int, int> callback)
    {
        callback (blockIdx, blockValue);
    }

    public void BlockValUp ()
    {
        Init (blockIdx, blockValue + 1);
    }

    public void BlockValUp2 ()
    {
        Init (blockIdx, blockValue + 2);
    }

    public void BlockValDown ()
    {
        Init (blockIdx, blockValue - 1);
    }

    public void RenderLayerUp ()
    {
        transform.SetAsLastSibling ();
    }

    public void RenderLayerDown ()
    {
        transform.SetAsFirstSibling ();
    }

    // back along movePath (core position ... own position), then callback (core, own index)
    public void DoDel (int coreIdx, Action<int, int> callback)
    {
        Sequence sq = DOTween.Sequence ();
        // moveTime is split among the segments: four points give three moves of 0.2 / 3 s each.
        // With one point, Max keeps the division away from zero, and no move is appended before
        // the callback.
        float step = moveTime / Mathf.Max (1, movePath.Count - 1);
        for (int i = movePath.Count - 2; i >= 0; i--)
            sq.Append (transform.DOMove (movePath [i], step));
        sq.OnComplete (delegate {
            callback (coreIdx, blockIdx);
        });
    }

    public void TidyMove (Action<int, int> callback)
    {
        transform.DOMove (movePath [movePath.Count - 1], moveTime).OnComplete (delegate {
            callback (blockIdx, blockIdx);
        });
    }

    public void RotateBlock (float angle, Action<Transform> callback)
    {
        transform.DORotate (new Vector3 (0, angle, 0), 0.3f).OnComplete (delegate {
            callback (transform);
        });
    }

    public void StartShine ()
    {
        Sequence sq = DOTween.Sequence ();
        sq.Append (transform.DOScale (1.2f, 0.2f));
        sq.Append (transform.DOScale (1f, 0.2f));
    }
}
