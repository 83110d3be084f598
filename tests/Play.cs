using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The tests share the engine's and GameGUI's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the game scene as the startGame scene and the example do, and runs its frames.
/// </summary>
internal static class Play
{
    //PlayerPrefs start empty, in a working folder of this run's own
    [ModuleInitializer]
    internal static void UseFreshWorkingFolder()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
    }

    public static GameGUI Open(int chapter, int level, int seed = 1)
    {
        GameGUI.started = true;
        GameGUI.globalChapter = chapter;
        GameGUI.globalLevel = level;
        SnapView.isSnapView = false;
        GamePlay.otherversion = OtherVersion.standard;
        Random.InitState(seed);
        return GameScene.Open();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame(1f / 60);
        }
    }

    public static GameObject[] Tiles => GameGUI.arrayTilesInPuzzle.Take(GameGUI.puzzletiles).ToArray();

    public static TilesScript Grid(GameObject tile) => tile.GetComponent<TilesScript>();

    /// <summary>
    /// Where the 2D loader places a tile of this grid place, for the row and column maxima given.
    /// </summary>
    public static Vector3 Place2d(TilesScript t, int maxRow, int maxColumn, float adjustX, float adjustY) => new Vector3(
        -0.36f * (maxColumn / 2) + 0.36f * t.column - 0.06f * t.depth + adjustX,
        -0.40f + -0.455f * (maxRow / 2) + 0.455f * t.row + 0.06f * t.depth + adjustY,
        300 - t.depth * 50 + t.row * 0.2f - 0.2f * t.column);

    /// <summary>
    /// True when a tile lies one layer directly above an active tile of its own type.
    /// </summary>
    public static bool AnyTileAboveItsMatch() => Tiles.Where(t => t.activeSelf).Select(Grid).Any(a =>
        Tiles.Where(t => t.activeSelf).Select(Grid).Any(b => b.tile == a.tile && b.depth == a.depth - 1
            && System.Math.Abs(b.row - a.row) <= 1 && System.Math.Abs(b.column - a.column) <= 1));

    /// <summary>
    /// A tile's position and rotation as text, for comparing places as sets.
    /// </summary>
    public static string Pose(GameObject tile) => Pose((tile.transform.position, tile.transform.rotation));

    public static string Pose((Vector3 p, Quaternion r) pose) =>
        string.Join(",", new[] { pose.p.x, pose.p.y, pose.p.z, pose.r.x, pose.r.y, pose.r.z, pose.r.w }.Select(f => f.ToString("0.000")));

    public static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }
}
