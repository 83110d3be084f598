using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the game scene's part: builds what the scene holds for GameGUI, each a blank placeholder
/// (no mesh, no art), sets GameGUI's inspector fields and opens the scene. The tests use it too.
/// </summary>
public static class GameScene
{
    public const string Name = "game";

    /// <summary>
    /// One 2D tile prefab per tile type that the levels use.
    /// </summary>
    public const int TileTypes = 8;

    //the templates that addTilesToArrayAndScriptToTiles finds, six of each kind
    private static readonly string[] templateKinds =
    {
        "horse_1", "cow_2", "pig_3", "chicken_4", "rabbit_5", "goat_6", "sheep_7", "turkey_8", "bull_9",
        "rooster_1", "babychick_2", "tractor_3", "farmer_4", "windmill_5", "pear_6", "banana_7", "lemon_8", "lime_9",
        "dog_2", "cat_1", "duck_3", "strawberry_1", "apple_2", "orange_3", "tomato_4", "greenpepper_5", "corn_6",
        "carrot_7", "mushroom_8", "potato_9"
    };

    private static readonly string[] world2Effects =
    {
        "characterHideEffect1", "characterHideEffect2", "circleHideEffect1", "circleHideEffect2",
        "dragonHideEffect1", "dragonHideEffect2", "bambooHideEffect1", "bambooHideEffect2",
        "surprise5Effect", "christmasEffect", "enchantedEffect", "dragonRingEffect", "fountainEffect"
    };

    /// <summary>
    /// Loads the game scene for GameGUI.globalChapter and returns its GameGUI, woken as Unity
    /// wakes a scene's objects.
    /// </summary>
    public static GameGUI Open()
    {
        SceneManager.LoadScene(Name);

        new GameObject("selectedEffect");
        new GameObject("selectedEffect2");
        new GameObject("ScoreSphere");
        new GameObject("GameCamera").AddComponent<Camera>();
        new GameObject("EffectCamera").AddComponent<Camera>();
        JoystickCircle joystick = new GameObject("GuiMenu").AddComponent<JoystickCircle>();

        if (GameGUI.globalChapter > 5)
        {
            foreach (string effect in world2Effects)
            {
                new GameObject(effect);
            }
            foreach (string kind in templateKinds)
            {
                for (int i = 1; i <= 6; i++)
                {
                    new GameObject("cube_" + kind + "_" + i);
                }
            }
        }

        //inspector fields are set while GameGUI's object is inactive, so Awake sees them
        GameObject holder = new GameObject("GameGUI");
        holder.SetActive(false);
        GameGUI gameGui = holder.AddComponent<GameGUI>();
        gameGui.tiles = Enumerable.Range(0, TileTypes).Select(TilePrefab).ToArray();
        gameGui.spriteText = new GameObject("CounterText").AddComponent<SpriteText>();
        gameGui.spriteTextScore = new GameObject("ScoreText").AddComponent<SpriteText>();
        gameGui.joystickSingle = joystick;
        gameGui.centroCamera = new GameObject("centroCamera");
        gameGui.centroCamera.AddComponent<CharacterController>();
        gameGui.skinIPhone3 = new GUISkin();
        gameGui.skinIPhone4 = new GUISkin();
        gameGui.endOfGameEffect = new GameObject("endOfGameEffect");
        gameGui.endOfGameEffect.SetActive(false);
        holder.SetActive(true);
        return gameGui;
    }

    private static GameObject TilePrefab(int type)
    {
        GameObject prefab = new GameObject("tile" + type);
        prefab.SetActive(false);
        prefab.AddComponent<TilesScript>();
        return prefab;
    }
}
