// The host's part, as Unity and the saved scene would do it: builds the scene in code (map in README.md)
// and turns typed commands into the mouse, keys and UI clicks that a player gives.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Turn = Player.DirectionRelative;

public class Scene
{
    /// <summary>
    /// Names that hold and release accept; Input matches keys by their KeyCode name, so Escape, Q,
    /// P and A reach GetKey while Fire1 and Fire2 reach GetButton.
    /// </summary>
    static readonly string[] keysAndButtons = { "Escape", "Q", "P", "A", "Fire1", "Fire2" };
    /// <summary>
    /// The half-unit lift given as offset to every sign prefab, the pickups, the redirect tile and
    /// the goal.
    /// </summary>
    static readonly Vector3 up = new(0f, 0.5f, 0f);

    readonly Player player;
    readonly SignPlacing signPlacing;
    readonly LevelManager levelManager;
    readonly DoorController door;
    public readonly Animator whiteFlash;
    readonly BlueprintSign ghost;
    readonly Transform signs;
    readonly GameObject nextLevelButton, tutorial, endScreen, clock;

    public Scene()
    {
        // Typed numbers and the state line use a dot, whatever the machine's language.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Engine keeps its objects, coroutines, held keys and quit flag in statics, so each new
        // Scene clears them first; without this a second Scene, as the tests make, would also run
        // the first one's objects.
        Engine.Reset();
        LayerMask.names = new[] { "Default", "Ground", "Player", "Sign" };
        // With the names above, Default is layer 0, Ground 1, Player 2 and Sign 3, so playerMask
        // is 1 << 2 = 4.
        int ground = LayerMask.NameToLayer("Ground"), sign = LayerMask.NameToLayer("Sign"), playerLayer = LayerMask.NameToLayer("Player");
        LayerMask playerMask = 1 << playerLayer;

        // Prefabs wait under an inactive holder, so they never run.
        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var pickupEffect = Make("PickupEffect", default, prefabs);
        GameObject SignPrefab(Turn direction)
        {
            var go = Make("Sign" + direction, default, prefabs, sign);
            go.AddComponent<Collider>().size = new(0.8f, 0.4f, 0.8f);
            Set(go.AddComponent<Sign>(), "direction", direction, "offset", up, "layerMask", playerMask, "canPickup", true,
                "checkRadius", 0.2f, "pickupEffect", pickupEffect);
            return go;
        }

        // Tiles are one unit wide with their tops at y 0 and spanning z to z + 1, so that the ghost's
        // rounding and floor land on their centres.
        var levels = new GameObject[2];
        for (int l = 0; l < levels.Length; l++)
        {
            levels[l] = Make("Level" + (l + 1));
            for (int x = 0; x < 5; x++)
                for (int z = 0; z < 5; z++)
                    Make("Tile", new(x, -0.5f, z + 0.5f), levels[l], ground).AddComponent<Collider>();
            Set(Make("Pickup", new(0f, 0f, 1.5f), levels[l]).AddComponent<Pickup>(), "checkRadius", 0.2f, "offset", up,
                "layerMask", playerMask, "signType", l == 0 ? Turn.OPPOSITE : Turn.RIGHT, "pickupEffect", pickupEffect);
        }
        // Level 2 starts inactive, so the engine's physics and frame loop skip its tiles and
        // pickup until it is shown.
        levels[1].SetActive(false);
        Set(Make("LTile", new(0f, 0f, 3.5f), levels[0]).AddComponent<LTile>(), "offset", up, "layerMask", playerMask,
            "inDirection", Player.Facing.SOUTH, "outDirection", Turn.LEFT, "checkRadius", 0.2f);
        var doorObject = Make("Door", new(2f, 0f, 2.5f), levels[0]);
        door = doorObject.AddComponent<DoorController>();
        (door.door, door.buttonsPressed) = (doorObject.AddComponent<Animator>(), 2);

        var playerObject = Make("Player", new(0f, 0.5f, 0.5f), null, playerLayer);
        player = playerObject.AddComponent<Player>();
        player.characterController = playerObject.AddComponent<CharacterController>();
        player.characterController.size = new(0.4f, 1f, 0.4f);
        // At speed 3 and the engine's 0.02 s frame the player moves 0.06 a frame, so one frame
        // after go takes z from 0.5 to 0.56.
        Set(player, "speed", 3f);

        signs = Make("Signs").transform;
        (nextLevelButton, tutorial, endScreen, clock) = (Make("NextLevelButton"), Make("Tutorial"), Make("EndScreen"), Make("QuitClock"));
        endScreen.SetActive(false);
        clock.AddComponent<Image>();
        clock.SetActive(false);
        whiteFlash = Make("WhiteFlash").AddComponent<Animator>();
        var placing = Make("SignPlacing");
        placing.AddComponent<AudioSource>();
        signPlacing = placing.AddComponent<SignPlacing>();
        ghost = Make("Ghost").AddComponent<BlueprintSign>();
        // Tests expect the ghost at (3, 0, 2.5) for mouse 2.6 2.6, and at (0, -2, 0), unable to
        // place, for mouse 9 9 off the tiles.
        Set(ghost, "round", true, "offset", new Vector3(0f, 0f, 0.5f), "groundLayerMask", (LayerMask)(1 << ground),
            "layerMask", (LayerMask)(1 << sign), "checkRadius", 0.3f);
        // The three prefabs and the three count labels follow Turn's order, left, right, opposite,
        // as the build index does: build 0 spends a left sign, and stock starts at 1 1 0.
        Set(signPlacing, "turnLeft", SignPrefab(Turn.LEFT), "turnRight", SignPrefab(Turn.RIGHT), "turnAround", SignPrefab(Turn.OPPOSITE),
            "blueprintSign", ghost, "signsParent", signs, "initialLeftSignCnt", 1, "initialRightSignCnt", 1,
            "signCountUI", Enumerable.Range(0, 3).Select(i => Make("Count" + i).AddComponent<TextMeshProUGUI>()).ToArray());
        levelManager = Make("Goal", new(4f, 0f, 3.5f)).AddComponent<LevelManager>();
        // gameQuitTimer is in seconds: at 0.02 s a frame, 25 frames of held Escape fill the clock
        // to 0.50, as the quit test expects.
        Set(levelManager, "levels", levels, "checkRadius", 0.2f, "offset", up, "layerMask", playerMask, "whiteFlash", whiteFlash,
            "nextLevelButton", nextLevelButton, "tilesParent", signs, "signPlacing", signPlacing, "player", player,
            "tutorial", tutorial, "endScreen", endScreen, "gameQuitTimerClock", clock, "gameQuitTimer", 1f);
        // At height 10 the camera's downward ray from a mouse point meets the nearest box under
        // it, such as a tile's top at y 0.
        Make("Camera", new(0f, 10f, 0f)).AddComponent<Camera>();
        // The scene loads in a first frame.
        Engine.Step();
    }

