/*
 * Stand-in for the online ranking service. The board is kept on this machine, in the text file
 * ranking.txt in Application.persistentDataPath: a line a player, the name, a tab, the best score,
 * and for this device's player a tab and its id. A tab or backslash in a name is written as \t or
 * \\. The service knows this device's player by that id, made once and kept in player_id.txt
 * beside the board, whatever its name; a line without an id is another player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class RankingManager : SingletonMonoBehaviour<RankingManager>
{
    public enum RankingType
    {
        Ranking,
    }

    private class Entry
    {
        public string name;
        public int score;
        public string id;
    }

    /// <summary>This player's place on each board, 0 until a score is sent.</summary>
    public Dictionary<RankingType, int> MyRankList = new Dictionary<RankingType, int> { { RankingType.Ranking, 0 } };
    private List<Entry> board = new List<Entry>();
    private Entry me;
    private string id;

    private string BoardPath => Path.Combine(Application.persistentDataPath, "ranking.txt");
    private string IdPath => Path.Combine(Application.persistentDataPath, "player_id.txt");

    void Awake()
    {
        if (this != RankingManager.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);
        if (!File.Exists(IdPath))
        {
            File.WriteAllText(IdPath, Guid.NewGuid().ToString("N"));
        }
        id = File.ReadAllText(IdPath);
        if (File.Exists(BoardPath))
        {
            board = File.ReadAllLines(BoardPath).Select(line => line.Split('\t'))
                .Select(field => new Entry { name = Unescape(field[0]), score = int.Parse(field[1]), id = field.ElementAtOrDefault(2) }).ToList();
        }
        me = board.FirstOrDefault(e => e.id == id);
    }

    private static string Escape(string name) => name.Replace("\\", "\\\\").Replace("\t", "\\t");

    private static string Unescape(string name) => Regex.Replace(name, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);

    private void Save() => File.WriteAllLines(BoardPath, board.Select(e => Escape(e.name) + "\t" + e.score + (e.id == null ? "" : "\t" + e.id)));

    private int Place(Entry entry) => 1 + board.Count(e => e.score > entry.score);

    /// <summary>Enters this player on the board, unless it is there already.</summary>
    public void SighUp(string name)
    {
        if (me != null)
        {
            return;
        }
        me = new Entry { name = name, id = id };
        board.Add(me);
        Save();
    }

    public void ChangeName(string name)
    {
        if (me == null)
        {
            return;
        }
        me.name = name;
        Save();
    }

    /// <summary>Keeps the higher of the old and new score and sets this player's place.</summary>
    public void SendRanking(RankingType type, int score)
    {
        me.score = Math.Max(me.score, score);
        Save();
        MyRankList[type] = Place(me);
    }

    public void ShowRanking()
    {
        Console.WriteLine("ranking:");
        foreach (Entry e in board.OrderByDescending(e => e.score))
        {
            Console.WriteLine(Place(e) + "位 " + e.name + " " + e.score);
        }
    }
}
