using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Starts the game at "home" and plays a short seeded session through taps and clicks, printing the screen after each step.
public static class Program
{
    public static void Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "hitup-play");
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        UnityEngine.Random.InitState(7);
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
            int idx = i == 1 ? NoMerge() : Merge();
            Tap(idx);
            Show("tap at block " + idx);
        }
        Click("PropClick", 0.5f);
        int down = Blocks().First(b => b.blockValue > 1).blockIdx;
        Tap(down);
        Show("prop minus one, tap at block " + down);

        Click("ShowMemu", 0.5f);
        Click("OnHomeUI", 1);
        Show("home again (the game is saved)");
        Click("OnGameStart", 1);
        Show("classic again: restored, continue dialog");
        Click("OnGameContinue", 0.5f);
        Show("continued");

        Click("ShowMemu", 0.5f);
        Click("OnHomeUI", 1);
        Click("LoadLevel", 1);
        Show("level map");
        Click(UnityEngine.Object.FindObjectsOfType<Level>().First(l => l.lConfig.levelNum == 1).GetComponent<Button>(), 0.5f);
        Show("level 1: its help dialog");
        Click("LoadPlay", 3);
        Show("level 1 started (goal tip shown)");
        for (int n = 0; n < 12 && !LevelGameController.instance.gameOverDlg.gameObject.activeInHierarchy; n++)
        {
            int idx = Merge();
            Tap(idx < 0 ? 0 : idx);
            Host.Run(2.5f);
            Show("level 1: tap at block " + idx);
        }
    }

    static void Click(string key, float seconds) => Click(Scenes.Buttons[key], seconds);

    static void Click(Button b, float seconds)
    {
        if (!Host.Click(b)) Console.WriteLine("(button " + b.name + " does not answer)");
        Host.Run(seconds);
    }

    // ---- the board on screen: the classic one or the level's
    static Transform BoardT => HitUp.instance ? HitUp.instance.board : LevelHitUp.instance ? LevelHitUp.instance.board : null;
    static Transform HpBar => HitUp.instance ? HitUp.instance.hpBar : LevelHitUp.instance ? LevelHitUp.instance.hpBar : null;

    static List<Block> Blocks(Transform board = null) =>
        (board ?? BoardT).GetComponentsInChildren<Block>().OrderBy(b => b.blockIdx).ToList();

    static void Tap(int idx)
    {
        Host.Tap(Blocks()[idx].transform.position);
        Host.Run(3);
    }

    static void TapHelpBlock(int idx)
    {
        Click(Blocks(HitUpHelp.instance.board)[idx].GetComponent<Button>(), 3);
    }

    // A block whose tap merges (its value + 1 is shared by two or more connected neighbours), or -1.
    static int Merge()
    {
        var v = Blocks().Select(b => b.blockValue).ToArray();
        int n = (int)Math.Round(Math.Sqrt(v.Length));
        for (int i = 0; i < v.Length; i++)
        {
            var seen = new HashSet<int> { i };
            var todo = new Stack<int>(new[] { i });
            while (todo.Count > 0)
            {
                int j = todo.Pop();
                foreach (int k in new[] { j % n > 0 ? j - 1 : -1, j % n < n - 1 ? j + 1 : -1, j - n, j + n })
                    if (k >= 0 && k < v.Length && v[k] == v[i] + 1 && seen.Add(k)) todo.Push(k);
            }
            if (seen.Count >= 3) return i;
        }
        return -1;
    }

    static int NoMerge()
    {
        int m = Merge();
        return Enumerable.Range(0, Blocks().Count).First(i => i != m && !MergesAt(i));
    }

    static bool MergesAt(int i)
    {
        var v = Blocks().Select(b => b.blockValue).ToArray();
        int n = 5, c = 0;
        foreach (int k in new[] { i % n > 0 ? i - 1 : -1, i % n < n - 1 ? i + 1 : -1, i - n, i + n })
            if (k >= 0 && k < v.Length && v[k] == v[i] + 1) c++;
        return c > 0;
    }

    static void Show(string step)
    {
        Console.WriteLine("== " + step);
        var board = BoardT;
        if (board)
        {
            var blocks = Blocks();
            int n = (int)Math.Round(Math.Sqrt(blocks.Count));
            for (int r = n - 1; r >= 0; r--)
                Console.WriteLine("   " + string.Join(" ", blocks.Skip(r * n).Take(n).Select(b => b.blockValue.ToString().PadLeft(2))));
            var pc = PropController.instance;
            int score = HitUp.instance ? HitUp.instance.score : LevelHitUp.instance.score;
            Console.WriteLine($"   score {score}  lives {HpBar.childCount}  props -1:{pc.desPropVal} +2:{pc.Add2PropVal} smash:{pc.SmashPropVal}");
        }
        if (HitUpHelp.instance)
        {
            var hb = Blocks(HitUpHelp.instance.board);
            Console.WriteLine("   tutorial: " + string.Join(" ", hb.Skip(5).Select(b => b.blockValue)) + " / " + string.Join(" ", hb.Take(5).Select(b => b.blockValue))
                + (HitUpHelp.instance.okObj.activeSelf ? "  [OK]" : ""));
        }
        foreach (var d in Scenes.Dialogs.Where(d => d && d.activeInHierarchy))
        {
            var texts = d.GetComponentsInChildren<Text>().Select(t => t.text).Where(s => s != "");
            var buttons = d.GetComponentsInChildren<Button>().Where(b => b.interactable).Select(b => b.name);
            Console.WriteLine($"   [{d.name}] {string.Join(" | ", texts)}" + (buttons.Any() ? "  buttons: " + string.Join(", ", buttons) : ""));
        }
    }
}
