// Does Unity's part for the game's scripts: builds the scene with blank placeholders, then runs frames.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Example {
    /// <summary>
    /// Main builds the scene once, runs five frames through Engine.Frame, then prints the current
    /// module's name, the text on the gate's sign and levelCount. BuildScene never assigns
    /// lastModule or levelGate, so those values come from what Level does during the frames.
    /// </summary>
    public static void Main() {
        Level level = BuildScene();
        for (int i = 0; i < 5; i++)
        {
            Engine.Frame();
        }

        Console.WriteLine("Module: " + level.lastModule.name);
        Console.WriteLine("Gate: " + level.levelGate.GetChild(0).GetComponent<TextMesh>().text);
        Console.WriteLine("Level count: " + level.levelCount);
    }

    /// <summary>
    /// Every GameObject gets the name of the field or prototype it stands for, so tests and
    /// printouts can find objects by name. Clones of the pool's prototypes show up as
    /// "BloodPool(Clone)" and similar.
    /// </summary>
    public static Level BuildScene() {
        Character character = new GameObject("Player").AddComponent<Character>();
        // There are three life icons. The station test expects a lifeCount of 2 to leave the first
        // two active and the third hidden.
        character.lifeIcons = new[] { new GameObject("Life1"), new GameObject("Life2"), new GameObject("Life3") };

        ObjectPool pool = new GameObject("ObjectPool").AddComponent<ObjectPool>();
        pool.bloodDrops = new GameObject("BloodDrops").transform;
        pool.bloodPool = new GameObject("BloodPool").transform;
        pool.shit = new GameObject("Shit").transform;
        // There are two loot prototypes. The loot test expects kind 1 to give "Whiskey" and kind 0
        // to give either name.
        pool.loot = new[] { new GameObject("Coin").transform, new GameObject("Whiskey").transform };

        string[] sounds = { "saloonTheme", "duelTheme", "suspenseSimple02", "animalFart", "coyoteNight", "frogs" };
        // Each sound name becomes a GameObject carrying an AudioSource with that name. The audio
        // can then be found by sound.name, as the dung test does with animalFart.
        new GameObject("Audio").AddComponent<Audio>().sounds = sounds.Select(sound => new GameObject(sound).AddComponent<AudioSource>()).ToArray();

        MainUI ui = new GameObject("MainUI").AddComponent<MainUI>();
        ui.windowStation = new GameObject("WindowStation");
        ui.copsBanner = new GameObject("CopsBanner");
        // Both windows start hidden so that tests can tell when a station or the cops make them
        // active.
        ui.windowStation.SetActive(false);
        ui.copsBanner.SetActive(false);

        new GameObject("Stats").AddComponent<Stats>();
        new GameObject("Game").AddComponent<Game>();
        // The Eagle starts inactive. The gate test expects it shown right after the gates open and
        // hidden again within about 230 frames.
        new GameObject("Eagle").AddComponent<Eagle>().gameObject.SetActive(false);

        Level level = new GameObject("Level").AddComponent<Level>();
        level.mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
        level.mainLight = new GameObject("Directional Light").AddComponent<Light>();
        level.bgUI = new GameObject("BgUI").AddComponent<Image>();
        level.tapText = new GameObject("TapText").AddComponent<Text>();
        level.tapSprite = new GameObject("TapSprite").AddComponent<Image>();
        level.troubleText = new GameObject("TroubleText").AddComponent<Text>();

        level.boxKarma = new GameObject("BoxKarma").transform;
        level.boxKarma.gameObject.AddComponent<Animation>();
        for (int i = 0; i < 6; i++)
        {
            // These are the six karma marks, all hidden at first. The test helper Marks reads them
            // by child index 0 to 5, and index 5 is the wanted mark.
            Child("Mark" + i, level.boxKarma).gameObject.AddComponent<Image>().gameObject.SetActive(false);
        }

        level.levelConnector = new GameObject("LevelConnector").transform;
        level.levelConnector.gameObject.AddComponent<Animation>();
        // Ground0 and Ground1 are the connector's two renderers. The NewLevel test expects child 1
        // to receive index 1 of the chosen theme's ground materials.
        Child("Ground0", level.levelConnector).gameObject.AddComponent<MeshRenderer>();
        Child("Ground1", level.levelConnector).gameObject.AddComponent<MeshRenderer>();
        level.sandGrounds = new[] { new Material { name = "Sand0" }, new Material { name = "Sand1" } };
        level.earthGrounds = new[] { new Material { name = "Earth0" }, new Material { name = "Earth1" } };
        level.grassGrounds = new[] { new Material { name = "Grass0" }, new Material { name = "Grass1" } };

        level.bloodSplash = new GameObject("BloodSplash").transform;
        Child("Particles", level.bloodSplash).gameObject.AddComponent<ParticleSystem>();
        level.bloodSpillPrefab = new GameObject("BloodSpill").transform;
        level.bloodSpillPrefab.gameObject.SetActive(false);

        // The counts set the module names. For example, Tutorial 3 gives Tutorial0 to Tutorial2,
        // which the tutorial test walks through, and Station 2 gives Station0 and Station1.
        level.tutorialModules = Modules("Tutorial", 3);
        level.checkpointModules = Modules("Station", 2);
        level.bankModules = Modules("Bank", 2);
        level.duelModules = Modules("Duel", 4);
        level.cityModules = Modules("City", 2);
        level.mineModules = Modules("Mine", 2);
        level.desertModules = Modules("Desert", 2);
        level.ranchModules = Modules("Ranch", 2);

        // palettes: station, city, mine, desert, bank
        level.backgroundColor = new Color[] { new Color32(236, 197, 140, 255), new Color32(229, 170, 112, 255), new Color32(94, 72, 60, 255), new Color32(246, 216, 160, 255), new Color32(60, 44, 40, 255) };
        // Indices follow the palette order in the comment above, so index 2 is the mine at 0.6.
        // The scenario test expects the light to reach this value after a fade.
        level.lightIntensity = new[] { 1f, 1f, 0.6f, 1.1f, 0.7f };
        // This holds two UI background colours. The scenario test expects index 1 once isDark is
        // set.
        level.bgUIcolors = new Color[] { new Color32(255, 244, 222, 200), new Color32(30, 24, 20, 200) };
        return level;
    }

    // each module has its gate as child 0: the sign, the open gate, the closed gate
    static Transform[] Modules(string theme, int count) {
        // For example, Modules("Duel", 4) gives Duel0 to Duel3. Each has a Gate as child 0, whose
        // children come in fixed order: Sign (0, holding the TextMesh), Open (1, hidden) and
        // Closed (2). Tests read them by these indices.
        return Enumerable.Range(0, count).Select(i =>
        {
            Transform module = new GameObject(theme + i).transform;
            Transform gate = Child("Gate", module);
            Child("Sign", gate).gameObject.AddComponent<TextMesh>();
            Child("Open", gate).gameObject.SetActive(false);
            Child("Closed", gate);
            return module;
        }).ToArray();
    }

    /// <summary>
    /// The new child is returned so that callers can chain AddComponent or SetActive onto it.
    /// </summary>
    static Transform Child(string name, Transform parent) {
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        return child;
    }
}
