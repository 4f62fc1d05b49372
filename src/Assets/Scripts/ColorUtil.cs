using UnityEngine;

// Block colours: value v takes ScoreFunction.blockColors[v - 1]; past the table, the last entry.
public static class ColorUtil
{
    public static Color32 ColorHex2Color32 (int value)
    {
        uint[] colors = ScoreFunction.blockColors;
        return ScoreFunction.ColorHex2Color32 (colors [Mathf.Clamp (value - 1, 0, colors.Length - 1)]);
    }
}
