/*
 * Stands for one level entry. When an unlocked entry is clicked, it puts the shared FileController
 * into challenge mode with this entry's config, tells listeners, and plays a confirm sound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Level : MonoBehaviour
{
    [HideInInspector]
    public LevelConfig lConfig;

    public Text lvlNameTv;
    public Image lvlBg;
    public Image levelView;
    public Image successImg;

    public event EventHandler levelClickHandler;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void LevelOpenItemClick()
    {
        // Levels numbered above the unlock value ignore clicks, but a levelNum equal to that value
        // still opens.
        if (lConfig.levelNum > MyUtils.GetLevelUnlockValue()) return;
        FileController.instance.gameMode = FileController.GameMode.ChallgeMode;
        FileController.instance.curLvlCfg = lConfig;
        levelClickHandler(this, new EventArgs());
        SoundController.instance.PlayOther(SoundController.Others.Ok, 1);

    }
}
