using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Player;

// The classic game (scene "play"): jobs 8 to 14 of shared/jobs.md, then its rules.
// Boards are set through the game's own Block.Init before a tap. Indexes: 0..4 is the bottom row, +5 one row up.
public class ClassicTests : GameTest
{
    public ClassicTests() => GameController.isSoundPlay = true; // a static the sound test turns off

    static HitUp Hu => HitUp.instance;
    static PropController Pc => PropController.instance;
    /// <summary>
    /// Lives are counted as the children of the hp bar, one child per life.
    /// </summary>
    static int Lives => Hu.hpBar.childCount;
    static int V(int i) => Blocks()[i].blockValue;
    static string Values => string.Join(",", Blocks().Select(b => b.blockValue));
    static bool Open(GameObject g) => g.activeInHierarchy;

    // Starts a classic game and plays the tutorial as the example does.
    static void StartGame()
    {
        // The tutorial taps 0 and then 6 give its two merges; Run(1) lets the help close before
        // the board is tapped.
        Click("OnGameStart");
        TapHelpBlock(0);
        TapHelpBlock(6);
        Assert.True(Host.Click(HitUpHelp.instance.okObj.GetComponent<Button>()));
        Host.Run(1);
    }

    // Sets the whole board: distinct even values 30..78 (no merge, no chain), then the given cells.
    static void Board(params (int idx, int val)[] cells)
    {
        var b = Blocks();
        // Index 12 starts at 30 + 2 * 12 = 54, so a plain tap there is a miss that makes it 55.
        // Later cells override these, so indexes must be 0..24.
        for (int i = 0; i < 25; i++) b[i].Init(i, 30 + 2 * i);
        foreach (var (i, v) in cells) b[i].Init(i, v);
    }

    // A checkerboard of 20 and 40: no merge, and few values for a short settlement.
    static void Flat()
    {
        var b = Blocks();
        // The row plus column parity alternates: 0 is 20, 1 and 5 are 40, 6 is 20, so no two
        // side-by-side blocks are equal.
        for (int i = 0; i < 25; i++) b[i].Init(i, (i % 5 + i / 5) % 2 == 0 ? 20 : 40);
    }

    // Taps the centre block `n` times; on the board of Flat or Board none of them merges.
    static void Miss(int n)
    {
        for (int k = 0; k < n; k++)
        {
            // With Flat, block 12 holds 20, so four misses leave it at 24 and one life of five.
            Host.Tap(Blocks()[12].transform.position);
            Host.Run(0.5f);
        }
    }

    // Tapping 0 merges 0,5,10 (1 with two 2s); four columns hold a triple each: five merges in one tap.
    static void ComboBoard() => Board((0, 1), (5, 2), (10, 2), (1, 11), (6, 11), (11, 11), (2, 13), (7, 13), (12, 13),
        (3, 15), (8, 15), (13, 15), (4, 17), (9, 17), (14, 17));

    // ---------------------------------------------------------------- jobs

    [Fact] // job 8
    public void FirstRun_TutorialMergesTwiceThenOk_BoardTakesTaps()
    {
        Click("OnGameStart");
        Assert.Equal(25, Blocks().Count);
        Assert.True(HitUpHelp.instance);
        Assert.False(Hu.GetCanClick());
        TapHelpBlock(0);
        TapHelpBlock(6);
        // The help board's ten values after both tutorial merges.
        Assert.Equal(new[] { 1, 4, 3, 4, 5, 2, 4, 5, 2, 1 }, Blocks(HitUpHelp.instance.board).Select(b => b.blockValue));
        Assert.True(Host.Click(HitUpHelp.instance.okObj.GetComponent<Button>()));
        Host.Run(1);
        Assert.False(HitUpHelp.instance);
        Assert.True(Hu.GetCanClick());
        // Board() is made of distinct values, so this tap is a miss: 54 becomes 55.
        Board();
        Tap(12);
        Assert.Equal(55, V(12));
    }

    [Fact] // job 9
    public void TapMerge_ThreeConnected_MergeIntoTappedScoreAndRefill()
    {
        StartGame();
        Board((0, 1), (1, 2), (5, 2));
        Tap(0);
        Assert.Equal(3, V(0));                     // 1 goes up to 2, the three 2s merge into a 3
        Assert.Equal(40, Hu.score);                // two blocks of 2 removed: 2 * 10 each
        Assert.Equal(42, V(1));                    // column 1 dropped by one
        Assert.Equal(50, V(5));                    // column 0 too
        Assert.Equal(25, Blocks().Count);          // refilled
        // Refills come in at the top row (index 20 is its first cell) with values 1 to 3.
        Assert.InRange(V(20), 1, 3);
        // One merge gives one unit of box energy.
        Assert.Equal(1, GifBoxEnergy.instance.energyNum);
        Assert.Equal(5, Lives);
        Assert.True(Hu.GetCanClick());
    }

