using UnityEngine;
using UnityEngine.UI;

public class ResetDlg : MonoBehaviour
{
    public Text yesTv;
    public Text noTv;
    public Text lostProTv;
    /// <summary>
    /// Texts are reloaded each time the dialog is enabled, not only on first use.
    /// </summary>
    private void OnEnable()
    {
        yesTv.text = TextManager.instance.GetTxt("99040");
        noTv.text = TextManager.instance.GetTxt("99041");
        lostProTv.text = TextManager.instance.GetTxt("99039");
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
