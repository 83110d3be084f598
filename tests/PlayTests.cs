/*
 * Plays levels through the Play helper. Most tests open a chapter and level with a fixed seed,
 * advance frames of 1/60 second through the engine, change GameGUI's static fields directly, and
 * check static state, scene objects or HUD text. GameGUI state is static and shared, so each test
 * resets it by calling Play.Open rather than relying on setup. Tests run one at a time because of
 * the assembly attribute in Play.cs.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Playing a level: countdown, score, win, pause keys, effect timers, HUD and interstitial timing.
/// </summary>
public class PlayTests
{
    [Fact]
    public void CountdownTakesAPointEveryHundredthOfASecond()
    {
        GameGUI gameGui = Play.Open(0, 0);
        // 60 frames of 1/60 s make one simulated second, or 100 hundredths. Starting from 4000
        // that gives 3900, and the range up to 3905 allows a few hundredths of slack.
        Play.Frames(60);

        Assert.InRange(GameGUI.counter, 4000 - 100, 4000 - 95);
        Assert.Equal(GameGUI.counter.ToString(), gameGui.spriteText.text);
    }

    [Fact]
    public void CountdownStandsStillWhilePausedOrSnappedTimesOutOnceAndBlanksWhenFinished()
    {
        GameGUI gameGui = Play.Open(0, 0);
        // The later checks against 4000 show that the first frame after opening does not yet take
        // a point.
        Play.Frames(1);
        GameGUI.gamePaused = true;
        Play.Frames(30);
        Assert.Equal(4000, GameGUI.counter);
        GameGUI.gamePaused = false;
        SnapView.isSnapView = true;
        Play.Frames(30);
        Assert.Equal(4000, GameGUI.counter);
        SnapView.isSnapView = false;

        // A counter of 1 run for two frames must stop at 0, not go negative, and must set
        // timedOut.
        GameGUI.counter = 1;
        Play.Frames(2);
        Assert.Equal(0, GameGUI.counter);
        Assert.True(GameGUI.timedOut);
        // Setting the flag before the next frame checks that a timed-out frame leaves it set, so
        // the timeout sound is not triggered again.
        GameGUI.playedTimeOutSound = true;
        Play.Frames(1);
        Assert.True(GameGUI.playedTimeOutSound);

        // Once the game is finished, the countdown text is blanked instead of showing the counter.
        GameGUI.gameFinished = true;
        Play.Frames(1);
        Assert.Equal(string.Empty, gameGui.spriteText.text);
    }

    [Fact]
    public void UpdateScoreBanksTheCounterAndRestartsTheCountdown()
    {
        GameGUI gameGui = Play.Open(0, 0);
        Play.Frames(30);
        int left = GameGUI.counter;
        // timedOut is set here so the test can check that updateScore clears it.
        GameGUI.timedOut = true;

        gameGui.updateScore();

        // Equality with the leftover counter shows that totalPoints starts at zero in a freshly
        // opened level and then gains the remaining counter.
        Assert.Equal(left, GameGUI.totalPoints);
        Assert.Equal(4000, GameGUI.counter);
        Assert.False(GameGUI.timedOut);
        Assert.Equal(left.ToString(), gameGui.spriteTextScore.text);
    }

    [Fact]
    public void World1WinWaitsForTheLastTileThenDestroysTheBoard()
    {
        GameGUI gameGui = Play.Open(0, 0);
        GameObject[] tiles = Play.Tiles;
        // With one tile still active, the win check must not fire.
        Array.ForEach(tiles.Skip(1).ToArray(), t => t.SetActive(false));
        gameGui.checkPuzzleTilesWon2d();
        Assert.False(GameGUI.showWin);

        tiles[0].SetActive(false);
        gameGui.checkPuzzleTilesWon2d();

        Assert.True(GameGUI.showWin);
        Assert.InRange(GameGUI.starsWon, 1, 3);
        Assert.True(gameGui.endOfGameEffect.activeSelf);
        // Unity's overloaded == makes destroyed objects compare equal to null, so this checks that
        // every tile was destroyed.
        Assert.All(tiles, t => Assert.True(t == null));
    }

    [Fact]
    public void World7WinAndEndingWithoutPlaying()
    {
        // Chapter index 6 is checked with the 3D checkPuzzleTilesWon rather than the 2D variant.
        GameGUI gameGui = Play.Open(6, 0);
        GameObject[] tiles = Play.Tiles;
        Array.ForEach(tiles.Skip(1).ToArray(), t => t.SetActive(false));
        gameGui.checkPuzzleTilesWon();
        Assert.False(GameGUI.showWin);
        tiles[0].SetActive(false);
        gameGui.checkPuzzleTilesWon();
        Assert.True(GameGUI.showWin);
        Assert.InRange(GameGUI.starsWon, 1, 3);
        Assert.True(gameGui.endOfGameEffect.activeSelf);

        gameGui = Play.Open(0, 0);
        tiles = Play.Tiles;
        // Skipping the puzzle must still award the win and stars and destroy every tile.
        gameGui.destroyPuzzleWithoutPlaying2d();
        Assert.True(GameGUI.showWin);
        Assert.InRange(GameGUI.starsWon, 1, 3);
        Assert.All(tiles, t => Assert.True(t == null));
    }

    [Fact]
    public void PauseHidesMenuAndCamerasAndEscapeAfterTheGameOpensTheMainMenu()
    {
        Play.Open(0, 0);
        // The objects are looked up before pausing because GameObject.Find returns only active
        // objects.
        GameObject[] hidden = { GameObject.Find("GuiMenu"), GameObject.Find("GameCamera"), GameObject.Find("EffectCamera") };
        Play.Frames(1);
        Engine.TapKey(KeyCode.Escape);
        Play.Frames(1);
        Assert.True(GameGUI.escPaused);

        GameGUI.gamePaused = true;
        Play.Frames(1);
        Assert.All(hidden, o => Assert.False(o.activeSelf));
        GameGUI.gamePaused = false;
        Play.Frames(1);
        Assert.All(hidden, o => Assert.True(o.activeSelf));

        // currentChoose is set so the test can check that leaving for the main menu resets it to
        // 0.
        GameGUI.currentChoose = 3;
        GameGUI.gameFinished = true;
        Engine.TapKey(KeyCode.Escape);
        Play.Frames(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(0, GameGUI.currentChoose);
    }

    [Fact]
    public void PauseAndMenuKeysAndBackgroundingSetEscPaused()
    {
        foreach (KeyCode key in new[] { KeyCode.Pause, KeyCode.Menu })
        {
            // Each key is tried on a freshly opened level, so escPaused from the previous key
            // cannot carry over.
            Play.Open(0, 0);
            Play.Frames(1);
            GameGUI.gamePaused = true;
            Engine.TapKey(key);
            Play.Frames(1);
            Assert.True(GameGUI.escPaused);
        }

        GameGUI gameGui = Play.Open(0, 0);
        Play.Frames(1);
        // Backgrounding is simulated by calling the Unity pause callback directly.
        gameGui.OnApplicationPause(true);
        Assert.True(GameGUI.escPaused);
    }

    [Fact]
    public void HideEffectPairsAreHiddenAfterTheirDelay()
    {
        Play.Open(6, 0);
        GameObject[] effects =
        {
            GameGUI.characterhideeffect1, GameGUI.characterhideeffect2, GameGUI.circlehideeffect1, GameGUI.circlehideeffect2,
            GameGUI.dragonhideeffect1, GameGUI.dragonhideeffect2, GameGUI.bamboohideeffect1, GameGUI.bamboohideeffect2
        };
        Array.ForEach(effects, e => e.SetActive(true));
        GameGUI.showingCharacterEffect = GameGUI.showingCircleEffect = GameGUI.showingDragonEffect = GameGUI.showingBambooEffect = true;
        GameGUI.hideCharacterDelayTime = GameGUI.hideCircleDelayTime = GameGUI.hideDragonDelayTime = GameGUI.hideBambooDelayTime = 0;

        // After 45 frames (0.75 s) every effect is still shown. By 65 frames (about 1.08 s) only
        // the bamboo pair is hidden, and by 85 frames (about 1.42 s) all pairs are hidden.
        Play.Frames(45);
        Assert.All(effects, e => Assert.True(e.activeSelf));
        Play.Frames(20);
        Assert.All(effects.Skip(6), e => Assert.False(e.activeSelf));
        Play.Frames(20);
        Assert.All(effects, e => Assert.False(e.activeSelf));
        Assert.False(GameGUI.showingCharacterEffect || GameGUI.showingCircleEffect || GameGUI.showingDragonEffect || GameGUI.showingBambooEffect);
    }

    [Fact]
    public void HudPlacesCountdownRightAndScoreCentreAndPicksTheWideSkin()
    {
        // At 1920x1080 the countdown sits at width minus 20 and height minus 80, and the score
        // sits at the horizontal centre.
        Screen.SetResolution(1920, 1080, false);
        GameGUI gameGui = Play.Open(0, 0);
        Play.Frames(1);

        Assert.Equal(1900f, gameGui.spriteText.position.x);
        Assert.Equal(1000f, gameGui.spriteText.position.y);
        Assert.Equal(960f, gameGui.spriteTextScore.position.x);
        Assert.Equal(1000f, gameGui.spriteTextScore.position.y);
        Assert.Same(gameGui.skinIPhone4, GUI.skin);
    }

    [Fact]
    public void HudOnASmallScreenInTheKidzplaceVersion()
    {
        Screen.SetResolution(480, 320, false);
        GameGUI gameGui = Play.Open(0, 0);
        // The version is switched after Open so that only the HUD frame sees kidzplace. It is
        // restored straight away because the field is static.
        GamePlay.otherversion = OtherVersion.kidzplace;
        Play.Frames(1);
        GamePlay.otherversion = OtherVersion.standard;

        // The offset of 170 is scaled by width/1920: 480 - 170*480/1920 = 437.5.
        Assert.Equal(480 - 170 * 480 / 1920f, gameGui.spriteText.position.x, 3);
        Assert.Equal(320 - 40f, gameGui.spriteText.position.y);
        Assert.Equal(320 - 40f, gameGui.spriteTextScore.position.y);
        Assert.Same(gameGui.skinIPhone3, GUI.skin);
    }

    [Fact]
    public void InterstitialTimingCountsUnixSeconds()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The current time must be in Unix seconds, allowing 2 seconds of slack.
        Assert.InRange(GameGUI.GetCurrentTime(), now, now + 2);

        GameGUI.lastInterstitialTime = (int)now - 30;
        Assert.InRange(GameGUI.SecondsSinceLastInterstitial(), 30, 32);
    }

    [Fact]
    public void ResetDoubleClickTimerResetsTheJoystick()
    {
        GameGUI gameGui = Play.Open(0, 0);
        // A nonzero timer makes the reset observable.
        gameGui.joystickSingle.doubleClickTimer = 0.4f;

        gameGui.resetDoubleClickTimer();

        Assert.Equal(0f, gameGui.joystickSingle.doubleClickTimer);
    }
}
