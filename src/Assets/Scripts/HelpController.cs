using UnityEngine;

// The tutorial dialog: canOprate is false while a demo board is merging.
public class HelpController : MonoBehaviour
{
    public static HelpController instance;
    public bool canOprate = true;

    void Awake ()
    {
        if (instance == null) {
            instance = this;
        }
    }
}
