// The start. Unity is not here, so this program does the engine's and the scene's part on the
// stand-in in stubs/: with no arguments it opens the game scene as at launch; with CHAPTER LEVEL
// (zero-based) it first does what the startGame scene does, then plays one second of the level.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

if (args.Length >= 2)
{
    GameGUI.started = true;
    GameGUI.globalChapter = int.Parse(args[0]);
    GameGUI.globalLevel = int.Parse(args[1]);
}

GameScene.Open();
for (int frame = 0; frame < 60; frame++)
{
    Engine.RunFrame(1f / 60);
}

if (!GameGUI.started)
{
    Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
    return;
}

for (int i = 0; i < GameGUI.puzzletiles; i++)
{
    GameObject tile = GameGUI.arrayTilesInPuzzle[i];
    Vector3 p = tile.transform.position;
    string line = string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0.###}, {2:0.###}, {3:0.###})", tile.name, p.x, p.y, p.z);
    if (GameGUI.globalChapter <= 5)
    {
        TilesScript grid = tile.GetComponent<TilesScript>();
        line += " row " + grid.row + " column " + grid.column + " depth " + grid.depth + " type " + grid.tile;
    }
    Console.WriteLine(line);
}
Console.WriteLine("Countdown: " + GameGUI.gameGui.spriteText.text);
Console.WriteLine("Score: " + GameGUI.gameGui.spriteTextScore.text);
Console.WriteLine("star2Points: " + GameGUI.star2Points + "  star3Points: " + GameGUI.star3Points);
