/*
 * Drives a fill bar of collected energy toward a treasure box. SetProgress and AddProgress change
 * energyNum, and the bar shows energyNum over ShowBoxEnergy, capped at 1. ShowTreBox plays the box
 * animation and particles only once the bar is full. Reset hides the box and empties both the
 * counter and the bar. UpdateState places the panel according to subscription state and moves the
 * particle system beside the bar.
 */
using UnityEngine;
using UnityEngine.UI;
public class GifBoxEnergy : MonoBehaviour
{
    public Image pgres;
    public static GifBoxEnergy instance;
    [HideInInspector]
    public int energyNum;
    public int totalProgresWidth;
    public int ShowBoxEnergy;
    private float progress;
    public GameObject treBoxObj;

    public Transform treParent;

    public Transform boxInitPoi;

    public ParticleSystem pgresPS;

    private void Awake()
    {
        // Only the first object to wake keeps the static reference; later ones do not replace it.
        if (instance == null)
        {
            instance = this;
        }
    }
    void Start()
    {
        UpdateState();
    }

    public void UpdateState()
    {
        // Not subscribed while the subscription offer is shown puts the panel lower, at -230; any
        // other case uses -30.
        if (!BgIAPController.instance.VipSub && UnityCallAndroid.instance.showSubVip)
        {
            transform.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -230, 0);
        }
        else
        {
            transform.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -30, 0);
        }
        // The particles sit to the right of the bar's pivot by half its rect width scaled down by
        // 100, at the pivot's height.
        pgresPS.transform.position = new Vector3(pgres.gameObject.GetComponent<RectTransform>().position.x + pgres.GetComponent<RectTransform>().rect.width / 100/2, pgres.gameObject.GetComponent<RectTransform>().position.y, 0);
    }
    void Update()
    {

    }

    public void SetProgress(int progress)
    {
        energyNum = progress;
        UpdateProgress();
    }

    public void AddProgress(int Progress)
    {
        energyNum += Progress;
        UpdateProgress();

    }

    private void UpdateProgress()
    {
        // For example, with ShowBoxEnergy 10, an energyNum of 7 gives 0.7, and 15 gives 1.5, which
        // is capped to 1.
        progress = (float)energyNum / ShowBoxEnergy;
        if (progress > 1)
        {
            progress = 1;
        }
        pgres.fillAmount = progress;
    }

    public void ShowTreBox()
    {
        Debug.Log("energyNum:" + energyNum + "progress" + progress);
        // progress changes only in UpdateProgress, so this checks the value from the last
        // SetProgress or AddProgress call.
        if (progress >= 1)
        {
            boxInitPoi.gameObject.SetActive(true);
            boxInitPoi.GetComponent<Animation>().Play("box");
            pgresPS.Play();
        }
    }

    public void ShowTreBoxIcon()
    {
        boxInitPoi.gameObject.SetActive(true);
        boxInitPoi.GetComponent<Animation>().Play("boxreset");
    }

    public void Reset()
    {
        boxInitPoi.GetComponent<RectTransform>().localScale = Vector3.one;
        boxInitPoi.gameObject.SetActive(false);
        boxInitPoi.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 62, 0);
        // These writes go through the static instance rather than this object's own fields.
        instance.energyNum = 0;
        instance.pgres.fillAmount = 0;
    }

}
