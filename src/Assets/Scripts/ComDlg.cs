/*
 * Puts the given content into its text and hides its own object when closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComDlg : MonoBehaviour
{
    public Text contentTv;

    public void Init(string content)
    {
        contentTv.text = content;
    }

    public void CloseClick()
    {
        gameObject.SetActive(false);
    }
}
