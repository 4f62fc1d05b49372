/*
 * These tests drive the home scene through clicks, key presses and simulated time, then check its
 * singleton services, dialogs, audio, texts and data loaders. Each test inherits GameTest's setup:
 * a fresh data folder, a fixed random seed, English as the language, and "home" loaded and run for
 * one second. The static helpers read state from the singletons: the SoundController's audio
 * sources and the Android call log. Click asserts that a button answered and then advances time.
 * PlayUntilGameOver carries a classic game from its help steps to the game-over screen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 1-7 (home scene and its services), the rules of TextManager and SoundController, and job 18 (LoadJsonData, CSV).
public class HomeTests : GameTest
{
    static UnityCallAndroid Android => UnityCallAndroid.instance;
    static AudioSource Audio => SoundController.instance.GetComponent<AudioSource>();   // the music
    /// <summary>
    /// GetComponentsInChildren also returns the controller's own source, so index 0 is the music
    /// and index 1 is the next source, which is used for effect sounds.
    /// </summary>
    static AudioSource Effects => SoundController.instance.GetComponentsInChildren<AudioSource>()[1];
    /// <summary>
    /// The d &amp;&amp; test skips dialogs whose objects have been destroyed, because Unity objects
    /// test false once destroyed. First throws if no live dialog has the name.
    /// </summary>
    static GameObject Dialog(string name) => Scenes.Dialogs.First(d => d && d.name == name);

    /// <summary>
    /// This follows the help steps (tap blocks 0 and 6, press OK), makes one merging tap, then taps
    /// without merging until the board stops taking clicks. Finally it skips to the end, so
    /// GameOverUI is showing when it returns.
    /// </summary>
    static void PlayUntilGameOver()
    {
        Player.TapHelpBlock(0);
        Player.TapHelpBlock(6);
        Assert.True(Host.Click(HitUpHelp.instance.okObj.GetComponent<Button>()));
        Host.Run(1);
        Player.Tap(Player.Merge());
        // The 40-tap cap keeps the loop finite if the game never stops accepting clicks.
        for (int n = 0; n < 40 && HitUp.instance.GetCanClick(); n++) Player.Tap(Player.NoMerge());
        // The long 10-second run gives the game-over screen time to come up after the skip.
        Click("SkipClick", 10);
    }

    [Fact] // job 1
    public void AppStart_LoadsDataBringsUpServicesOnceAndPlaysTheHomeIntro()
    {
        var files = FileController.instance;
        Assert.Equal(7, files.lcon_list.Count);
        Assert.All(files.lcon_list, l => Assert.Contains(l.winConds, c => c != null));
        Assert.Equal("Do you really want to quit?", TextManager.instance.GetTxt("99062"));
        Assert.True(Audio.isPlaying && Audio.loop);
        Assert.Equal("BgHome", Audio.clip.name);
        Assert.Contains("ShowFloatAd", Android.calls);
        Assert.True(Scenes.Buttons["RemoveAd"].interactable);
        // After the constructor's one-second run, the intro should have brought moveObj1 to x = 0,
        // checked to 3 decimal places.
        Assert.Equal(0, GameManager.instance.moveObj1.transform.localPosition.x, 3);

        var services = new Object[] { files, TextManager.instance, SoundController.instance, Android, BgIAPController.instance };
        Click("OnGameStart");
        Click("ShowMemu", 0.3f);
        Click("OnHomeUI");
        Assert.True(GameManager.instance);
        Assert.Equal(services, new Object[] { FileController.instance, TextManager.instance, SoundController.instance, Android, BgIAPController.instance });
        Assert.Single(Object.FindObjectsOfType<FileController>());
        Assert.Equal("BgHome", Audio.clip.name);
    }

    [Fact] // job 2
    public void ClassicButton_OpensThePlaySceneWithAFullBoard()
    {
        Click("OnGameStart");
        // A false test here means the home scene's GameManager was destroyed with its scene.
        Assert.False(GameManager.instance);
        Assert.True(GameController.instance && HitUp.instance);
        // 25 blocks means every cell of the board is filled at the start.
        Assert.Equal(25, Player.Blocks().Count);
        Assert.Equal(FileController.GameMode.EndlessMode, FileController.instance.gameMode);
        Assert.Contains("AnalyticsEvent view mode_classic fun_event", Android.calls);
    }

    [Theory] // job 3: the level button and the mode button
    [InlineData("LoadLevel")]
    [InlineData("OnGameMode")]
    public void LevelButtons_OpenTheLevelMapWithItsFirstPage(string button)
    {
        Click(button);
        Assert.False(GameManager.instance);
        Assert.True(LevelManager.instance);
        // The 7 levels from the first test, at 6 per page, make two pages: 6 on the first page and
        // 1 on the second, hence the footer "1/2".
        Assert.Equal(6, LevelManager.instance.page.GetComponentsInChildren<Level>().Length);
        Assert.Equal("1/2", LevelManager.instance.footer.pageTv.text);
    }

    [Fact] // job 4
    public void Leaderboard_ShowsTheBoardWithTheBestScoreOfTheEndedGame()
    {
        Click("OnGameStart");
        PlayUntilGameOver();
        Assert.True(GameController.instance.GameOverUI.activeSelf);
        // The score is read before leaving the play scene. The data folder is fresh, so this one
        // game's score must be the best score that is reported to Android.
        int score = HitUp.instance.score;
        Assert.True(score > 0);
        Click("ShowMemu", 0.3f);
        Click("OnHomeUI");

        Click("ShowScoreBoard");
        Assert.Equal("ShowScoreBoard", Android.calls.Last());
        Assert.Equal(score, Android.bestScore);
    }

    [Fact] // job 5
    public void RemoveAds_NotesPanelOpensAndClosesAndAnUnpaidPurchaseKeepsTheButton()
    {
        var panel = GameManager.instance.PurNotesPanel;
        var notes = panel.GetComponent<PurchaseNoteDlg>();
        Click("RemoveAd");
        Assert.True(panel.activeSelf);
        Assert.Equal("Remove all ads for good with a one-time purchase.", notes.buyDisTv.text);
        Assert.Equal("Cancel", notes.cancelTv.text);
        Assert.Equal("Continue", notes.continueTv.text);
        Click("CancelRemoveAd");
        Assert.False(panel.activeSelf);

        Click("RemoveAd");
        // Continuing starts a purchase that never gets paid, so removeAd stays false and the
        // button stays usable.
        Click("LoadRemoveAd");
        Assert.False(panel.activeSelf);
        Assert.Equal("ReMoveAd", Android.calls.Last());
        Assert.False(Android.removeAd);
        Assert.True(Scenes.Buttons["RemoveAd"].interactable);
    }

    [Fact] // job 1, the other branch: ads already removed
    public void HomeWithAdsRemoved_DisablesTheRemoveAdButton()
    {
        // The flag is set before home reloads, because the scene reads it as it starts.
        Android.removeAd = true;
        SceneManager.LoadScene("home");
        Host.Run(1);
        Assert.False(Scenes.Buttons["RemoveAd"].interactable);
        // Host.Click returns false because the disabled button does not answer.
        Assert.False(Host.Click(Scenes.Buttons["RemoveAd"]));
    }

    [Fact] // job 6
    public void RateUs_OpensTheStorePage()
    {
        // The count is taken first because the URL list persists across tests. Only the increase
        // of one is checked.
        int opened = Application.OpenedURLs.Count; // kept by the engine across tests
        Click("RateUs");
        Assert.Equal(opened + 1, Application.OpenedURLs.Count);
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.number", Application.OpenedURLs.Last());
        Assert.Equal("Ok", Effects.played.Last().name);
    }

    [Fact] // job 7
    public void QuitAndVipDialogs_ShowTheirTextsAndAnimations()
    {
        var quit = Dialog("QuitDlg");
        Host.Press(KeyCode.Escape);                 // the back key
        Host.Run(0.5f);
        var q = quit.GetComponent<QuitDlg>();
        Assert.Equal(new[] { "Do you really want to quit?", "Resume", "Quit" }, new[] { q.quitTipTxt.text, q.resumeTxt.text, q.quitTxt.text });
        Click("Resume");
        Assert.False(quit.activeSelf);
        // The dialog is reopened so the quit path can be tested after the resume path closed it.
        Host.Press(KeyCode.Escape);
        Click("QuitClick");
        Assert.True(Application.HasQuit);

        // Only 0.15 seconds pass, and the check on diaAnimObj's z angle below requires that its
        // rotation has already begun.
        Click("Vip", 0.15f);
        var vip = Dialog("VipDlg");
        Assert.True(vip.activeSelf);
        Assert.Equal("VIP Club", vip.GetComponent<VipDlg>().diaTitleTv.text);
        Assert.Equal("No interstitial ads", vip.GetComponent<VipDlg>().removeInterAdsTv.text);
        var v = vip.GetComponentInChildren<Vip>();
        Assert.Equal(3, v.ringList.Count);
        Assert.Equal(5, v.shineObjs.Count);
        Assert.NotEqual(0f, v.diaAnimObj.transform.eulerAngles.z);
        Click("CloseVip");
        Assert.False(vip.activeSelf);
    }

    [Theory] // TextManager: the device language picks the text; other languages get English
    [InlineData(SystemLanguage.German, "Willst du das Spiel wirklich beenden?", "Fortsetzen")]
    [InlineData(SystemLanguage.French, "Voulez-vous vraiment quitter ?", "Reprendre")]
    [InlineData(SystemLanguage.Japanese, "Do you really want to quit?", "Resume")]
    public void Texts_ComeInTheDeviceLanguage(SystemLanguage language, string tip, string resume)
    {
        // The language is changed after setup, so the dialog picks its texts when it is activated
        // here. Japanese has no text of its own and falls back to English.
        Application.systemLanguage = language;
        var quit = Dialog("QuitDlg");
        quit.SetActive(true);
        Host.Run(0.1f);
        Assert.Equal(tip, quit.GetComponent<QuitDlg>().quitTipTxt.text);
        Assert.Equal(resume, quit.GetComponent<QuitDlg>().resumeTxt.text);
    }

    [Fact] // TextManager: an id without a text shows the id
    public void Text_OfAnUnknownId_IsTheId()
    {
        Assert.Equal("12345", TextManager.instance.GetTxt("12345"));
    }

    [Fact] // a second copy of a service goes away, the first stays
    public void SecondServiceCopies_GoAway()
    {
        var (tm, sc) = (TextManager.instance, SoundController.instance);
        var extra = new GameObject("extra");
        var tm2 = extra.AddComponent<TextManager>();
        var sc2 = extra.AddComponent<SoundController>();
        // Running time lets the extra components start up and destroy themselves. Destroyed
        // components then test false.
        Host.Run(0.1f);
        Assert.False(tm2);
        Assert.False(sc2);
        Assert.Same(tm, TextManager.instance);
        Assert.Same(sc, SoundController.instance);
    }

    [Fact] // SoundController: nothing plays while the sound is off; turning it on restarts the music
    public void SoundOff_PlaysNothingUntilTurnedOn()
    {
        SoundController.instance.UpdateSetting(false);
        Assert.False(Audio.isPlaying);
        // Clip counts from both sources are summed, so any sound from the clicks or the reload
        // below would raise the total.
        int played = Audio.played.Count + Effects.played.Count;
        Click("RateUs");
        Click("RemoveAd");
        Click("CancelRemoveAd");
        SceneManager.LoadScene("home");
        Host.Run(1);
        Assert.Equal(played, Audio.played.Count + Effects.played.Count);
        Assert.False(Audio.isPlaying);

        // Turning the sound on must restart the home music at once, without waiting for a scene
        // load.
        SoundController.instance.UpdateSetting(true);
        Assert.True(Audio.isPlaying);
        Assert.Equal("BgHome", Audio.played.Last().name);
        Click("RateUs");
        Assert.Equal("Ok", Effects.played.Last().name);
    }

    [Fact] // job 18
    public void JsonAndCsv_ReadTheGameDataAndAFile()
    {
        var levels = LoadJsonData.JsonToObj<LevelConfig>("leveldata/levelConfig");
        Assert.Equal(Enumerable.Range(1, 7), levels.Select(l => l.levelNum));
        Assert.Contains(LoadJsonData.JsonToObj<LanText>("textdata/textdata"), t => t.id == "99062" && t.fr_fr == "Voulez-vous vraiment quitter ?");

        var csv = CSV.GetInstance();
        Assert.Same(csv, CSV.GetInstance());
        csv.loadFileRes("leveldata", "conditions");
        // Row 0 is the header, and getString takes the row first, then the column.
        Assert.Equal("cId", csv.getString(0, 0));
        // Trim makes the check ignore whitespace around the cell's text.
        Assert.Equal("score100", csv.getString(1, 0).Trim());
        Assert.Equal(100, csv.getInt(1, 2));

        string dir = Application.persistentDataPath;
        // The text has three lines and ends with a newline. The count of 3 shows that the trailing
        // newline adds no empty row.
        File.WriteAllText(Path.Combine(dir, "t.csv"), "name,n\nab,42\ncd,-7\n");
        csv.loadFile(dir, "t.csv");
        Assert.Equal(3, csv.m_arraydata.Count);
        Assert.Equal("cd", csv.getString(2, 0));
        Assert.Equal(42, csv.getInt(1, 1));
        // Row 0, column 1 holds the header "n", which is not a number, so getInt throws.
        Assert.Throws<System.FormatException>(() => csv.getInt(0, 1));
    }

    [Fact] // job 18: a missing file leaves the table empty instead of the last one
    public void CsvLoadFile_OfAMissingFile_LeavesAnEmptyTable()
    {
        var csv = CSV.GetInstance();
        // A resource is loaded first so the table is not empty. The failed load must then clear it
        // rather than keep these rows.
        csv.loadFileRes("leveldata", "conditions");
        csv.loadFile(Application.persistentDataPath, "missing.csv");
        Assert.Empty(csv.m_arraydata);
    }
}
