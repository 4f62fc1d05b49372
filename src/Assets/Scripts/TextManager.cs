using UnityEngine;

public class TextManager : MonoBehaviour
{
    public static TextManager instance;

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

    // The text of that id in the device language (English unless German or French); the id itself when it is missing.
    public string GetTxt(string id)
    {
        LanText txt = FileController.instance.lansTxtList.Find(t => t.id == id);
        if (txt == null)
            return id;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.German: return txt.de_de;
            case SystemLanguage.French: return txt.fr_fr;
            default: return txt.en_us;
        }
    }
}
