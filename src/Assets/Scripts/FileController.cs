/*
 * Loads level data from Resources when the object wakes and keeps it as a singleton that survives
 * scene loads. Awake first parses a comma-separated conditions table into conDic, keyed by
 * condition id, and then reads the level-config JSON. Each level's twelve condition ids are looked
 * up in that dictionary, so conditions must be loaded before levels. The text list comes from a
 * separate JSON file. NextLevel later picks the active level from lcon_list by zero-based index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

using Newtonsoft.Json;



public class FileController : MonoBehaviour
{
    /// <summary>
    /// Rows of the most recently loaded CSV file, each split into cells; loadFileRes clears and
    /// refills it.
    /// </summary>
    private List<string[]> data_list;
    /// <summary>
    /// Conditions keyed by their trimmed id from column 0; filled by LoadConditions and read by
    /// LoadLevelConfigJson.
    /// </summary>
    private Dictionary<string, Condition> conDic;
    public List<LevelConfig> lcon_list;
    public LevelConfig curLvlCfg;
    public enum GameMode
    {
        ChallgeMode,//挑战模式
        EndlessMode,//无尽模式
    }
    public List<LanText> lansTxtList;

    public GameMode gameMode = GameMode.EndlessMode;


    public static FileController instance;

    private string filepath = "leveldata";
    private string levelcondition = "conditions";
    private string levelConfig = "levelConfig";
    private string textpath = "textdata";

    private string text = "textdata";
    /// <summary>
    /// The first instance registers itself and persists across scenes; a later one removes only
    /// this component. LoadConditions must run before LoadLevelConfigJson because level lookups
    /// read conDic.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(this);
        }
        data_list = new List<string[]>();
        conDic = new Dictionary<string, Condition>();
        lcon_list = new List<LevelConfig>();
        lansTxtList = new List<LanText>();
        LoadConditions();
        LoadLevelConfigJson();
        lansTxtList = LoadJsonData.JsonToObj<LanText>(textpath + "/" + text);
    }

    void Start()
    {
    }

    /// <summary>
    /// Builds fixed-size condition lists for every level: condi_01 to condi_06 fill winConds slots
    /// 0 to 5, and condi_07 to condi_12 fill failConds slots 0 to 5. An empty id adds a null
    /// placeholder so the slots keep their positions. For example, with condi_02 empty, winConds[1]
    /// is null and condi_03 still lands in winConds[2].
    /// </summary>
    private void LoadLevelConfigJson()
    {
        List<LevelConfig> lcon_list_o = LoadJsonData.JsonToObj<LevelConfig>(filepath + "/" + levelConfig);
        for (int i = 0; i < lcon_list_o.Count; i++)
        {
            lcon_list_o[i].winConds = new List<Condition>();
            lcon_list_o[i].failConds = new List<Condition>();
            if (lcon_list_o[i].condi_01 != string.Empty)
            {
                // Only this first lookup is guarded: an unknown id is logged and stored as null.
                // Unknown ids in the other eleven columns throw KeyNotFoundException out of the
                // loop.
                try
                {
                    lcon_list_o[i].winConds.Add(conDic[lcon_list_o[i].condi_01]);
                }
                catch (Exception)
                {
                    Debug.Log("======" + lcon_list_o[i].condi_01);
                    lcon_list_o[i].winConds.Add(null);
                }

            }
            else
            {
                lcon_list_o[i].winConds.Add(null);
            }

            if (lcon_list_o[i].condi_02 != string.Empty)
            {
                lcon_list_o[i].winConds.Add(conDic[lcon_list_o[i].condi_02]);
            }
            else
            {
                lcon_list_o[i].winConds.Add(null);
            }

            if (lcon_list_o[i].condi_03 != string.Empty)
            {
                lcon_list_o[i].winConds.Add(conDic[lcon_list_o[i].condi_03]);
            }
            else
            {
                lcon_list_o[i].winConds.Add(null);
            }

            if (lcon_list_o[i].condi_04 != string.Empty)
            {
                lcon_list_o[i].winConds.Add(conDic[lcon_list_o[i].condi_04]);
            }
            else
            {
                lcon_list_o[i].winConds.Add(null);
            }
            if (lcon_list_o[i].condi_05 != string.Empty)
            {
                lcon_list_o[i].winConds.Add(conDic[lcon_list_o[i].condi_05]);
            }
            else
            {
                lcon_list_o[i].winConds.Add(null);
            }

            if (lcon_list_o[i].condi_06 != string.Empty)
            {
                lcon_list_o[i].winConds.Add(conDic[lcon_list_o[i].condi_06]);
            }
            else
            {
                lcon_list_o[i].winConds.Add(null);
            }

            if (lcon_list_o[i].condi_07 != string.Empty)
            {
                lcon_list_o[i].failConds.Add(conDic[lcon_list_o[i].condi_07]);
            }
            else
            {
                lcon_list_o[i].failConds.Add(null);
            }
            if (lcon_list_o[i].condi_08 != string.Empty)
            {
                lcon_list_o[i].failConds.Add(conDic[lcon_list_o[i].condi_08]);
            }
            else
            {
                lcon_list_o[i].failConds.Add(null);
            }

            if (lcon_list_o[i].condi_09 != string.Empty)
            {
                lcon_list_o[i].failConds.Add(conDic[lcon_list_o[i].condi_09]);
            }
            else
            {
                lcon_list_o[i].failConds.Add(null);
            }

            if (lcon_list_o[i].condi_10 != string.Empty)
            {
                lcon_list_o[i].failConds.Add(conDic[lcon_list_o[i].condi_10]);
            }
            else
            {
                lcon_list_o[i].failConds.Add(null);
            }
            if (lcon_list_o[i].condi_11 != string.Empty)
            {
                lcon_list_o[i].failConds.Add(conDic[lcon_list_o[i].condi_11]);
            }
            else
            {
                lcon_list_o[i].failConds.Add(null);
            }

            if (lcon_list_o[i].condi_12 != string.Empty)
            {
                lcon_list_o[i].failConds.Add(conDic[lcon_list_o[i].condi_12]);
            }
            else
            {
                lcon_list_o[i].failConds.Add(null);
            }
            lcon_list.Add(lcon_list_o[i]);
        }
        Debug.Log("lcon_list:" + lcon_list.Count);
    }

    /// <summary>
    /// Row 0 is skipped as a header. Column 0 holds the id, column 1 holds the type (1 to 7), and
    /// the columns from 2 on hold that type's parameters. Types outside 1 to 7 get only an id and a
    /// type. A repeated id makes Dictionary.Add throw.
    /// </summary>
    private void LoadConditions()
    {
        loadFileRes(filepath, levelcondition);
        for (int i = 1; i < data_list.Count; i++)
        {
            Condition con = new Condition();
            con.cId = getString(i, 0);
            con.condi_type = getInt(i, 1);
            

            if (con.condi_type == 1)
            {
                con.time_total = getInt(i, 2);
            }
            else if (con.condi_type == 2)
            {
                con.score_goal = getInt(i, 2);
            }
            else if (con.condi_type == 3)
            {
                // Types 3 and 4 read up to four optional values from columns 2 to 5, skipping
                // empty cells. For example, the cells "2","4","","" give the list [2, 4]. A row
                // with fewer than six cells throws IndexOutOfRangeException.
                con.rowBlkNum = new List<int>();
                if (!string.IsNullOrEmpty(data_list[i][2]))
                    con.rowBlkNum.Add(getInt(i, 2));

                if (!string.IsNullOrEmpty(data_list[i][3]))
                    con.rowBlkNum.Add(getInt(i, 3));

                if (!string.IsNullOrEmpty(data_list[i][4]))
                    con.rowBlkNum.Add(getInt(i, 4));

                if (!string.IsNullOrEmpty(data_list[i][5]))
                    con.rowBlkNum.Add(getInt(i, 5));
            }
            else if (con.condi_type == 4)
            {
                con.colBlkNum = new List<int>();
                if (!string.IsNullOrEmpty(data_list[i][2]))
                    con.colBlkNum.Add(getInt(i, 2));

                if (!string.IsNullOrEmpty(data_list[i][3]))
                    con.colBlkNum.Add(getInt(i, 3));

                if (!string.IsNullOrEmpty(data_list[i][4]))
                    con.colBlkNum.Add(getInt(i, 4));

                if (!string.IsNullOrEmpty(data_list[i][5]))
                    con.colBlkNum.Add(getInt(i, 5));
            }
            else if (con.condi_type == 5)
            {
                // Type 5 always needs both columns 2 and 3, because int.Parse throws on an empty
                // cell.
                con.comboValCount = new int[2];
                con.comboValCount[0] = getInt(i, 2);
                con.comboValCount[1] = getInt(i, 3);
            }
            else if (con.condi_type == 6)
            {
                con.comboNum = getInt(i, 2);
            }
            else if (con.condi_type == 7)
            {
                con.maxBlkVal = getInt(i, 2);
            }

            conDic.Add(con.cId, con);
        }
    }

    /// <summary>
    /// Trim strips the '\n' that stays at the start of each row when CRLF text is split on '\r'
    /// alone, and it also strips padding spaces.
    /// </summary>
    public string getString(int row, int col)
    {
        return data_list[row][col].Trim();
    }
    public int getInt(int row, int col)
    {
        return int.Parse(data_list[row][col].Trim());
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Does the same as loadFileRes: it replaces data_list with the rows of the named file.
    /// </summary>
    public void loadFileResSpe(string path, string fileName)
    {
        data_list.Clear();
        Debug.Log(path + "/" + fileName);
        TextAsset fileContent = Resources.Load(path + "/" + fileName, typeof(TextAsset)) as TextAsset;

        string[] linesArray = fileContent.text.Split("\r"[0]);
        for (int i = 0; i < linesArray.Length - 1; i++)
        {
            data_list.Add(linesArray[i].Split(','));
        }

    }

    /// <summary>
    /// Splits the text on '\r' and drops the last piece, which is the remainder after the final
    /// line break. For example, "a,b\r\nc,d\r\n" splits into "a,b", "\nc,d" and "\n", which keeps
    /// two rows. A file without a trailing line break loses its last line.
    /// </summary>
    public void loadFileRes(string path, string fileName)
    {
        data_list.Clear();
        Debug.Log(path + "/" + fileName);
        TextAsset fileContent = Resources.Load(path + "/" + fileName, typeof(TextAsset)) as TextAsset;

        string[] linesArray = fileContent.text.Split("\r"[0]);
        for (int i = 0; i < linesArray.Length - 1; i++)
        {
            data_list.Add(linesArray[i].Split(','));
        }
    }

    /// <summary>
    /// level is a zero-based index into lcon_list, so an out-of-range value throws.
    /// </summary>
    public void NextLevel(int level)
    {
        curLvlCfg = lcon_list[level];
    }
}