    [Fact] // job 10
    public void NoLivesLeft_SkipRevive_SettlesShowsGameOverThenNewBoard()
    {
        StartGame();
        Flat();
        Miss(4);
        Assert.Equal(1, Lives);
        Assert.Equal(24, V(12));
        // This fifth miss takes the last life and brings up the revive offer with 2 revives left.
        Miss(1);
        var addPower = GameController.instance.addPowerUI;
        Assert.True(Open(addPower));
        Assert.Equal("2", addPower.GetComponent<AddPower>().addPowerTxt.text);
        // Misses score nothing, so the settlement is the board's sum times ten; it is read before
        // the skip changes the board.
        int settled = Blocks().Sum(b => b.blockValue * 10);
        // Six seconds of frames let the settlement finish.
        Click("SkipClick", 6);
        Assert.False(Open(addPower));
        Assert.True(Open(GameController.instance.GameOverUI));
        var over = Hu.gameoverUI;
        Assert.Equal(settled.ToString(), over.scoreTxt.text);
        // 40 is the highest value on the Flat board; block 12 only reached 25.
        Assert.Equal("40", over.maxBlkTxt.text);
        // The data folder is new, so any score is a new best.
        Assert.True(over.newBest.activeSelf);
        Assert.Equal(settled, UnityCallAndroid.instance.bestScore);
        Click("DoOverAnim", 1);
        Assert.False(Open(GameController.instance.GameOverUI));
        Assert.Equal(0, Hu.score);
        Assert.Equal(5, Lives);
        Assert.All(Blocks(), b => Assert.InRange(b.blockValue, 1, 5));
        Assert.True(Hu.GetCanClick());
    }

    [Fact] // job 11
    public void Props_ClickTwiceCancels_EachPropChangesTappedBlockOnce()
    {
        StartGame();
        Board((0, 3), (2, 3), (1, 1));
        Assert.DoesNotContain(Blocks(), b => b.prop.gameObject.activeSelf || b.crownImg.gameObject.activeSelf);
        // Minus one marks every block but index 1, whose value of 1 cannot go lower.
        Click("PropClick", 0.2f);
        Assert.Equal(PropController.PropMode.Dec1Mode, Pc.curPMode);
        Assert.Equal(Enumerable.Range(0, 25).Where(i => i != 1), Blocks().Where(b => b.prop.gameObject.activeSelf).Select(b => b.blockIdx));
        // A second click on the same prop cancels it.
        Click("PropClick", 0.2f);
        Assert.Equal(PropController.PropMode.Common, Pc.curPMode);
        Click("PropClick", 0.2f);
        Tap(0);
        Assert.Equal(2, V(0));
        // Each prop count starts at 1, so one use leaves 0 and the button stops answering.
        Assert.Equal(0, Pc.desPropVal);
        Assert.False(Scenes.Buttons["PropClick"].interactable);
        Click("PropAdd2Click", 0.2f);
        Tap(2);
        Assert.Equal(5, V(2));                      // 3 is the highest a +2 takes (best block 5 - 2)
        Assert.Equal(0, Pc.Add2PropVal);
        Click("PropSmashClick", 0.2f);
        Tap(4);
        Assert.Equal(25, Blocks().Count);
        // Index 9 held 30 + 2 * 9 = 48 and fell into the smashed cell.
        Assert.Equal(48, V(4));                     // smashed: column 4 dropped
        Assert.Equal(0, Pc.SmashPropVal);
        Assert.Equal(PropController.PropMode.Common, Pc.curPMode);
        // Prop taps that merge nothing cost no life, unlike a plain miss.
        Assert.Equal(5, Lives);
        Assert.Equal(0, Hu.score);
    }

