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

    public Game(int seed = 1)
    {
        Console.SetOut(output);
        Console.SetError(TextWriter.Null);
        Program.Start(Save, seed);
    }

    /// <summary>Starts the program again on the same save folder.</summary>
    public string Restart(int seed = 1)
    {
        int from = output.GetStringBuilder().Length;
        Program.Start(Save, seed);
        return output.ToString().Substring(from);
    }

    public string Do(params string[] lines)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string line in lines)
        {
            Program.Command(line);
        }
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

    /// <summary>From the title: past the first-play tutorial into a game, its board laid.</summary>
    public void StartPlay()
    {
        Do("wait 1", "click OnPlay", "wait 1", "click OnTutorialClose", "wait 3");
        Assert.Equal("play", Application.loadedLevelName);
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
