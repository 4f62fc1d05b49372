/*
 * Shows a page counter such as "3/7" and sets the previous and next buttons. Each button is greyed
 * out and disabled when its end of the range is reached, and otherwise shown in blue and
 * clickable.
 */
using UnityEngine;
using UnityEngine.UI;

public class Footer : MonoBehaviour
{
    public Text pageTv;
    public Image preImg;
    public Image nextImg;

    public Color gray;
    public Color blue;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(int page, int totalPage)
    {
        pageTv.text = page + "/" + totalPage;
        if (page == 1)
        {
            preImg.color = gray;
            preImg.gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            preImg.color = blue;
            preImg.gameObject.GetComponent<Button>().interactable = true;
        }
        // This is checked separately from the first-page case, so with totalPage 1 both buttons
        // are disabled.
        if (page == totalPage)
        {
            nextImg.color = gray;
            nextImg.gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            nextImg.color = blue;
            nextImg.gameObject.GetComponent<Button>().interactable = true;
        }
    }
}
