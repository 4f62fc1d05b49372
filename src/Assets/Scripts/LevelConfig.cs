/*
 * Holds one level's settings for Json.NET: an id and number, booster values, a power limit, twelve
 * condition strings and a description.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class LevelConfig
{
    
    public string level_id;
    public int levelNum;
    public int[] boosters;
    public int power_max;
    public string condi_01;
    public string condi_02;
    public string condi_03;
    public string condi_04;
    public string condi_05;
    public string condi_06;
    public string condi_07;
    public string condi_08;
    public string condi_09;
    public string condi_10;
    public string condi_11;
    public string condi_12;
    /// <summary>
    /// JsonIgnore keeps both condition lists out of JSON, so they stay null after deserialization
    /// unless code fills them.
    /// </summary>
    [JsonIgnore]
    public List<Condition> winConds;
    [JsonIgnore]
    public List<Condition> failConds;
    public string describe;
    public int[] curBooster = new int[3];
    


}