    [Fact] // job 12
    public void TreasureBox_EnergyFull_IconOpensBox_RewardCollects_CloseCloses()
    {
        StartGame();
        var ge = GifBoxEnergy.instance;
        // Each combo tap adds at least 8 energy; the loop ends once the box icon shows, with three
        // tries at most.
        for (int k = 0; k < 3 && !ge.boxInitPoi.gameObject.activeSelf; k++)
        {
            ComboBoard();
            Tap(0);
        }
        Assert.True(ge.boxInitPoi.gameObject.activeSelf);
        Click("ShowTreBox", 1);
        Assert.True(Open(Pc.TreBoxDlg));
        Pc.TreBoxDlg.GetComponent<TreBoxctol>().FixAnim();   // the box animation's event
        // One frame after the animation event, so the Animator's state can be read.
        Host.Frame();
        Assert.True(Pc.TreBoxDlg.GetComponent<Animator>().enabled);
        Assert.Equal(0, ge.energyNum);
        Assert.False(Hu.GetCanClick());
        Click("WatchPropView", 1);
        Assert.False(Open(Pc.TreBoxDlg));
        Assert.True(Open(Pc.TreCollectDlg));
        // The reward is random: either a prop count or the score goes up.
        int props = Pc.desPropVal + Pc.Add2PropVal + Pc.SmashPropVal, score = Hu.score;
        Click("collectProp", 1);
        Assert.False(Open(Pc.TreCollectDlg));
        Assert.True(Pc.desPropVal + Pc.Add2PropVal + Pc.SmashPropVal > props || Hu.score > score);
        Assert.True(Hu.GetCanClick());
        Click("ShowTreBox", 1);                     // the icon is shown again once a box closes
        Click("BoxClose", 1);
        Assert.False(Open(Pc.TreBoxDlg));
        Assert.True(Hu.GetCanClick());
    }

    [Fact] // job 13
    public void LeaveAndComeBack_BoardAndScoreRestored_ContinueDialog_MenuSoundReset()
    {
        StartGame();
        Board((0, 1), (1, 2), (5, 2));
        Tap(0);
        string board = Values;
        Click("ShowMemu", 0.2f);
        Assert.True(Open(GameController.instance.memuObj));
        Assert.False(Hu.GetCanClick());
        // The sound setting is a static, so it stays off across the scene changes below.
        Click("OnSndBtnClick", 0.2f);
        Assert.False(GameController.isSoundPlay);
        Click("ShowResetDlog", 1);
        var reset = GameController.instance.resetDlg;
        Assert.True(Open(reset));
        Assert.False(Open(GameController.instance.memuObj));
        // The reset dialog warns with text 99039 that progress will be lost.
        Assert.Equal(TextManager.instance.GetTxt("99039"), reset.GetComponent<ResetDlg>().lostProTv.text);
        Click("hideResetDlog", 1);
        Assert.False(Open(reset));
        Assert.True(Hu.GetCanClick());
        Click("ShowMemu", 0.2f);
        Click("OnHomeUI");
        Assert.True(GameManager.instance);
        Click("OnGameStart");
        // The saved score of 40 is not 0, so a continue dialog is offered and taps wait for it.
        Assert.True(Open(GameController.instance.ContinueDlg));
        Assert.False(HitUpHelp.instance);
        Assert.Equal(board, Values);
        Assert.Equal(40, Hu.score);
        Assert.False(GameController.isSoundPlay);
        Assert.False(Hu.GetCanClick());
        Click("OnGameContinue", 0.5f);
        Assert.False(Open(GameController.instance.ContinueDlg));
        Assert.True(Hu.GetCanClick());
    }

    [Fact] // job 14
    public void Pause_ShowsRecordsOfTheSaveFileAndThisGame_SecondCallCloses()
    {
        StartGame();
        Flat();
        // The first game ends and its settlement becomes the best score in the save file.
        Miss(5);
        Click("SkipClick", 6);
        string best = Hu.gameoverUI.scoreTxt.text;
        Click("DoOverAnim", 1);
        Click("ShowMemu", 0.2f);
        Click("OnHomeUI");
        Click("OnGameStart");
        ComboBoard();
        Tap(0);                                     // a 5-combo record in this game
        Click("ShowPauseUI", 1);
        var sf = ScoreFunction.instance;
        Assert.True(Open(sf.pauseUI));
        Assert.False(Hu.GetCanClick());
        // Both best texts show the saved best, not this game's score.
        Assert.Equal(best, sf.bestScoreText.text);
        Assert.Equal(best, sf.bestScoreTxt.text);
        // 40 is the highest block of the Flat game that ended above.
        Assert.Equal("40", sf.bestScoreBlkTxt.text);
        // The combo tap of this game counts one 5-combo.
        Assert.Equal("1", sf.ComboTxt5.text);
        Assert.Equal(TextManager.instance.GetTxt("99001"), sf.bestScoreTv.text);
        Click("ClosePause", 1);
        Assert.False(Open(sf.pauseUI));
        Assert.True(Hu.GetCanClick());
    }

