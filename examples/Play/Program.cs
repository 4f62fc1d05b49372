/*
 * Empties a save folder, fixes the random seed, registers the scene builders, then plays one
 * scripted session: home, the classic tutorial and a few taps, a saved and continued game, level 1
 * and the quit dialog. Buttons are reached by key through Scenes.Buttons, which holds only the
 * scene loaded last. Each step ends with Show, which prints the board, the tutorial board and
 * every open dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Player;

// Starts the game at "home" and plays a short seeded session through taps and clicks, printing the screen after each step.
public static class Program
{
    public static void Main(string[] args)
    {
        // The folder is deleted and made again, so no save from a prior run reaches the game and
        // each run starts from nothing.
        string data = Path.Combine(Path.GetTempPath(), "hitup-play");
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        // A fixed seed makes the random draws, and so the printed boards, the same on every run.
        UnityEngine.Random.InitState(7);
        // Builders are registered before the first LoadScene asks for one by name.
        Scenes.Register();

        SceneManager.LoadScene("home");
        Host.Run(1);
        Show("home");

        Click("OnGameStart", 1);
        Show("classic game, first run: the tutorial");
        TapHelpBlock(0);
        TapHelpBlock(6);
        Show("tutorial after two merges");
        Click(HitUpHelp.instance.okObj.GetComponent<Button>(), 1);
        Show("tutorial closed (OK)");

        for (int i = 0; i < 3; i++)
        {
            // The middle tap uses NoMerge, so the session also shows a tap that merges nothing.
            int idx = i == 1 ? NoMerge() : Merge();
            Tap(idx);
            Show("tap at block " + idx);
        }
        Click("PropClick", 0.5f);
        // This is the first block in blockIdx order whose value is above 1; First throws if every
        // block is 1.
        int down = Blocks().First(b => b.blockValue > 1).blockIdx;
        Tap(down);
        Show("prop minus one, tap at block " + down);

        Click("ShowMemu", 0.5f);
        Click("OnHomeUI", 1);
        Show("home again (the game is saved)");
        Click("OnGameStart", 1);
        Show("classic again: restored, continue dialog");
        Click("OnGameContinue", 0.5f);
        Tap(Merge());
        Show("continued, a tap");

        Click("ShowMemu", 0.5f);
        Click("OnHomeUI", 1);
        Click("LoadLevel", 1);
        Show("level map");
        Click(UnityEngine.Object.FindObjectsOfType<Level>().First(l => l.lConfig.levelNum == 1).GetComponent<Button>(), 0.5f);
        Show("level 1: its help dialog");
        Click("LoadPlay", 3);
        Show("level 1 started (goal tip shown)");
        // Stops after 12 taps or as soon as the level's game-over dialog is showing.
        for (int n = 0; n < 12 && !LevelGameController.instance.gameOverDlg.gameObject.activeInHierarchy; n++)
        {
            int idx = Merge();
            // With no merging block Merge gives -1; block 0 is tapped then, while the step still
            // prints -1.
            Tap(idx < 0 ? 0 : idx);
            Show("level 1: tap at block " + idx);
        }

        // In playlevel the OnHomeUI key belongs to the game-over dialog's return button.
        Click("OnHomeUI", 1);
        Host.Press(KeyCode.Escape);
        Host.Run(0.5f);
        Show("home, the back key: quit dialog");
        Click("QuitClick", 0.1f);
        Console.WriteLine(Application.HasQuit ? "== Quit: the app ends" : "== (the app did not quit)");
    }

    static void Click(string key, float seconds) => Click(Scenes.Buttons[key], seconds);

    static void Click(Button b, float seconds)
    {
        // A button that does not answer is reported and time still runs, so the session goes on.
        if (!Host.Click(b)) Console.WriteLine("(button " + b.name + " does not answer)");
        Host.Run(seconds);
    }

    static void Show(string step)
    {
        Console.WriteLine("== " + step);
        var board = BoardT;
        if (board)
        {
            var blocks = Blocks();
            // The side follows from the count, e.g. 25 blocks give n = 5; rows print from the last
            // down, so the first line shows blocks 20 to 24.
            int n = (int)Math.Round(Math.Sqrt(blocks.Count));
            for (int r = n - 1; r >= 0; r--)
                Console.WriteLine("   " + string.Join(" ", blocks.Skip(r * n).Take(n).Select(b => b.blockValue.ToString().PadLeft(2))));
            var pc = PropController.instance;
            // A board exists only under HitUp or LevelHitUp, so when HitUp is absent LevelHitUp is
            // the one.
            int score = HitUp.instance ? HitUp.instance.score : LevelHitUp.instance.score;
            Console.WriteLine($"   score {score}  lives {HpBar.childCount}  props -1:{pc.desPropVal} +2:{pc.Add2PropVal} smash:{pc.SmashPropVal}");
        }
        if (HitUpHelp.instance)
        {
            var hb = Blocks(HitUpHelp.instance.board);
            // Blocks 5 onward print before blocks 0 to 4, the two rows of the tutorial board; [OK]
            // means the OK object is active.
            Console.WriteLine("   tutorial: " + string.Join(" ", hb.Skip(5).Select(b => b.blockValue)) + " / " + string.Join(" ", hb.Take(5).Select(b => b.blockValue))
                + (HitUpHelp.instance.okObj.activeSelf ? "  [OK]" : ""));
        }
        foreach (var d in Scenes.Dialogs.Where(d => d && d.activeInHierarchy))
        {
            var texts = d.GetComponentsInChildren<Text>().Select(t => t.text).Where(s => s != "");
            // Copies made by Instantiate end in "(Clone)", so blocks and level items stay off the
            // button list.
            var buttons = d.GetComponentsInChildren<Button>().Where(b => b.interactable && !b.name.EndsWith("(Clone)")).Select(b => b.name);
            if (!texts.Any() && !buttons.Any()) continue;
            Console.WriteLine($"   [{d.name}] {string.Join(" | ", texts)}" + (buttons.Any() ? "  buttons: " + string.Join(", ", buttons) : ""));
        }
    }
}
