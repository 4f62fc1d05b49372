/*
 * Lays out one page of the level map from FileController's level list and marks each item locked,
 * open or passed against the unlock value in MyUtils. Awake picks the page shown first and Start
 * builds it. PrePage and NextPage step the page and rebuild it, and a click on any item opens the
 * level help dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    public GameObject levelPfb;     // a level item: Level + Button (bound to Level.LevelOpenItemClick)
    public Page page;               // holds the items of the current page
    public Footer footer;
    public LevelHelpDlg levelHelpDlg;
    public int pageSize = 6;
    public Sprite openSp;           // lvlBg of a level that opens
    public Sprite lockSp;           // lvlBg of a locked level

    int curPage = 1;
    int totalPage = 1;
    List<Level> items = new List<Level>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // start at the page of the last level unlocked
        int count = FileController.instance.lcon_list.Count;
        // E.g. unlock 8, 20 levels, 6 per page: (8 - 1) / 6 + 1 = page 2; with no levels, -1 / 6
        // truncates to 0 and the page is 1.
        curPage = (Math.Min(MyUtils.GetLevelUnlockValue(), count) - 1) / pageSize + 1;
    }

    void Start()
    {
        loadLevels();
    }

    public void loadLevels()
    {
        // The previous page's items are destroyed first, so pages never pile up.
        foreach (Level l in items)
        {
            Destroy(l.gameObject);
        }
        items.Clear();
        List<LevelConfig> list = FileController.instance.lcon_list;
        int unlock = MyUtils.GetLevelUnlockValue();
        // Ceiling division, at least 1: 13 levels give (13 + 5) / 6 = 3 pages.
        totalPage = Math.Max(1, (list.Count + pageSize - 1) / pageSize);
        for (int i = (curPage - 1) * pageSize; i < list.Count && i < curPage * pageSize; i++)
        {
            Level item = Instantiate(levelPfb, page.transform).GetComponent<Level>();
            item.transform.localScale = Vector3.one;
            item.lConfig = list[i];
            item.lvlNameTv.text = list[i].levelNum.ToString();
            // A level above the unlock value is locked and one below it is passed; the unlocked
            // level itself is open with no success mark.
            item.lvlBg.sprite = list[i].levelNum > unlock ? lockSp : openSp;
            item.successImg.gameObject.SetActive(list[i].levelNum < unlock);
            item.levelClickHandler += OnLevelClick;
            items.Add(item);
        }
        footer.Init(curPage, totalPage);
    }

    void OnLevelClick(object sender, EventArgs e)
    {
        levelHelpDlg.gameObject.SetActive(true);
        levelHelpDlg.Init();
    }

    public void PrePage()
    {
        // At either end nothing happens, not even the sound.
        if (curPage <= 1) return;
        curPage--;
        loadLevels();
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }

    public void NextPage()
    {
        if (curPage >= totalPage) return;
        curPage++;
        loadLevels();
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);
    }
}
