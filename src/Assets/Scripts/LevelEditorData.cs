using System.Collections.Generic;
using UnityEngine;

public class LevelEditorData
{
    public int boardSize;
    public bool initEdit;
    public List<int> blockValues;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
