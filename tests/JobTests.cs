/*
 * Drives the whole game through the Game harness, one scenario per test. Each test builds a Game
 * on a fresh temporary save folder, sends it commands such as wait, click, touch, key and look,
 * and checks both the printed screen and the values kept by DataBaseManager. Several tests write
 * to the save or to tile and ad objects before acting, to force a state that play alone would
 * leave to the seeded draws. The save manager and Application are shared statics, so the assembly
 * runs its tests one at a time, and each test disposes its Game to restore the console and remove
 * the folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, run as the start program runs it.</summary>
public class JobTests
{
    /// <summary>
    /// An expression-bodied property is read anew at each use, so every test sees the manager of
    /// its own run rather than one kept from an earlier test.
    /// </summary>
    private static DataBaseManager Save => DataBaseManager.Instance;

    [Fact]
    public void TitleOpensOnANewSave()
    {
        using Game game = new Game();
        // Look prints one line per active object, its parent path then its name, adding the sprite
        // and, only below 1, the alpha to two places. So "alpha 0.5" marks a dimmed button.
        string screen = game.Do("wait 1", "look");
        Assert.True(File.Exists(Path.Combine(game.Save, "tataki.db")));
        Assert.Contains("ImageChara1 image tohosd_3", screen);
        Assert.Contains("InputFieldName input \"名無し\"", screen);
        Assert.Contains("ButtonSEOff image none alpha 0.5", screen);
        // The leading newline limits the match to a look line whose path begins with
        // ButtonPresent, so that object is active and has no parent.
        Assert.Contains("\nButtonPresent", screen);
        // The title's music and voice are printed during Program.Start, so they are found in
        // Started rather than in what a later Do returns.
        Assert.Contains("play bgm_title", game.Started);
        Assert.Contains("play voice_title", game.Started);
    }

    [Fact]
    public void FirstPlayOpensTheTutorialThenStartsTheGame()
    {
        using Game game = new Game();
        game.Do("wait 1", "click OnPlay", "wait 1");
        // The first Play click leaves the title loaded, because the tutorial opens first, yet
        // PLAYCOUNT is already counted as 1.
        Assert.Equal("title", Application.loadedLevelName);
        Assert.Equal(1, Save.getData("PLAYCOUNT"));
        Assert.Contains("scene play", game.Do("click OnTutorialClose", "wait 1"));
        // Escape in play goes back to the title. Opening and closing the tutorial from there keeps
        // the title loaded, unlike the first close, which started a round.
        game.Do("key Escape", "wait 1", "click OnTutorial", "wait 1", "click OnTutorialClose", "wait 1");
        Assert.Equal("title", Application.loadedLevelName);
        Assert.Contains("scene play", game.Do("key Z", "wait 1.5"));
    }

    [Fact]
    public void TouchingTheNumbersInOrderPlaysARound()
    {
        using Game game = new Game();
        game.StartPlay();
        // A fresh board shows a single number tile, 1; Tiles reads the tiles from look, keyed by
        // the number they show.
        Assert.Equal(new[] { 1 }, game.Tiles().Keys);
        game.TapNext();
        // One of four rating texts shows in a cloned Text object within the 0.2 seconds that
        // TapNext waits after the touch.
        Assert.Matches("Text\\(Clone\\) text \"<size=50>(Perfect!|Excellent!|Great!|Good)</size>", game.Do("look"));
        game.Do("wait 1");
        // Dictionary keys have no fixed order, so they are sorted before being compared with 1 and
        // 2.
        Assert.Equal(new[] { 1, 2 }, game.Tiles().Keys.OrderBy(n => n));
        int score = int.Parse(game.TextOf("TextScore"));
        Assert.True(score > 100);
        string end = game.PlayOut();
        Assert.Contains("scene result", end);
        Assert.Equal(1, Save.getCharaExp(1));
        // The saved best must end strictly above the score read after the first tap, although no
        // tile is touched after that.
        Assert.True(Save.getData("BEST") > score);
        // The ranking file holds name, tab and score lines, the same form the Game constructor
        // writes for a given board. The default name is used because PlayOut got no name.
        Assert.Contains("名無し\t" + Save.getData("BEST"), File.ReadAllText(Path.Combine(game.Save, "ranking.txt")));
    }

    [Fact]
    public void BonusTilesPayTheirBonuses()
    {
        using Game game = new Game();
        Save.insertChara(2);
        game.StartPlay();
        int ohuda = game.EmptyTile();
        // setData(-1) turns an empty tile into a bonus tile; touching it sets the shown present
        // chance to 5%.
        game.Tile(ohuda).setData(-1);
        game.Do("touch " + ohuda, "wait 1");
        Assert.Equal("5%", game.TextOf("TextPresent"));

        int chara = game.EmptyTile();
        game.Tile(chara).setData(-2);
        string arrow = game.TextOf("Canvas/" + chara + "/TextDir");
        // The flick follows whichever arrow the tile shows; any arrow other than up, down or left
        // counts as right.
        string way = arrow == "↑" ? "up" : arrow == "↓" ? "down" : arrow == "←" ? "left" : "right";
        int before = int.Parse(game.TextOf("TextScore"));
        Assert.Contains("play se_chara_bonus", game.Do("flick " + chara + " " + way, "wait 1"));
        Assert.True(int.Parse(game.TextOf("TextScore")) > before);
    }

    [Fact]
    public void PlayCanPauseRetryAndGoBackToTheTitle()
    {
        using Game game = new Game();
        game.StartPlay();
        // OnStop pauses, and the paused board lists no number tiles. A second OnStop resumes, and
        // tile 1 is back.
        game.Do("click OnStop", "wait 0.6");
        Assert.Empty(game.Tiles());
        game.Do("click OnStop", "wait 0.6");
        Assert.Equal(new[] { 1 }, game.Tiles().Keys);
        Assert.Contains("scene play", game.Do("click OnPlay", "wait 1"));
        Assert.Contains("scene title", game.Do("wait 1", "click OnTitle", "wait 1"));
    }

    [Fact]
    public void FirstGameOverAsksForAName()
    {
        using Game game = new Game();
        game.StartPlay();
        // On a fresh save the first game over brings the name prompt, which PlayOut fills. That
        // score then heads the ranking file, the only entry there.
        game.PlayOut("Bob");
        Assert.Equal("Bob", Save.getString("NAME"));
        Assert.StartsWith("Bob\t", File.ReadAllText(Path.Combine(game.Save, "ranking.txt")));
    }

    [Fact]
    public void ResultCountsUpTheScoreAndShowsBestRankAndLevel()
    {
        using Game game = new Game(board: "Alice\t100000\n");
        game.StartPlay();
        game.TapNext();
        game.PlayOut();
        // Right after the result loads, the score reads 0. Two seconds later it shows the saved
        // best, so it counts up in between.
        Assert.Equal("0", game.TextOf("TextScore"));
        Assert.Equal("(NEW→2位)", game.TextOf("TextRank"));
        Assert.Equal("更新!", game.TextOf("TextHighScore"));
        Assert.Equal("Lv.1", game.TextOf("TextLevel"));
        game.Do("wait 2");
        Assert.Equal(Save.getData("BEST").ToString(), game.TextOf("TextScore"));
        Assert.Equal(2, Save.getData("PLAYCOUNT"));
        Assert.Equal(2, Save.getData("RANK"));
    }

    [Fact]
    public void ResultPresentDrawsACharacter()
    {
        using Game game = new Game();
        game.StartPlay();
        // Twenty bonus tiles are touched, 0.8 seconds apart, before the round runs out.
        // ResultBoostsRaiseThePresentChance shows that one such tile gives 5%.
        for (int i = 0; i < 20; i++)
        {
            int tile = game.EmptyTile();
            game.Tile(tile).setData(-1);
            game.Do("touch " + tile, "wait 0.8");
        }
        game.PlayOut();
        game.Do("wait 1.5");
        int count = Save.getCharaCount();
        int exp = Save.getCharaExp(1);
        game.Do("click OnPresent", "wait 4");
        Assert.Matches("^(NEW!|レア！|Lv\\.\\d+)$", game.TextOf("TextNew"));
        // Either a character not yet owned joins and the count grows, or character 1 is drawn
        // again and gains exp; which one happens rests on the seeded draws.
        Assert.True(Save.getCharaCount() > count || Save.getCharaExp(1) > exp);
        Assert.Contains("play se_close", game.Do("click OnClosePresent"));
    }

    [Fact]
    public void ResultBoostsRaiseThePresentChance()
    {
        using Game game = new Game();
        game.StartPlay();
        int tile = game.EmptyTile();
        game.Tile(tile).setData(-1);
        game.Do("touch " + tile, "wait 1");
        game.PlayOut();
        game.Do("wait 1.5");
        // One bonus tile leaves the chance at 5%. Sharing raises it to 45%, a 40-point step, and a
        // paid movie takes it to 100%.
        Assert.Equal("5%", game.TextOf("ButtonPresent/Text"));
        Assert.Contains("share:", game.Do("click OnTwitterPlus", "wait 1"));
        Assert.Equal("45%", game.TextOf("ButtonPresent/Text"));
        // With no reward target set, the FAILED status and two empty strings are sent to the
        // result script by hand, and the movie preview must close. Setting the target to the
        // result script then lets the next movie pay.
        AdfuriManager.Instance.setMovieRewardSrcObject(null);
        game.Do("click OnMovie", "wait 1.5");
        Runner.Gui.gameObject.SendMessage("MovieRewardCallback", new ArrayList { (int)AdfurikunMovieRewardUtility.ADF_MovieStatus.FAILED, "", "" });
        Assert.Null(Runner.Active("ImageMoviePrev"));
        AdfuriManager.Instance.setMovieRewardSrcObject(Runner.Gui.gameObject);
        Assert.Contains("ad: rewarded movie", game.Do("click OnMovie", "wait 1.5"));
        Assert.Equal("100%", game.TextOf("ButtonPresent/Text"));
    }

    [Fact]
    public void ResultAsksForAReviewOnANewBestAfterFivePlays()
    {
        using Game game = new Game();
        // With PLAYCOUNT preset to 5, the first round on this save is a new best and brings the
        // review prompt.
        Save.setData("PLAYCOUNT", 5);
        game.StartPlay();
        game.TapNext();
        game.PlayOut();
        game.Do("wait 1");
        Assert.NotNull(Runner.Active("ImageReview"));
        game.Do("click OnReviewNG", "wait 1");
        // Declining the prompt still stores REVIEW as 1.
        Assert.Equal(1, Save.getData("REVIEW"));
    }

    [Fact]
    public void TitlePresentAndMovieReward()
    {
        using Game game = new Game();
        game.Do("wait 1", "click OnPresent", "wait 4");
        // The title present stores today as an integer in yyyyMMdd form, read from DateTime.Now as
        // the test does.
        Assert.Equal(int.Parse(DateTime.Now.ToString("yyyyMMdd")), Save.getData("PLAYDATE"));
        // Level 2 can be drawn because a new save already owns character 1 at level 1, and a
        // repeat draw raises it.
        Assert.Matches("^(NEW!|レア！|Lv\\.2)$", game.TextOf("TextNew"));
        game.Do("click OnClosePresent", "wait 1");
        // Once closed, the present button is no longer active on the title.
        Assert.Null(Runner.Active("ButtonPresent"));

        int shown = CommonManager.Instance.getCharaNo();
        float level = Save.getCharaLevel(shown);
        AdfuriManager.Instance.setMovieRewardSrcObject(Runner.Gui.gameObject);
        game.Do("click OnMovie", "wait 1");
        // The movie reward raises the shown character by one whole level; the float level is cut
        // to int on both sides.
        Assert.Equal((int)level + 1, (int)Save.getCharaLevel(shown));
    }

    [Fact]
    public void CollectionListsOpensAndSelectsCharacters()
    {
        using Game game = new Game();
        Save.insertChara(5);
        game.Do("wait 1", "click OnCollect", "wait 2");
        // Character 1 of a new save plus the inserted character 5 make 2 of 100. An entry not
        // owned, such as 2, shows an empty level.
        Assert.Equal("2/100", game.TextOf("TextComp"));
        Assert.Equal("Lv.1", game.TextOf("Content/1/TextLevel"));
        Assert.Equal("", game.TextOf("Content/2/TextLevel"));
        game.Do("touch 1", "wait 1");
        Assert.Equal("No.1", game.TextOf("TextNo"));
        game.Do("click OnNext", "wait 1");
        Assert.Equal("チルノ", game.TextOf("TextName"));
        game.Do("click OnSelect", "wait 1");
        // OnNext from No.1 reached character 5, which OnSelect saves as NO, so entries 2 to 4, not
        // owned, were passed over.
        Assert.Equal(5, Save.getData("NO"));
        Assert.NotNull(Runner.Active("ImageStar"));
        game.Do("click OnPrev", "wait 1", "click OnClose", "wait 1", "click OnTitle", "wait 1");
        Assert.Contains("ImageChara1 image tohosd_7", game.Do("look"));
        // Touching entry 0 in the list stores NO as 0.
        game.Do("wait 1", "click OnCollect", "wait 2", "touch 0", "wait 1");
        Assert.Equal(0, Save.getData("NO"));
    }

    [Fact]
    public void OptionsAreSavedAndResetBringsTheFirstStartBack()
    {
        using Game game = new Game();
        game.Do("wait 1", "click OnOption", "wait 1");
        Assert.Contains("ImageAlpha image none alpha 0.5", game.Do("look"));
        // OnSe and OnVoice get the argument 1; the SE volume drops to 0 at once, and OnName saves
        // the typed name.
        game.Do("click OnSe 1", "wait 0.5", "click OnVoice 1", "wait 0.5", "type InputFieldName Bob", "click OnName");
        Assert.Equal(0f, SoundManager.Instance.volume.SE);
        Assert.Equal("Bob", Save.getString("NAME"));
        // Restart runs Program.Start again on the same folder, so the screen that follows comes
        // from the save.
        game.Restart();
        string screen = game.Do("wait 1", "look");
        Assert.Contains("ButtonSEOn image none alpha 0.5", screen);
        Assert.Contains("InputFieldName input \"Bob\"", screen);
        // OnReset reloads the title, with SE back at 1 and the name back to the default.
        Assert.Contains("scene title", game.Do("click OnReset", "wait 1"));
        Assert.Equal(1, Save.getData("SE"));
        Assert.Equal("名無し", Save.getString("NAME"));
    }

    [Fact]
    public void SharingSendsTextLinkAndScreenshot()
    {
        using Game game = new Game();
        string share = game.Do("wait 1", "click OnTwitter", "wait 1");
        Assert.Contains("share: ", share);
        Assert.Contains("http://app.example/", share);
        // The screenshot is written into the save folder, and its path is printed with the share.
        Assert.Contains("image: " + Path.Combine(game.Save, "ss.png"), share);
        Assert.True(File.Exists(Path.Combine(game.Save, "ss.png")));
        // Shared from the collection, the text carries the owned count, 1 on a new save.
        Assert.Contains("「1」キャラ集まったよ！", game.Do("click OnCollect", "wait 2", "click OnTwitter", "wait 1"));
    }

    [Fact]
    public void LinksAndTheRankingBoard()
    {
        using Game game = new Game(board: "Alice\t300\n");
        Assert.Contains("open http://app.example/", game.Do("wait 1", "click OnReview"));
        // Opening the review link also stores REVIEW as 1.
        Assert.Equal(1, Save.getData("REVIEW"));
        Assert.Contains("open https://dev-android.example/", game.Do("wait 0.3", "click OnDeveloper"));
        Assert.Contains("open https://twitter.com/intent/follow", game.Do("wait 0.3", "click OnFollow"));
        // The ranking list prints the board given to Game, rank first.
        Assert.Contains("1位 Alice 300", game.Do("wait 0.3", "click OnRanking"));
    }

    [Fact]
    public void EscapeGoesBackAndCharactersJumpWhenTouched()
    {
        using Game game = new Game();
        // Touching the title character plays a sound, and the title stays loaded.
        Assert.Contains("play se_get", game.Do("wait 1", "touch ImageChara1"));
        game.StartPlay();
        Assert.Contains("scene title", game.Do("key Escape", "wait 1"));
        game.Do("wait 1", "click OnOption", "wait 1", "key Escape", "wait 1");
        // Escape closes the options and leaves ImageAlpha at alpha 0, which the 0.## format prints
        // as "0".
        Assert.Contains("ImageAlpha image none alpha 0", game.Do("look"));
        // Escape on the title makes the program print quit.
        Assert.Contains("quit", game.Do("key Escape"));
    }
}
