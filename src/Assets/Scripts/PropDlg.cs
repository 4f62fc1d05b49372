/*
 * Fills the booster offer popup with the booster's sprite and a localized sentence split around
 * its "[]" and "{}" markers, with the granted amount inserted.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropDlg : MonoBehaviour
{
    public Sprite[] boosterSps;
    public Image boostImg;
    public Text propCont1;
    public Text propCont;
    public Text continueTv;
    public Text noThanksTv;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitProp(int boostId, int propNum)
    {
        boostImg.sprite = boosterSps[boostId];
        string propContStr = TextManager.instance.GetTxt("99047");
        // Keeps the text before "[]" and after "{}" (the +2 skips the marker), so amount 3 gives "
        // X3" plus the tail; a template missing either marker makes Substring throw.
        propCont1.text = propContStr.Substring(0,propContStr.IndexOf("[]"));
        string propCont2 = propContStr.Substring(propContStr.IndexOf("{}") + 2);
        propCont.text = " X" + propNum + propCont2;
        continueTv.text = TextManager.instance.GetTxt("99038");
    }

    public void CloseProp()
    {
        SoundController.instance.PlayOther(SoundController.Others.Cancel);
        this.gameObject.SetActive(false);
    }
}