    // ---------------------------------------------------------------- rules

    [Theory] // the tapped block goes up by one; with two or more connected blocks of that value it merges
    [InlineData(0, false)] // 7 beside, 0 only diagonal: two connected
    [InlineData(8, true)]  // 7 beside, 8 beside 7: three connected
    public void Merge_NeedsThreeConnected(int other, bool merges)
    {
        StartGame();
        // Tapping 6 raises its 1 to 2; 7 beside it holds 2, and other is either only diagonal (0)
        // or beside 7 (8).
        Board((6, 1), (7, 2), (other, 2));
        Tap(6);
        Assert.Equal(merges ? 3 : 2, V(6));
        Assert.Equal(merges ? 40 : 0, Hu.score);
        // No merge makes the tap a miss, which costs a life.
        Assert.Equal(merges ? 5 : 4, Lives);
        // After the merge, 54 (30 + 2 * 12) drops from index 12 into 7; without it 7 keeps its 2.
        Assert.Equal(merges ? 54 : 2, V(7));
    }

    [Fact] // a miss costs a life; a plain tap merge gives none back, a chain merge gives one
    public void Lives_MissCostsOne_ChainMergeGivesOneBack()
    {
        StartGame();
        Board();
        Tap(12);
        Assert.Equal(4, Lives);
        Assert.Equal(55, V(12));
        Board((0, 1), (1, 2), (5, 2));
        Tap(0);
        Assert.Equal(40, Hu.score);
        Assert.Equal(4, Lives);
        // Score 40 and lives 4 carry over from the taps above; only the blocks are set again.
        Board((0, 1), (1, 2), (5, 2), (14, 9), (19, 9), (24, 9));
        Tap(0);
        Assert.Equal(10, V(14));                    // the triple of 9 merged by itself
        // The chain removes two blocks of 9: 2 * 90 = 180.
        Assert.Equal(40 + 40 + 180, Hu.score);
        // The chain merge gives back the life lost at the first tap.
        Assert.Equal(5, Lives);
    }

    [Fact] // five merges in one tap: the 5-combo record, its box energy (4) on top of one per merge
    public void ChainOfFiveMerges_RecordsCombo5_AddsBoxEnergy()
    {
        StartGame();
        ComboBoard();
        Tap(0);
        // Column 0 ends as 3; each triple in columns 1 to 4 merges into one value higher.
        Assert.Equal(new[] { 3, 12, 14, 16, 18 }, Blocks().Take(5).Select(b => b.blockValue));
        Assert.Equal("1", Hu.ComboTxt5.text);
        Assert.Equal("0", Hu.ComboTxt10.text);
        // refills (1..3) may merge on: one more each; the 5th merge gives its 4 in place of 1
        int more = Hu.score - (40 + 220 + 260 + 300 + 340);
        // Refills may merge on for up to 600 more points.
        Assert.InRange(more, 0, 600);
        // Four merges at 1 plus 4 for the fifth make 8; each further merge scores at least 20 (two
        // 1s), so more / 20 bounds its energy.
        Assert.InRange(GifBoxEnergy.instance.energyNum, 8, 8 + more / 20);
    }

    [Theory] // a prop merge changes the tapped block, consumes the prop and gives a life back
    [InlineData("PropClick", 5, 4, 80)]      // 5 goes down to 4, merges two 4s: 5
    [InlineData("PropAdd2Click", 1, 3, 60)]  // 1 goes up to 3, merges two 3s: 4
    public void PropMerge_ConsumesProp_GivesLifeBack(string prop, int val, int others, int score)
    {
        StartGame();
        Board();
        // A miss first, so there is a life for the prop merge to give back.
        Tap(12);
        Assert.Equal(4, Lives);
        Board((0, val), (1, others), (5, others));
        Click(prop, 0.2f);
        Tap(0);
        Assert.Equal(others + 1, V(0));
        // Two blocks of the others' value are removed: 2 * 4 * 10 = 80, or 2 * 3 * 10 = 60.
        Assert.Equal(score, Hu.score);
        Assert.Equal(5, Lives);
        Assert.Equal(0, prop == "PropClick" ? Pc.desPropVal : Pc.Add2PropVal);
    }

