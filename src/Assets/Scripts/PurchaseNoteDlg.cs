using UnityEngine;
using UnityEngine.UI;

public class PurchaseNoteDlg : MonoBehaviour
{
    public Text buyDisTv;
    public Text cancelTv;
    public Text continueTv;
    /// <summary>
    /// Labels are fetched on every enable rather than once in Start, so each showing reads
    /// TextManager afresh.
    /// </summary>
    private void OnEnable()
    {
        buyDisTv.text = TextManager.instance.GetTxt("99033");
        cancelTv.text = TextManager.instance.GetTxt("99018");
        continueTv.text = TextManager.instance.GetTxt("99038");
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
