/*
 * Shows a popup listing collected props. Enabling it loads localized texts, pops the "bg" child in
 * with an elastic scale, and plays a glow that grows, fades and drifts down. collectProps then
 * shows one row per non-zero prop count and hides the rest. It also shrinks the board and dialog
 * heights by itemHeight for each row shown fewer than four.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class PropCollectBox : MonoBehaviour {
    public Text[] propNums;
    public int maxBoardHeight;
    public int maxDlgHeight;
    public int itemHeight;
    public GameObject boardObj;
    public GameObject dlgObj;
    /// <summary>
    /// Count of non-zero entries from the last collectProps call; it drives the height calculation.
    /// </summary>
    private int itemShowVal = 0;
    public GameObject glowColor;
    public Text congraTv;
    public Text collectTv;
    // Use this for initialization
    void Start () {

    }
    private void LoadTxt()
    {
        congraTv.text = TextManager.instance.GetTxt("99013");
        collectTv.text = TextManager.instance.GetTxt("99015");
    }
    // Update is called once per frame
    void Update () {
		
	}
    private void OnEnable()
    {
        LoadTxt();
        itemShowVal = 0;
        transform.Find("bg").transform.localScale = Vector3.zero;
        transform.Find("bg").transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic);

        glowColor.transform.localScale = Vector3.zero;
        glowColor.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        glowColor.transform.localPosition = new Vector3(0, -150, 0);
        Sequence mysequence = DOTween.Sequence();
        mysequence.Insert(0.3f, glowColor.transform.DOScale(1.1f, 0.3f));
        mysequence.Insert(0.6f, glowColor.transform.DOScale(1.2f, 1f));
        mysequence.Insert(0.7f, glowColor.GetComponent<Image>().DOFade(0, 3));
        mysequence.Insert(0.7f, glowColor.transform.DOLocalMove(new Vector3(glowColor.transform.localPosition.x, glowColor.transform.localPosition.y-150, glowColor.transform.localPosition.z),3));
    }
    private void OnDisable()
    {
    }
    public void collectProps(int[] propsVal)
    {
        itemShowVal = 0;
        for (int i=0;i<propsVal.Length;i++)
        {
            if (propsVal[i] != 0)
            {
                itemShowVal++;
                propNums[i].transform.parent.gameObject.SetActive(true);
                // The last slot's count gets a "+ " prefix and every other slot gets "X ".
                if(i==propsVal.Length-1)
                {
                    propNums[i].text = "+ "+propsVal[i];
                }
                else
                {
                    propNums[i].text = "X " + propsVal[i];
                }
                
            }
            else
            {
                propNums[i].transform.parent.gameObject.SetActive(false);

            }
        }
        // With maxBoardHeight 600, itemHeight 100 and two rows shown, the height is 600 -
        // (4-2)*100 = 400.
        boardObj.GetComponent<RectTransform>().sizeDelta = new Vector2(boardObj.GetComponent<RectTransform>().sizeDelta.x,maxBoardHeight - (4-itemShowVal )* itemHeight);
        dlgObj.GetComponent<RectTransform>().sizeDelta = new Vector2(dlgObj.GetComponent<RectTransform>().sizeDelta.x, maxDlgHeight - (4 - itemShowVal) * itemHeight);
    }
}