    [Theory] // minus one refuses a block of 1; plus two refuses a block above best block (5) - 2
    [InlineData("PropClick", 1)]
    [InlineData("PropAdd2Click", 4)]
    public void Prop_RefusesBlockOutOfRange_KeepsPropAndLives(string prop, int val)
    {
        StartGame();
        // Every other cell holds 30 or more, so nothing else merges.
        Board((0, val));
        Click(prop, 0.2f);
        var mode = Pc.curPMode;
        Tap(0);
        Assert.Equal(val, V(0));
        Assert.Equal(1, prop == "PropClick" ? Pc.desPropVal : Pc.Add2PropVal);
        // A refused tap keeps the prop selected.
        Assert.Equal(mode, Pc.curPMode);
        Assert.Equal(5, Lives);
        Assert.True(Hu.GetCanClick());
    }

    [Fact] // two revives per game (AddPower counts them down), then the game is over at once
    public void Revive_TwoPerGame_EachGivesOneLife()
    {
        StartGame();
        Flat();
        var addPower = GameController.instance.addPowerUI;
        foreach (var left in new[] { "2", "1" })
        {
            // The first offer comes after five misses; a revive gives back only one life, so one
            // more miss brings the second.
            Miss(left == "2" ? 5 : 1);
            Assert.True(Open(addPower));
            Assert.Equal(left, addPower.GetComponent<AddPower>().addPowerTxt.text);
            if (left == "1") Click("WatchView", 0);       // tapped twice before the reward: one life
            Click("WatchView", 1);
            Assert.False(Open(addPower));
            Assert.Equal(1, Lives);
            Assert.True(Hu.GetCanClick());
        }
        // With no revive left, the last miss opens no offer.
        Miss(1);
        Assert.False(Open(addPower));
        // Six seconds of frames let the settlement end in game over.
        Host.Run(6);
        Assert.True(Open(GameController.instance.GameOverUI));
    }

    [Fact] // lives, props, energy and sound come back as saved; a score of 0 asks no continue
    public void SavedGame_RestoredAsSaved()
    {
        StartGame();
        Board((0, 1), (1, 2), (5, 2));
        // Index 12 holds 54 here, so this is a miss: lives go down to 4.
        Tap(12);
        Click("PropClick", 0.2f);
        // Minus one on index 3 (36 becomes 35) uses the prop and leaves 1, 2, 2 at 0, 1 and 5
        // untouched.
        Tap(3);
        Click("ShowMemu", 0.2f);
        Click("OnSndBtnClick", 0.2f);
        string board = Values;
        int energy = GifBoxEnergy.instance.energyNum;
        Click("OnHomeUI");
        Click("OnGameStart");
        Assert.Equal(board, Values);
        Assert.Equal(4, Lives);
        Assert.Equal(0, Pc.desPropVal);
        Assert.Equal(1, Pc.Add2PropVal);
        Assert.Equal(energy, GifBoxEnergy.instance.energyNum);
        Assert.False(GameController.isSoundPlay);
        // The score is still 0, so no continue dialog is offered.
        Assert.False(Open(GameController.instance.ContinueDlg));
        Assert.True(Hu.GetCanClick());
        Tap(0);                                     // and it plays on: the merge set before leaving
        Assert.Equal(40, Hu.score);
    }

    [Fact] // the app closed at the revive offer: opened again, the offer is back, then the settlement
    public void SavedAtGameOver_ReopensAtReviveOffer()
    {
        StartGame();
        Flat();
        Miss(5);
        string board = Values;
        // Loading home without the menu, as when the app is opened again.
        SceneManager.LoadScene("home");
        Host.Run(1);
        Click("OnGameStart");
        Assert.Equal(board, Values);
        Assert.Equal(0, Lives);
        var addPower = GameController.instance.addPowerUI;
        Assert.True(Open(addPower));
        Assert.Equal("2", addPower.GetComponent<AddPower>().addPowerTxt.text);
        Assert.False(Hu.GetCanClick());
        Click("SkipClick", 6);
        Assert.True(Open(GameController.instance.GameOverUI));
        // The settlement equals the saved board's sum times ten.
        Assert.Equal(board.Split(',').Sum(v => int.Parse(v) * 10).ToString(), Hu.gameoverUI.scoreTxt.text);
    }
}
