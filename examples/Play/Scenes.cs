/*
 * Builds each scene's objects in code when the host loads that scene by name, and wires the game
 * scripts' fields to new objects, Texts and prefabs. Every builder starts with Begin, which
 * empties the shared Buttons and Dialogs registries. Btn and Bind then file bound buttons by key,
 * and Dialog files dialogs; Program reads both to click and to print. Prefab templates from Block
 * and Prefab are passed to Host.MarkAsset. Order matters inside a builder: fields are assigned
 * before TextsUnder fills the rest, and copies of another object's fields come after that object
 * is filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Unity's part: the scenes' objects, the inspector values the scripts read, the prefabs they copy and the bound
// buttons. Fields left null are filled by the engine stand-in (named after the field), so only what matters is set.
public static class Scenes
{
    // The bound buttons of the loaded scenes, by the name of their handler ("OnGameStart", "PropClick", ...).
    public static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
    // The dialogs and panels of the loaded scene, for the host to show when open.
    public static readonly List<GameObject> Dialogs = new List<GameObject>();

    /// <summary>
    /// Both "levelmap" and "Level" load the same map builder.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("home", Home);
        Host.RegisterScene("play", Play);
        Host.RegisterScene("levelmap", LevelMap);
        Host.RegisterScene("Level", LevelMap);
        Host.RegisterScene("playlevel", PlayLevel);
    }

    static GameObject Go(string name, Transform parent = null, bool active = true, float w = 100, float h = 100, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        // SetParent with false keeps local values, and localPosition below is relative to the
        // parent, e.g. x = 70 puts the object 70 units right of its parent's origin.
        g.transform.SetParent(parent, false);
        // The cast expects every object built here to carry a RectTransform.
        var rt = (RectTransform)g.transform;
        rt.sizeDelta = new Vector2(w, h);
        rt.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    static GameObject Dialog(string name, Transform parent = null)
    {
        // Dialogs start hidden at 600 by 800 and are listed in Dialogs, so Show prints them once
        // the game opens them.
        var g = Go(name, parent, false, 600, 800);
        Dialogs.Add(g);
        return g;
    }

    // A button on `g` calling `calls`, kept in Buttons under `key` (null: not kept, e.g. inside a prefab).
    static Button Bind(GameObject g, string key, params UnityAction[] calls)
    {
        var b = g.GetComponent<Button>();
        // Listeners run in the order given, e.g. the ShowTreBox button calls ge.Reset before
        // pc.ShowTreBox(4).
        foreach (var c in calls) b.onClick.AddListener(c);
        // A key bound twice keeps the later button; with a null key the button is reachable only
        // through the field that holds it.
        if (key != null) Buttons[key] = b;
        return b;
    }

    /// <summary>
    /// The object is named after its key, and Show lists buttons by object name.
    /// </summary>
    static Button Btn(string key, Transform parent, params UnityAction[] calls) => Bind(Go(key, parent), key, calls);

    // Texts under their own parent item, at distinct positions (the code colours and hides the parents; config keys by position).
    static Text[] Items(string name, Transform parent, int n = 4)
    {
        var texts = new Text[n];
        for (int i = 0; i < n; i++)
            texts[i] = Add<Text>(name + i, Go(name + "Item" + i, parent, true, 60, 60, 70 * i).transform);
        return texts;
    }

    // The public Text fields still empty get a Text under `parent` (so a dialog's texts live in the dialog).
    static void TextsUnder(Component c, Transform parent)
    {
        // GetFields returns only public fields; fields already set are kept, so a builder assigns
        // its own Texts before calling this.
        foreach (var f in c.GetType().GetFields())
            if (f.FieldType == typeof(Text) && f.GetValue(c) == null)
                f.SetValue(c, Add<Text>(f.Name, parent));
    }

    /// <summary>
    /// Only the name is set on each clip.
    /// </summary>
    static AudioClip[] Clips(params string[] names) => Array.ConvertAll(names, n => new AudioClip { name = n });

    static void Begin()
    {
        // The new scene's buttons and dialogs replace the old ones, so a key names a button of the
        // scene loaded last.
        Buttons.Clear();
        Dialogs.Clear();
    }

    // ---------------------------------------------------------------- home
    public static void Home()
    {
        Begin();
        if (FileController.instance == null) // the services come with the first home and stay (DontDestroyOnLoad)
        {
            Add<FileController>("FileController");
            Add<TextManager>("TextManager");
            var snd = Add<SoundController>("SoundController");
            // One clip per enum name, in the order Enum.GetNames gives, which follows the enum's
            // values.
            snd.otherClips = Clips(Enum.GetNames(typeof(SoundController.Others)));
            snd.propClips = Clips(Enum.GetNames(typeof(SoundController.Prop)));
            snd.gifBoxClips = Clips(Enum.GetNames(typeof(SoundController.GifBox)));
            snd.comboClips = Clips("combo5", "combo10", "combo15", "combo20");
            snd.hitClips = Clips("hit0", "hit1", "hit2", "hit3", "hit4");
            Add<UnityCallAndroid>("UnityCallAndroid");
            Add<BgIAPController>("BgIAPController");
        }
        var gm = Add<GameManager>("GameManager");
        // The GameManager object is listed as a dialog, so Show prints the home screen's texts and
        // buttons.
        Dialogs.Add(gm.gameObject);
        var t = gm.transform;
        gm.removeAd = Add<Image>("removeAd", t);
        Bind(gm.removeAd.gameObject, "RemoveAd", gm.RemoveAd);
        gm.PurNotesPanel = Dialog("PurNotesPanel", t);
        gm.PurNotesPanel.AddComponent<PurchaseNoteDlg>();
        Btn("CancelRemoveAd", gm.PurNotesPanel.transform, gm.CancelRemoveAd);
        Btn("LoadRemoveAd", gm.PurNotesPanel.transform, gm.LoadRemoveAd);
        Btn("OnGameStart", t, gm.OnGameStart);
        Btn("LoadLevel", t, gm.LoadLevel);
        Btn("OnGameMode", t, gm.OnGameMode);
        Btn("ShowScoreBoard", t, gm.ShowScoreBoard);
        Btn("RateUs", t, gm.RateUs);
        // Made at the root rather than under GameManager, and hidden until opened.
        var quit = gm.quitDlg = Dialog("QuitDlg"); // the back key's dialog
        Btn("QuitClick", quit.transform, quit.AddComponent<QuitDlg>().QuitClick);
        // Resume only hides the dialog again.
        Btn("Resume", quit.transform, () => quit.SetActive(false));
        var vip = Dialog("VipDlg");
        vip.AddComponent<VipDlg>();
        Add<Vip>("Vip", vip.transform);
        Btn("Vip", t, () => vip.SetActive(true));
        Btn("CloseVip", vip.transform, () => vip.SetActive(false));
    }

    // ---------------------------------------------------------------- prefabs
    // tag "Block" for the main board; the tutorial boards' own prefabs are tagged "BlockHelp"/"BlockProp" (their refills too)
    static GameObject Block(string tag = "Block")
    {
        var b = Go(tag);
        // The object's name and tag are both the tag, e.g. "BlockHelp" for the tutorial board.
        b.tag = tag;
        var blk = b.AddComponent<Block>();
        blk.prop = Add<Image>("prop", b.transform, false);         // the marks start hidden; the game shows them
        blk.crownImg = Add<Image>("crownImg", b.transform, false);
        b.AddComponent<Button>();
        b.AddComponent<BoxCollider2D>();
        // Marked as an asset: a template for the scripts to copy, like each prefab made here.
        Host.MarkAsset(b);
        return b;
    }

    static GameObject Prefab<T>(string name) where T : Component
    {
        var g = Go(name);
        g.AddComponent<T>();
        Host.MarkAsset(g);
        return g;
    }

    static Transform Board(Transform parent) => Go("board", parent, true, 600, 600).transform;

    // The board-side props (PropController) with its treasure box dialogs, for play and playlevel.
    static PropController Props()
    {
        var pc = Add<PropController>("Props");
        var t = pc.transform;
        // Each prop button is bound to its handler and doubles as that prop's parent object.
        pc.desPropParent = Btn("PropClick", t, pc.PropClick).gameObject;
        pc.Add2PropParent = Btn("PropAdd2Click", t, pc.PropAdd2Click).gameObject;
        pc.SmashPropParent = Btn("PropSmashClick", t, pc.PropSmashClick).gameObject;
        // Arrays of three empty slots, as many as the three props above.
        pc.gifBox = new Sprite[3];
        pc.gifBoxZero = new Sprite[3];
        pc.propValNum = new Image[3];
        pc.gifBoxImg = new Image[3];
        var box = Dialog("TreBoxDlg");
        var tb = box.AddComponent<TreBoxctol>();
        // Five empty slots each for the box's sprites and colours.
        tb.boxSps = new Sprite[5];
        tb.boxColor = new Color[5];
        tb.openBtn = Btn("WatchPropView", box.transform, pc.WatchPropView).GetComponent<Image>();
        tb.closeBtn = Btn("BoxClose", box.transform, pc.BoxClose).GetComponent<Image>();
        // The box's remaining Text fields are made inside the box dialog.
        TextsUnder(tb, box.transform);
        pc.TreBoxDlg = box;
        var col = Dialog("TreCollectDlg");
        var cb = col.AddComponent<PropCollectBox>();
        // Four item Texts for the collected props, set before TextsUnder fills the box's other
        // Texts.
        cb.propNums = Items("propNum", col.transform);
        Btn("collectProp", col.transform, pc.collectProp);
        TextsUnder(cb, col.transform);
        pc.TreCollectDlg = col;
        return pc;
    }

    // ---------------------------------------------------------------- play (classic)
    public static void Play()
    {
        Begin();
        var block = Block();
        var gc = Add<GameController>("GameController");
        var hu = Add<HitUp>("GameTable");
        var pc = Props();
        var ge = Add<GifBoxEnergy>("GifBoxEnergy");
        var sf = Add<ScoreFunction>("Records");
        var t = hu.transform;

        hu.block = block;
        hu.board = Board(t);
        // The hp bar sits 400 above the table; Program counts its children as lives.
        hu.hpBar = Go("hpBar", t, true, 400, 60, 0, 400).transform;
        hu.hpWidth = 60;
        // HitUp and ScoreFunction get the same save name.
        hu.nameOfSaveData = sf.nameOfSaveData = "hitup";
        hu.comboAnim = new Image[4];
        hu.scale = new GameObject[3];
        hu.flyScore = Prefab<FlyScore>("FlyScore");
        hu.animPfb = Prefab<ComboAnim>("ComboAnim");
        hu.menuBtn = Btn("ShowMemu", t, gc.ShowMemu).gameObject;
        // One pause button serves both HitUp and GameController.
        hu.buttonPause = gc.buttonPause = Btn("ShowPauseUI", t, sf.ShowPauseUI).gameObject;

        gc.GameTable = hu.gameObject;
        gc.propParent = pc.gameObject;
        gc.GameOverUI = Dialog("GameOverUI");
        gc.gameOverPanel = Go("GameOverPanel", gc.GameOverUI.transform);
        hu.gameoverUI = gc.gameOverPanel.AddComponent<GameOverDlg>();
        // The game-over panel's GameOverDlg and GameController share one score Text.
        gc.scoreTv = hu.gameoverUI.scoreTxt = Add<Text>("score", gc.gameOverPanel.transform);
        Btn("DoOverAnim", gc.gameOverPanel.transform, gc.DoOverAnim);
        gc.addPowerUI = Dialog("AddPower");
        // This panel reuses the name GameOverPanel but lives under the revive dialog.
        var panel = Go("GameOverPanel", gc.addPowerUI.transform).transform;
        gc.addPowerUI.AddComponent<AddPower>().addPowerTxt = Add<Text>("revives", panel);
        Btn("WatchView", panel, gc.WatchView);
        Btn("SkipClick", panel, gc.SkipClick);
        gc.resetDlg = Dialog("ResetDlg");
        panel = Go("ResetPanel", gc.resetDlg.transform).transform;
        TextsUnder(gc.resetDlg.AddComponent<ResetDlg>(), panel);
        Btn("RestartGame", panel, gc.RestartGame);
        Btn("hideResetDlog", panel, gc.hideResetDlog);
        gc.memuObj = Dialog("Menu");
        // Unlike the other dialogs, the menu starts open, right after Dialog hid it.
        gc.memuObj.SetActive(true);
        Btn("OnHomeUI", gc.memuObj.transform, hu.OnHomeUI);
        Btn("OnSndBtnClick", gc.memuObj.transform, gc.OnSndBtnClick);
        Btn("ShowResetDlog", gc.memuObj.transform, gc.ShowResetDlog);
        gc.ContinueDlg = Dialog("ContinueDlg");
        Add<Text>("title", gc.ContinueDlg.transform).text = "Continue the last game?";
        Btn("OnGameContinue", gc.ContinueDlg.transform, hu.OnGameContinue);

        // records and pause: the pause panel sits in the records layer, which it shows and hides
        sf.pauseUI = hu.pauseUI = Dialog("Pause");
        // Reparented under Records with local values kept; TextsUnder then puts each empty Text of
        // ScoreFunction inside the pause panel.
        sf.pauseUI.transform.SetParent(sf.transform, false);
        TextsUnder(sf, sf.pauseUI.transform);
        // the records are the same objects for HitUp, which updates them during play
        hu.bestScoreText = sf.bestScoreText; hu.bestScoreBlkVal = sf.bestScoreBlkVal; hu.bestScoreTxt = sf.bestScoreTxt; hu.bestScoreBlkTxt = sf.bestScoreBlkTxt;
        // Like the line above, these copies must follow TextsUnder, before which the ScoreFunction
        // fields are still null.
        hu.ComboTxt5 = sf.ComboTxt5; hu.ComboTxt10 = sf.ComboTxt10; hu.ComboTxt15 = sf.ComboTxt15; hu.ComboTxt20 = sf.ComboTxt20;
        // These objects are made once and given to both scripts.
        hu.bestScoreBlk = sf.bestScoreBlk = Add<Image>("bestScoreBlk", sf.transform);
        hu.bestScoreBg = sf.bestScoreBg = Go("bestScoreBg", sf.transform);
        hu.mask = sf.mask = Go("mask", sf.transform);
        Btn("ClosePause", sf.pauseUI.transform, sf.ShowPauseUI);

        ge.ShowBoxEnergy = 10;
        ge.boxInitPoi = Go("boxIcon", ge.transform, false).transform;
        Bind(ge.boxInitPoi.gameObject, "ShowTreBox", ge.Reset, () => pc.ShowTreBox(4));

        // the tutorial dialog: a demo board of 5 x 2 that merges twice, then OK
        var help = Go("HelpUI");
        var dlg = Go("HelpUIDlg", help.transform);
        dlg.AddComponent<HelpController>();
        var hh = dlg.AddComponent<HitUpHelp>();
        hh.board = Go("helpBoard", dlg.transform, true, 600, 250).transform;
        hh.block = Block("BlockHelp");
        hh.demoBlockVal = new List<int> { 1, 2, 2, 4, 5, 3, 4, 3, 2, 1, 2, 5, 1, 2 };
        hh.okObj = Go("OK", dlg.transform, false);
        // The OK button gets no key; Program reaches it through okObj.
        Bind(hh.okObj, null, gc.helpCloseClick);
        var hp = dlg.AddComponent<HitUpProp>();
        // The prop demo board sits 400 below the tutorial dialog's origin.
        hp.board = Go("propBoard", dlg.transform, true, 250, 250, 0, -400).transform;
        hp.block = Block("BlockProp");
        hp.demoBlockVal = new List<int> { 3, 2, 2, 1 };
        // The whole tutorial tree is marked as an asset and handed to GameController.
        Host.MarkAsset(help);
        gc.singlehelpObj = help;
    }

    // ---------------------------------------------------------------- levelmap / Level
    public static void LevelMap()
    {
        Begin();
        var lm = Add<LevelManager>("LevelManager");
        var item = Prefab<Level>("LevelItem");
        // The item template's button calls its own Level's LevelOpenItemClick; with no key it
        // stays off Buttons.
        Bind(item, null, item.GetComponent<Level>().LevelOpenItemClick);
        lm.levelPfb = item;
        lm.page = Add<Page>("Page", lm.transform);
        // Page and footer are listed as dialogs, so Show prints the level numbers and the paging
        // buttons.
        Dialogs.Add(lm.page.gameObject);
        lm.footer = Add<Footer>("Footer", lm.transform);
        Dialogs.Add(lm.footer.gameObject);
        lm.footer.preImg = Btn("PrePage", lm.footer.transform, lm.PrePage).GetComponent<Image>();
        lm.footer.nextImg = Btn("NextPage", lm.footer.transform, lm.NextPage).GetComponent<Image>();

        // The map's own help dialog, opened when a level item is clicked.
        lm.levelHelpDlg = HelpDlg();
    }

    // The level's help dialog (goals, limits, boosters, start), on the map and, for the next level, in playlevel.
    static LevelHelpDlg HelpDlg()
    {
        var hd = Dialog("LevelHelpDlg").AddComponent<LevelHelpDlg>();
        var t = hd.transform;
        // Four row, column and row-and-column texts each, laid out as Items places them.
        hd.rowcombotvs = Items("row", t);
        hd.colcombotvs = Items("col", t);
        hd.colRowcombotvs = Items("colRow", t);
        // Each booster and the limit object sit under their own parent item.
        hd.dec1Obj = Go("dec1", Go("dec1Item", t).transform);
        hd.add2Obj = Go("add2", Go("add2Item", t).transform);
        hd.smashObj = Go("smash", Go("smashItem", t).transform);
        hd.colLmt = Go("colLmt", Go("limits", t).transform);
        TextsUnder(hd, t);
        Btn("HelpClick", t, hd.HelpClick);
        Btn("CloseClick", t, hd.CloseClick);
        Btn("LoadPlay", t, hd.LoadPlay);
        // Two nested dialogs: ComDlg for the help text and PropDlg for boosters, each with its
        // close button.
        hd.helpDlg = Dialog("ComDlg");
        var cd = hd.helpDlg.AddComponent<ComDlg>();
        Btn("ComDlgClose", cd.transform, cd.CloseClick);
        hd.propDlg = Dialog("PropDlg");
        var pd = hd.propDlg.AddComponent<PropDlg>();
        pd.boosterSps = new Sprite[3];
        TextsUnder(pd, pd.transform);
        // AddProp calls the level help dialog's handler, not PropDlg's.
        Btn("AddProp", pd.transform, hd.AddProp);
        Btn("CloseProp", pd.transform, pd.CloseProp);
        return hd;
    }

    // ---------------------------------------------------------------- playlevel
    public static void PlayLevel()
    {
        Begin();
        var block = Block();
        Add<GameController>("GameController").enabled = false; // answers LevelHitUp.OnHomeUI -> showHomeUI only
        var lg = Add<LevelGameController>("LevelGameController");
        var lh = Add<LevelHitUp>("LevelHitUp");
        var cf = Add<config>("config");
        Props();
        var t = lh.transform;

        lh.block = block;
        lh.board = Board(t);
        lh.hpBar = Go("hpBar", t, true, 400, 60, 0, 400).transform;
        lh.hpbarSp = new Sprite[4];         // power_max 3..6
        // Four widths, one per hp sprite slot.
        lh.hpWidths = new[] { 100, 80, 60, 50 };
        lh.comboAnim = new Image[4];
        lh.scale = new GameObject[3];
        lh.flyScore = Prefab<FlyScore>("FlyScore");
        lh.animPfb = Prefab<ComboAnim>("ComboAnim");
        lh.menuBtn = Btn("menuBtn", t, lh.OnHomeUI).gameObject;   // the level's way home
        lh.tipObj = Prefab<Tip>("Tip");
        lh.tipParent = Go("tips", t).transform;
        // Listed as a dialog, so Show prints the tips while they are up.
        Dialogs.Add(lh.tipParent.gameObject);

        cf.rowcombotvs = Items("row", Go("rowLmt", cf.transform).transform);
        cf.colComboTvs = Items("col", Go("colLmt", cf.transform, true, 100, 100, 0, -200).transform);
        // Grandparent of the first Text: rowcombotvs[0] sits under rowItem0, which sits under
        // rowLmt.
        cf.rowLmt = cf.rowcombotvs[0].transform.parent.parent.gameObject;
        cf.colLmt = cf.colComboTvs[0].transform.parent.parent.gameObject;
        // The config object itself is listed, so Show prints its limit texts.
        Dialogs.Add(cf.gameObject);

        var od = lg.gameOverDlg = Dialog("LevelGameOverDlg").AddComponent<LevelGameOverDlg>();
        od.nextObj = Btn("NextLevel", od.transform, lg.NextLevel).gameObject;
        od.reStartObj = Btn("RestartLevel", od.transform, lg.RestartLevel).gameObject;
        // This return button takes the OnHomeUI key, which Program clicks after the level session.
        od.returnBtn = Btn("OnHomeUI", od.transform, lh.OnHomeUI).gameObject;
        od.nextTxt = Add<Text>("nextTxt", od.nextObj.transform);
        od.reStartTxt = Add<Text>("reStartTxt", od.reStartObj.transform);
        // With nextTxt and reStartTxt placed under their buttons, the dialog's other Texts go
        // under the dialog.
        TextsUnder(od, od.transform);
        // A second help dialog, in this scene, for the level that follows.
        lg.levelHelpDlg = HelpDlg();
    }
}
