/*
 * Reads and writes the save data in the SQLite file tataki.db through one instance that survives
 * scene loads. Settings and totals are columns of the Main table, which every update rewrites in
 * full and every read takes from its first row. Each character met is a row of Charactor keyed by
 * NO, with an EXP column. Experience is stored raw and converted to levels through CommonManager's
 * table, so getLevel and getLevelToExp must stay consistent with the stored values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DataBaseManager : SingletonMonoBehaviour<DataBaseManager>
{
	SqliteDatabase sqlDB;
	void Awake()
	{
		Debug.Log ("databasemanger_awake");
        ///おなじゲームオブジェクトがあったら削除
        if (this != DataBaseManager.Instance)
        {
            GameObject.Destroy(this);
            return;
        }
        ///シーン切り替えで削除しない
        DontDestroyOnLoad(this.gameObject);
        // Only the surviving singleton opens the database, after the duplicate check.
        sqlDB = new SqliteDatabase("tataki.db");
	}
	/// <summary>
	/// DataBaseにIntを保存
	/// </summary>
	/// <param name="field">Field.</param>
	/// <param name="val">Value.</param>
	public void setData(string field,int val)
	{
		// There is no where clause, so the value applies to every row of Main; getData reads back
		// the first row.
		string query = "update Main set " +field+ " = " + val;
		sqlDB.ExecuteQuery(query);
	}
	public void setData(string field, string val)
	{
		// Null becomes an empty string and each single quote is doubled, so a'b is written as the
		// literal 'a''b'.
		string query = "update Main set " + field + " = '" + (val ?? string.Empty).Replace("'", "''") + "'";
		sqlDB.ExecuteQuery(query);
	}
	public void setData(string field, DateTime val)
	{
		// The date is written with DateTime's default ToString, which follows the current culture.
		string query = "update Main set " + field + " = '" + val + "'";
		sqlDB.ExecuteQuery(query);
	}
	/// <summary>
	/// DataBaseからIntを取得
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="field">Field.</param>
	public int getData(string field)
	{
		string query = "select " + field + " from Main";
		DataTable dataTable = sqlDB.ExecuteQuery(query);
		int val = (int)dataTable.Rows[0][field];
		return val;
	}
	public string getString(string field)
	{
		string query = "select " + field + " from Main";
		DataTable dataTable = sqlDB.ExecuteQuery(query);
		string val = (string)dataTable.Rows[0][field];
		return val;
	}
	/// <summary>
	/// 対象のレベルを取得する
	/// </summary>
	/// <returns>The chara level.</returns>
	/// <param name="no">No.</param>
	public float getCharaLevel(int no)
	{
		string query = "select * from Charactor Where no = " + no;
		DataTable dataTable = sqlDB.ExecuteQuery(query);
		// A missing row gives -1 instead of a level, which callers can test for.
		int exp = dataTable.Rows.Count >= 1 ? (int)dataTable.Rows[0]["EXP"] : -1;
        if(exp != -1)
        {
            return CommonManager.Instance.getLevel(exp);
        }
        return -1;
	}
    /// <summary>
    /// 出会ったキャラを記録する
    /// </summary>
	public void insertChara(int no)
	{
		// Starts the character with 1 in the second column and 0 in the other five.
		string query = "insert into Charactor values( " + no + ",1,0,0,0,0,0 )";
		sqlDB.ExecuteQuery(query);
	}
    /// <summary>
    /// レベルに応じた経験値で上書きする
    /// </summary>
    /// <param name="no">No.</param>
    /// <param name="level">Level.</param>
    public void setCharaLevel(int no,int level)
    {
        // Stores the threshold for level, so getCharaLevel reads back exactly that level; for
        // example, level 3 stores 13.
        string query = "update Charactor set exp = " + CommonManager.Instance.getLevelToExp(level)+" Where no = " + no;
        sqlDB.ExecuteQuery(query);
    }
    /// <summary>
    /// 対象の経験値を取得する
    /// </summary>
    /// <returns>The chara exp.</returns>
    /// <param name="no">No.</param>
    public int getCharaExp(int no)
    {
        string query = "select * from Charactor Where no = " + no;
        DataTable dataTable = sqlDB.ExecuteQuery(query);
        return (int)dataTable.Rows[0]["EXP"];
    }
    /// <summary>
    /// 対象の経験値を加算する
    /// </summary>
    /// <param name="no">No.</param>
    /// <param name="exp">Exp.</param>
    public void setCharaExp(int no,int exp)
	{
		// Adds to the stored value, unlike setCharaExpOverWrite, which replaces it.
		string query = "update Charactor set exp = exp + " + exp + " Where no = " + no;
		sqlDB.ExecuteQuery(query);
	}
	public void setCharaExpOverWrite(int no,int exp)
	{
		string query = "update Charactor set exp = " + exp + " Where no = " + no;
		sqlDB.ExecuteQuery(query);
	}
    /// <summary>
    /// 出会ったキャラを数える
    /// </summary>
    /// <returns>The chara count.</returns>
    public int getCharaCount()
    {
        string query = "select * from Charactor";
        DataTable dataTable = sqlDB.ExecuteQuery(query);
        return dataTable.Rows.Count;
    }
    /// <summary>
    /// 出会ったキャラのリストを取得
    /// </summary>
    /// <param name="list">List.</param>
    public void getCharaList(List<KeyValuePair<int,int>> list)
    {
        list.Clear();
        // Leaves out the character set by setCharaNo; the int cast truncates levels, so 2.44
        // becomes 2.
        string query = "select NO,EXP from Charactor where no !=" + CommonManager.Instance.getCharaNo();
        DataTable dataTable = sqlDB.ExecuteQuery(query);
        for (int i = 0; i < dataTable.Rows.Count; i++)
        {
            int no = (int)dataTable.Rows[i]["NO"];
            int level = (int)CommonManager.Instance.getLevel((int)dataTable.Rows[i]["EXP"]);
            list.Add(new KeyValuePair<int, int>(no, level));
        }
    }
    /// <summary>
    /// 出会ったキャラをランダムで返す
    /// </summary>
    /// <returns>The chara random.</returns>
    /// <param name="not_no">必ず違うキャラ</param>
    public int getCharaRandom(int not_no = 0)
    {
        string query = "select NO from Charactor";
        // A not_no of 0 means no exclusion, and 0 is also the result when no rows match.
        if (not_no != 0)
        {
            query += " where no != "+not_no;
        }
        DataTable dataTable = sqlDB.ExecuteQuery(query);
        if (dataTable.Rows.Count == 0)
        {
            return 0;
        }
        return (int)dataTable.Rows[UnityEngine.Random.Range(0, dataTable.Rows.Count)]["NO"];
    }
    /// <summary>
    /// データを初期化する
    /// </summary>
	public void reset()
	{
        setData("SE", 1);
        setData("BGM", 1);
        setData("VOICE", 1);
        setData("NAME", "名無し");
        setData("NO", 0);
        setData("BEST", 0);
		setData("RANK", 0);
        setData("PLAYCOUNT", 0);
        setData("REVIEW", 0);
		setData("PLAYDATE", 20000101);
		// Every character except number 1 is deleted, and the remaining one drops back to 0
		// experience.
		string query = "Delete From Charactor where no != 1";
		sqlDB.ExecuteQuery(query);
		query = "Update Charactor set exp = 0";
		sqlDB.ExecuteQuery(query);
	}
}
