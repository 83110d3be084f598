/*
 * Calls GameGUI's board methods directly on freshly opened levels and checks the results through
 * the Play helpers. The 2D tests first change which tiles are active, then call the reshuffle or
 * the open-tile check, then compare grid places and poses taken before and after. The World 7 test
 * chains the 3D helpers that build, show, hide and place puzzle tiles, so each of its assertions
 * depends on the state the previous call left.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The board on demand: the 2D reshuffle and open-tile checks, and the 3D board helpers.
/// </summary>
public class BoardTests
{
    [Fact]
    public void ReshuffleMovesTheRemainingTilesAndLeavesAnOpenPair()
    {
        GameGUI gameGui = Play.Open(0, 0);
        Play.Tiles[0].SetActive(false);
        // Takes out a whole pair, the first tile and the first still-active tile of the same type,
        // so every type left on the board still has a partner.
        Play.Tiles.First(t => t.activeSelf && Play.Grid(t).tile == Play.Grid(Play.Tiles[0]).tile).SetActive(false);
        GameObject[] left = Play.Tiles.Where(t => t.activeSelf).ToArray();
        // Poses are kept as strings so they can be compared both as sorted sets and in tile order.
        string[] before = left.Select(Play.Pose).ToArray();
        // A selection is set up here only so the test can show that the reshuffle clears it and
        // hides its effect.
        GameGUI.selectedtile = left[0];
        GameGUI.selectedeffect.SetActive(true);

        gameGui.reshuffleTilePositions2d();

        Assert.Null(GameGUI.selectedtile);
        Assert.False(GameGUI.selectedeffect.activeSelf);
        string[] after = left.Select(Play.Pose).ToArray();
        // Sorted, the poses are the same: the reshuffle only redistributes the places among the
        // remaining tiles.
        Assert.Equal(before.OrderBy(p => p), after.OrderBy(p => p));
        // In tile order they differ, so at least one tile really moved.
        Assert.NotEqual(before, after);
        Assert.False(Play.AnyTileAboveItsMatch());
        Assert.All(left, t => Assert.False(gameGui.isTileAboveItself2d(t)));
        // The open list is rebuilt before the query so that it reflects the shuffled board.
        gameGui.setupOpenTilesArray2d();
        Assert.True(gameGui.anyOpenTileHasAnOpenMatch2d());
    }

    [Fact]
    public void ReshuffleUnderNineTilesPacksThemIntoTwoColumns()
    {
        GameGUI gameGui = Play.Open(0, 0);
        // Each type appears twice, so clearing types 0 to 3 leaves eight tiles.
        GameObject[] cleared = Play.Tiles.Where(t => Play.Grid(t).tile < 4).ToArray();
        GameObject[] kept = Play.Tiles.Except(cleared).ToArray();
        foreach (GameObject tile in cleared)
        {
            tile.SetActive(false);
        }

        gameGui.reshuffleTilePositions2d();

        TilesScript[] left = kept.Select(Play.Grid).ToArray();
        // Eight places are expected: rows 0, 3, 6 and 9, each at columns 0 and 3.
        var places = new[] { 0, 3, 6, 9 }.SelectMany(r => new[] { (r, 0), (r, 3) });
        Assert.Equal(places.OrderBy(p => p), left.Select(t => (t.row, t.column)).OrderBy(p => p));
        Assert.All(left, t => Assert.Equal(0, t.depth));
        // 8 tiles pack into rows up to (int)(8 * 1.5) - 2 = 10 and columns up to 5.
        Assert.All(kept, t => Play.AssertNear(Play.Place2d(Play.Grid(t), 10, 5, 0, 0), t.transform.position));
        gameGui.setupOpenTilesArray2d();
        Assert.True(gameGui.anyOpenTileHasAnOpenMatch2d());
    }

    [Fact]
    public void TileIsBlockedFromBothSidesOrFromALayerAbove()
    {
        // World1/3.txt: row 0 holds columns 0 to 8 in steps of 2, row 2 columns 2 and 4 with a tile
        // on (2, 2) one layer up, row 4 columns 0 and 2.
        GameGUI gameGui = Play.Open(0, 2);
        // Single throws if no tile, or more than one, sits at the place, which also checks that
        // the places are unique.
        GameObject At(int row, int column, int depth) =>
            Play.Tiles.Single(t => Play.Grid(t).row == row && Play.Grid(t).column == column && Play.Grid(t).depth == depth);

        Assert.True(gameGui.isTileOpen2d(At(0, 0, 0)));
        // Blocked from both sides, by columns 2 and 6 in the same row.
        Assert.False(gameGui.isTileOpen2d(At(0, 4, 0)));
        // Blocked by the tile on (2, 2) one layer up, although nothing is beside it at column 0.
        Assert.False(gameGui.isTileOpen2d(At(2, 2, 0)));
        Assert.True(gameGui.isTileOpen2d(At(2, 2, 1)));
        // Only column 2 is beside it, so its right side is free.
        Assert.True(gameGui.isTileOpen2d(At(2, 4, 0)));

        // Taking away one side neighbour, or the tile above, is enough to open a tile.
        At(0, 2, 0).SetActive(false);
        At(2, 2, 1).SetActive(false);
        Assert.True(gameGui.isTileOpen2d(At(0, 4, 0)));
        Assert.True(gameGui.isTileOpen2d(At(2, 2, 0)));
    }

    [Fact]
    public void World7BoardHelpersBuildHideShowAndPlaceAPuzzle()
    {
        GameGUI gameGui = Play.Open(6, 0);
        gameGui.addAllTilesToPuzzle();
        Assert.Equal(GameGUI.totaltiles, GameGUI.puzzletiles);
        gameGui.showAllPuzzleTiles();
        // 180 is the 30 template kinds times the six copies of each that GameScene.Open creates.
        Assert.All(GameGUI.arrayTiles.Take(180), t => Assert.True(t.activeSelf));

        // With puzzletiles at 10, hideAllUnusedTiles keeps the first ten active and hides the
        // other 170.
        GameGUI.puzzletiles = 10;
        gameGui.hideAllUnusedTiles();
        Assert.All(GameGUI.arrayTiles.Take(10), t => Assert.True(t.activeSelf));
        Assert.All(GameGUI.arrayTiles.Skip(10).Take(170), t => Assert.False(t.activeSelf));
        gameGui.hideAllPuzzleTiles();
        Assert.All(GameGUI.arrayTiles.Take(10), t => Assert.False(t.activeSelf));

        GameObject tile = GameGUI.arrayTiles[0];
        // Units are scaled by 0.179: 10 gives 1.79 and 5 gives 0.895; the code "L" gives a turn of
        // 270 degrees about y.
        gameGui.setPuzzleTilePosition(tile, "(10,0,5)");
        gameGui.setPuzzleTileRotation(tile, "L");
        Play.AssertNear(new Vector3(1.79f, 0, 0.895f), tile.transform.position);
        Assert.Equal(Quaternion.Euler(0, 270, 0), tile.transform.rotation);
    }
}
