using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, run as the start program runs it.</summary>
public class JobTests
{
    [Fact]
    public void TitleOpensOnANewSave()
    {
        using Game game = new Game();
        string screen = game.Do("wait 1", "look");
        Assert.True(File.Exists(Path.Combine(game.Save, "tataki.db")));
        Assert.Contains("ImageChara1 image tohosd_3", screen);
        Assert.Contains("InputFieldName input \"名無し\"", screen);
        Assert.Contains("ButtonSEOff image none alpha 0.5", screen);
        Assert.Contains("ButtonPresent", screen);
    }
}
