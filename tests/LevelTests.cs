using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Level mode (jobs 15-17): the map, playing a level to its end, the preset board, then the rules of each
// condition type of leveldata (1 score100; 2 merge3 + time60; 3 merge5x2 + max8; 4 row123 + time90;
// 5 merge5x2 + merge6x1 + max8; 6 col321 + row45 + time90; 7 score600 + time60 + max7, 3 moves).
public class LevelTests : GameTest
{
    readonly List<string> tips = new List<string>();   // every tip shown since the level was opened

    static LevelManager Map => LevelManager.instance;
    /// <summary>
    /// Null when level n is not on the shown page; callers then throw a NullReferenceException.
    /// </summary>
    static Level Item(int n) => Map.page.GetComponentsInChildren<Level>().FirstOrDefault(l => l.lConfig.levelNum == n);
    static GameObject Dlg => LevelGameController.instance.gameOverDlg.gameObject;
    static string Title => LevelGameController.instance.gameOverDlg.titleTv.text;
    static bool Shown(string button) => Scenes.Buttons[button].gameObject.activeSelf;

    // Through the map, as a player: unlocked up to n, the level item, then "LoadPlay"; runs until the board takes taps.
    void Open(int n)
    {
        ShowHelp(n);
        LoadPlay();
    }

    // Unlocked up to n, the map, then the level item: its help dialog.
    void ShowHelp(int n)
    {
        MyUtils.SetLevelUnlockValue(n);
        Click("LoadLevel");
        Assert.True(Host.Click(Item(n).GetComponent<Button>()), "level " + n + " does not answer");
        Host.Run(0.5f);
    }

    // The help dialog's start button; runs until the board takes taps.
    void LoadPlay()
    {
        // Cleared here and not in ShowHelp, so tips.First() is the goal tip of the level being
        // started.
        tips.Clear();
        Click("LoadPlay", 0);
        Run(6, () => LevelHitUp.instance.GetCanClick());
        Assert.True(LevelHitUp.instance.GetCanClick(), "level " + FileController.instance.curLvlCfg.levelNum + " does not take taps");
    }

    // Runs frames until `done` or the result dialog shows (at most `seconds`), noting the tips shown.
    void Run(float seconds, Func<bool> done = null)
    {
        // Frames are capped at 30 per second given, so Run(0.5f) is at most 15 frames. It stops
        // early once the result dialog is up or `done` holds.
        for (int i = 0; i < seconds * 30 && !Dlg.activeSelf && !(done?.Invoke() ?? false); i++)
        {
            Host.Frame();
            // A tip is recorded only when it differs from the last one recorded, so a tip shown
            // over many frames counts once. The same tip shown again after another one counts
            // twice.
            foreach (var t in LevelHitUp.instance.tipParent.GetComponentsInChildren<Tip>())
                if (tips.LastOrDefault() != t.tipTv.text) tips.Add(t.tipTv.text);
        }
    }

    void TapAt(int idx)
    {
        Host.Tap(Player.Blocks()[idx].transform.position);
        // Waits half a second before polling, so a can-click state left from before the tap cannot
        // end the wait at once.
        Run(0.5f);
        Run(30, () => LevelHitUp.instance.GetCanClick());
    }

    // Sets the board through Block.Init: a checkerboard of a and b (no merge), then the given cells.
    // Index = x + 5 * y, row y = 0 at the bottom.
    static void Board(int a, int b, params (int idx, int v)[] cells)
    {
        var bl = Player.Blocks();
        // Colour is (x + y) % 2, so no two neighbours share a value. Index 7 is x 2, y 1, so 3 is
        // odd and it gets b.
        foreach (var blk in bl) blk.Init(blk.blockIdx, (blk.blockIdx % 5 + blk.blockIdx / 5) % 2 == 0 ? a : b);
        // Cells are applied after the checkerboard and override it.
        foreach (var (idx, v) in cells) bl[idx].Init(idx, v);
    }

    // A merge: v tapped at the bottom left, two v + 1 above it (it becomes v + 2). On 6 and 8, which refills
    // (1 to 5) cannot join, the column drops by two: nothing else merges.
    void Merge3(int v)
    {
        Board(6, 8, (0, v), (5, v + 1), (10, v + 1));
        TapAt(0);
    }


