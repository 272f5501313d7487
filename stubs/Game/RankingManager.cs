/*
 * Stand-in for the online ranking service. The board is kept on this machine, in the text file
 * ranking.txt in Application.persistentDataPath: a line a player, the name, a tab, the best score.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    }

    /// <summary>This player's place on each board, 0 until a score is sent.</summary>
    public Dictionary<RankingType, int> MyRankList = new Dictionary<RankingType, int> { { RankingType.Ranking, 0 } };
    private List<Entry> board = new List<Entry>();
    private Entry me;

    private string BoardPath => Path.Combine(Application.persistentDataPath, "ranking.txt");

    void Awake()
    {
        if (this != SingletonMonoBehaviour<RankingManager>.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);
        if (File.Exists(BoardPath))
        {
            board = File.ReadAllLines(BoardPath).Select(line => line.Split('\t'))
                .Select(field => new Entry { name = field[0], score = int.Parse(field[1]) }).ToList();
        }
    }

    private void Save() => File.WriteAllLines(BoardPath, board.Select(e => e.name + "\t" + e.score));

    private int Place(Entry entry) => 1 + board.Count(e => e.score > entry.score);

    /// <summary>Enters this player on the board; a player of that name already there is taken as this one.</summary>
    public void SighUp(string name)
    {
        if (me != null)
        {
            return;
        }
        me = board.FirstOrDefault(e => e.name == name);
        if (me == null)
        {
            me = new Entry { name = name };
            board.Add(me);
            Save();
        }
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
