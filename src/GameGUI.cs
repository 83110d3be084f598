/*
 * Runs one tile-matching level. When the scene loads it reads a level text resource, builds that
 * level's tiles, and then drives the countdown score, pause handling, effect timers and win
 * checks. Chapters above 5 take a 3D path: it clones named scene cubes at parsed positions and
 * rotations and then swaps them at random. Lower chapters take a 2D path: it reads the level file
 * twice, first for grid bounds and settings and then to instantiate prefabs on a row/column/depth
 * grid, and it reshuffles them under placement rules. Most state sits in public static fields,
 * which survive scene loads, so Start resets them each level after Awake has parsed the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake stores the instance in gameGui, so the level currently loaded is reachable statically. The
/// scene must contain, in an active state, every object that this class looks up by name, because
/// GameObject.Find does not return inactive objects.
/// </summary>
public class GameGUI : MonoBehaviour
{
    /// <summary>
    /// Set back to 0 just before a finished level returns to the main menu on Escape.
    /// </summary>
    public static int currentChoose = 0;

    /// <summary>
    /// Zero-based indices. The resource path adds one to each, so chapter 6 level 22 loads
    /// "Puzzles/World7/23", and a chapter above 5 selects the 3D path in Awake.
    /// </summary>
    public static int globalChapter = -1;
    public static int globalLevel = -1;

    /// <summary>
    /// While false, Awake only schedules the jump to the startGame scene and skips all level setup,
    /// and Start skips saving progress.
    /// </summary>
    public static bool started = false;
    public static bool isFree = false;

    //puzzle array
    public static GameObject[] arrayTiles = new GameObject[500];
    /// <summary>
    /// Number of template cubes in arrayTiles. addTilesToArrayAndScriptToTiles fills slots 0 to
    /// 179, and every loop over the templates stops at this count rather than at the array length
    /// of 500.
    /// </summary>
    public static int totaltiles = 180;

    /// <summary>
    /// Tiles of the current level, packed from index 0. Only the first puzzletiles entries are
    /// valid, and the capacity of 500 caps how many tile lines one level file can add.
    /// </summary>
    public static GameObject[] arrayTilesInPuzzle = new GameObject[500];
    /// <summary>
    /// Both file loaders set this back to 0 before filling, so this starting value is replaced
    /// whenever a level is built.
    /// </summary>
    public static int puzzletiles = totaltiles;

    /// <summary>
    /// Start clears it, and reshuffleTilePositions2d clears it too, so a choice made before tiles
    /// change places is dropped.
    /// </summary>
    public static GameObject selectedtile = null;

    /// <summary>
    /// Unix seconds recorded for the last interstitial. While it is 0, SecondsSinceLastInterstitial
    /// returns the whole current timestamp.
    /// </summary>
    public static int lastInterstitialTime = 0;

    /// <summary>
    /// Prefabs for the 2D path, indexed by the fourth field of a tile line. Each one needs a
    /// TilesScript, because processPuzzleLine2d fetches it with GetComponent and writes to it at
    /// once.
    /// </summary>
    public GameObject[] tiles;

    /// <summary>
    /// Optional. Both win checks activate it when it is set and skip it when it is null.
    /// </summary>
    public GameObject endOfGameEffect;

    //timer loser music
    public static bool playedTimeOutSound = false;

    //state variables
    public static bool timedOut = false;
    /// <summary>
    /// Update only watches the pause keys while this is true. Start and createPuzzleFromFile2d both
    /// raise it.
    /// </summary>
    public static bool gamePlaying = false;
    public static bool gameFinished = false;
    public static bool gamePaused = false;
    /// <summary>
    /// Raised by the pause keys in Update and by OnApplicationPause. In this class only Start and
    /// createPuzzleFromFile2d lower it again.
    /// </summary>
    public static bool escPaused = false;
    public static bool showWin = false;
    public static bool showLose = false;

    //score
    public static int totalPoints = 0;
    /// <summary>
    /// Length of the countdown. Awake restores 3000 before parsing, a timer line in the level file
    /// replaces it, and Start then copies the result into counter.
    /// </summary>
    public static int startingPoints = 3000;
    /// <summary>
    /// The countdown ticked by Counter is also the value of the next match. updateScore adds what
    /// is left to totalPoints and restarts it, so a match made at 2400 adds 2400 and sets counter
    /// back to startingPoints.
    /// </summary>
    public static int counter = 3000;
    /// <summary>
    /// The win checks set this to 1, 2 or 3, since the integer Random.Range excludes its upper
    /// bound of 4.
    /// </summary>
    public static int starsWon = 0;

    public static float showAdsTime = -1;

    /// <summary>
    /// Each of the four effect groups pairs a showing flag, a delay in seconds and an accumulator.
    /// Update adds frame time to the accumulator while the flag is set, and once it passes the
    /// delay it deactivates both hide objects of that group and clears the flag.
    /// </summary>
    public static bool showingCircleEffect = false;
    public static float hideCircleDelay = 1.0f;
    public static float hideCircleDelayTime = 0;

    public static bool showingDragonEffect = false;
    public static float hideDragonDelay = 1.0f;
    public static float hideDragonDelayTime = 0;

    public static bool showingBambooEffect = false;
    /// <summary>
    /// The bamboo group hides after 0.8 s instead of the 1.0 s used by the other three.
    /// </summary>
    public static float hideBambooDelay = 0.8f;
    public static float hideBambooDelayTime = 0;

    public static bool showingCharacterEffect = false;
    public static float hideCharacterDelay = 1.0f;
    public static float hideCharacterDelayTime = 0;

    /// <summary>
    /// Read from star2 and star3 lines of the level file. Both loaders then lower the star2 and
    /// star3 values by 500, or by 1000 when star3 is 25000 or more.
    /// </summary>
    public static int star1Points = 0;
    public static int star2Points = 0;
    public static int star3Points = 0;

    /// <summary>
    /// Set from the cameraFOV line of a 3D level. Without that line createPuzzleFromFile copies the
    /// default 73 from cameraFOV.
    /// </summary>
    public static float originalFOV = 73f;

    public JoystickCircle joystickSingle;

    public GameObject joystick;
    public GameObject centroCamera;

    public GUISkin skinIPhone3;
    public GUISkin skinIPhone4;

    /// <summary>
    /// True when the screen is wider than 500 pixels. OnGUI reads it every GUI pass to pick
    /// skinIPhone4 over skinIPhone3.
    /// </summary>
    private bool isIPhone4;

    /// <summary>
    /// Effect objects that Awake locates by name and then deactivates. Other code switches them on
    /// to show a selection or a match.
    /// </summary>
    public static GameObject selectedeffect;
    public static GameObject selectedeffect2;

    public static GameObject circlehideeffect1;
    public static GameObject circlehideeffect2;

    public static GameObject dragonhideeffect1;
    public static GameObject dragonhideeffect2;

    public static GameObject bamboohideeffect1;
    public static GameObject bamboohideeffect2;

    public static GameObject characterhideeffect1;
    public static GameObject characterhideeffect2;

    public static GameObject surprise5effect;
    public static GameObject christmaseffect;
    public static GameObject enchantedeffect;
    public static GameObject dragonringeffect;
    public static GameObject fountaineffect;

    public static GameObject scoreSphere;

    /// <summary>
    /// Fixed Euler angles that getQuaternionEuler returns for short rotation codes. The x set keeps
    /// yaw 180 and the y set keeps yaw 90, each stepping pitch by 15 degrees from -180 to 165.
    /// </summary>
    private Vector3 rotLeftV = new Vector3(0, 270, 0); //by y
    private Vector3 rotRightV = new Vector3(0, 90, 0); //by y
    private Vector3 rotUpV = new Vector3(270, 0, 0); //by x
    private Vector3 rotFrontV = new Vector3(0, 180, 0); //by z
    private Vector3 rotBackV = new Vector3(0, 0, 0); //by z
    private Vector3 rotDownV = new Vector3(90, 270, 0); //by rx
    private Vector3 rotAngulom15xV = new Vector3(-15, 180, 0); //by z x
    private Vector3 rotAngulom30xV = new Vector3(-30, 180, 0); //by z x
    private Vector3 rotAngulom45xV = new Vector3(-45, 180, 0); //by z x
    private Vector3 rotAngulom60xV = new Vector3(-60, 180, 0); //by z x
    private Vector3 rotAngulom75xV = new Vector3(-75, 180, 0); //by z x
    private Vector3 rotAngulom90xV = new Vector3(-90, 180, 0); //by z x
    private Vector3 rotAngulom105xV = new Vector3(-105, 180, 0); //by z x
    private Vector3 rotAngulom120xV = new Vector3(-120, 180, 0); //by z x
    private Vector3 rotAngulom135xV = new Vector3(-135, 180, 0); //by z x
    private Vector3 rotAngulom150xV = new Vector3(-150, 180, 0); //by z x
    private Vector3 rotAngulom165xV = new Vector3(-165, 180, 0); //by z x
    private Vector3 rotAngulom180xV = new Vector3(-180, 180, 0); //by z x
    private Vector3 rotAngulo165xV = new Vector3(165, 180, 0); //by z x
    private Vector3 rotAngulo150xV = new Vector3(150, 180, 0); //by z x
    private Vector3 rotAngulo135xV = new Vector3(135, 180, 0); //by z x
    private Vector3 rotAngulo120xV = new Vector3(120, 180, 0); //by z x
    private Vector3 rotAngulo105xV = new Vector3(105, 180, 0); //by z x
    private Vector3 rotAngulo90xV = new Vector3(90, 180, 0); //by z x
    private Vector3 rotAngulo75xV = new Vector3(75, 180, 0); //by z x
    private Vector3 rotAngulo60xV = new Vector3(60, 180, 0); //by z x
    private Vector3 rotAngulo45xV = new Vector3(45, 180, 0); //by z x
    private Vector3 rotAngulo30xV = new Vector3(30, 180, 0); //by z x
    private Vector3 rotAngulo15xV = new Vector3(15, 180, 0); //by z x
    private Vector3 rotAngulo0xV = new Vector3(0, 180, 0); //by z x
    private Vector3 rotAngulom15yV = new Vector3(-15, 90, 0); //by z y
    private Vector3 rotAngulom30yV = new Vector3(-30, 90, 0); //by z y
    private Vector3 rotAngulom45yV = new Vector3(-45, 90, 0); //by z y
    private Vector3 rotAngulom60yV = new Vector3(-60, 90, 0); //by z y
    private Vector3 rotAngulom75yV = new Vector3(-75, 90, 0); //by z y
    private Vector3 rotAngulom90yV = new Vector3(-90, 90, 0); //by z y
    private Vector3 rotAngulom105yV = new Vector3(-105, 90, 0); //by z y
    private Vector3 rotAngulom120yV = new Vector3(-120, 90, 0); //by z y
    private Vector3 rotAngulom135yV = new Vector3(-135, 90, 0); //by z y
    private Vector3 rotAngulom150yV = new Vector3(-150, 90, 0); //by z y
    private Vector3 rotAngulom165yV = new Vector3(-165, 90, 0); //by z y
    private Vector3 rotAngulom180yV = new Vector3(-180, 90, 0); //by z y
    private Vector3 rotAngulo165yV = new Vector3(165, 90, 0); //by z y
    private Vector3 rotAngulo150yV = new Vector3(150, 90, 0); //by z y
    private Vector3 rotAngulo135yV = new Vector3(135, 90, 0); //by z y
    private Vector3 rotAngulo120yV = new Vector3(120, 90, 0); //by z y
    private Vector3 rotAngulo105yV = new Vector3(105, 90, 0); //by z y
    private Vector3 rotAngulo90yV = new Vector3(90, 90, 0); //by z y
    private Vector3 rotAngulo75yV = new Vector3(75, 90, 0); //by z y
    private Vector3 rotAngulo60yV = new Vector3(60, 90, 0); //by z y
    private Vector3 rotAngulo45yV = new Vector3(45, 90, 0); //by z y
    private Vector3 rotAngulo30yV = new Vector3(30, 90, 0); //by z y
    private Vector3 rotAngulo15yV = new Vector3(15, 90, 0); //by z y
    private Vector3 rotAngulo0yV = new Vector3(0, 90, 0); //by z y

    /// <summary>
    /// Level camera settings from the cameraFOV and cameraPivotRot lines, also copied into
    /// joystickSingle when those lines are read.
    /// </summary>
    private float cameraFOV = 73f;
    private Vector3 cameraPivotRot = new Vector3(0, 0, 0); //by z y


    /// <summary>
    /// Assigned in Awake.
    /// </summary>
    public static GameGUI gameGui;

    /// <summary>
    /// Offsets set by adjust lines. The parse helpers add them to each coordinate in file units,
    /// before any scaling. Because lines are processed in file order, a tile line only sees offsets
    /// from adjust lines above it. The 2D loader reads only adjustx and adjusty, and it adds them
    /// after its grid formula.
    /// </summary>
    private float adjustGX;
    private float adjustGY;
    private float adjustGZ;
    private float adjustX;
    private float adjustY;
    private float adjustZ;

    /// <summary>
    /// spriteText shows the countdown and spriteTextScore shows the total. Update re-anchors both
    /// whenever their position no longer matches the screen size.
    /// </summary>
    public SpriteText spriteText;
    public SpriteText spriteTextScore;

    public GameObject bambooEffect;
    public GameObject circleEffect;
    public GameObject characterEffect;
    public GameObject dragonEffect;
    public GameObject sleepEffect;
    public GameObject refreshEffect;

    /// <summary>
    /// Match counters that Start resets each level: bamboo and circle to 1, and the dragon and
    /// sleeping counters to 0.
    /// </summary>
    public static int bambooCounter = 1;
    public static int circleCounter = 1;
    public static int redDragonCounter = 0;
    public static int greenDragonCounter = 0;
    public static int blackDragonCounter = 0;
    public static string lastTileMatched = string.Empty;

    public static int sleepingCounter = 0;

    public static bool circleFlushAchieve = false;
    public static bool bambooFlushAchieve = false;

    public static bool showGoogleAchievements = false;

    /// <summary>
    /// Loaded in Awake from the PlayerPrefs key timerStateOn. A missing key counts as on, because
    /// the default is 1.
    /// </summary>
    public static bool enabledTimer = false;


    /// <summary>
    /// Looked up by name in Start. Update deactivates both while gamePaused is set and reactivates
    /// them afterwards. A missing camera is simply skipped.
    /// </summary>
    private GameObject gameCamera;
    private GameObject effectCamera;


    //private array for 2d mode:
    private GameObject[] arrayActiveTilesInPuzzle = new GameObject[500];
    /// <summary>
    /// Rebuilt by setupOpenTilesArray2d, with opentiles counting its valid entries.
    /// tileHasOpenMatch2d and anyOpenTileHasAnOpenMatch2d read only those entries.
    /// </summary>
    private GameObject[] arrayOpenTilesInPuzzle = new GameObject[500];
    /// <summary>
    /// Filled from 0 by reshuffleTilePositions2d and set back to 0 at its end. The active array and
    /// this count only mean something while that call is running.
    /// </summary>
    private int activetiles = 0;
    private int opentiles = 0;
    /// <summary>
    /// Largest row, column and depth seen by preProcessPuzzleLine2d. Their integer halves shift the
    /// grid so it is centred, so they must be known before the first tile is placed.
    /// </summary>
    private int maxTileRow = 0;
    private int maxTileColumn = 0;
    private int maxTileDepth = 0;

    /// <summary>
    /// Runs before Start. It either sends the player to the start scene, or locates and hides the
    /// effects, restores the default level settings, and builds the puzzle from the level file.
    /// </summary>
    public void Awake()
    {
        // For example, a width of 640 selects the larger skin and a width of 480 the smaller one.
        isIPhone4 = Screen.width > 500;
        GameGUI.gameGui = this;

        // The joystick field is replaced by whatever object is named GuiMenu. Update toggles that
        // object with the pause state and tolerates null.
        joystick = GameObject.Find("GuiMenu");

        // Launching this scene directly, before any level was chosen, leads to the startGame scene
        // instead of a level.
        if (!GameGUI.started)
        {
            StartCoroutine("LoadStartScene");
        }
        else
        {
            if (centroCamera != null)
            {
                // Assumes centroCamera carries a CharacterController. Without one the radius
                // assignment throws.
                CharacterController childCC = (CharacterController)centroCamera.GetComponent(typeof(CharacterController));
                childCC.radius = 0.005f;
            }
            //effects
            selectedeffect = GameObject.Find("selectedEffect");
            // Find only returns active objects, so each effect must start active in the scene and
            // is switched off right after it is found. A missing name makes the SetActive call
            // throw.
            selectedeffect.SetActive(false);
            selectedeffect2 = GameObject.Find("selectedEffect2");
            selectedeffect2.SetActive(false);

            //World 2
            if (globalChapter > 5)
            {
                // The 3D levels (chapter above 5) are the only ones that need the four pairs of
                // hide effects. Update deactivates these pairs again after their delays.
                characterhideeffect1 = GameObject.Find("characterHideEffect1");
                characterhideeffect1.SetActive(false);
                characterhideeffect2 = GameObject.Find("characterHideEffect2");
                characterhideeffect2.SetActive(false);

                circlehideeffect1 = GameObject.Find("circleHideEffect1");
                circlehideeffect1.SetActive(false);
                circlehideeffect2 = GameObject.Find("circleHideEffect2");
                circlehideeffect2.SetActive(false);

                dragonhideeffect1 = GameObject.Find("dragonHideEffect1");
                dragonhideeffect1.SetActive(false);
                dragonhideeffect2 = GameObject.Find("dragonHideEffect2");
                dragonhideeffect2.SetActive(false);

                bamboohideeffect1 = GameObject.Find("bambooHideEffect1");
                bamboohideeffect1.SetActive(false);
                bamboohideeffect2 = GameObject.Find("bambooHideEffect2");
                bamboohideeffect2.SetActive(false);
            }

            scoreSphere = null;
            // Unlike the other effects, ScoreSphere is optional, and a scene without it leaves the
            // static null.
            scoreSphere = GameObject.Find("ScoreSphere");
            if (scoreSphere != null)
            {
                scoreSphere.SetActive(false);
            }

            //World 2
            if (globalChapter > 5)
            {
                // Every 3D scene must contain all five decoration objects, because each is
                // deactivated right after Find. A few are then shown for specific chapter and
                // level pairs only; for example chapter 6 level 23 shows the dragon ring.
                surprise5effect = GameObject.Find("surprise5Effect");
                surprise5effect.SetActive(false);
                christmaseffect = GameObject.Find("christmasEffect");
                christmaseffect.SetActive(false);

                if ((globalChapter == 6 && globalLevel == 56) || (globalChapter == 6 && globalLevel == 61))
                {
                    christmaseffect.SetActive(true);
                }

                enchantedeffect = GameObject.Find("enchantedEffect");
                enchantedeffect.SetActive(false);

                if ((globalChapter == 6 && globalLevel == 34) || (globalChapter == 6 && globalLevel == 75))
                {
                    enchantedeffect.SetActive(true);
                }


                dragonringeffect = GameObject.Find("dragonRingEffect");
                dragonringeffect.SetActive(false);
                if ((globalChapter == 6 && globalLevel == 23))
                {
                    dragonringeffect.SetActive(true);
                }

                fountaineffect = GameObject.Find("fountainEffect");
                fountaineffect.SetActive(false);
                if ((globalChapter == 7 && globalLevel == 68))
                {
                    fountaineffect.SetActive(true);
                }
            }

            // Restored before parsing, so a level file without timer or star lines does not
            // inherit the values of the previous level. star2 and star3 then still go through the
            // 500 reduction, ending at -500.
            startingPoints = 3000;
            star3Points = 0;
            star2Points = 0;

            // Read here but not used elsewhere in this class.
            enabledTimer = PlayerPrefs.GetInt("timerStateOn", 1) == 1;

            //world2:
            if (globalChapter > 5)
            {
                // The order matters. Templates must be registered and given scripts before
                // createPuzzleFromFile clones them, and the swap shuffle needs the clones in
                // arrayTilesInPuzzle.
                addTilesToArrayAndScriptToTiles();
                createPuzzleFromFile();
                randomlyRearrangeAllPuzzleTiles();
            }
            else
            {
                // The 2D path builds tiles from the tiles prefab array and does not register the
                // named scene cubes.
                createPuzzleFromFile2d();  //World 1
            }


            // Only screens both shorter than 350 and narrower than 500 get half-size text. This
            // scale also sets how far Update places both labels from the top edge.
            if (Screen.height < 350 && Screen.width < 500)
            {
                spriteText.customScale = 0.5f;
                spriteTextScore.customScale = 0.5f;
            }
        }
    }

    /// <summary>
    /// Yielding null defers the scene change by one frame, so it happens outside Awake.
    /// </summary>
    private IEnumerator LoadStartScene()
    {
        yield return null;
        SceneManager.LoadScene("startGame");
    }

    // Use this for initialization
    public void Start()
    {
        // Static state survives scene loads, so every flag and score value is reset here. Start
        // runs after Awake, so counter picks up the startingPoints that the level file just set.
        GameGUI.playedTimeOutSound = false;
        GameGUI.timedOut = false;
        GameGUI.gamePlaying = true;
        GameGUI.gameFinished = false;
        GameGUI.gamePaused = false;
        GameGUI.escPaused = false;
        GameGUI.showWin = false;
        GameGUI.showLose = false;
        GameGUI.totalPoints = 0;
        GameGUI.counter = GameGUI.startingPoints;
        GameGUI.starsWon = 0;
        GameGUI.selectedtile = null;

        bambooCounter = 1;
        circleCounter = 1;
        lastTileMatched = string.Empty;
        redDragonCounter = 0;
        greenDragonCounter = 0;
        blackDragonCounter = 0;
        sleepingCounter = 0;
        bambooFlushAchieve = false;
        circleFlushAchieve = false;

        // Found by name. Update tolerates either one being absent.
        gameCamera = GameObject.Find("GameCamera");
        effectCamera = GameObject.Find("EffectCamera");

        // Saving happens on every level start, not only on a win. At launch, before started is
        // set, no level has started and the saved progress stays as it is.
        if (GameGUI.started)
        {
            SaveLastChapterLevel();
        }

        // Counter first runs after 0.01 s and then repeats at that interval. At the requested
        // rate, a counter of 3000 reaches zero after about 30 seconds.
        InvokeRepeating("Counter", 0.01F, 0.01F);
    }

    /// <summary>
    /// Called when points are banked. The remaining countdown becomes score, the countdown
    /// restarts, and the timeout state is cleared so the next countdown can time out again.
    /// </summary>
    public void updateScore()
    {
        totalPoints += counter;
        counter = startingPoints;
        timedOut = false;
        playedTimeOutSound = false;

        spriteTextScore.text = totalPoints.ToString();
    }

    /// <summary>
    /// Forwards to the joystick only when one is assigned.
    /// </summary>
    public void resetDoubleClickTimer()
    {
        if (this.joystickSingle != null)
        {
            this.joystickSingle.resetDoubleClickTimer();
        }
    }

    /// <summary>
    /// The tick target of InvokeRepeating. It takes one point off the countdown per call unless the
    /// game is finished, paused or in snap view.
    /// </summary>
    public void Counter()
    {
        // While SnapView.isSnapView is set, the countdown freezes and the text is left as it is.
        if (SnapView.isSnapView)
        {
            return;
        }

        if (!GameGUI.gameFinished)
        {
            if (!GameGUI.gamePaused)
            {
                // At zero the counter stays at 0 rather than going negative.
                if (counter > 0)
                {
                    counter--;
                    spriteText.text = counter.ToString();
                }
                else
                {
                    // timedOut is raised only on the first tick at zero, and playedTimeOutSound is
                    // cleared then, so the timeout sound can fire once. updateScore clears both
                    // flags for the next round.
                    if (!GameGUI.timedOut)
                    {
                        GameGUI.timedOut = true;
                        GameGUI.playedTimeOutSound = false;
                    }
                }
            }
        }
        else
        {
            // A finished game blanks the countdown label on each later tick.
            spriteText.text = string.Empty;
        }
    }

    // Update is called once per frame
    public void Update()
    {
        //wait hideCharacterDelay
        if (showingCharacterEffect == true)
        {
            // None of these four blocks sets its accumulator back to zero. Code that raises a
            // showing flag needs to clear the matching accumulator, otherwise the effect hides on
            // the next frame.
            hideCharacterDelayTime += Time.deltaTime;
            if (hideCharacterDelayTime > hideCharacterDelay)
            {
                showingCharacterEffect = false;
                characterhideeffect1.SetActive(false);
                characterhideeffect2.SetActive(false);
            }
        }

        //wait hideCircleDelay
        if (showingCircleEffect == true)
        {
            hideCircleDelayTime += Time.deltaTime;
            if (hideCircleDelayTime > hideCircleDelay)
            {
                showingCircleEffect = false;
                circlehideeffect1.SetActive(false);
                circlehideeffect2.SetActive(false);
            }
        }

        //wait hideDragonDelay
        if (showingDragonEffect == true)
        {
            hideDragonDelayTime += Time.deltaTime;
            if (hideDragonDelayTime > hideDragonDelay)
            {
                showingDragonEffect = false;
                dragonhideeffect1.SetActive(false);
                dragonhideeffect2.SetActive(false);
            }
        }

        //wait hideBambooDelay
        if (showingBambooEffect == true)
        {
            hideBambooDelayTime += Time.deltaTime;
            if (hideBambooDelayTime > hideBambooDelay)
            {
                showingBambooEffect = false;
                bamboohideeffect1.SetActive(false);
                bamboohideeffect2.SetActive(false);
            }
        }

        // The joystick is shown exactly while the game is not paused. Checking activeSelf first
        // avoids calling SetActive every frame.
        if (joystick != null)
        {
            if (gamePaused && this.joystick.activeSelf)
            {
                this.joystick.SetActive(false);
            }
            else
            if (!gamePaused && !this.joystick.activeSelf)
            {
                this.joystick.SetActive(true);
            }
        }

        // Right margin of the countdown label in pixels: 20 by default, or 170 scaled against a
        // 1920-wide layout in the kidzplace version.
        float spriteTextX = 20;

        if (GamePlay.otherversion == OtherVersion.kidzplace)
        {
            // For example, a 1280-wide screen gives a ratio of about 0.667 and a margin of about
            // 113 pixels.
            float ratio = Screen.width / (float)1920;

            spriteTextX = 170 * ratio;
        }

        // The label is moved, and its text refreshed, only when the screen width changed, so most
        // frames skip this. Its vertical offset uses spriteTextScore.customScale: 80 pixels
        // normally and 40 on small screens.
        if (Screen.width - spriteTextX != spriteText.position.x)
        {
            spriteText.position.x = Screen.width - spriteTextX;
            spriteText.position.y = Screen.height - 80 * spriteTextScore.customScale;
            spriteText.text = counter.ToString();
        }

        // Screen.width / 2 is integer division, so a 1281-wide screen centres the score at 640.
        if ((Screen.width / 2) != spriteTextScore.position.x)
        {
            spriteTextScore.position.x = Screen.width / 2;
            spriteTextScore.position.y = Screen.height - 80 * spriteTextScore.customScale;
            spriteTextScore.text = totalPoints.ToString();
        }

        // Escape, Pause or Menu released during play request the pause menu through escPaused.
        // Nothing here lowers it.
        if (gamePlaying)
        {
            if (!gamePaused && !escPaused)
            {
                if ((Input.GetKeyUp(KeyCode.Escape)))
                {
                    escPaused = true;
                }
                else if ((Input.GetKeyUp(KeyCode.Pause)))
                {
                    escPaused = true;
                }
                else if ((Input.GetKeyUp(KeyCode.Menu)))
                {
                    escPaused = true;
                }
            }

            // While gamePaused is set, the same keys raise escPaused again.
            if (gamePaused)
            {
                if ((Input.GetKeyUp(KeyCode.Escape)))
                {
                    escPaused = true;
                }
                else if ((Input.GetKeyUp(KeyCode.Pause)))
                {
                    escPaused = true;
                }
                else if ((Input.GetKeyUp(KeyCode.Menu)))
                {
                    escPaused = true;
                }
            }
        }

        //hide gameCamera?
        if (this.gameCamera != null)
        {
            // The game camera is disabled during a pause and re-enabled once it ends.
            if (gamePaused && gameCamera.activeSelf)
            {
                this.gameCamera.SetActive(false);
            }
            else
            if (!gamePaused && !gameCamera.activeSelf)
            {
                this.gameCamera.SetActive(true);
            }
        }

        //hide effectCamera?
        if (this.effectCamera != null)
        {
            // The effect camera follows the same pause rule as the game camera.
            if (gamePaused && effectCamera.activeSelf)
            {
                this.effectCamera.SetActive(false);
            }
            else
            if (!gamePaused && !effectCamera.activeSelf)
            {
                this.effectCamera.SetActive(true);
            }
        }

        // After the game is finished, Escape leaves for MainMenu and resets the menu choice to 0.
        if (GameGUI.gameFinished == true && Input.GetKeyDown(KeyCode.Escape))
        {
            GameGUI.currentChoose = 0;
            SceneManager.LoadScene("MainMenu");
        }
    }

    /// <summary>
    /// The paused argument is not read, so both going to the background and coming back raise
    /// escPaused, as long as a game is running and not already paused.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (GameGUI.gamePlaying && !GameGUI.gamePaused)
        {
            GameGUI.escPaused = true;
        }
    }

    /// <summary>
    /// Registers the 180 template cubes of the 3D path by scene name and gives each one a fresh
    /// TilesScript. Level files refer to these cubes by their index here.
    /// </summary>
    public void addTilesToArrayAndScriptToTiles()
    {
        //world1
        //horse1
        arrayTiles[0] = GameObject.Find("cube_horse_1_1");
        // Six consecutive indices hold the six cubes that share one name stem, from _1 to _6.
        // Moving a name to another slot changes which cube every level file's tile index points
        // to.
        arrayTiles[1] = GameObject.Find("cube_horse_1_2");
        arrayTiles[2] = GameObject.Find("cube_horse_1_3");
        arrayTiles[3] = GameObject.Find("cube_horse_1_4");
        arrayTiles[4] = GameObject.Find("cube_horse_1_5");
        arrayTiles[5] = GameObject.Find("cube_horse_1_6");

        //cow2
        arrayTiles[6] = GameObject.Find("cube_cow_2_1");
        arrayTiles[7] = GameObject.Find("cube_cow_2_2");
        arrayTiles[8] = GameObject.Find("cube_cow_2_3");
        arrayTiles[9] = GameObject.Find("cube_cow_2_4");
        arrayTiles[10] = GameObject.Find("cube_cow_2_5");
        arrayTiles[11] = GameObject.Find("cube_cow_2_6");

        //pig3
        arrayTiles[12] = GameObject.Find("cube_pig_3_1");
        arrayTiles[13] = GameObject.Find("cube_pig_3_2");
        arrayTiles[14] = GameObject.Find("cube_pig_3_3");
        arrayTiles[15] = GameObject.Find("cube_pig_3_4");
        arrayTiles[16] = GameObject.Find("cube_pig_3_5");
        arrayTiles[17] = GameObject.Find("cube_pig_3_6");

        //chicken4
        arrayTiles[18] = GameObject.Find("cube_chicken_4_1");
        arrayTiles[19] = GameObject.Find("cube_chicken_4_2");
        arrayTiles[20] = GameObject.Find("cube_chicken_4_3");
        arrayTiles[21] = GameObject.Find("cube_chicken_4_4");
        arrayTiles[22] = GameObject.Find("cube_chicken_4_5");
        arrayTiles[23] = GameObject.Find("cube_chicken_4_6");

        //rabbit5
        arrayTiles[24] = GameObject.Find("cube_rabbit_5_1");
        arrayTiles[25] = GameObject.Find("cube_rabbit_5_2");
        arrayTiles[26] = GameObject.Find("cube_rabbit_5_3");
        arrayTiles[27] = GameObject.Find("cube_rabbit_5_4");
        arrayTiles[28] = GameObject.Find("cube_rabbit_5_5");
        arrayTiles[29] = GameObject.Find("cube_rabbit_5_6");

        //goat6
        arrayTiles[30] = GameObject.Find("cube_goat_6_1");
        arrayTiles[31] = GameObject.Find("cube_goat_6_2");
        arrayTiles[32] = GameObject.Find("cube_goat_6_3");
        arrayTiles[33] = GameObject.Find("cube_goat_6_4");
        arrayTiles[34] = GameObject.Find("cube_goat_6_5");
        arrayTiles[35] = GameObject.Find("cube_goat_6_6");

        //sheep7
        arrayTiles[36] = GameObject.Find("cube_sheep_7_1");
        arrayTiles[37] = GameObject.Find("cube_sheep_7_2");
        arrayTiles[38] = GameObject.Find("cube_sheep_7_3");
        arrayTiles[39] = GameObject.Find("cube_sheep_7_4");
        arrayTiles[40] = GameObject.Find("cube_sheep_7_5");
        arrayTiles[41] = GameObject.Find("cube_sheep_7_6");

        //turkey8
        arrayTiles[42] = GameObject.Find("cube_turkey_8_1");
        arrayTiles[43] = GameObject.Find("cube_turkey_8_2");
        arrayTiles[44] = GameObject.Find("cube_turkey_8_3");
        arrayTiles[45] = GameObject.Find("cube_turkey_8_4");
        arrayTiles[46] = GameObject.Find("cube_turkey_8_5");
        arrayTiles[47] = GameObject.Find("cube_turkey_8_6");

        //bull9
        arrayTiles[48] = GameObject.Find("cube_bull_9_1");
        arrayTiles[49] = GameObject.Find("cube_bull_9_2");
        arrayTiles[50] = GameObject.Find("cube_bull_9_3");
        arrayTiles[51] = GameObject.Find("cube_bull_9_4");
        arrayTiles[52] = GameObject.Find("cube_bull_9_5");
        arrayTiles[53] = GameObject.Find("cube_bull_9_6");


        //world2:
        //rooster1
        arrayTiles[54] = GameObject.Find("cube_rooster_1_1");
        arrayTiles[55] = GameObject.Find("cube_rooster_1_2");
        arrayTiles[56] = GameObject.Find("cube_rooster_1_3");
        arrayTiles[57] = GameObject.Find("cube_rooster_1_4");
        arrayTiles[58] = GameObject.Find("cube_rooster_1_5");
        arrayTiles[59] = GameObject.Find("cube_rooster_1_6");

        //babychick2
        arrayTiles[60] = GameObject.Find("cube_babychick_2_1");
        arrayTiles[61] = GameObject.Find("cube_babychick_2_2");
        arrayTiles[62] = GameObject.Find("cube_babychick_2_3");
        arrayTiles[63] = GameObject.Find("cube_babychick_2_4");
        arrayTiles[64] = GameObject.Find("cube_babychick_2_5");
        arrayTiles[65] = GameObject.Find("cube_babychick_2_6");

        //tractor3
        arrayTiles[66] = GameObject.Find("cube_tractor_3_1");
        arrayTiles[67] = GameObject.Find("cube_tractor_3_2");
        arrayTiles[68] = GameObject.Find("cube_tractor_3_3");
        arrayTiles[69] = GameObject.Find("cube_tractor_3_4");
        arrayTiles[70] = GameObject.Find("cube_tractor_3_5");
        arrayTiles[71] = GameObject.Find("cube_tractor_3_6");

        //farmer4
        arrayTiles[72] = GameObject.Find("cube_farmer_4_1");
        arrayTiles[73] = GameObject.Find("cube_farmer_4_2");
        arrayTiles[74] = GameObject.Find("cube_farmer_4_3");
        arrayTiles[75] = GameObject.Find("cube_farmer_4_4");
        arrayTiles[76] = GameObject.Find("cube_farmer_4_5");
        arrayTiles[77] = GameObject.Find("cube_farmer_4_6");

        //windmill5
        arrayTiles[78] = GameObject.Find("cube_windmill_5_1");
        arrayTiles[79] = GameObject.Find("cube_windmill_5_2");
        arrayTiles[80] = GameObject.Find("cube_windmill_5_3");
        arrayTiles[81] = GameObject.Find("cube_windmill_5_4");
        arrayTiles[82] = GameObject.Find("cube_windmill_5_5");
        arrayTiles[83] = GameObject.Find("cube_windmill_5_6");

        //pear6
        arrayTiles[84] = GameObject.Find("cube_pear_6_1");
        arrayTiles[85] = GameObject.Find("cube_pear_6_2");
        arrayTiles[86] = GameObject.Find("cube_pear_6_3");
        arrayTiles[87] = GameObject.Find("cube_pear_6_4");
        arrayTiles[88] = GameObject.Find("cube_pear_6_5");
        arrayTiles[89] = GameObject.Find("cube_pear_6_6");

        //banana7
        arrayTiles[90] = GameObject.Find("cube_banana_7_1");
        arrayTiles[91] = GameObject.Find("cube_banana_7_2");
        arrayTiles[92] = GameObject.Find("cube_banana_7_3");
        arrayTiles[93] = GameObject.Find("cube_banana_7_4");
        arrayTiles[94] = GameObject.Find("cube_banana_7_5");
        arrayTiles[95] = GameObject.Find("cube_banana_7_6");

        //lemon8
        arrayTiles[96] = GameObject.Find("cube_lemon_8_1");
        arrayTiles[97] = GameObject.Find("cube_lemon_8_2");
        arrayTiles[98] = GameObject.Find("cube_lemon_8_3");
        arrayTiles[99] = GameObject.Find("cube_lemon_8_4");
        arrayTiles[100] = GameObject.Find("cube_lemon_8_5");
        arrayTiles[101] = GameObject.Find("cube_lemon_8_6");

        //lime9
        arrayTiles[102] = GameObject.Find("cube_lime_9_1");
        arrayTiles[103] = GameObject.Find("cube_lime_9_2");
        arrayTiles[104] = GameObject.Find("cube_lime_9_3");
        arrayTiles[105] = GameObject.Find("cube_lime_9_4");
        arrayTiles[106] = GameObject.Find("cube_lime_9_5");
        arrayTiles[107] = GameObject.Find("cube_lime_9_6");

        //world3:
        //dog2
        arrayTiles[108] = GameObject.Find("cube_dog_2_1");
        arrayTiles[109] = GameObject.Find("cube_dog_2_2");
        arrayTiles[110] = GameObject.Find("cube_dog_2_3");
        arrayTiles[111] = GameObject.Find("cube_dog_2_4");
        arrayTiles[112] = GameObject.Find("cube_dog_2_5");
        arrayTiles[113] = GameObject.Find("cube_dog_2_6");

        //cat1
        arrayTiles[114] = GameObject.Find("cube_cat_1_1");
        arrayTiles[115] = GameObject.Find("cube_cat_1_2");
        arrayTiles[116] = GameObject.Find("cube_cat_1_3");
        arrayTiles[117] = GameObject.Find("cube_cat_1_4");
        arrayTiles[118] = GameObject.Find("cube_cat_1_5");
        arrayTiles[119] = GameObject.Find("cube_cat_1_6");

        //duck3
        arrayTiles[120] = GameObject.Find("cube_duck_3_1");
        arrayTiles[121] = GameObject.Find("cube_duck_3_2");
        arrayTiles[122] = GameObject.Find("cube_duck_3_3");
        arrayTiles[123] = GameObject.Find("cube_duck_3_4");
        arrayTiles[124] = GameObject.Find("cube_duck_3_5");
        arrayTiles[125] = GameObject.Find("cube_duck_3_6");

        //strawberry1
        arrayTiles[126] = GameObject.Find("cube_strawberry_1_1");
        arrayTiles[127] = GameObject.Find("cube_strawberry_1_2");
        arrayTiles[128] = GameObject.Find("cube_strawberry_1_3");
        arrayTiles[129] = GameObject.Find("cube_strawberry_1_4");
        arrayTiles[130] = GameObject.Find("cube_strawberry_1_5");
        arrayTiles[131] = GameObject.Find("cube_strawberry_1_6");

        //apple2
        arrayTiles[132] = GameObject.Find("cube_apple_2_1");
        arrayTiles[133] = GameObject.Find("cube_apple_2_2");
        arrayTiles[134] = GameObject.Find("cube_apple_2_3");
        arrayTiles[135] = GameObject.Find("cube_apple_2_4");
        arrayTiles[136] = GameObject.Find("cube_apple_2_5");
        arrayTiles[137] = GameObject.Find("cube_apple_2_6");

        //orange3
        arrayTiles[138] = GameObject.Find("cube_orange_3_1");
        arrayTiles[139] = GameObject.Find("cube_orange_3_2");
        arrayTiles[140] = GameObject.Find("cube_orange_3_3");
        arrayTiles[141] = GameObject.Find("cube_orange_3_4");
        arrayTiles[142] = GameObject.Find("cube_orange_3_5");
        arrayTiles[143] = GameObject.Find("cube_orange_3_6");

        //tomato4
        arrayTiles[144] = GameObject.Find("cube_tomato_4_1");
        arrayTiles[145] = GameObject.Find("cube_tomato_4_2");
        arrayTiles[146] = GameObject.Find("cube_tomato_4_3");
        arrayTiles[147] = GameObject.Find("cube_tomato_4_4");
        arrayTiles[148] = GameObject.Find("cube_tomato_4_5");
        arrayTiles[149] = GameObject.Find("cube_tomato_4_6");

        //greenpepper5
        arrayTiles[150] = GameObject.Find("cube_greenpepper_5_1");
        arrayTiles[151] = GameObject.Find("cube_greenpepper_5_2");
        arrayTiles[152] = GameObject.Find("cube_greenpepper_5_3");
        arrayTiles[153] = GameObject.Find("cube_greenpepper_5_4");
        arrayTiles[154] = GameObject.Find("cube_greenpepper_5_5");
        arrayTiles[155] = GameObject.Find("cube_greenpepper_5_6");

        //corn6
        arrayTiles[156] = GameObject.Find("cube_corn_6_1");
        arrayTiles[157] = GameObject.Find("cube_corn_6_2");
        arrayTiles[158] = GameObject.Find("cube_corn_6_3");
        arrayTiles[159] = GameObject.Find("cube_corn_6_4");
        arrayTiles[160] = GameObject.Find("cube_corn_6_5");
        arrayTiles[161] = GameObject.Find("cube_corn_6_6");

        //carrot7
        arrayTiles[162] = GameObject.Find("cube_carrot_7_1");
        arrayTiles[163] = GameObject.Find("cube_carrot_7_2");
        arrayTiles[164] = GameObject.Find("cube_carrot_7_3");
        arrayTiles[165] = GameObject.Find("cube_carrot_7_4");
        arrayTiles[166] = GameObject.Find("cube_carrot_7_5");
        arrayTiles[167] = GameObject.Find("cube_carrot_7_6");

        //mushroom8
        arrayTiles[168] = GameObject.Find("cube_mushroom_8_1");
        arrayTiles[169] = GameObject.Find("cube_mushroom_8_2");
        arrayTiles[170] = GameObject.Find("cube_mushroom_8_3");
        arrayTiles[171] = GameObject.Find("cube_mushroom_8_4");
        arrayTiles[172] = GameObject.Find("cube_mushroom_8_5");
        arrayTiles[173] = GameObject.Find("cube_mushroom_8_6");

        //potato9
        arrayTiles[174] = GameObject.Find("cube_potato_9_1");
        arrayTiles[175] = GameObject.Find("cube_potato_9_2");
        arrayTiles[176] = GameObject.Find("cube_potato_9_3");
        arrayTiles[177] = GameObject.Find("cube_potato_9_4");
        arrayTiles[178] = GameObject.Find("cube_potato_9_5");
        arrayTiles[179] = GameObject.Find("cube_potato_9_6");

        //the script is added here, so it's new for every scene
        for (int i = 0; i < GameGUI.totaltiles; i++)
        {
            // Each of the first totaltiles slots must hold a cube that was found. A name missing
            // from the scene leaves null and makes AddComponent throw.
            GameObject tile = GameGUI.arrayTiles[i];
            tile.AddComponent<TilesScript>();
        }
    }

    /// <summary>
    /// Deactivates every template. createPuzzleFromFile calls this before cloning, so the originals
    /// stay hidden and only the clones take part in play.
    /// </summary>
    public void hideAllTiles()
    {
        for (int i = 0; i < GameGUI.totaltiles; i++)
        {
            GameObject tile = GameGUI.arrayTiles[i];
            tile.SetActive(false); //doesn't call OnDestroy
        }
    }

    /// <summary>
    /// Fills the puzzle array with all templates, in index order, and sets the count to match.
    /// </summary>
    public void addAllTilesToPuzzle()
    {
        for (int i = 0; i < GameGUI.totaltiles; i++)
        {
            GameObject tile = GameGUI.arrayTiles[i];
            GameGUI.arrayTilesInPuzzle[i] = tile;
        }
        GameGUI.puzzletiles = GameGUI.totaltiles;
    }

    /// <summary>
    /// Performs puzzletiles random swaps of position and rotation inside the puzzle array. The two
    /// indices can be equal, which leaves that round with no change. A tile's identity and
    /// components stay put, and only where it sits changes.
    /// </summary>
    public void randomlyRearrangeAllPuzzleTiles()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            Vector3 tempPos;
            Quaternion tempRot;
            int random1 = UnityEngine.Random.Range(0, GameGUI.puzzletiles);
            int random2 = UnityEngine.Random.Range(0, GameGUI.puzzletiles);
            GameObject tile1 = GameGUI.arrayTilesInPuzzle[random1];
            GameObject tile2 = GameGUI.arrayTilesInPuzzle[random2];

            tempPos = tile1.transform.position;
            tempRot = tile1.transform.rotation;
            tile1.transform.position = tile2.transform.position;
            tile1.transform.rotation = tile2.transform.rotation;
            tile2.transform.position = tempPos;
            tile2.transform.rotation = tempRot;
        }
    }

    /// <summary>
    /// Linear scan by reference equality over the valid puzzle entries, so its cost grows with
    /// puzzletiles.
    /// </summary>
    public bool puzzleHasGameObject(GameObject go)
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            if (go.Equals(GameGUI.arrayTilesInPuzzle[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Templates missing from the puzzle are deactivated and the ones present receive a
    /// TilesScript. With two nested scans the cost is about totaltiles × puzzletiles comparisons.
    /// </summary>
    public void hideAllUnusedTiles()
    {
        for (int i = 0; i < GameGUI.totaltiles; i++)
        {
            GameObject tile = GameGUI.arrayTiles[i];
            if (!this.puzzleHasGameObject(tile))
            {
                tile.SetActive(false);
            }
            else
            {
                tile.AddComponent<TilesScript>();
            }
        }
    }

    /// <summary>
    /// Deactivates every valid puzzle entry.
    /// </summary>
    public void hideAllPuzzleTiles()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            tile.SetActive(false); //doesn't call OnDestroy
        }
    }

    public void showAllPuzzleTiles()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            tile.SetActive(true);
        }
    }

    /// <summary>
    /// Every entry must be an Instantiate clone. Unity appends "(Clone)" to those names, and
    /// cutting at the first "(" turns "cube_pig_3_2(Clone)" back into "cube_pig_3_2". A name
    /// without "(" gives IndexOf -1 and makes Substring throw.
    /// </summary>
    public void removeCloneAndShowAllPuzzleTiles()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            tile.name = tile.name.Substring(0, tile.name.IndexOf("("));
            tile.SetActive(true);
        }
    }

    /// <summary>
    /// The level counts as won once no puzzle tile is active. A single active tile returns
    /// immediately.
    /// </summary>
    public void checkPuzzleTilesWon()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                return; //not won yet
            }
        }

        // Stars are picked at random from 1 to 3. The star thresholds are not consulted here.
        starsWon = UnityEngine.Random.Range(1, 4);
        GameGUI.showWin = true;

        if (endOfGameEffect != null)
        {
            endOfGameEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Applies the chosen skin on every GUI pass.
    /// </summary>
    public void OnGUI()
    {
        //adjusto a iphone3-4
        if (isIPhone4)
        {
            GUI.skin = skinIPhone4;
        }
        else
        {
            GUI.skin = skinIPhone3;
        }
    }

    /// <summary>
    /// Maps a rotation code from a level file to a quaternion. For example, "-45x" gives Euler(-45,
    /// 180, 0), "90y" gives Euler(90, 90, 0) and "U" gives Euler(270, 0, 0).
    /// </summary>
    public Quaternion getQuaternionEuler(string r)
    {
        switch (r)
        {
            case "L": return Quaternion.Euler(rotLeftV.x, rotLeftV.y, rotLeftV.z);
            case "R": return Quaternion.Euler(rotRightV.x, rotRightV.y, rotRightV.z);
            case "F": return Quaternion.Euler(rotFrontV.x, rotFrontV.y, rotFrontV.z);
            case "B": return Quaternion.Euler(rotBackV.x, rotBackV.y, rotBackV.z);
            case "U": return Quaternion.Euler(rotUpV.x, rotUpV.y, rotUpV.z);
            case "D": return Quaternion.Euler(rotDownV.x, rotDownV.y, rotDownV.z);
            case "-15x": return Quaternion.Euler(rotAngulom15xV.x, rotAngulom15xV.y, rotAngulom15xV.z);
            case "-30x": return Quaternion.Euler(rotAngulom30xV.x, rotAngulom30xV.y, rotAngulom30xV.z);
            case "-45x": return Quaternion.Euler(rotAngulom45xV.x, rotAngulom45xV.y, rotAngulom45xV.z);
            case "-60x": return Quaternion.Euler(rotAngulom60xV.x, rotAngulom60xV.y, rotAngulom60xV.z);
            case "-75x": return Quaternion.Euler(rotAngulom75xV.x, rotAngulom75xV.y, rotAngulom75xV.z);
            case "-90x": return Quaternion.Euler(rotAngulom90xV.x, rotAngulom90xV.y, rotAngulom90xV.z);
            case "-105x": return Quaternion.Euler(rotAngulom105xV.x, rotAngulom105xV.y, rotAngulom105xV.z);
            case "-120x": return Quaternion.Euler(rotAngulom120xV.x, rotAngulom120xV.y, rotAngulom120xV.z);
            case "-135x": return Quaternion.Euler(rotAngulom135xV.x, rotAngulom135xV.y, rotAngulom135xV.z);
            case "-150x": return Quaternion.Euler(rotAngulom150xV.x, rotAngulom150xV.y, rotAngulom150xV.z);
            case "-165x": return Quaternion.Euler(rotAngulom165xV.x, rotAngulom165xV.y, rotAngulom165xV.z);
            case "-180x": return Quaternion.Euler(rotAngulom180xV.x, rotAngulom180xV.y, rotAngulom180xV.z);
            case "165x": return Quaternion.Euler(rotAngulo165xV.x, rotAngulo165xV.y, rotAngulo165xV.z);
            case "150x": return Quaternion.Euler(rotAngulo150xV.x, rotAngulo150xV.y, rotAngulo150xV.z);
            case "135x": return Quaternion.Euler(rotAngulo135xV.x, rotAngulo135xV.y, rotAngulo135xV.z);
            case "120x": return Quaternion.Euler(rotAngulo120xV.x, rotAngulo120xV.y, rotAngulo120xV.z);
            case "105x": return Quaternion.Euler(rotAngulo105xV.x, rotAngulo105xV.y, rotAngulo105xV.z);
            case "90x": return Quaternion.Euler(rotAngulo90xV.x, rotAngulo90xV.y, rotAngulo90xV.z);
            case "75x": return Quaternion.Euler(rotAngulo75xV.x, rotAngulo75xV.y, rotAngulo75xV.z);
            case "60x": return Quaternion.Euler(rotAngulo60xV.x, rotAngulo60xV.y, rotAngulo60xV.z);
            case "45x": return Quaternion.Euler(rotAngulo45xV.x, rotAngulo45xV.y, rotAngulo45xV.z);
            case "30x": return Quaternion.Euler(rotAngulo30xV.x, rotAngulo30xV.y, rotAngulo30xV.z);
            case "15x": return Quaternion.Euler(rotAngulo15xV.x, rotAngulo15xV.y, rotAngulo15xV.z);
            case "0x": return Quaternion.Euler(rotAngulo0xV.x, rotAngulo0xV.y, rotAngulo0xV.z);
            case "-15y": return Quaternion.Euler(rotAngulom15yV.x, rotAngulom15yV.y, rotAngulom15yV.z);
            case "-30y": return Quaternion.Euler(rotAngulom30yV.x, rotAngulom30yV.y, rotAngulom30yV.z);
            case "-45y": return Quaternion.Euler(rotAngulom45yV.x, rotAngulom45yV.y, rotAngulom45yV.z);
            case "-60y": return Quaternion.Euler(rotAngulom60yV.x, rotAngulom60yV.y, rotAngulom60yV.z);
            case "-75y": return Quaternion.Euler(rotAngulom75yV.x, rotAngulom75yV.y, rotAngulom75yV.z);
            case "-90y": return Quaternion.Euler(rotAngulom90yV.x, rotAngulom90yV.y, rotAngulom90yV.z);
            case "-105y": return Quaternion.Euler(rotAngulom105yV.x, rotAngulom105yV.y, rotAngulom105yV.z);
            case "-120y": return Quaternion.Euler(rotAngulom120yV.x, rotAngulom120yV.y, rotAngulom120yV.z);
            case "-135y": return Quaternion.Euler(rotAngulom135yV.x, rotAngulom135yV.y, rotAngulom135yV.z);
            case "-150y": return Quaternion.Euler(rotAngulom150yV.x, rotAngulom150yV.y, rotAngulom150yV.z);
            case "-165y": return Quaternion.Euler(rotAngulom165yV.x, rotAngulom165yV.y, rotAngulom165yV.z);
            case "-180y": return Quaternion.Euler(rotAngulom180yV.x, rotAngulom180yV.y, rotAngulom180yV.z);
            case "165y": return Quaternion.Euler(rotAngulo165yV.x, rotAngulo165yV.y, rotAngulo165yV.z);
            case "150y": return Quaternion.Euler(rotAngulo150yV.x, rotAngulo150yV.y, rotAngulo150yV.z);
            case "135y": return Quaternion.Euler(rotAngulo135yV.x, rotAngulo135yV.y, rotAngulo135yV.z);
            case "120y": return Quaternion.Euler(rotAngulo120yV.x, rotAngulo120yV.y, rotAngulo120yV.z);
            case "105y": return Quaternion.Euler(rotAngulo105yV.x, rotAngulo105yV.y, rotAngulo105yV.z);
            case "90y": return Quaternion.Euler(rotAngulo90yV.x, rotAngulo90yV.y, rotAngulo90yV.z);
            case "75y": return Quaternion.Euler(rotAngulo75yV.x, rotAngulo75yV.y, rotAngulo75yV.z);
            case "60y": return Quaternion.Euler(rotAngulo60yV.x, rotAngulo60yV.y, rotAngulo60yV.z);
            case "45y": return Quaternion.Euler(rotAngulo45yV.x, rotAngulo45yV.y, rotAngulo45yV.z);
            case "30y": return Quaternion.Euler(rotAngulo30yV.x, rotAngulo30yV.y, rotAngulo30yV.z);
            case "15y": return Quaternion.Euler(rotAngulo15yV.x, rotAngulo15yV.y, rotAngulo15yV.z);
            case "0y": return Quaternion.Euler(rotAngulo0yV.x, rotAngulo0yV.y, rotAngulo0yV.z);
            // Any other code, including a letter in the wrong case, quietly yields the identity
            // rotation.
            default: return Quaternion.Euler(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Sets the tile's rotation from the same codes, so an unknown code turns the tile to identity.
    /// </summary>
    public void setPuzzleTileRotation(GameObject go, string r)
    {
        go.transform.rotation = getQuaternionEuler(r);
    }

    /// <summary>
    /// Parses an Euler angle triple written with one delimiter character at each end, such as
    /// "(10,20,30)", into Euler(10, 20, 30).
    /// </summary>
    public Quaternion parseQuaternionFromEulerString(string sourceString)
    {
        // Drops the first and last characters, whatever they are. The string needs at least two
        // characters, and its inner text needs at least three comma-separated parts or the
        // indexing below throws.
        string inner = sourceString.Substring(1, sourceString.Length - 2);
        Vector3 result;

        string[] split = inner.Split(","[0]);

        // The invariant culture keeps "." as the decimal point whatever the device locale is, so
        // "12.5" parses the same everywhere.
        result.x = float.Parse(
          split[0],
          System.Globalization.CultureInfo.InvariantCulture
        );

        result.y = float.Parse(
  split[1],
  System.Globalization.CultureInfo.InvariantCulture
        );

        result.z = float.Parse(
  split[2],
  System.Globalization.CultureInfo.InvariantCulture
        );

        return Quaternion.Euler(result.x, result.y, result.z);
    }

    /// <summary>
    /// Parses a position from a level file, adds the adjust offsets, and scales the result down.
    /// For example, "(10,0,5)" with adjustX 1 and the other offsets 0 gives (11×0.179, 0, 5×0.179),
    /// which is (1.969, 0, 0.895).
    /// </summary>
    public Vector3 parseVector3FromString(string sourceString)
    {
        // One factor is applied to all three axes, after the offsets, so the offsets are in file
        // units and are scaled too.
        float koc = 0.179f; //contrarestar cam

        string inner = sourceString.Substring(1, sourceString.Length - 2);
        Vector3 result;

        string[] split = inner.Split(","[0]);

        result.x = float.Parse(
          split[0],
          System.Globalization.CultureInfo.InvariantCulture
        ) + adjustX + adjustGX;

        result.y = float.Parse(
  split[1],
  System.Globalization.CultureInfo.InvariantCulture
        ) + adjustY + adjustGY;

        result.z = float.Parse(
  split[2],
  System.Globalization.CultureInfo.InvariantCulture
        ) + adjustZ + adjustGZ;

        //contrarestar cam
        //disminuye lo lejos de objetos respecto
        //a la distancia de la camara
        result.x *= koc;
        result.y *= koc;
        result.z *= koc;

        return result;
    }

    /// <summary>
    /// Same parsing and offsets as parseVector3FromString but without the 0.179 factor. It is used
    /// for the camera pivot, which therefore also picks up any adjust values read earlier in the
    /// file.
    /// </summary>
    public Vector3 parseVector3FromStringNoMultiplier(string sourceString)
    {
        string inner = sourceString.Substring(1, sourceString.Length - 2);
        Vector3 result;

        string[] split = inner.Split(","[0]);

        result.x = float.Parse(
          split[0],
          System.Globalization.CultureInfo.InvariantCulture
        ) + adjustX + adjustGX;

        result.y = float.Parse(
  split[1],
  System.Globalization.CultureInfo.InvariantCulture
        ) + adjustY + adjustGY;

        result.z = float.Parse(
  split[2],
  System.Globalization.CultureInfo.InvariantCulture
        ) + adjustZ + adjustGZ;

        return result;
    }

    /// <summary>
    /// Places a tile at a scaled and offset file position.
    /// </summary>
    public void setPuzzleTilePosition(GameObject go, string pos)
    {
        Vector3 newPosition = parseVector3FromString(pos);
        go.transform.position = newPosition;
    }

    /// <summary>
    /// Handles one "key = value" line of a 3D level. Keys it does not recognise are ignored.
    /// </summary>
    public void processPuzzleLine(string puzzleLine)
    {
        // A line needs at least one character before its first "=". Blank lines, lines without "="
        // and lines starting with "=" are skipped. Trim removes the "\r" left behind when a file
        // with CRLF endings is split on "\n".
        if (puzzleLine.IndexOf("=") > 0)
        {
            string puzzleKey = puzzleLine.Substring(0, puzzleLine.IndexOf("=")).Trim();
            string puzzleValue = puzzleLine.Substring(puzzleLine.IndexOf("=") + 1).Trim();

            switch (puzzleKey)
            {
                case "tile":
                    {
                        // A tile value is index|position|rotation code, such as
                        // "12|(10,0,5)|-45x". Fewer than three parts, or a non-numeric index,
                        // throws.
                        string[] tileInfo = puzzleValue.Split("|"[0]);

                        int whichTile = int.Parse(tileInfo[0]);
                        string pos = tileInfo[1];
                        string rot = tileInfo[2];

                        // Clones template arrayTiles[whichTile], which hideAllTiles has already
                        // deactivated, so the clone starts inactive and keeps the template's
                        // components. Each tile line appends one entry, and the same template may
                        // be cloned any number of times.
                        GameGUI.arrayTilesInPuzzle[GameGUI.puzzletiles] = UnityEngine.Object.Instantiate(GameGUI.arrayTiles[whichTile], parseVector3FromString(pos), getQuaternionEuler(rot)) as GameObject;

                        GameGUI.puzzletiles++;

                        break;
                    }

                // Same as tile, except that the rotation is a literal Euler triple such as
                // "(0,90,0)" instead of a code.
                case "tilex":
                    {
                        string[] tileInfo = puzzleValue.Split("|"[0]);

                        int whichTile = int.Parse(tileInfo[0]);
                        string pos = tileInfo[1];
                        string rot = tileInfo[2];

                        GameGUI.arrayTilesInPuzzle[GameGUI.puzzletiles] = UnityEngine.Object.Instantiate(GameGUI.arrayTiles[whichTile], parseVector3FromString(pos), parseQuaternionFromEulerString(rot)) as GameObject;

                        GameGUI.puzzletiles++;

                        break;
                    }

                // Offsets only affect tile lines further down the file, because each line is
                // placed as soon as it is read.
                case "adjustx":
                    {
                        adjustX = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }

                case "adjusty":
                    {
                        adjustY = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }

                case "adjustz":
                    {
                        adjustZ = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }
                case "adjustgx":
                    {
                        adjustGX = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }

                case "adjustgy":
                    {
                        adjustGY = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }

                case "adjustgz":
                    {
                        adjustGZ = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }
                // The file's field of view becomes originalFOV and is pushed into joystickSingle,
                // which must be assigned when a level contains this line.
                case "cameraFOV":
                    {
                        cameraFOV = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        GameGUI.originalFOV = cameraFOV;
                        joystickSingle.cameraFOV = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        joystickSingle.ResetFieldOfView();
                        break;
                    }
                case "cameraPivotRot":
                    {
                        // Parsed without the 0.179 factor but with the adjust offsets, then handed
                        // to joystickSingle, whose camera is reset to it.
                        cameraPivotRot = this.parseVector3FromStringNoMultiplier(puzzleValue);
                        joystickSingle.cameraPivotRot = this.parseVector3FromStringNoMultiplier(puzzleValue);
                        joystickSingle.ResetCamera();
                        break;
                    }
                // Replaces the countdown start. Start later copies it into counter.
                case "timer":
                    {
                        startingPoints = int.Parse(puzzleValue);
                        break;
                    }
                case "star3":
                    {
                        star3Points = int.Parse(puzzleValue);
                        break;
                    }
                case "star2":
                    {
                        star2Points = int.Parse(puzzleValue);
                        break;
                    }

                default: break;
            }
        }
    }

    /// <summary>
    /// Builds a 3D level: it hides the templates, clones one per tile line at its parsed position
    /// and rotation, relaxes the star thresholds, and reveals the clones.
    /// </summary>
    public void createPuzzleFromFile()
    {
        string cacheName = "Puzzles/World" + (globalChapter + 1) + "/" + (globalLevel + 1);

        // Resources.Load returns null for a missing level. The puzzle then stays empty, and the
        // star arithmetic and reveal still run over zero tiles.
        TextAsset cache = Resources.Load(cacheName) as TextAsset;
        // Set to zero before any tile line appends to the puzzle array.
        GameGUI.puzzletiles = 0;

        //first hide all tiles
        this.hideAllTiles();

        //then get from puzzle
        if (cache != null)
        {
            // Lines are handled in file order, which is why adjust lines must come before the tile
            // lines they are meant to move.
            string[] puzzleLines = cache.text.Split("\n"[0]);

            for (int i = 0; i < puzzleLines.Length; i++)
            {
                this.processPuzzleLine(puzzleLines[i]);
            }
        }

        Debug.Log("Tiles in puzzle: " + GameGUI.puzzletiles + "  Chapter:  " + globalChapter + "  Level:  " + globalLevel);

        // Without a cameraFOV line, cameraFOV keeps its initial 73, or whatever an earlier level
        // set on this same instance.
        originalFOV = cameraFOV;

        // The choice uses star3 before it is reduced. star3 20000 with star2 15000 become 19500
        // and 14500, while star3 30000 becomes 29000 and star2 drops by 1000 as well.
        if (GameGUI.star3Points < 25000)
        {
            GameGUI.star2Points -= 500;
            GameGUI.star3Points -= 500;
        }
        else
        {
            GameGUI.star2Points -= 1000;
            GameGUI.star3Points -= 1000;
        }

        // Activation happens last, after every clone has been placed. The name trim assumes every
        // entry carries the "(Clone)" suffix from Instantiate.
        this.removeCloneAndShowAllPuzzleTiles();
    }

    /// <summary>
    /// Only activates, because processPuzzleLine2d already trimmed the names when it created the
    /// tiles.
    /// </summary>
    public void removeCloneAndShowAllPuzzleTiles2d()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            tile.SetActive(true);
        }
    }

    /// <summary>
    /// Ends a 2D level at once: it destroys every puzzle tile and shows the win screen with 1 to 3
    /// random stars. Unlike checkPuzzleTilesWon2d, it does not turn on endOfGameEffect.
    /// </summary>
    public void destroyPuzzleWithoutPlaying2d()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            UnityEngine.Object.Destroy(tile);
        }

        starsWon = UnityEngine.Random.Range(1, 4);
        GameGUI.showWin = true;
    }

    /// <summary>
    /// 2D win check. It returns as soon as any tile is still active. Otherwise it destroys the
    /// inactive tile objects and then shows the win screen.
    /// </summary>
    public void checkPuzzleTilesWon2d()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                return; //not won yet
            }
        }
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            UnityEngine.Object.Destroy(tile);
        }

        GameGUI.starsWon = UnityEngine.Random.Range(1, 4);
        GameGUI.showWin = true;

        if (endOfGameEffect != null)
        {
            endOfGameEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Performs activetiles random swaps among the active tiles. Each swap exchanges position,
    /// rotation, and the row, column and depth in TilesScript, so the grid data keeps describing
    /// where the tile is drawn.
    /// </summary>
    private void randomlyReshuffleAllPuzzleTiles2d()
    {
        for (int i = 0; i < activetiles; i++)
        {
            Vector3 tempPos;
            Quaternion tempRot;            
            int random1 = UnityEngine.Random.Range(0, this.activetiles);
            int random2 = UnityEngine.Random.Range(0, this.activetiles);
			// Distinct indices are only forced when more than two tiles are active. With one or
			// two tiles a self-swap is accepted, which keeps this loop from spinning when there is
			// only one index to choose.
			while(random1 == random2 && this.activetiles > 2){
				random1 = UnityEngine.Random.Range(0, this.activetiles);
				random2 = UnityEngine.Random.Range(0, this.activetiles);
			}
            GameObject tile1 = this.arrayActiveTilesInPuzzle[random1];
            GameObject tile2 = this.arrayActiveTilesInPuzzle[random2];

            tempPos = tile1.transform.position;
            tempRot = tile1.transform.rotation;
            tile1.transform.position = tile2.transform.position;
            tile1.transform.rotation = tile2.transform.rotation;
            tile2.transform.position = tempPos;
            tile2.transform.rotation = tempRot;

            // The swapped grid coordinates are what isTileOpen2d and the stacking checks read, so
            // they must move together with the transforms.
            TilesScript scriptTile1 = tile1.GetComponent<TilesScript>();
            TilesScript scriptTile2 = tile2.GetComponent<TilesScript>();
            int tempRow = scriptTile1.row;
            int tempColumn = scriptTile1.column;
            int tempDepth = scriptTile1.depth;

            scriptTile1.row = scriptTile2.row;
            scriptTile1.column = scriptTile2.column;
            scriptTile1.depth = scriptTile2.depth;

            scriptTile2.row = tempRow;
            scriptTile2.column = tempColumn;
            scriptTile2.depth = tempDepth;
        }
    }

    /// <summary>
    /// Used for fewer than nine active tiles. It lays them in a two-column stack at depth 0, with
    /// columns 0 and 3 and rows stepping by 3. Odd positions go right and even positions start a
    /// new row.
    /// </summary>
    private void rearrangeToCenter2d()
    {
        int sumTile = 0;
        int sumColumn = 0;

        // For four tiles maxTileRow is (int)6 - 2 = 4 and maxTileColumn is 5. The integer halves
        // give x offsets of -0.72 and +0.36, and y values of -1.31 for row 0 and 0.055 for row 3.
        maxTileRow = (int)(activetiles * 1.5f);
        maxTileColumn = 5;
        maxTileRow -= 2;

        for (int i = 0; i < activetiles; i++)
        {
            GameObject tile = this.arrayActiveTilesInPuzzle[i];
            TilesScript scriptTile = tile.GetComponent<TilesScript>();
            scriptTile.row = sumTile;
            scriptTile.column = sumColumn;
            scriptTile.depth = 0;

            // Same grid formula as processPuzzleLine2d, but without the adjust offsets. Each depth
            // level lowers z by 50, far more than the 0.2 per row or column, so layers stay apart.
            // Rotations are left as they were.
            tile.transform.position = new Vector3(-0.36f * (maxTileColumn / 2) + 0.36f * scriptTile.column - 0.06f * scriptTile.depth, -0.40f + -0.455f * (maxTileRow / 2) + 0.455f * scriptTile.row + 0.06f * scriptTile.depth, (300 - scriptTile.depth * 50 + scriptTile.row * 0.2f - 0.2f * scriptTile.column));

            if (sumColumn == 0)
            {
                sumColumn += 3;
            }
            else
            {
                sumColumn = 0;
                sumTile += 3;
            }
        }
    }

    /// <summary>
    /// True when checkTile covers an active tile of the same face one layer down, within one row
    /// and one column of it. Such a pair is one the player could only clear by taking the top tile
    /// first.
    /// </summary>
    public bool isTileAboveItself2d(GameObject checkTile)
    {
        TilesScript checkScriptTile = checkTile.GetComponent<TilesScript>();

        // A tile at depth 0 has no layer beneath it.
        if (checkScriptTile.depth == 0)
        {
            return false; //no layers
        }

        for (int i = 0; i < activetiles; i++)
        {
            GameObject tile = this.arrayActiveTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                TilesScript scriptTile = tile.GetComponent<TilesScript>();

                // Scans only arrayActiveTilesInPuzzle, so it is meaningful only while
                // reshuffleTilePositions2d has filled that array. checkTile itself never matches,
                // because the depth must differ by one.
                if (checkScriptTile.tile == scriptTile.tile
                    && scriptTile.depth == (checkScriptTile.depth - 1)
                    && scriptTile.row >= (checkScriptTile.row - 1)
                    && scriptTile.row <= (checkScriptTile.row + 1)
                    && scriptTile.column >= (checkScriptTile.column - 1)
                    && scriptTile.column <= (checkScriptTile.column + 1))
                {
                    return true; //directly above
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when no active tile sits on top of its own twin.
    /// </summary>
    private bool checkNoTileIsDirectlyAboveItself2d()
    {
        for (int i = 0; i < activetiles; i++)
        {
            GameObject tile = this.arrayActiveTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                if (this.isTileAboveItself2d(tile))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A tile is open unless it is hemmed in on both sides or covered from above. A tile at the
    /// same depth within one row counts as a side neighbour when it is exactly two columns away, so
    /// (row 4, col 6) is blocked sideways only if it has neighbours at columns 4 and 8.
    /// </summary>
    public bool isTileOpen2d(GameObject checkTile)
    {
        bool leftTileExists = false;
        bool rightTileExists = false;

        TilesScript checkScriptTile = checkTile.GetComponent<TilesScript>();

        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                TilesScript scriptTile = tile.GetComponent<TilesScript>();

                // The left and right flags build up across different tiles, and the early return
                // fires as soon as both have been seen.
                if (scriptTile.depth == checkScriptTile.depth)
                {
                    if (scriptTile.row >= (checkScriptTile.row - 1)
                        && scriptTile.row <= (checkScriptTile.row + 1))
                    {
                        if (scriptTile.column == (checkScriptTile.column - 2))
                        {
                            leftTileExists = true;
                        }

                        if (scriptTile.column == (checkScriptTile.column + 2))
                        {
                            rightTileExists = true;
                        }
                    }

                    if (leftTileExists && rightTileExists)
                    {
                        return false; //not open
                    }
                }

                //tiles directly above
                if (scriptTile.depth == checkScriptTile.depth + 1
                    || scriptTile.depth == checkScriptTile.depth + 2)
                {
                    // Any active tile one or two layers higher whose row and column each lie
                    // within one of this tile's covers it. The tile itself is never counted,
                    // because its depth is not higher.
                    if (scriptTile.row >= (checkScriptTile.row - 1)
                        && scriptTile.row <= (checkScriptTile.row + 1)
                    && scriptTile.column >= (checkScriptTile.column - 1)
                    && scriptTile.column <= (checkScriptTile.column + 1))
                    {
                        return false;//not open
                    }
                }
            }
        }
        return true;//is open
    }

    /// <summary>
    /// Looks for an open tile with the same face at other grid coordinates. A different tile is
    /// recognised by position rather than by object reference.
    /// </summary>
    private bool tileHasOpenMatch2d(GameObject checkTile)
    {
        TilesScript checkScriptTile = checkTile.GetComponent<TilesScript>();

        for (int i = 0; i < opentiles; i++)
        {
            GameObject tile = this.arrayOpenTilesInPuzzle[i];
            TilesScript scriptTile = tile.GetComponent<TilesScript>();

            if (scriptTile.column != checkScriptTile.column
                || scriptTile.row != checkScriptTile.row
                || scriptTile.depth != checkScriptTile.depth)
            {
                if (scriptTile.tile == checkScriptTile.tile)
                {
                    return true; //has match
                }
            }
        }

        return false; //no match
    }

    /// <summary>
    /// True when at least one open tile has an open partner, meaning the player has at least one
    /// legal pair. Reads the open list left by the last setupOpenTilesArray2d.
    /// </summary>
    public bool anyOpenTileHasAnOpenMatch2d()
    {
        for (int i = 0; i < opentiles; i++)
        {
            GameObject tile = this.arrayOpenTilesInPuzzle[i];
            if (this.tileHasOpenMatch2d(tile))
            {
                return true;
            }
        }

        Debug.Log("No open tiles have a match!");

        return false;
    }

    public void setupOpenTilesArray2d()
    {
        // A fresh array per call, so leftovers from an earlier, larger list never stay visible
        // past opentiles.
        this.arrayOpenTilesInPuzzle = new GameObject[500];
        opentiles = 0;

        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                if (this.isTileOpen2d(tile))
                {
                    this.arrayOpenTilesInPuzzle[opentiles] = tile;
                    opentiles++;
                }
            }
        }
    }

    /// <summary>
    /// Swaps the given active tile with a different random one, exchanging transform and grid
    /// coordinates. It is only reached from the retry loop, where more than eight tiles are active,
    /// so a distinct partner is always found.
    /// </summary>
    private void reshuffleActiveTile2d(int tileToMove)
    {
        Vector3 tempPos;
        Quaternion tempRot;
        int random1 = tileToMove;
        int random2 = UnityEngine.Random.Range(0, this.activetiles);
        while (random1 == random2)
        {
            random2 = UnityEngine.Random.Range(0, this.activetiles);
        }
        GameObject tile1 = this.arrayActiveTilesInPuzzle[random1];
        GameObject tile2 = this.arrayActiveTilesInPuzzle[random2];

        tempPos = tile1.transform.position;
        tempRot = tile1.transform.rotation;
        tile1.transform.position = tile2.transform.position;
        tile1.transform.rotation = tile2.transform.rotation;
        tile2.transform.position = tempPos;
        tile2.transform.rotation = tempRot;

        TilesScript scriptTile1 = tile1.GetComponent<TilesScript>();
        TilesScript scriptTile2 = tile2.GetComponent<TilesScript>();
        int tempRow = scriptTile1.row;
        int tempColumn = scriptTile1.column;
        int tempDepth = scriptTile1.depth;

        scriptTile1.row = scriptTile2.row;
        scriptTile1.column = scriptTile2.column;
        scriptTile1.depth = scriptTile2.depth;

        scriptTile2.row = tempRow;
        scriptTile2.column = tempColumn;
        scriptTile2.depth = tempDepth;
    }

    /// <summary>
    /// Moves each tile that sits on its own twin to a random slot. A swap can create a new stacked
    /// pair elsewhere, so the caller checks again.
    /// </summary>
    private void reshuffleBadTopTiles2d()
    {
        for (int i = 0; i < activetiles; i++)
        {
            GameObject tile = this.arrayActiveTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                if (this.isTileAboveItself2d(tile))
                {
                    this.reshuffleActiveTile2d(i);
                }
            }
        }
    }


    /// <summary>
    /// Shuffles the active 2D tiles until no tile covers its own twin and at least one open pair
    /// exists, trying at most 50 times. Small sets of eight or fewer tiles are first laid out in
    /// two columns, shuffled once, and not checked.
    /// </summary>
    public void reshuffleTilePositions2d()
    {

        int maxTries = 50;
        int tries = 0;

        // The selection and its highlight are dropped, because the selected tile is about to move.
        selectedtile = null;

        selectedeffect.SetActive(false);
        selectedeffect2.SetActive(false);

        // Appends from activetiles, which the end of this method sets back to 0, so each call
        // collects the current active set from scratch.
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            GameObject tile = GameGUI.arrayTilesInPuzzle[i];
            if (tile.activeSelf)
            {
                this.arrayActiveTilesInPuzzle[activetiles] = tile;
                activetiles++;
            }
        }

        if (activetiles < 9)
        {
            this.rearrangeToCenter2d();
        }

        this.randomlyReshuffleAllPuzzleTiles2d();

        // Builds the open list before the first check, because anyOpenTileHasAnOpenMatch2d reads
        // it.
        this.setupOpenTilesArray2d();

        if (activetiles > 8)
        {
            // Each failed try shuffles everything, repairs tiles stacked on their twins, and
            // rebuilds the open list before the next check. Once the 50 tries are used up, the
            // last arrangement stays as it is.
            while (tries < maxTries)
            {
                if (this.checkNoTileIsDirectlyAboveItself2d() && this.anyOpenTileHasAnOpenMatch2d())
                {
                    break;
                }
                else
                {
                    tries++;
                    this.randomlyReshuffleAllPuzzleTiles2d();

                    if (!this.checkNoTileIsDirectlyAboveItself2d())
                    {
                        this.reshuffleBadTopTiles2d();
                    }

                    this.setupOpenTilesArray2d();
                }
            }
            if (tries == maxTries)
            {
                Debug.Log("Exceeded max reshuffle tries!");
                this.checkNoTileIsDirectlyAboveItself2d();
            }
        }

        // Clears the active list so isTileAboveItself2d and later calls do not see tiles from this
        // shuffle.
        this.arrayActiveTilesInPuzzle = new GameObject[500];
        activetiles = 0;
    }



    /// <summary>
    /// Performs puzzletiles swaps of transform and grid coordinates over the whole puzzle, whether
    /// or not the tiles are active. The reroll loop needs two different indices, so when tiles
    /// exist there must be at least two of them.
    /// </summary>
    public void randomlyRearrangeAllPuzzleTiles2d()
    {
        for (int i = 0; i < GameGUI.puzzletiles; i++)
        {
            Vector3 tempPos;
            Quaternion tempRot;
            int random1 = UnityEngine.Random.Range(0, GameGUI.puzzletiles);
            int random2 = UnityEngine.Random.Range(0, GameGUI.puzzletiles);
            // Both indices are drawn again until they differ, so every round really exchanges two
            // tiles.
            while (random1 == random2)
            {
                random1 = UnityEngine.Random.Range(0, GameGUI.puzzletiles);
                random2 = UnityEngine.Random.Range(0, GameGUI.puzzletiles);
            }
            GameObject tile1 = GameGUI.arrayTilesInPuzzle[random1];
            GameObject tile2 = GameGUI.arrayTilesInPuzzle[random2];

            tempPos = tile1.transform.position;
            tempRot = tile1.transform.rotation;
            tile1.transform.position = tile2.transform.position;
            tile1.transform.rotation = tile2.transform.rotation;
            tile2.transform.position = tempPos;
            tile2.transform.rotation = tempRot;

            TilesScript scriptTile1 = tile1.GetComponent<TilesScript>();
            TilesScript scriptTile2 = tile2.GetComponent<TilesScript>();
            int tempRow = scriptTile1.row;
            int tempColumn = scriptTile1.column;
            int tempDepth = scriptTile1.depth;

            scriptTile1.row = scriptTile2.row;
            scriptTile1.column = scriptTile2.column;
            scriptTile1.depth = scriptTile2.depth;

            scriptTile2.row = tempRow;
            scriptTile2.column = tempColumn;
            scriptTile2.depth = tempDepth;
        }
    }

    /// <summary>
    /// First pass over a 2D level. It records the largest row, column and depth and reads the
    /// offsets, timer and star lines, so the second pass can centre the grid before creating
    /// anything.
    /// </summary>
    public void preProcessPuzzleLine2d(string puzzleLine)
    {
        if (puzzleLine.IndexOf("=") > 0)
        {
            string puzzleKey = puzzleLine.Substring(0, puzzleLine.IndexOf("=")).Trim();
            string puzzleValue = puzzleLine.Substring(puzzleLine.IndexOf("=") + 1).Trim();

            switch (puzzleKey)
            {
                case "tile":
                    {
                        string[] tileInfo = puzzleValue.Split("|"[0]);

                        int row = int.Parse(tileInfo[0]);
                        int column = int.Parse(tileInfo[1]);
                        int depth = int.Parse(tileInfo[2]);


                        // The maxima are kept from 0 upward, so negative grid values do not lower
                        // them.
                        if (maxTileRow < row)
                        {
                            maxTileRow = row;
                        }

                        if (maxTileColumn < column)
                        {
                            maxTileColumn = column;
                        }

                        if (maxTileDepth < depth)
                        {
                            maxTileDepth = depth;
                        }

                        break;
                    }

                case "adjustx":
                    {
                        adjustX = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }

                case "adjusty":
                    {
                        adjustY = float.Parse(puzzleValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    }

                case "timer":
                    {
                        startingPoints = int.Parse(puzzleValue);
                        break;
                    }
                case "star3":
                    {
                        star3Points = int.Parse(puzzleValue);
                        break;
                    }
                case "star2":
                    {
                        star2Points = int.Parse(puzzleValue);
                        break;
                    }

                default: break;
            }
        }
    }

    /// <summary>
    /// Second pass over a 2D level. It handles tile lines only, since the first pass already read
    /// the settings.
    /// </summary>
    public void processPuzzleLine2d(string puzzleLine)
    {
        if (puzzleLine.IndexOf("=") > 0)
        {
            string puzzleKey = puzzleLine.Substring(0, puzzleLine.IndexOf("=")).Trim();
            string puzzleValue = puzzleLine.Substring(puzzleLine.IndexOf("=") + 1).Trim();

            switch (puzzleKey)
            {
                // A tile value is row|column|depth|prefab index. For example, "2|4|1|7" places
                // prefab tiles[7] at row 2, column 4, depth 1.
                case "tile":
                    {
                        string[] tileInfo = puzzleValue.Split("|"[0]);

                        int row = int.Parse(tileInfo[0]);
                        int column = int.Parse(tileInfo[1]);
                        int depth = int.Parse(tileInfo[2]);
                        int tile = int.Parse(tileInfo[3]);


                        // With maxTileColumn 10, maxTileRow 8 and no offsets, row 2 column 4 depth
                        // 1 lands at x = -1.8 + 1.44 - 0.06 = -0.42, y = -0.40 - 1.82 + 0.91 +
                        // 0.06 = -1.25 and z = 300 - 50 + 0.4 - 0.8 = 249.6. Each depth level also
                        // shifts the tile 0.06 left and up.
                        GameObject tileObj = Instantiate(tiles[tile],
                            new Vector3(
                                -0.36f * (maxTileColumn / 2)
                                + 0.36f * column
                                - 0.06f * depth
                                + adjustX,
                                -0.40f + -0.455f * (maxTileRow / 2)
                                + 0.455f * row
                                + 0.06f * depth + adjustY,
                                (300 - depth * 50
                                + row * 0.2f - 0.2f * column)
                                ),
                            Quaternion.Euler(90, 180, 0)
                            ) as GameObject;

                        // Created inactive and activated later by
                        // removeCloneAndShowAllPuzzleTiles2d, after the full-puzzle shuffle.
                        tileObj.SetActive(false);
                        // Cuts the "(Clone)" suffix that Instantiate adds, so the tile carries the
                        // prefab's plain name.
                        tileObj.name = tileObj.name.Substring(0, tileObj.name.IndexOf("("));
                        // Row, column, depth and face are stored on TilesScript. Every openness,
                        // stacking and matching check reads them from there rather than from the
                        // transform.
                        TilesScript scriptTile = tileObj.GetComponent<TilesScript>();
                        scriptTile.row = row;
                        scriptTile.column = column;
                        scriptTile.depth = depth;
                        scriptTile.tile = tile;

                        GameGUI.arrayTilesInPuzzle[GameGUI.puzzletiles] = tileObj;

                        GameGUI.puzzletiles++;
                        break;
                    }
            }
        }
    }


    /// <summary>
    /// Builds a 2D level. It resets the game state, reads the file twice, makes a full shuffle and
    /// a constrained reshuffle, and relaxes the star thresholds.
    /// </summary>
    public void createPuzzleFromFile2d()
    {
        string cacheName = "Puzzles/World" + (globalChapter + 1) + "/" + (globalLevel + 1);

        TextAsset cache = Resources.Load(cacheName) as TextAsset;

        // counter becomes startingPoints as it stands before parsing. Start runs after Awake and
        // sets it again, from the value the file's timer line left.
        GameGUI.playedTimeOutSound = false;
        GameGUI.timedOut = false;
        GameGUI.gamePlaying = true;
        GameGUI.gameFinished = false;
        GameGUI.gamePaused = false;
        GameGUI.escPaused = false;
        GameGUI.showWin = false;
        GameGUI.showLose = false;
        GameGUI.totalPoints = 0;
        GameGUI.counter = GameGUI.startingPoints;
        GameGUI.starsWon = 0;

        // The maxima restart at zero for each level, because they are instance fields and the
        // first pass only ever raises them.
        maxTileRow = 0;
        maxTileColumn = 0;
        maxTileDepth = 0;

        GameGUI.puzzletiles = 0;

        //then get from puzzle
        if (cache != null)
        {
            string[] puzzleLines = cache.text.Split("\n"[0]);

            for (int i = 0; i < puzzleLines.Length; i++)
            {
                this.preProcessPuzzleLine2d(puzzleLines[i]);
            }

            // These levels shrink maxTileRow only to shift the grid vertically. Going from 10 to 8
            // lowers the integer half from 5 to 4, which raises every tile by 0.455.
            if (globalLevel == 45 || globalLevel == 60 || globalLevel == 63 || globalLevel == 64 || globalLevel == 67)
            {
                maxTileRow = maxTileRow - 2;
            }

            // A reduction by 1 only matters when maxTileRow is even: 10 becomes 9 and the half
            // drops from 5 to 4, while 11 becomes 10 and the half stays at 5.
            if (globalLevel == 47 || globalLevel == 61 || globalLevel == 62 || globalLevel == 73)
            {
                maxTileRow = maxTileRow - 1;
            }

            // The second pass must follow the first, since every tile's position depends on the
            // final maxima.
            for (int i = 0; i < puzzleLines.Length; i++)
            {
                this.processPuzzleLine2d(puzzleLines[i]);
            }
        }

        Debug.Log("Tiles in puzzle: " + GameGUI.puzzletiles);

        // Swapping runs while the tiles are still inactive. They are then shown, so the
        // constrained reshuffle can collect them as active tiles.
        this.randomlyRearrangeAllPuzzleTiles2d();
        this.removeCloneAndShowAllPuzzleTiles2d();
        this.reshuffleTilePositions2d();

        // Same relaxation as the 3D path: 500 below a star3 of 25000, otherwise 1000, applied to
        // both thresholds.
        if (GameGUI.star3Points < 25000)
        {
            GameGUI.star2Points -= 500;
            GameGUI.star3Points -= 500;
        }
        else
        {
            GameGUI.star2Points -= 1000;
            GameGUI.star3Points -= 1000;
        }

    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, with the fraction truncated by the cast to int.
    /// </summary>
    public static int GetCurrentTime()
    {
        var epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        var timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
        return timestamp;
    }

    /// <summary>
    /// Seconds since lastInterstitialTime, measured with the same epoch clock.
    /// </summary>
    public static int SecondsSinceLastInterstitial()
    {
        var ellapsedTime = GetCurrentTime() - lastInterstitialTime;
        return ellapsedTime;
    }

    /// <summary>
    /// Stores the chapter and its block of 20 levels: 0–19 gives 0, 20–39 gives 1, 40–59 gives 2
    /// and 60–79 gives 3. Level 45 in chapter 6 writes 2 under levelNumber6 and 6 under
    /// worldNumber.
    /// </summary>
    private void SaveLastChapterLevel()
    {
        int moddedLevelNumber = 0;

        // A negative level or one of 80 and above matches no branch and keeps 0.
        if (globalLevel >= 0 && globalLevel < 20)
        {
            moddedLevelNumber = 0;
        }
        else
        if (globalLevel > 19 && globalLevel < 40)
        {
            moddedLevelNumber = 1;
        }
        else
        if (globalLevel > 39 && globalLevel < 60)
        {
            moddedLevelNumber = 2;
        }
        else
        if (globalLevel > 59 && globalLevel < 80)
        {
            moddedLevelNumber = 3;
        }

        // The save is written straight away with PlayerPrefs.Save, so progress is stored before
        // play starts.
        PlayerPrefs.SetInt("levelNumber" + globalChapter, moddedLevelNumber);
        PlayerPrefs.SetInt("worldNumber", globalChapter);
        PlayerPrefs.Save();
    }
}