    void AssertEnd(bool win, string tip)
    {
        // Must come before the tips.Last() check, which throws on an empty list.
        Assert.True(Dlg.activeSelf, "no result dialog; tips: " + string.Join(" / ", tips));
        Assert.Equal(tip, tips.Last());
        Assert.Equal(win ? "Congratulations!" : "Level Failed", Title);
        // The restart button shows only on a loss.
        Assert.Equal(!win, Shown("RestartLevel"));
        Assert.False(LevelHitUp.instance.GetCanClick());
    }

    void AssertPlaying()
    {
        Assert.False(Dlg.activeSelf, "ended: " + string.Join(" / ", tips));
        Assert.True(LevelHitUp.instance.GetCanClick());
    }

    // ---------------------------------------------------------------- the jobs

    [Fact] // job 15
    public void LevelMap_PagesHelpBoosterAndStart()
    {
        Click("LoadLevel");
        Assert.Equal("1/2", Map.footer.pageTv.text);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Map.page.GetComponentsInChildren<Level>().Select(l => l.lConfig.levelNum));
        Click("NextPage");
        Assert.Equal("2/2", Map.footer.pageTv.text);
        Assert.Equal(7, Map.page.GetComponentsInChildren<Level>().Single().lConfig.levelNum);
        Assert.False(Scenes.Buttons["NextPage"].interactable);
        Click("PrePage");
        Assert.Equal("1/2", Map.footer.pageTv.text);

        Assert.True(Host.Click(Item(1).GetComponent<Button>()));
        Host.Run(0.5f);
        var hd = Map.levelHelpDlg;
        Assert.True(hd.gameObject.activeSelf);
        Assert.Equal("Level 1", hd.levelTv.text);
        Click("HelpClick", 0.5f);
        Assert.True(hd.helpDlg.activeSelf);
        Assert.Contains("100", hd.helpDlg.GetComponent<ComDlg>().contentTv.text);
        Click("ComDlgClose", 0.3f);

        Assert.Equal("+", hd.dec1Tv.text);
        Assert.True(Host.Click(hd.dec1Obj.GetComponent<Button>()));
        Host.Run(0.5f);
        Assert.True(hd.propDlg.activeSelf);
        Click("AddProp", 1);
        Assert.False(hd.propDlg.activeSelf);
        Assert.Equal("1", hd.dec1Tv.text);
        Click("CloseClick", 0.3f);
        Assert.False(hd.gameObject.activeSelf);

