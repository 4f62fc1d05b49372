using UnityEngine;
using UnityEngine.UI;

// The revive dialog: shows how many revives are left.
public class AddPower : MonoBehaviour
{
    public Text addPowerTxt;

    public void SetAddPowerVal (int val)
    {
        addPowerTxt.text = val.ToString ();
    }
}
