using UnityEngine;
using UnityEngine.UI;

// The game-over panel: final score, best block (colour and value) and the new-best mark.
public class GameOverDlg : MonoBehaviour
{
    public Text scoreTxt;
    public Image maxBlkImg;
    public Text maxBlkTxt;
    public GameObject newBest;

    public void Init (int score, Color32 color, int maxValue, bool isNewBest)
    {
        scoreTxt.text = score.ToString ();
        maxBlkImg.color = color;
        maxBlkTxt.text = maxValue.ToString ();
        newBest.SetActive (isNewBest);
    }
}
