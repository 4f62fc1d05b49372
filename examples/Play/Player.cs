using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The host's player: reads the board on screen and taps its blocks, for the start and the tests.
public static class Player
{
    // ---- the board on screen: the classic one or the level's
    public static Transform BoardT => HitUp.instance ? HitUp.instance.board : LevelHitUp.instance ? LevelHitUp.instance.board : null;
    public static Transform HpBar => HitUp.instance ? HitUp.instance.hpBar : LevelHitUp.instance ? LevelHitUp.instance.hpBar : null;

    public static List<Block> Blocks(Transform board = null) =>
        (board ?? BoardT).GetComponentsInChildren<Block>().OrderBy(b => b.blockIdx).ToList();

    public static void Tap(int idx)
    {
        Host.Tap(Blocks()[idx].transform.position);
        Host.Run(0.5f);
        // chains merge by themselves: wait until the board takes taps again (at most 30 s)
        for (int i = 0; i < 300 && !(HitUp.instance ? HitUp.instance.GetCanClick() : LevelHitUp.instance && LevelHitUp.instance.GetCanClick()); i++)
            Host.Run(0.1f);
    }

    public static void TapHelpBlock(int idx)
    {
        Host.Click(Blocks(HitUpHelp.instance.board)[idx].GetComponent<Button>());
        Host.Run(3);
    }

    // A block whose tap merges (its value + 1 is shared by two or more connected neighbours), or -1.
    public static int Merge()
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

    public static int NoMerge()
    {
        int m = Merge();
        return Enumerable.Range(0, Blocks().Count).First(i => i != m && !MergesAt(i));
    }

    public static bool MergesAt(int i)
    {
        var v = Blocks().Select(b => b.blockValue).ToArray();
        int n = 5, c = 0;
        foreach (int k in new[] { i % n > 0 ? i - 1 : -1, i % n < n - 1 ? i + 1 : -1, i - n, i + n })
            if (k >= 0 && k < v.Length && v[k] == v[i] + 1) c++;
        return c > 0;
    }
}