    static GameObject Make(string name, Vector3 position = default, GameObject parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = position;
        go.transform.SetParent(parent?.transform);
        return go;
    }

    // Sets fields by name and value, private ones too, as the scene's saved values would.
    static void Set(object target, params object[] namesAndValues)
    {
        // Arguments come in name, value pairs; a misspelt name makes GetField give null and the
        // call throw, and a value of the wrong type makes SetValue throw, so a bad scene stops at
        // once.
        for (int i = 0; i < namesAndValues.Length; i += 2)
            target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(target, namesAndValues[i + 1]);
    }

    // Runs one typed command and at least one frame; answers with the state line, or with why not.
    public string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = words.ElementAtOrDefault(1);
        // A failed parse of frames falls through to the unknown-command answer; frames 0 or a
        // negative count runs one frame, as Math.Max below makes sure.
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            // mouse takes exactly two numbers, screen x and y, which the camera maps to world x
            // and z.
            case "mouse" when words.Length == 3 && float.TryParse(argument, out var x) && float.TryParse(words[2], out var z): Input.mousePosition = new(x, z, 0f); break;
            case "hold" when keysAndButtons.Contains(argument): Input.Hold(argument); break;
            case "release" when keysAndButtons.Contains(argument): Input.Release(argument); break;
            case "frames" when int.TryParse(argument, out frames): break;
            case "build" when int.TryParse(argument, out var index) && index is >= 0 and <= 2: signPlacing.EnterBuildMode(index); break;
            case "go": player.Go(); break;
            case "restart": player.Restart(); break;
            case "next" when nextLevelButton.activeInHierarchy: levelManager.NextLevel(); break;
            // Reached only while the button is hidden; like the unknown-command answer, this
            // returns before any frame runs.
            case "next": return "the next-level button is hidden";
            case "exit": levelManager.ExitGame(); break;
            case "press": door.buttonsPressed--; break;
            default: return "unknown command or bad number: " + line;
        }
        // The program ends at the frame that quitting is asked in.
        for (int i = 0; i < Math.Max(frames, 1) && !Application.quitAsked; i++)
            Engine.Step();
        return State();
    }

    public string State()
    {
        var counts = signPlacing.signCountUI;
        string Shown(GameObject go) => go.activeInHierarchy ? "shown" : "hidden";
        return $"level {levelManager.currentLevel} | player {player.transform.position} {player.CurrentFacing} "
            + $"{(player.going ? "walking" : "still")} | stock {counts[0].text} {counts[1].text} {counts[2].text} | "
            + $"build {(signPlacing.placing ? "on" : "off")}, ghost "
            + (ghost.gameObject.activeInHierarchy ? $"{ghost.transform.position}, {(ghost.canPlace ? "can" : "cannot")} place" : "hidden")
            + $" | signs {signs.Cast<Transform>().Count()} | next {Shown(nextLevelButton)}, tutorial {Shown(tutorial)}, "
            + $"end {Shown(endScreen)} | clock {(clock.activeSelf ? $"{clock.GetComponent<Image>().fillAmount:0.00}" : "hidden")}, "
            + $"quit {(Application.quitAsked ? "yes" : "no")} | door {(door.door.GetBool("Opened") ? "open" : "shut")}";
    }

    static void Main()
    {
        var scene = new Scene();
        Console.WriteLine(scene.State());
        // Prints one state line per input line, stopping at the end of input or after a command
        // that quits.
        for (string line; !Application.quitAsked && (line = Console.ReadLine()) != null;)
            Console.WriteLine(scene.Run(line));
    }
}
