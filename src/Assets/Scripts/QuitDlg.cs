/*
 * Fills the quit prompt's labels with localized text each time it is shown, and its quit button
 * closes the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitDlg : MonoBehaviour
{
    public Text quitTipTxt;
    public Text resumeTxt;
    public Text quitTxt;
    private void OnEnable()
    {
        resumeTxt.text = TextManager.instance.GetTxt("99063");
        quitTxt.text = TextManager.instance.GetTxt("99052");
        quitTipTxt.text = TextManager.instance.GetTxt("99062");
    }

    public void QuitClick()
    {
        Application.Quit();
    }

    // Start is called before the first frame update
    void Start()
    {
    }
}
