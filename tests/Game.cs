using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The start program on a fresh save folder, driven through its commands; each call gives what the
/// program printed meanwhile.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly string Save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    /// <summary>The same draws every run, so that a failure can be run again.</summary>
    private const int Seed = 1;

    /// <summary>What the program printed as it started.</summary>
    public readonly string Started;

    public Game(string board = null)
    {
        Console.SetOut(output);
        Console.SetError(TextWriter.Null);
        if (board != null)
        {
            Directory.CreateDirectory(Save);
            File.WriteAllText(Path.Combine(Save, "ranking.txt"), board);
        }
        Program.Start(Save, Seed);
        Started = output.ToString();
    }

    /// <summary>Starts the program again on the same save folder.</summary>
    public string Restart() => Call(() => Program.Start(Save, Seed));

    public string Do(params string[] lines) => Call(() =>
    {
        foreach (string line in lines)
        {
            Program.Command(line);
        }
    });

    /// <summary>Calls the game's code directly; gives what it printed.</summary>
    public string Call(Action action)
    {
        int from = output.GetStringBuilder().Length;
        action();
        return output.ToString().Substring(from);
    }

    /// <summary>The number tiles on the board: shown number to tile name.</summary>
    public Dictionary<int, string> Tiles()
    {
        Dictionary<int, string> tiles = new Dictionary<int, string>();
        foreach (Match m in Regex.Matches(Do("look"), "Canvas/(\\d+)/TextCount text \"(\\d+)\""))
        {
            tiles[int.Parse(m.Groups[2].Value)] = m.Groups[1].Value;
        }
        return tiles;
    }

    /// <summary>From the title into a game (past the tutorial on the first play), its board laid.</summary>
    public void StartPlay()
    {
        Do("wait 1", "click OnPlay", "wait 1");
        if (Application.loadedLevelName == "title")
        {
            Do("click OnTutorialClose", "wait 1");
        }
        Do("wait 2");
        Assert.Equal("play", Application.loadedLevelName);
    }

    /// <summary>In play: lets the gauge run out, answers the name prompt if one comes, and waits
    /// for the result screen.</summary>
    public string PlayOut(string name = null)
    {
        string printed = string.Empty;
        for (int second = 0; second < 40 && Application.loadedLevelName == "play"; second++)
        {
            printed += Do("wait 1");
            if (Runner.Active("ImageName") != null)
            {
                printed += Do("wait 1", "type InputFieldName " + name, "click OnNameOk");
            }
        }
        Assert.Equal("result", Application.loadedLevelName);
        return printed;
    }

    /// <summary>A tile of the board by its name, shown or not.</summary>
    public PlayerScript Tile(int name) => GameObject.Find("Canvas").transform.FindChild(name.ToString()).GetComponent<PlayerScript>();

    /// <summary>The name of a tile that shows nothing now.</summary>
    public int EmptyTile()
    {
        for (int name = 1; ; name++)
        {
            if (Tile(name).getType() == 0)
            {
                return name;
            }
        }
    }

    /// <summary>The text an active object shows, from look.</summary>
    public string TextOf(string path)
    {
        Match m = Regex.Match(Do("look"), "(?m)^" + Regex.Escape(path) + " text \"(.*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    /// <summary>Touches the lowest number on the board, the one due next.</summary>
    public string TapNext()
    {
        Dictionary<int, string> tiles = Tiles();
        int next = int.MaxValue;
        foreach (int n in tiles.Keys) next = Math.Min(next, n);
        return Do("touch " + tiles[next], "wait 0.2");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(Save, true);
    }
}
