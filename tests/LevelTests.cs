/*
 * Opens levels through GameScene and the Play helpers, then checks what loading leaves in
 * GameGUI's static fields and in PlayerPrefs. Most tests open a chapter and level, run frames
 * where start-of-level work is needed, then compare grid places, poses, names or thresholds with
 * values worked out from the level files named in the comments. GameGUI's state and PlayerPrefs
 * are static and shared between tests, so some tests first set the values they rely on, such as
 * started, globalChapter or timerStateOn.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Opening the game scene: the launch redirect, the 2D and 3D loaders and the saved progress.
/// </summary>
public class LevelTests
{
    [Fact]
    public void LaunchSendsThePlayerToStartGameOneFrameLater()
    {
        GameGUI.started = false;
        // With -1, GameScene.Open skips the World 2 objects, which it builds only for chapters
        // above 5.
        GameGUI.globalChapter = -1;
        PlayerPrefs.SetInt("worldNumber", 2);
        GameScene.Open();
        Assert.Equal(GameScene.Name, SceneManager.GetActiveScene().name);

        // The redirect does not happen during Open, only on the first frame, which is why the
        // scene is still named game above.
        Play.Frames(1);

        Assert.Equal("startGame", SceneManager.GetActiveScene().name);
        // the launch keeps the progress saved by the last level played
        Assert.Equal(2, PlayerPrefs.GetInt("worldNumber", -1));
    }

    [Fact]
    public void World1LevelLaysOutAShuffledSolvableBoard()
    {
        GameGUI gameGui = Play.Open(0, 0);
        Play.Frames(1);

        // World1/1.txt: 16 tiles, rows up to 4, columns up to 6; on layer 0 the type of a place is
        // (2 * row + column / 2) % 8, on layer 1 the types 4 to 7 in file order.
        Assert.Equal(16, GameGUI.puzzletiles);
        // Sorted, because the shuffle changes which tile stands at which place but not the set of
        // places: 12 on layer 0 (rows 0, 2 and 4 by columns 0, 2, 4 and 6) plus 4 on layer 1.
        var places = Play.Tiles.Select(Play.Grid).Select(t => (t.row, t.column, t.depth)).OrderBy(p => p).ToArray();
        var filePlaces = new[] { 0, 2, 4 }.SelectMany(r => new[] { 0, 2, 4, 6 }.Select(c => (r, c, 0)))
            .Concat(new[] { (1, 1, 1), (1, 5, 1), (3, 1, 1), (3, 5, 1) }).OrderBy(p => p).ToArray();
        Assert.Equal(filePlaces, places);
        foreach (GameObject tile in Play.Tiles)
        {
            Assert.True(tile.activeSelf);
            // The position comes from the grid place, with max row 4, max column 6 and no offsets.
            Play.AssertNear(Play.Place2d(Play.Grid(tile), 4, 6, 0, 0), tile.transform.position);
        }
        // At least one tile has a type other than the one the file gave its place, which shows the
        // board was shuffled.
        Assert.Contains(Play.Tiles, t => Play.Grid(t).tile != FileType(Play.Grid(t)));
        Assert.False(Play.AnyTileAboveItsMatch());
        gameGui.setupOpenTilesArray2d();
        Assert.True(gameGui.anyOpenTileHasAnOpenMatch2d());
        Assert.Equal(25000, GameGUI.star3Points);
        Assert.Equal(17000, GameGUI.star2Points);
        Assert.Equal(4000, GameGUI.counter);
    }

    private static int FileType(TilesScript t)
    {
        int[,] top = { { 4, 5 }, { 6, 7 } };
        // For example, place (2, 4) on layer 0 gives (4 + 2) % 8 = 6, and place (3, 5) on layer 1
        // gives top[1, 1] = 7.
        return t.depth == 1 ? top[t.row / 2, t.column / 4] : (t.row * 2 + t.column / 2) % 8;
    }

    [Fact]
    public void World7LevelClonesTheTemplatesAtTheFilePlacesAndSetsTheCamera()
    {
        GameGUI gameGui = Play.Open(6, 0);
        // One file unit is 0.179 world units.
        const float k = 0.179f;

        Assert.Equal(6, GameGUI.puzzletiles);
        for (int i = 0; i < GameGUI.totaltiles; i++)
        {
            // The templates in arrayTiles stay inactive, while the six tiles in the puzzle are
            // active.
            Assert.False(GameGUI.arrayTiles[i].activeSelf);
            Assert.NotNull(GameGUI.arrayTiles[i].GetComponent<TilesScript>());
        }
        // Two copies each of the first three template kinds.
        Assert.Equal(new[] { "cube_cow_2_1", "cube_cow_2_2", "cube_horse_1_1", "cube_horse_1_2", "cube_pig_3_1", "cube_pig_3_2" },
            Play.Tiles.Select(t => t.name).OrderBy(n => n));
        Assert.All(Play.Tiles, t => Assert.True(t.activeSelf));
        // Each place keeps the rotation of its file line, the pair moves as one in the shuffle.
        var poses = new[]
        {
            (new Vector3(0, 0, 0), Quaternion.Euler(0, 180, 0)), (new Vector3(10 * k, 0, 0), Quaternion.Euler(0, 180, 0)),
            (new Vector3(0, 10 * k, 0), Quaternion.Euler(0, 270, 0)), (new Vector3(10 * k, 10 * k, 0), Quaternion.Euler(0, 90, 0)),
            (new Vector3(0, 0, 10 * k), Quaternion.Euler(0, 30, 0)), (new Vector3(10 * k, 0, 10 * k), Quaternion.Euler(0, -30, 0))
        };
        Assert.Equal(poses.Select(Play.Pose).OrderBy(p => p), Play.Tiles.Select(Play.Pose).OrderBy(p => p));
        // At least one tile is not at the pose of its own file line.
        Assert.Contains(Play.Tiles, t => Play.Pose(t) != Play.Pose(poses[System.Array.IndexOf(Play.Tiles, t)]));

        Assert.Equal(60f, GameObject.Find("GameCamera").GetComponent<Camera>().fieldOfView);
        // The pivot rotation differs from JoystickCircle's default of zero, so the level set it.
        Assert.Equal(Quaternion.Euler(10, 45, 0), gameGui.centroCamera.transform.rotation);
        Assert.False(GameGUI.christmaseffect.activeSelf || GameGUI.enchantedeffect.activeSelf
            || GameGUI.dragonringeffect.activeSelf || GameGUI.fountaineffect.activeSelf);
        Assert.Equal(29000, GameGUI.star3Points);
    }

    [Fact]
    public void World7ShuffleCanMoveTheLastTile()
    {
        // Up to five seeds are tried until the last tile leaves its file place (10, 0, 10), so the
        // test does not rest on one random order.
        bool moved = false;
        for (int seed = 1; seed <= 5 && !moved; seed++)
        {
            Play.Open(6, 0, seed);
            Vector3 last = GameGUI.arrayTilesInPuzzle[GameGUI.puzzletiles - 1].transform.position;
            moved = last.x != 10 * 0.179f || last.y != 0 || last.z != 10 * 0.179f;
        }
        Assert.True(moved);
    }

    [Fact]
    public void World7LineOffsetsLiteralAnglesAndUnknownCodes()
    {
        // World7/2.txt: adjustx=1, adjustgy=2, a tile with the unknown code Q at (0,0,0) and a
        // tilex at (10,0,5) turned (10,20,30).
        Play.Open(6, 1);
        const float k = 0.179f;

        // The adjust values shift every tile by (1, 2, 0) units, for example x = 10 + 1 = 11. The
        // tile with the unknown code Q gets no rotation, and the other keeps its literal angles.
        var expected = new[] { (new Vector3(1 * k, 2 * k, 0), Quaternion.Euler(0, 0, 0)), (new Vector3(11 * k, 2 * k, 5 * k), Quaternion.Euler(10, 20, 30)) };
        Assert.Equal(expected.Select(Play.Pose).OrderBy(p => p), Play.Tiles.Select(Play.Pose).OrderBy(p => p));
    }

    [Fact]
    public void DecorativeEffectsShowOnTheirLevelsOnly()
    {
        // Each entry names the one decorative effect that should be active on that level.
        var shows = new (int chapter, int level, System.Func<GameObject> effect)[]
        {
            (6, 23, () => GameGUI.dragonringeffect), (6, 34, () => GameGUI.enchantedeffect), (6, 75, () => GameGUI.enchantedeffect),
            (6, 56, () => GameGUI.christmaseffect), (6, 61, () => GameGUI.christmaseffect), (7, 68, () => GameGUI.fountaineffect)
        };
        foreach (var (chapter, level, effect) in shows)
        {
            Play.Open(chapter, level);
            GameObject[] all = { GameGUI.dragonringeffect, GameGUI.enchantedeffect, GameGUI.christmaseffect, GameGUI.fountaineffect };
            // For each effect, "is the expected one" must equal "is active", so the named effect
            // is shown and the other three are not.
            Assert.Equal(all.Select(e => e == effect()), all.Select(e => e.activeSelf));
        }
    }

    [Fact]
    public void MissingLevelFileGivesAnEmptyBoard()
    {
        // Level 98 has no file in either world, and both loaders then leave puzzletiles at 0.
        Play.Open(0, 98);
        Assert.Equal(0, GameGUI.puzzletiles);
        Play.Open(6, 98);
        Assert.Equal(0, GameGUI.puzzletiles);
    }

    [Fact]
    public void TrimmedLevelsMoveEveryRowDown()
    {
        // Chapter 0 levels 2, 45 and 47 share one board (World1/3.txt): rows up to 4, columns up
        // to 8, adjustx 0.5, adjusty -1.
        foreach (var (level, maxRow) in new[] { (2, 4), (45, 2), (47, 3) })
        {
            Play.Open(0, level);
            Assert.Equal(10, GameGUI.puzzletiles);
            // All three levels are checked against the same columns and offsets; only the max row
            // passed to Place2d changes, from 4 down to 2 or 3.
            Assert.All(Play.Tiles, t => Play.AssertNear(Play.Place2d(Play.Grid(t), maxRow, 8, 0.5f, -1), t.transform.position));
        }
    }

    [Fact]
    public void StarThresholdsUnder25000LoseOnly500()
    {
        Play.Open(0, 2);
        Assert.Equal(23500, GameGUI.star3Points);
        Assert.Equal(15500, GameGUI.star2Points);
    }

    [Fact]
    public void LevelStartSavesItsBandAndAwakeReadsTheTimerPreference()
    {
        Play.Open(2, 45);
        // After Open, enabledTimer is true while timerStateOn has not yet been set to 0.
        Assert.True(GameGUI.enabledTimer);
        Play.Frames(1);
        // The saved band is 2, since 45 / 20 = 2, and the world number saved is the chapter.
        Assert.Equal(2, PlayerPrefs.GetInt("levelNumber2", -1));
        Assert.Equal(2, PlayerPrefs.GetInt("worldNumber", -1));

        // Set to 0, the preference turns the timer off on the next Open.
        PlayerPrefs.SetInt("timerStateOn", 0);
        Play.Open(2, 45);
        Assert.False(GameGUI.enabledTimer);
    }

    [Fact]
    public void LevelBandsOfTwenty()
    {
        // The band is the level divided by 20, wrapping after four bands: 79 / 20 = 3, while 80 /
        // 20 = 4 wraps to 0.
        foreach (var (level, band) in new[] { (0, 0), (19, 0), (20, 1), (59, 2), (60, 3), (79, 3), (80, 0) })
        {
            Play.Open(3, level);
            Play.Frames(1);
            Assert.Equal(band, PlayerPrefs.GetInt("levelNumber3", -1));
        }
    }
}
