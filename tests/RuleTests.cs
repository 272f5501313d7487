/*
 * Exercises the game's rules as xUnit facts, most of them opening a disposable Game and reaching
 * the save store and common helpers through shared singletons. Some facts call helpers directly:
 * the level curve, the random draws, the column-matched table and the save data. The others drive
 * the game by passing scripted commands to Game.Do, Call and PlayOut, then assert on the log text
 * these return, such as "play se_miss". Every Game is held in a using declaration, so it is
 * disposed when its fact ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Both properties read Instance again on every access instead of caching one object.
    /// </summary>
    private static DataBaseManager Save => DataBaseManager.Instance;
    private static CommonManager Common => CommonManager.Instance;

    [Fact]
    public void LevelFollowsTheExpThresholdsUpToTheCap()
    {
        using Game game = new Game();
        // getLevel turns experience into a fractional level. For example, 3 exp is three quarters
        // of the way to the level-2 threshold of 4, giving 1.75. 8 exp is 4 past that threshold,
        // over the 9-exp gap to the level-3 threshold of 13, giving 2 + 4/9.
        Assert.Equal(1f, Common.getLevel(0));
        Assert.Equal(1.75f, Common.getLevel(3));
        Assert.Equal(2f, Common.getLevel(4));
        Assert.Equal(2f + 4f / 9f, Common.getLevel(8), 4);
        Assert.Equal(4, Common.getLevelToExp(2));
        Assert.Equal(13, Common.getLevelToExp(3));
        // Level 50 is the cap. Its threshold gives exactly 50 and one exp less falls just short.
        // Exp well past level 51's threshold still gives 50.
        Assert.Equal(50f, Common.getLevel(Common.getLevelToExp(50)));
        Assert.InRange(Common.getLevel(Common.getLevelToExp(50) - 1), 49.9f, 49.9999f);
        Assert.Equal(50f, Common.getLevel(Common.getLevelToExp(51) + 1000));
    }

    [Fact]
    public void RandomHelpersKeepTheirBounds()
    {
        using Game game = new Game();
        // Over 2000 draws, GetRandomRange(1, 5, 3) must produce exactly 1, 2, 4 and 5. So both
        // bounds can be drawn and the third argument never is.
        HashSet<int> drawn = new HashSet<int>();
        for (int i = 0; i < 2000; i++)
        {
            drawn.Add(Common.GetRandomRange(1, 5, 3));
        }
        Assert.Equal(new[] { 1, 2, 4, 5 }, drawn.OrderBy(n => n));
        // GetRandom(3, 3) must be true on each of 100 calls, and GetRandom(0, 3) false on each.
        Assert.DoesNotContain(false, Enumerable.Range(0, 100).Select(i => Common.GetRandom(3, 3)));
        Assert.DoesNotContain(true, Enumerable.Range(0, 100).Select(i => Common.GetRandom(0, 3)));
    }

    [Fact]
    public void DataTableMatchesValuesToColumns()
    {
        DataTable table = new DataTable();
        table.Columns.Add("NO");
        table.Columns.Add("EXP");
        // A row shorter than the column list throws IndexOutOfRangeException. A full row is read
        // by column name, and an unknown name yields null instead of throwing.
        Assert.Throws<IndexOutOfRangeException>(() => table.AddRow(new object[] { 1 }));
        table.AddRow(new object[] { 1, 4 });
        Assert.Equal(4, table[0]["EXP"]);
        Assert.Null(table[0]["NAME"]);
    }

    [Fact]
    public void SaveDataKeepsCharactersAndSettings()
    {
        using Game game = new Game();
        // An unknown character id reports level -1, and an unfilled random slot reads 0.
        Assert.Equal(-1f, Save.getCharaLevel(7));
        Assert.Equal(0, Save.getCharaRandom(1));

        // setCharaExp adds to the stored exp, so 5 + 5 gives 10. setCharaExpOverWrite replaces the
        // value.
        Save.setCharaExp(1, 5);
        Save.setCharaExp(1, 5);
        Assert.Equal(10, Save.getCharaExp(1));
        Save.setCharaExpOverWrite(1, 3);
        Assert.Equal(3, Save.getCharaExp(1));

        // insertChara(9) places id 9 in random slot 1, and levels are then set and read by that
        // id.
        Save.insertChara(9);
        Assert.Equal(9, Save.getCharaRandom(1));
        Save.setCharaLevel(9, 3);
        Assert.Equal(3f, Save.getCharaLevel(9));

        // A value containing an apostrophe must come back unchanged.
        Save.setData("NAME", "O'Brien");
        Assert.Equal("O'Brien", Save.getString("NAME"));

        // reset leaves one character with 0 exp, the default name and PLAYDATE 20000101.
        Save.reset();
        Assert.Equal(1, Save.getCharaCount());
        Assert.Equal(0, Save.getCharaExp(1));
        Assert.Equal("名無し", Save.getString("NAME"));
        Assert.Equal(20000101, Save.getData("PLAYDATE"));
    }

    [Fact]
    public void CharacterTilePaysOnlyAFlickPastThirtyPixelsItsWay()
    {
        using Game game = new Game();
        Save.insertChara(2);
        game.StartPlay();
        PlayerScript tile = game.Tile(game.EmptyTile());
        tile.setData(-2);
        Assert.Equal(-2, tile.Tap(1));
        string arrow = tile.transform.FindChild("TextDir").GetComponent<UnityEngine.UI.Text>().text;
        // Any arrow other than up, down or left is taken as pointing right.
        Vector2 way = arrow == "↑" ? new Vector2(0, 1) : arrow == "↓" ? new Vector2(0, -1) : arrow == "←" ? new Vector2(-1, 0) : new Vector2(1, 0);

        // This first flick comes before any setPosition(0, 0) and pays 0. Each later try sets the
        // start to the origin first.
        Assert.Equal(0, tile.getLevel(way.x * 31, way.y * 31));
        tile.setPosition(0, 0);
        Assert.Equal(0, tile.getLevel(way.x * 30, way.y * 30));
        tile.setPosition(0, 0);
        Assert.Equal(0, tile.getLevel(-way.x * 100, -way.y * 100));
        tile.setPosition(0, 0);
        // From the origin, 31 pixels along the arrow pays 1, while exactly 30 pixels or 100 pixels
        // the other way pay nothing. A second flick without resetting pays 0.
        Assert.Equal(1, tile.getLevel(way.x * 31, way.y * 31));
        Assert.Equal(0, tile.getLevel(way.x * 31, way.y * 31));
    }

    [Fact]
    public void NumberTileAnswersMissForAWrongNumberAndNothingOnceSpent()
    {
        using Game game = new Game();
        game.StartPlay();
        // The entry at index 1 of Tiles() is parsed as a tile number. That tile answers 3 to a tap
        // of 2, -3 to the wrong number 1, and 0 after that.
        PlayerScript tile = game.Tile(int.Parse(game.Tiles()[1]));
        Assert.Equal(3, tile.Tap(2));
        Assert.Equal(-3, tile.Tap(1));
        Assert.Equal(0, tile.Tap(1));
    }

    [Fact]
    public void AMissTakesSevenTenthsOfTheGaugeOncePerSecond()
    {
        using Game game = new Game();
        game.StartPlay();
        int wrong = game.EmptyTile();
        // Giving an empty tile 9 makes touching it a miss. SliderLife must then drop by 0.7 to one
        // decimal place, and an immediate second touch plays no miss sound.
        game.Tile(wrong).setData(9);
        float before = GameObject.Find("SliderLife").GetComponent<UnityEngine.UI.Slider>().value;
        Assert.Contains("play se_miss", game.Do("touch " + wrong));
        float after = GameObject.Find("SliderLife").GetComponent<UnityEngine.UI.Slider>().value;
        Assert.Equal(before - 0.7f, after, 1);
        Assert.DoesNotContain("play se_miss", game.Do("touch " + wrong));
    }

    [Fact]
    public void TapsAreGradedByTheTimeLeft()
    {
        using Game game = new Game();
        game.StartPlay();
        PlayGUI play = (PlayGUI)Runner.Gui;
        // Each pair is a score value and the sound it must play. Above 95 plays se_tap5, 91 to 95
        // se_tap4, 81 to 90 se_tap3, 61 to 80 se_tap2, and 60 plays se_tap. Both sides of each
        // boundary are checked.
        var grades = new (int value, string sound)[]
        {
            (96, "se_tap5\n"), (95, "se_tap4\n"), (91, "se_tap4\n"), (90, "se_tap3\n"),
            (81, "se_tap3\n"), (80, "se_tap2\n"), (61, "se_tap2\n"), (60, "se_tap\n"),
        };
        foreach (var grade in grades)
        {
            Assert.Contains("play " + grade.sound, game.Call(() => play.AddScore(grade.value, 0, 0)));
        }
    }

    [Fact]
    public void VolumesFollowTheSavedSwitches()
    {
        using Game game = new Game();
        // With BGM and VOICE at 0, Init sets the BGM and voice volumes to 0 and SE to 1. Voice
        // then plays nothing while SE still plays. Setting BGM back to 1 makes Init start
        // bgm_title, and Init(true) zeroes SE.
        Save.setData("BGM", 0);
        Save.setData("VOICE", 0);
        SoundManager.Instance.Init();
        Assert.Equal((0f, 1f, 0f), (SoundManager.Instance.volume.BGM, SoundManager.Instance.volume.SE, SoundManager.Instance.volume.Voice));
        Assert.Contains("play se_get", game.Call(() => SoundManager.Instance.PlaySE(3)));
        Assert.DoesNotContain("play", game.Call(() => SoundManager.Instance.PlayVoice(7)));
        Save.setData("BGM", 1);
        Assert.Equal("play bgm_title" + Environment.NewLine, game.Call(() => SoundManager.Instance.Init()));
        SoundManager.Instance.Init(true);
        Assert.Equal(0f, SoundManager.Instance.volume.SE);
    }

    [Fact]
    public void TodaysPresentIsOfferedOnlyOnce()
    {
        using Game game = new Game();
        // PLAYDATE holds today as yyyyMMdd, so after the restart ButtonPresent must not be active.
        Save.setData("PLAYDATE", int.Parse(DateTime.Now.ToString("yyyyMMdd")));
        game.Restart();
        game.Do("wait 1");
        Assert.Null(Runner.Active("ButtonPresent"));
    }

    [Fact]
    public void EveryThirdPlayShowsAnInterstitialAndAnEmptyNameStaysNameless()
    {
        using Game game = new Game();
        // Starting from a PLAYCOUNT of 1, the first play ends without an interstitial and the next
        // one shows it. An empty name given at play-out keeps the default name.
        Save.setData("PLAYCOUNT", 1);
        game.StartPlay();
        game.PlayOut("");
        Assert.Equal("名無し", Save.getString("NAME"));
        Assert.DoesNotContain("ad: interstitial", game.Do("wait 2"));
        game.Do("click OnPlay");
        game.Do("wait 2");
        string result = game.PlayOut();
        Assert.Contains("ad: interstitial", result + game.Do("wait 2"));
    }

    [Fact]
    public void TheBoardKnowsThisPlayerAcrossRunsWhateverTheNames()
    {
        using Game game = new Game(board: "名無し\t9999\n");
        game.StartPlay();
        game.PlayOut("x\ty");
        Assert.Equal("(NEW→2位)", game.TextOf("TextRank"));
        game.Restart();
        Assert.Contains("2位 x\ty 0", game.Do("wait 1", "click OnRanking"));
        game.Do("wait 0.3", "click OnOption", "wait 1", "type InputFieldName Carol", "click OnName", "wait 0.3");
        Assert.EndsWith("ranking:\n1位 名無し 9999\n2位 Carol 0\n".ReplaceLineEndings(), game.Do("click OnRanking"));
    }

    [Fact]
    public void CollectionPagingStopsAtTheEnds()
    {
        using Game game = new Game();
        // With one extra character, the first page shows Next but not Prev. The second page is the
        // last, with no Next and no star, and touching there plays nothing.
        Save.insertChara(5);
        game.Do("wait 1", "click OnCollect", "wait 2", "touch 1", "wait 1");
        Assert.Null(Runner.Active("ButtonPrev"));
        Assert.NotNull(Runner.Active("ButtonNext"));
        game.Do("click OnNext", "wait 1");
        Assert.Null(Runner.Active("ButtonNext"));
        Assert.Null(Runner.Active("ImageStar"));
        Assert.DoesNotContain("play", game.Do("touch 2", "wait 0.5"));
        // Past the last entry the handler fails, as its hidden button is pressed; the game goes on.
        game.Do("click OnNext");
        // Closing and going back to the title must still load the title scene.
        Assert.Contains("scene title", game.Do("click OnClose", "wait 1", "click OnTitle", "wait 1"));
    }
}
