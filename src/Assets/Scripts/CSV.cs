/*
 * Reads comma-separated text into m_arraydata, where each row is one line split on commas, and
 * returns cells by row and column. GetInstance hands out one shared instance. loadFile reads from
 * a file path and loadFileRes reads from a Resources text asset, and each clears the earlier rows
 * first.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;


public class CSV : MonoBehaviour {
	private static CSV csv;
	public List<string[]> m_arraydata;
	private CSV() {
		m_arraydata = new List<string[]>();

	}

	public string getString(int row , int col) {
		return m_arraydata[row][col];
	}
	public int getInt(int row , int col) {
		return int.Parse(m_arraydata[row][col]);
	}

	public static CSV GetInstance() {
		if (csv == null) {
			csv = new CSV();
		}
		return csv;
	}

	public void loadFile(string path , string fileName) {
		m_arraydata.Clear ();
		StreamReader txtFile = null;
			try {
				txtFile = File.OpenText(path + "/" + fileName);
				Debug.Log(path +  "/" + fileName);
			} catch {
				Debug.Log("file don,t finded" + path + "/" + fileName);
				return;
			}
		string str;
		while ((str = txtFile.ReadLine()) != null) {
			m_arraydata.Add(str.Split(','));
		}
		txtFile.Close();
		txtFile.Dispose();
	}

	public void loadFileRes(string path , string fileName) {
		 m_arraydata.Clear();
		 Debug.Log(path + "/" + fileName);
		 TextAsset  fileContent = Resources.Load(path + "/" + fileName, typeof(TextAsset)) as TextAsset;
		 string[] linesArray = fileContent.text.Split("\r"[0]);
		 // Splitting on carriage returns leaves a final piece after the last one, and the loop
		 // drops it: "a,b\rc,d\r" splits into three pieces and keeps only "a,b" and "c,d".
		 for (int i = 0; i < linesArray.Length - 1; i++) {
		 	 Debug.Log(linesArray[i] + "===" + linesArray[i].Split(',').Length);
		 	m_arraydata.Add(linesArray[i].Split(',')) ;
		 }
		Debug.Log("lineArray.Length" + m_arraydata.Count);

	}
}
