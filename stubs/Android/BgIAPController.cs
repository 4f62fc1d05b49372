// Stand-in for the billing controller (BgIAPController: Google Play subscription and purchases): nothing is bought, VipSub and removeAds stay false unless set.
using UnityEngine;

public class BgIAPController : MonoBehaviour
{
    public static BgIAPController instance;
    public bool VipSub;
    public bool removeAds;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }
}
