/*
 * Stores a board size, an edit flag and block values as a Unity asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelScriptable : ScriptableObject
{
    public int boardSize;
    public bool initEdit;
    public List<int> blockValues;

    void Start()
    {

    }

    void Update()
    {

    }
}
