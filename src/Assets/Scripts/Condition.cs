using System.Collections.Generic;
using UnityEngine;

public class Condition
{
    public string cId;//id
    public int condi_type;//类型 0为0通关时间 1为通关分3为的用消耗的步数4为计分
    public int time_total;  //允许时间时间
    public int score_goal;  //分数条件 到了这个分数才能结束
    public List<int> rowBlkNum;  //要消除达到的行数
    public List<int> colBlkNum; //要消除达到的列数
    public int[] comboValCount; //如要达到16合成1个 32合成2个 64合成1个  comboValCount[16] = 1,comboValCount[32] = 2,comboValCount[64] = 1,
    public int comboNum;    //要消除达到的连击数
    public int maxBlkVal;   //最大的数
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
