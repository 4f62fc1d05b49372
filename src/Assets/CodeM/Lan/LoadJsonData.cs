/*
 * Defines two plain data records and static helpers that read a text asset from Resources and turn
 * its JSON into a typed list with Json.NET.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class LanText {
 

    public string id;
    public string en_us;
    public string de_de;
    public string fr_fr;
    public LanText()
    {

    }
   
}



public class LoadJsonData
{
    public LoadJsonData()
    {
    }

    /// <summary>
    ///  通过读取json数据提取出数据
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    /// <param name="strPath">json路径</param>
    /// <returns></returns>
    public static List<T> JsonToObj<T>(string strPath)
    {
        // The whole text must be a JSON array, because it is deserialized as List<T>; for example,
        // an array of two objects gives a list of two T.
        return (List<T>)JsonConvert.DeserializeObject(ReadStringInfo(strPath), typeof(List<T>));
    }

    /// <summary>
    /// 读取JSON数据，存储在字符串中。
    /// </summary>
    /// <param name="strPath">读取的JSON数据地址</param>
    /// <returns></returns>
    public static string ReadStringInfo(string strPath)
    {
        // The path is relative to a Resources folder and has no extension; if nothing is found,
        // Resources.Load returns null and ToString throws.
        return Resources.Load(strPath).ToString();
    }
}
public class Prop {
    public Prop()
    {

    }

    public string pId { get; set; }
    public string pNum { get; set; }
}