        Assert.True(Host.Click(Item(1).GetComponent<Button>()));
        Host.Run(0.5f);
        Click("LoadPlay", 3);
        Assert.True(LevelHitUp.instance.GetCanClick());
        // The one booster bought in the help dialog is carried into play.
        Assert.Equal(1, PropController.instance.desPropVal);
        Assert.Equal(0, PropController.instance.Add2PropVal);
        Assert.Equal("Level1", config.instance.levelTv.text);
    }

    [Fact] // job 16
    public void PlayLevel_GoalTipTapsToWin_ThenNextLevel()
    {
        Open(1);
        Assert.Contains("100", tips.First());   // the goal tip: the help dialog's goals
        // Each tap merges when Player.Merge finds a merge, otherwise it makes one that does not.
        // 15 is only a cap.
        for (int n = 0; n < 15 && !Dlg.activeSelf; n++)
        {
            int i = Player.Merge();
            TapAt(i < 0 ? Player.NoMerge() : i);
        }
        AssertEnd(true, "Congratulations!");
        Assert.True(LevelHitUp.instance.score >= 100);
        Assert.True(Shown("NextLevel"));
        Assert.Equal(2, MyUtils.GetLevelUnlockValue());

        Click("NextLevel", 0.5f);                    // the next level's help dialog, then its start
        Assert.Equal("Level 2", LevelGameController.instance.levelHelpDlg.levelTv.text);
        LoadPlay();
        Assert.Equal(2, FileController.instance.curLvlCfg.levelNum);
        Assert.Equal(FileController.instance.curLvlCfg.describe, tips.First());
        Assert.Contains("3", tips.First());
        Assert.Equal("Level2", config.instance.levelTv.text);
        Assert.Equal(0, LevelHitUp.instance.score);
        Assert.True(LevelHitUp.instance.GetCanClick());
    }

    [Fact] // job 17
    public void PresetLevel_StartsFromItsBoard()
    {
        Open(1);
        Assert.Equal(new[] { 1, 2, 2, 4, 3, 4, 3, 5, 1, 4, 2, 5, 1, 3, 2, 5, 1, 3, 5, 1, 6, 7, 6, 7, 6 },
            Player.Blocks().Select(b => b.blockValue));
    }

    // ---------------------------------------------------------------- map rules

    [Fact]
    public void LockedLevel_DoesNotOpen()
    {
        Click("LoadLevel");
        Assert.Same(Map.lockSp, Item(2).lvlBg.sprite);
        Assert.Same(Map.openSp, Item(1).lvlBg.sprite);
        Host.Click(Item(2).GetComponent<Button>());
        Host.Run(0.5f);
        Assert.False(Map.levelHelpDlg.gameObject.activeSelf);
        // A locked item leaves the level config and the endless mode as they were.
        Assert.NotEqual(2, FileController.instance.curLvlCfg.levelNum);
        Assert.Equal(FileController.GameMode.EndlessMode, FileController.instance.gameMode);
    }

    [Fact]
    public void Win_UnlocksNextLevelOnTheMap()
    {
        Open(1);
        Merge3(4);                                      // two 5s: score 100
        AssertEnd(true, "Congratulations!");
        Click("OnHomeUI");
        Assert.NotNull(GameManager.instance);
        Click("LoadLevel");
        Assert.True(Item(1).successImg.gameObject.activeSelf);
        Assert.Same(Map.openSp, Item(2).lvlBg.sprite);
        Assert.True(Host.Click(Item(2).GetComponent<Button>()));
        Host.Run(0.5f);
        Assert.True(Map.levelHelpDlg.gameObject.activeSelf);
        Assert.Equal("Level 2", Map.levelHelpDlg.levelTv.text);
    }

    [Fact]
    public void LastLevelWin_HasNoNextButton()
    {
        Open(7);
        Board(1, 3, (0, 6), (1, 6), (2, 6), (3, 6), (4, 6), (5, 6), (6, 6), (7, 6), (8, 6), (9, 6), (12, 5));
        TapAt(12);                                      // ten 6s: score 600, the 5 becomes 7 (not above 7)
        AssertEnd(true, "Congratulations!");
        Assert.False(Shown("NextLevel"));
        Assert.Equal(8, MyUtils.GetLevelUnlockValue());
        Assert.Equal(1, PlayerPrefs.GetInt("lastLevelUnlock", 0));
    }

    // ---------------------------------------------------------------- win conditions

    [Fact] // type 6: merge count (level 2, merge3)
    public void MergeCount_WinsOnTheThirdMerge()
    {
        Open(2);
        Merge3(1);
        Assert.Equal("1/3", config.instance.comboCount.text);
        Merge3(1);
        AssertPlaying();
        Assert.Equal("2/3", config.instance.comboCount.text);
        Merge3(1);
        AssertEnd(true, "Congratulations!");
    }

    [Fact] // type 5, one value (level 3, merge 5 twice)
    public void MergeValue_WinsWhenTheValueIsMadeNTimes()
    {
        Open(3);
        Merge3(3);
        AssertPlaying();
        Assert.Equal("1/2", config.instance.blkCountTv.text);
        Merge3(2);                                      // makes a 4: not counted
        Assert.Equal("1/2", config.instance.blkCountTv.text);
        Merge3(3);
        AssertEnd(true, "Congratulations!");
    }

    [Fact] // type 5, two values (level 5, merge 5 twice then 6 once)
    public void MergeTwoValues_WinsWhenBothAreDone()
    {
        Open(5);
        Merge3(3);
        Merge3(3);
        AssertPlaying();
        Assert.Equal("2/2", config.instance.blkCountTv.text);
        Merge3(4);
        AssertEnd(true, "Congratulations!");
    }

    [Fact] // type 3: a row holding 1, 2, 3 in order (level 4)
    public void RowSequence_WinsWhenARowHoldsIt()
    {
        Open(4);
        // Tapping index 4 raises a 1 whose neighbours are 3s, so nothing merges and row 2 is
        // untouched. The tap only spends a move for the rule to be checked after.
        Board(1, 3, (13, 2));                          // row 2: 1 3 1 2 1: no 1-2-3
        TapAt(4);
        AssertPlaying();
        Board(1, 3, (11, 2));                          // row 2: 1 2 1 3 1
        TapAt(4);
        AssertEnd(true, "Congratulations!");
    }

    [Fact] // type 4 with a row: a column 3, 2, 1 from the top and a row 4, 5 (level 6)
    public void ColumnAndRowSequence_WinsWhenBothAreMet()
    {
        ShowHelp(6);                                   // the dialog holds the 3 column and 2 row blocks, beside the time limit
        var hd = Map.levelHelpDlg;
        // 5 is the 3 column blocks plus the 2 row blocks.
        Assert.Equal(hd.fixHeight + hd.blkHeight * 5, hd.helpDlgObj.GetComponent<RectTransform>().sizeDelta.y);
        LoadPlay();
        Board(1, 3, (20, 3), (15, 2), (10, 1));
        TapAt(4);                                      // the column alone
        AssertPlaying();
        // Board resets every cell, so the column 3, 2, 1 set above is gone; the win shows that a
        // condition met on an earlier move stays counted.
        Board(1, 3, (0, 4), (4, 5));
        TapAt(2);                                      // then the row
        AssertEnd(true, "Congratulations!");
    }

    // ---------------------------------------------------------------- fail conditions

    [Fact] // type 1: time limit (level 2, 60 s)
    public void TimeLimit_FailsWhenTimeIsUp_ThenRestart()
    {
        Open(2);
        // 55 s and then 10 s more put the 60 s limit between the two checks.
        Run(55);
        AssertPlaying();
        Run(10);
        AssertEnd(false, "Time is up!");
        Assert.Equal("00:00", config.instance.tmLmt.text);
        Click("RestartLevel", 3);
        Assert.Equal(2, FileController.instance.curLvlCfg.levelNum);
        Assert.True(LevelHitUp.instance.GetCanClick());
        Assert.False(Dlg.activeSelf);
        Assert.NotEqual("00:00", config.instance.tmLmt.text);
    }

    [Theory] // type 7: a block above the limit, by a tap without merge (level 3, max8 as condi_07)
             // or by a merge (level 7, max7 as condi_09)
    [InlineData(3, false)]
    [InlineData(7, true)]
    public void BlockAboveLimit_Fails(int level, bool byMerge)
    {
        Open(level);
        int limit = level == 3 ? 8 : 7;
        // By merge, 12 goes from limit - 1 to limit and joins the two limit blocks at 11 and 13,
        // making limit + 1. Without merge, 12 is raised straight to limit + 1 among 3s.
        if (byMerge) Board(1, 3, (12, limit - 1), (11, limit), (13, limit));
        else Board(1, 3, (12, limit));
        TapAt(12);
        // Proves a block above the limit exists before the end is asserted.
        Assert.Equal(limit + 1, Player.Blocks().Max(b => b.blockValue));
        AssertEnd(false, "Block limit exceeded!");
    }

    [Fact] // the last move (level 6, 6 moves) makes only the row: the end recorded during its chain comes after it
    public void MovesRunOutDuringAChain_EndsAfterTheChain()
    {
        Open(6);
        for (int n = 0; n < 5; n++)
        {
            Board(1, 3);
            // Index 2 is a 1 surrounded by 3s. After this loop five of the six moves are used.
            TapAt(2);                                  // 1 -> 2, no merge: a move
        }
        AssertPlaying();
        Board(1, 3, (0, 4), (4, 5));
        TapAt(2);                                      // the row 4, 5 alone, with the last move
        AssertEnd(false, "Out of moves!");
        // Relies on the de-duplication in Run: one entry means the out-of-moves tip was shown
        // once, after the chain, and not again.
        Assert.Equal(1, tips.Count(t => t == "Out of moves!"));
    }

    [Fact] // moves run out (level 1, 5 moves), then restart gives the preset board back
    public void MovesRunOut_Fails_ThenRestart()
    {
        Open(1);
        for (int n = 0; n < 5; n++)
        {
            Assert.False(Dlg.activeSelf, "ended after " + n + " taps");
            TapAt(Player.NoMerge());
        }
        AssertEnd(false, "Out of moves!");
        // One HpBar child per remaining move: none after five, five again after restart.
        Assert.Equal(0, Player.HpBar.childCount);
        Click("RestartLevel", 3);
        Assert.True(LevelHitUp.instance.GetCanClick());
        Assert.Equal(5, Player.HpBar.childCount);
        Assert.Equal(0, LevelHitUp.instance.score);
        // Matches the first cell of the preset board checked in PresetLevel_StartsFromItsBoard.
        Assert.Equal(1, Player.Blocks()[0].blockValue);
    }
}
