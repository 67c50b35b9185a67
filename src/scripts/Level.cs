/*
 * Builds the playable run one module at a time. On start it makes either the next tutorial module
 * or a new level. A level's theme comes from the new-theme flags, karma, the checkpoint schedule
 * and a random duel roll. The chosen prefab is placed at newModulePosition, and the connector
 * ground, background colour and light are restyled to match. Other scripts share the per-level
 * tile, target, loot and trap lists through the static manager, and ClearLists empties them before
 * each module. SetCheckpoint saves checkpoint progress in PlayerPrefs, and OpenGates ends a level
 * by opening the gate and releasing the last tiles before NewLevel or NewTutorial is called again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Level : MonoBehaviour {
    /// <summary>
    /// Awake sets this static reference so other scripts can reach the active level manager; a
    /// second instance would replace it.
    /// </summary>
    public static Level manager;

    public static int defaultDistance = 13;

    [Header("Detalhes da Progressão")]
    public int karma;
    /// <summary>
    /// Read back from PlayerPrefs as the stored value divided by
    /// Parameters.checkpointSaveMultiplier.
    /// </summary>
    public int checkpointLevel;
    public int lastCheckpoint;

    /// <summary>
    /// Starts at -1 so the first level built is the opening station or bank. NewLevel adds one for
    /// every module except the bank, and the last tutorial step sets it to 0.
    /// </summary>
    public int levelCount = -1;
    public int enemyCount;

    public Text levelCounter;
    /// <summary>
    /// Set for cop and duel levels; ClearKarma clears it, and so does ClearLists after a duel.
    /// </summary>
    public bool troubleTime;

    #region variáveis da câmera
    [Header("Camera")]
    public Camera mainCamera;
    public Light mainLight;
    public GradientBackground cameraGradient;

    /// <summary>
    /// The level count at which the next station is built; SetCheckpoint moves it 6, 8 or 11 levels
    /// ahead of the current count.
    /// </summary>
    private int nextCheckpoint = 6;
    /// <summary>
    /// Cleared on dark or night palettes, which stops the eagle flight in OpenGates.
    /// </summary>
    private bool isEagleAvailable = true;

    public bool isNight;
    /// <summary>
    /// Camera background for each palette number chosen in NewLevel; MakeNight overwrites entries
    /// 0, 1 and 3.
    /// </summary>
    public Color[] backgroundColor = new Color[5];
    public Color[] topBackgroundColor = new Color[5];
    public Color[] bottomBackgroundColor = new Color[5];
    /// <summary>
    /// Target light intensity for each palette number, approached by ChangeLightIntensity.
    /// </summary>
    public float[] lightIntensity = new float[] { 1f, 1f, 1f }; 

    Color nightColor = new Color32(151, 157, 96, 255);
    Color nightLightColor = new Color32(118, 122, 159, 255);
    #endregion

    #region variáveis de objetos de cena (prefabs)
    ObjectPool objectPool;

    public Transform bloodPoolPrefab;
    public Transform bloodDropsPrefab;
    public Transform bloodSpillPrefab;

    public Transform levelGate;
    #endregion

    #region variáveis dos textos de interface
    [Header("Itens de Interface 2D")]
    public Image bgUI;
    public Text countrysideText;
    public Text rewardText;
    public Text tapText;
    public Image tapSprite;
    public Text moneyCounter;
    public Image pauseSprite;
    public Text countdown;
    public Transform boxKarma;
    public Text troubleText;
    public Image settingsSprite;
    #endregion

    #region variáveis de texto no jogo (3D)
    [Header("Letreiros 3D")]
    public string levelTitle;
    #endregion

    #region variáveis de prefabs de módulos
    [Header("Módulos")]
    public Transform levelConnector;
    public Material [] sandGrounds;
    public Material [] earthGrounds;
    public Material [] grassGrounds;

    public Transform[] tutorialModules;
    public Transform[] checkpointModules;
    public Transform[] bankModules;
    public Transform[] karmaModules;
    public Transform[] duelModules;
    public Transform[] cityModules;
    public Transform[] mineModules;
    public Transform[] desertModules;
    public Transform[] ranchModules;
    #endregion

    #region variáveis de cor
    public Color[] bgUIcolors = new Color[2];
    public bool isDark;
    public Color[] alertColors = new Color[2];
    /// <summary>
    /// Two ground materials that alternate across the connector's children. NewLevel replaces this
    /// with a theme array, so each of those arrays needs at least two entries. Duel levels keep the
    /// previous set.
    /// </summary>
    Material[] groundMaterial = new Material[2];
    #endregion
    
    #region listas
    [Header("Listas")]
    public List<Transform> doorTiles;
    public List<Vector3> NPCforbiddenTiles;
    public List<Transform> demoCharactersList;
    public Transform goldChest;
    public Transform gift;
    public List<Transform> poster;
    public List<Transform> triggerList;
    public List<Transform> trapList;
    public List<Transform> targetList;
    /// <summary>
    /// Positions that isTileFree accepts; OpenGates and MakeTileFree add to it and ClearLists
    /// empties it.
    /// </summary>
    public List<Vector3> freeTiles;
    public List<Dancer> dancers;
    public List<Civilian> civilians;
    /// <summary>
    /// Loot spawned on this level; DropLoot checks it so a tile that already holds listed loot gets
    /// no second drop.
    /// </summary>
    public List<Transform> lootInScene;
    public int wanted;
    public GameObject lastPurchaseTrigger;
    public List<int> lastCivilianStyles;
    #endregion

    #region valores de tematização
    public Vector3 newModulePosition;
    int lastModuleNumber;

    public Transform lastModule;
    /// <summary>
    /// Theme of the previous module. It is 999 before any module, so the duel case falls back to
    /// palette 0 and no theme test matches on the first level.
    /// </summary>
    public int lastModuleTheme = 999;
    public Vector3 firstTilePosition;

    /// <summary>
    /// OpenGates adds the positions of these tiles to freeTiles when the gate opens.
    /// </summary>
    public List<Transform> lastTile;

    public Transform currentInterior;

    public int lastWantedLevel;

    Character character;
    #endregion

    public int songNumber;
    
    public bool tutorial;
    public bool wasTutorial;
    int checkpointTheme;
    /// <summary>
    /// Index of the next tutorial module; NewLevel resets it to 0.
    /// </summary>
    public int tutorialLevel = 0;

    #region variáveis de geração de módulos
    Transform newModulePrefab;
    public int newModuleTheme;
    int lastKarmaModule;
    int lastDuelModule = 0;
    /// <summary>
    /// These static fields keep their values across scene reloads, so the rule against repeating a
    /// module straight away also holds from one run to the next within an app session.
    /// </summary>
    static int lastCheckpointModule;
    static int lastCityModule;
    static int lastMineModule;
    static int lastDesertModule;
    static int lastRanchModule;
    /// <summary>
    /// Indices used since the list was last emptied; once it holds every index of its array, it is
    /// cleared and the cycle starts again.
    /// </summary>
    public List<int> pastCityModules;
    public List<int> pastMineModules;
    public List<int> pastDesertModules;
    public List<int> pastRanchModules;
    /// <summary>
    /// Distinct themes from 0 to 3 that have been built; three of them unlock the themes
    /// achievement.
    /// </summary>
    public List<int> pastLevelThemes;

    /// <summary>
    /// Set by cops or a duel and never cleared in this class, so once trouble has happened no duel
    /// is rolled again.
    /// </summary>
    bool hadTrouble;
    
    /// <summary>
    /// Flags for which theme to build next. NewLevel trims the combinations it handles down to one
    /// flag, then takes the first flag that is set.
    /// </summary>
    public bool newBank;
    public bool newCity;
    public bool newMine;
    public bool newDesert;
    public bool newRanch;
    public bool duel = false;
    /// <summary>
    /// False on the level right after a station, so a station is never followed directly by a duel.
    /// </summary>
    bool canBeOnDuel = true;

    /// <summary>
    /// True while the level just built is a station; the next NewLevel clears it and turns off the
    /// duel roll for that call.
    /// </summary>
    bool station;
    bool bankPassed;
    #endregion

    /// <summary>
    /// Level count at which the eagle flies next. Each flight adds 3, giving 1, 4, 7 and so on, and
    /// the value only moves when a flight happens.
    /// </summary>
    int nextEagleFlight = 1;

    public Transform bloodSplash;

    /// <summary>
    /// Lerp factor for the background coroutine; it grows each frame and is reset to 0 when the
    /// colour is reached.
    /// </summary>
    private float backgroundChangeDelay;
    private float lightChangeDelay;

    /// <summary>
    /// Registers the manager and resets the level count. The tutorial is switched on when the saved
    /// flag is 0, which is also what GetInt returns when the key has never been written.
    /// </summary>
    void Awake() {
        manager = this;
        levelCount = -1;

        if (PlayerPrefs.GetInt("tutorial") == 0)
        {
            tutorial = true;
        }
        // With levelCount at -1, this reads the saved checkpoint and schedules the next one; for
        // example, checkpoint 3 gives nextCheckpoint 5 and lastCheckpoint 0.
        SetCheckpoint();
    }

    /// <summary>
    /// The integer form of Random.Range excludes its upper bound, so the song is 0 or 1.
    /// </summary>
    void SortSong() {
        songNumber = Random.Range(0, 2);
    }

    /// <summary>
    /// Caches the character and object pool that later methods use, then builds the first module: a
    /// tutorial step if Awake turned the tutorial on, or a level otherwise.
    /// </summary>
    void Start() {
        character = Character.controller;
        objectPool = ObjectPool.manager;

        if(tutorial)
        {
            wasTutorial = true;
            NewTutorial();
        } else
        {
            NewLevel();
        }
    }
        

    /// <summary>
    /// Called from Awake and from NewLevel when levelCount reaches nextCheckpoint. At a checkpoint
    /// it saves the next checkpoint number and draws a new checkpoint theme. Both values are then
    /// read back from PlayerPrefs, so the saved values are what the code uses.
    /// </summary>
    void SetCheckpoint() {
        // Skipped for the call from Awake, where levelCount is -1.
        if (levelCount > 0)
        {
            Audio.manager.Play("suspenseSimple02");
            MainUI.manager.windowStation.SetActive(true);
        }

        if (levelCount == nextCheckpoint)
        {
            PlayerPrefs.SetInt(Parameters.checkpointLevel, (checkpointLevel + 1) * Parameters.checkpointSaveMultiplier);

            //troca de tema
            int newCheckpointTheme = Random.Range(0, checkpointModules.Length);
            // Rerolls until the theme differs from the one loaded last; this needs at least two
            // checkpoint modules to finish.
            while (newCheckpointTheme == lastCheckpointModule)
            {
                newCheckpointTheme = Random.Range(0, checkpointModules.Length);
            }
            PlayerPrefs.SetInt("CptTh", newCheckpointTheme);

            Stats.manager.checkpointsReached++;
            Debug.Log("Arrived on a new checkpoint!");
        }

        // Integer division removes the scaling; for example, if the multiplier were 7, a stored 21
        // would read back as checkpoint 3.
        checkpointLevel = PlayerPrefs.GetInt(Parameters.checkpointLevel) / Parameters.checkpointSaveMultiplier;

        //mantem o tema de checkpoint 
        checkpointTheme = PlayerPrefs.GetInt("CptTh");

        // The gap to the next station grows with progress: 6 levels below checkpoint 10, 8 from 10
        // to 15 and 11 after that. At levelCount 6 and checkpoint 12, the next station is at level
        // 14.
        if (checkpointLevel < 10)
        {
            nextCheckpoint = levelCount + 6;
        }
        else if (checkpointLevel >= 10 && checkpointLevel <= 15)
        {
            nextCheckpoint = levelCount + 8;
        }
        else
        {
            nextCheckpoint = levelCount + 11;
        }

        lastCheckpoint = levelCount + 1;
        Debug.Log("<color=#FF00B8FF>Next checkpoint on level: " + nextCheckpoint + "</color>");
    }

    /// <summary>
    /// Switches to night by overwriting palette entries 0, 1 and 3, tinting the light and starting
    /// the night sounds. isNight then forces the dark HUD in ChangeScenarioColor, and nothing here
    /// undoes these changes.
    /// </summary>
    void MakeNight() {

        isNight = true;
        backgroundColor[0] = nightColor;
        backgroundColor[1] = nightColor;
        backgroundColor[3] = nightColor;

        mainLight.color = nightLightColor;

        Audio.manager.Play("coyoteNight");
        Audio.manager.Play("frogs");
    }

    /// <summary>
    /// Builds the next tutorial step. It reports analytics for the step just finished, clears
    /// per-level state, removes the old module after 3 seconds, creates
    /// tutorialModules[tutorialLevel] and labels its gate. After the last step it sets levelCount
    /// to 0 and clears tutorial, so the next call should be NewLevel. Once the steps run out, a
    /// call only clears the lists.
    /// </summary>
    public void NewTutorial() {

        int tutLength = tutorialModules.Length;

        //limpa as listas ao iniciar um novo level
        ClearLists();

        int shots = Character.controller.shots;
        int steps = Character.controller.steps;

        // Step 0 has nothing finished to report; later calls send the steps and shots for the step
        // just completed, for example under tutorial_step01.
        if (tutorialLevel > 0)
        {
            string tutorialAnalytics = "tutorial_step0" + tutorialLevel;
            UnityEngine.Analytics.Analytics.CustomEvent(tutorialAnalytics,
                new Dictionary<string, object>
                {
                    {"steps", steps },
                    {"shots", shots }
                });
            Debug.Log("Coletando progresso de tutorial: " + tutorialAnalytics);
        }

        if (tutorialLevel < tutLength)
        {
            //limpa as listas antes de comecar um novo módulo de tutorial
            targetList.Clear();
            freeTiles.Clear();
            NPCforbiddenTiles.Clear();
            lootInScene.Clear();
            trapList.Clear();
            lastTile.Clear();

            //remove os traços de karma
            ClearKarma();

            if (lastModule != null)
            {
                StartCoroutine(DestroyModule(lastModule.gameObject, 3f));
            }

            //cria o novo módulo, salvando o prefab original e o instanciado em variáveis diferentes
            Transform newTutorial = tutorialModules[tutorialLevel];
            Transform currentTutorial = Instantiate(newTutorial, newModulePosition, Quaternion.identity);
            // Copies the prefab name so the instance does not keep Unity's "(Clone)" suffix.
            currentTutorial.name = newTutorial.name;

            firstTilePosition = currentTutorial.position;
            lastModule = currentTutorial;

            Debug.Log("<color=#FF00B8FF><b>NEW TUTORIAL: " + currentTutorial.name + "</b></color>");
            lastModuleTheme = newModuleTheme;

            // Every module needs its gate as child 0 and the gate's sign as its own child 0.
            levelGate = currentTutorial.GetChild(0);
            levelGate.GetChild(0).GetComponent<TextMesh>().text = "TUTORIAL";
            tutorialLevel++;

            //executa a animação de conectar módulos
            if (tutorialLevel > 1)
            {
                ConnectModules();
            }

            if (tutorialLevel == tutLength)
            {
                levelCount = 0;
                tutorial = false;
            }
        }
    }

    //limpa as listas de objetos no jogo
    void ClearLists()
    {
        // Resets per-level state before a module is built: picks the song, marks the player as
        // outside, ends any duel, zeroes the wanted and enemy counts and empties every shared
        // list. The player is added back to targetList, so tileHasSomeone reports the player's
        // tile as taken.
        SortSong();

        Character.controller.isInside = false;

        if (duel)
        {
            duel = false;
            troubleTime = false;
        }

        wanted = 0;
        enemyCount = 0;

        demoCharactersList.Clear();
        targetList.Clear();
        poster.Clear();
        triggerList.Clear();
        trapList.Clear();
        doorTiles.Clear();
        freeTiles.Clear();
        NPCforbiddenTiles.Clear();
        dancers.Clear();
        civilians.Clear();
        lootInScene.Clear();
        lastTile.Clear();

        targetList.Add(character.transform);
    }

    /// <summary>
    /// Chooses and builds the next level. The steps run in this order: analytics; state reset; a
    /// theme from the new-theme flags; overrides for the opening bank, the station and a duel;
    /// prefab and ground choice for that theme; creating the module; ground tint and colours; the
    /// gate title; and last, the level count increase and the connector animation.
    /// </summary>
    public void NewLevel() {

        //reinicia o nível do tutorial para executar um novo na próxima recarga de nível
        tutorialLevel = 0;

        //coletando progresso de tutorial
        if (wasTutorial && levelCount < 6)
        {
            //setar variavel de última tentativa (estados de tutorial)
            PlayerPrefs.SetInt("tutorial", 1);

            // Each level below 6 after a tutorial is reported; for example, level 3 sends
            // tutorial_post03.
            string tutorialAnalytics = string.Empty;

            tutorialAnalytics = "tutorial_post0" + levelCount;

            // At level 0 the name uses tutorialLevel, which was reset to 0 at the top of this
            // method.
            if (levelCount == 0)
            {
                tutorialAnalytics = "tutorial_step0" + tutorialLevel;
            }

            int shots = Character.controller.shots;
            int steps = Character.controller.steps;

            UnityEngine.Analytics.Analytics.CustomEvent(tutorialAnalytics,
                new Dictionary<string, object>
                {
                    {"steps", steps },
                    {"shots", shots }
                });
            Debug.Log("Coletando progresso pós-tutorial: " + tutorialAnalytics);
        }

        //força o jogo a não configurar um novo banco
        newBank = false;

        Audio.manager.Stop("saloonTheme");
        Audio.manager.Stop("duelTheme");

        if (station)
        {
            canBeOnDuel = false;
            station = false;
        } else
        {
            canBeOnDuel = true;
        }

        ClearLists();

        // levelCount still holds the number of the level just left, so these unlock when leaving
        // levels 10 and 20.
        if (levelCount == 10)
        {
            Achievements.Unlock("ACHIEVEMENT_ID_LEVEL_10", null, 100);
            if (Stats.manager.snakeBites > 0)
            {
                Achievements.Unlock("ACHIEVEMENT_ID_SNAKE_BITES", null, 100);
            }
        }
        else if (levelCount == 20)
        {
            Achievements.Unlock("ACHIEVEMENT_ID_LEVEL_20", null, 100);
        }

        if (lastModule != null)
        {
            StartCoroutine(DestroyModule(lastModule.gameObject, 3f));
        }

        // lastModuleTheme is still the theme just left, so this fires when leaving a city with
        // chosenChar 2 or 20.
        if (lastModuleTheme == 1)
        {
            if (character.chosenChar == 2 || character.chosenChar == 20)
            {
                Achievements.Unlock("ACHIEVEMENT_ID_HELP_FRIENDS", "Help your friends!", 100);
            }
        }

        // When several themes are flagged, one roll keeps a single theme. For city, desert and
        // ranch, a roll of 0 or 1 keeps city, 2 or 3 keeps desert and 4 keeps ranch; city, desert
        // and mine split the same way.
        if (newCity && newDesert && newRanch)
        {
            int noDesert = Random.Range(0, 5);
            if (noDesert <= 1)
            {
                newDesert = false;
                newRanch = false;
            } else if(noDesert == 2 || noDesert == 3)
            {
                newCity = false;
                newRanch = false;
            } else if(noDesert == 4)
            {
                newDesert = false;
                newCity = false;
            }
        }
        else if (newCity && newDesert && newMine)
        {
            int noDesert01 = Random.Range(0, 5);
            if (noDesert01 <= 1)
            {
                newDesert = false;
                newMine = false;
            }
            else if (noDesert01 == 2 || noDesert01 == 3)
            {
                newCity = false;
                newMine = false;
            }
            else if (noDesert01 == 4)
            {
                newDesert = false;
                newCity = false;
            }
        }
        else if (newCity && newDesert)
        {
            // Even split between city and desert.
            int noDesert02 = Random.Range(0, 2);
            if (noDesert02 == 0)
            {
                newDesert = false;
            }
            else
            {
                newCity = false;
            }
        }
        else if (newMine && newDesert)
        {
            int noDesert04 = Random.Range(0, 2);
            if (noDesert04 == 0)
            {
                newMine = false;
            }
            else
            {
                newDesert = false;
            }
        }

        // The first flag that is set wins. newBank was cleared above, so only the opening check
        // below can choose the bank.
        if (newBank)
        {
            newModuleTheme = 97;
        }
        else if (newCity)
        {
            newModuleTheme = 1;
        }
        else if (newMine)
        {
            newModuleTheme = 2;
        }
        else if (newDesert)
        {
            newModuleTheme = 3;
        }
        else if (newRanch)
        {
            newModuleTheme = 5;
        }
        else
        {
            newModuleTheme = 0;
        }

        if (newModuleTheme == 0)
        {
            // With no flag set, the theme is a random 1, 2 or 3 (city, mine or desert); ranch is
            // only reached through its flag.
            newModuleTheme = Random.Range(1, 4);
        }

        //nível da estação de tutorial com o banco nas mãos
        if (levelCount < 0 && !bankPassed)
        {
            //enquanto não ganhar o banco, carregar ele toda vez que aparecer a estação
            //se o jogador não pegou o banco ainda, a chance de aparecia o banco é 100% até ele pegar

            if (Game.manager.isGiftAvailable() || (PlayerPrefs.GetInt("hfg") == 0))
            {
                // Before the first level, and until the bank has been passed in this session, the
                // bank is built whenever a gift is available or the key read here is 0.
                if (!newBank)
                {
                    newModuleTheme = 97;
                    Debug.Log("<color=white>Starting in the bank</color>");
                    newBank = true;
                }
            }
        }

        // Parsed as (!newBank && levelCount < 0) || levelCount == nextCheckpoint. The bank leaves
        // levelCount at -1, so the call after the bank still builds the opening station, and a
        // checkpoint level always becomes a station.
        if (!newBank && levelCount < 0 || levelCount == nextCheckpoint)
        {
            newModuleTheme = 100;
            station = true;
            canBeOnDuel = false;

            if(levelCount == nextCheckpoint)
            {
                // Runs before the switch below so the station uses the theme it has just saved.
                SetCheckpoint();
            }
        }

        // Cops come whenever karma has reached 5 and this is not a station; the module theme stays
        // the same.
        if (!station && karma >= 5)
        {
            MainUI.manager.ShowCopsBanner();
            troubleTime = true;
            hadTrouble = true;
            Achievements.Unlock("ACHIEVEMENT_ID_WANTED", null, 100);
        }

        //33% de chance de gerar o tema de duelo
        if (canBeOnDuel && !hadTrouble && levelCount > 2 && karma < 5)
        {
            // The roll gives 0, 1 or 2, so a duel has a one-in-three chance. It needs levelCount
            // above 2 and karma under 5, and it can happen only if the last level was not a
            // station and there has been no trouble yet.
            int diceDuell = Random.Range(0, 3);

            if (diceDuell == 0)
            {
                troubleTime = true;
                duel = true;
                newModuleTheme = 98;
                troubleText.text = LanguageDictionary.GetTranslation("DUEL") + "!";
                Debug.Log("<color=#FF00B8FF>Duel ahead!</color>");
                hadTrouble = true;
            }
        }

        // Palette number for the colours; it equals the theme unless the bank, duel or station
        // case below changes it.
        int paleta = newModuleTheme;

        //atribui os valores caso for um modulo atual
        switch (newModuleTheme)
        {
            case 0: //deserto
                groundMaterial = sandGrounds;
                break;

            case 1: //cidade

                groundMaterial = sandGrounds;

                // Draws a city module that is neither in the current cycle nor the last one used.
                // With 3 modules, after 0, 2 and 1 the list is full and is cleared, so the next
                // draw can be 0 or 2 but not 1. The loop needs at least two modules to finish.
                int newCityModule = Random.Range(0, cityModules.Length);

                if (pastCityModules.Count == cityModules.Length)
                {
                    pastCityModules.Clear();
                }
                while (pastCityModules.Contains(newCityModule) || newCityModule == lastCityModule )
                {
                    newCityModule = Random.Range(0, cityModules.Length);
                }
                pastCityModules.Add(newCityModule);
                lastCityModule = newCityModule;
                newModulePrefab = cityModules[newCityModule];

                isDark = false;
                break;

            case 2: //montanha

                groundMaterial = earthGrounds;

                // Same draw without repeats as the city case, using the mine history.
                int newMineModule = Random.Range(0, mineModules.Length);
                if (pastMineModules.Count == mineModules.Length)
                {
                    pastMineModules.Clear();
                }
                while (pastMineModules.Contains(newMineModule) || newMineModule == lastMineModule)
                {
                    newMineModule = Random.Range(0, mineModules.Length);
                }
                pastMineModules.Add(newMineModule);
                lastMineModule = newMineModule;
                newModulePrefab = mineModules[newMineModule];

                isDark = true;
                break;

            case 3: //deserto

                groundMaterial = sandGrounds;

                // Same draw without repeats as the city case, using the desert history.
                int newDesertModule = Random.Range(0, desertModules.Length);
                if (pastDesertModules.Count == desertModules.Length)
                {
                    pastDesertModules.Clear();
                }
                while (pastDesertModules.Contains(newDesertModule) || newDesertModule == lastDesertModule)
                {
                    newDesertModule = Random.Range(0, desertModules.Length);
                }
                pastDesertModules.Add(newDesertModule);
                lastDesertModule = newDesertModule;
                newModulePrefab = desertModules[newDesertModule];

                isDark = false;
                break;

            case 5: //rancho

                groundMaterial = grassGrounds;

                // Same draw without repeats as the city case, using the ranch history.
                int newRanchModule = Random.Range(0, ranchModules.Length);
                if (pastRanchModules.Count == ranchModules.Length)
                {
                    pastRanchModules.Clear();
                }
                while (pastRanchModules.Contains(newRanchModule) || newRanchModule == lastRanchModule)
                {
                    newRanchModule = Random.Range(0, ranchModules.Length);
                }
                pastRanchModules.Add(newRanchModule);
                lastRanchModule = newRanchModule;
                newModulePrefab = ranchModules[newRanchModule];

                isDark = false;
                break;

            case 97: //banco

                groundMaterial = sandGrounds;
                // No history is kept for banks, so the same one can come again; palette 4 is used
                // for its colours.
                newModulePrefab = bankModules[Random.Range(0, bankModules.Length)];
                paleta = 4;
                isDark = true;
                break;

            case 98: //duel
                int duelPalette = 0;

                // The duel prefab and palette follow the theme just left when it is 0 to 3; for
                // example, a duel after a mine level uses duelModules[2] and palette 2. After any
                // other theme it uses 0.
                if(lastModuleTheme < 4)
                {
                    duelPalette = lastModuleTheme;
                } else
                {
                    duelPalette = 0;
                }

                newModulePrefab = duelModules[duelPalette];
                paleta = duelPalette;

                // Only the duel at index 2 gets the dark HUD.
                if (newModulePrefab == duelModules[2])
                {
                    isDark = true;
                } else
                {
                    isDark = false;
                }

                break;

            case 100: //gang door

                groundMaterial = sandGrounds;

                //Dependendo do checkpoint escolhido carrega uma extensão do forte
                lastCheckpointModule = checkpointTheme;

                //Repõe vida para o jogador na estação
                if (character.lifeCount < 2 && !character.hadHorse)
                {
                    // A station gives back one life, but only when the character has fewer than 2
                    // and no horse.
                    character.lifeCount++;
                    StartCoroutine(character.SetLife(character.lifeCount));
                }
                
                // SetCheckpoint picked checkpointTheme, and lastCheckpointModule keeps it so the
                // next checkpoint draws a different one.
                newModulePrefab = checkpointModules[checkpointTheme];
                paleta = 0;
                isDark = false;

                break;

            case 99:

                break;
        }

        Transform newModule = Instantiate(newModulePrefab, newModulePosition, Quaternion.identity);
        newModule.name = newModulePrefab.name;

        firstTilePosition = newModule.position;
        lastModule = newModule;

        // Only themes 0 to 3 are added; the achievement count is checked each time the theme is
        // not yet in the list.
        if (!pastLevelThemes.Contains(newModuleTheme))
        {
            if (newModuleTheme == 0 || (newModuleTheme >= 1 && newModuleTheme <= 3))
            {
                pastLevelThemes.Add(newModuleTheme);
            }
            if (pastLevelThemes.Count >= 3)
            {
                Achievements.Unlock("ACHIEVEMENT_ID_THEMES", null, 100);
            }
        }

        // Reaching the next level after a duel counts as winning it.
        if(lastModuleTheme == 98)
        {
            Achievements.Unlock("ACHIEVEMENT_ID_DUEL", null, 100);
            Stats.manager.wonDuels++;
            Events.Increment(Events.wonDuels);
        }
        
        // Materials alternate 0, 1, 0, 1 over the connector's children. A child without a Renderer
        // still moves the index on, and a null material leaves that child's material as it was.
        int grdNo = 0;
        for (int i = 0; i < levelConnector.childCount; i++) {
            Transform child = levelConnector.GetChild(i);
            if (child.GetComponent<Renderer>() != null)
            {
                if (groundMaterial[grdNo] != null)
                {
                    child.GetComponent<Renderer>().material = groundMaterial[grdNo];
                }
            }

            grdNo++;
            if (grdNo > 1) { grdNo = 0; }
        }

        lastModuleTheme = newModuleTheme;

        //muda cor de fundo
        if (!tutorial)
        {
            // Tutorial modules keep the current colours.
            ChangeScenarioColor(paleta);
        }

        // The title uses levelCount + 1 because the count goes up at the end; levelCount 4 gives
        // Level 5 and then becomes 5.
        levelTitle = LanguageDictionary.GetTranslation("Level") + " " + (levelCount + 1);

        // Also covers the opening level at -1.
        if (levelCount == -1 || station) {
            levelTitle = LanguageDictionary.GetTranslation("Station") + " " + (checkpointLevel);
        }

        if (newModuleTheme == 97)
        {
            levelTitle = LanguageDictionary.GetTranslation("Bank");
            bankPassed = true;
        }

        levelGate = newModule.GetChild(0);
        levelGate.GetChild(0).GetComponent<TextMesh>().text = levelTitle;

        if (levelCount == 30 && character.lifeCount > 1)
        {
            Achievements.Unlock("ACHIEVEMENT_ID_LEVEL_30", null, 100);
        } else if (levelCount == 50 && character.lifeCount > 1)
        {
            Achievements.Unlock("ACHIEVEMENT_ID_LEVEL_50", null, 100);
        }
        


        // The bank does not count as a level.
        if (newModuleTheme != 97)
        {
            levelCount++;
        }

        // The opening station raises levelCount to 0, so it gets no connector animation, and
        // neither does a bank built at -1.
        if (levelCount > 0)
        {
            ConnectModules();
        }

        Debug.Log("<color=white><b>LEVEL: " + levelCount + " (" + newModule.name + ")</b></color>");
    }

    /// <summary>
    /// Moves the connector to the player's current tile and plays its animation; NewLevel sets its
    /// materials beforehand.
    /// </summary>
    void ConnectModules()
    {
        levelConnector.position = character.currentPlayerTile;
        levelConnector.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Starts the colour coroutines for a palette number and switches the HUD between light and
    /// dark. Indoors only the background changes, and it goes to black.
    /// </summary>
    public void ChangeScenarioColor(int themeColor = 0, bool changeFast = false)
    {
        //troca de cor com efeito gradual se não estiver indo para a configuração
        if (!Character.controller.isInside)
        {
            StartCoroutine(ChangeBackgroundColor(themeColor, changeFast));
            StartCoroutine(ChangeLightIntensity(themeColor));
        } else
        {
            StartCoroutine(ChangeBackgroundColor(themeColor, changeFast));
        }

        //fundo modo claro/escuro
        if (isDark || isNight)
        {
            // The last karma child is left as it is.
            for (int i = 0; i < boxKarma.childCount - 1; i++)
            {
                boxKarma.GetChild(i).GetComponent<Image>().color = Color.white;
            }
            tapText.color = Color.white;
            tapSprite.color = Color.white;
            bgUI.color = bgUIcolors[1]; //hud escuro
            // Dark and night palettes also stop the eagle flight in OpenGates.
            isEagleAvailable = false;

        }
        else
        {
            Color cDark = Parameters.darkUI;

            for (int i = 0; i < boxKarma.childCount - 1; i++)
            {
                boxKarma.GetChild(i).GetComponent<Image>().color = cDark;
            }
            tapText.color = Color.black;
            tapSprite.color = Color.black;
            bgUI.color = bgUIcolors[0]; //hud claro
            isEagleAvailable = true;
        }
    }

    /// <summary>
    /// Lerps the camera background toward the target. The factor rises by 0.1 per second, so within
    /// about 10 seconds it reaches 1, Lerp returns the target exactly and the loop ends. Before the
    /// first level the change is immediate.
    /// </summary>
    IEnumerator ChangeBackgroundColor(int themeColor = 0, bool changeFast = false)
    {
        //força a mudanca rapida de cor
        if (levelCount < 0)
        {
            changeFast = true;
        }

        Color newColor = backgroundColor[themeColor];

        if (Character.controller.isInside)
        {
            newColor = Color.black;
        }

        if (changeFast)
        {
            mainCamera.backgroundColor = newColor;
        }
        else
        {
            while (mainCamera.backgroundColor != newColor)
            {
                backgroundChangeDelay += 0.1f * Time.deltaTime;
                mainCamera.backgroundColor = Color.Lerp(mainCamera.backgroundColor, newColor, backgroundChangeDelay);
                yield return 0;
            }
        }

        backgroundChangeDelay = 0;
    }

    /// <summary>
    /// Same approach, but the factor rises by 0.5 per second, so the intensity reaches its target
    /// within about 2 seconds; at level 0 or below it is set at once.
    /// </summary>
    IEnumerator ChangeLightIntensity(int themeColor = 0)
    {
        if (levelCount <= 0)
        {
            mainLight.intensity = lightIntensity[themeColor];
        }
        else
        {
            while (mainLight.intensity != lightIntensity[themeColor])
            {
                lightChangeDelay += 0.5f * Time.deltaTime;
                mainLight.intensity = Mathf.Lerp(mainLight.intensity, lightIntensity[themeColor], lightChangeDelay);
                yield return 0;
            }
        }

        lightChangeDelay = 0;
    }

    /// <summary>
    /// Starts OpenGates as a coroutine on this component.
    /// </summary>
    public void OpenGatesEvent()
    {
        StartCoroutine(OpenGates());
    }

    /// <summary>
    /// Ends a level: clears enemies through GameEvents, may launch the eagle, waits half a second,
    /// hides gate child 2 and shows child 1, then adds the lastTile positions to freeTiles so
    /// isTileFree accepts them.
    /// </summary>
    public IEnumerator OpenGates() {

        //limpa os inimigos na cena
        GameEvents.ClearLevel();

        if ((levelCount == nextEagleFlight) && isEagleAvailable)
        {
            StartCoroutine(Eagle.controller.Fly());
            nextEagleFlight += 3;
        }

        yield return new WaitForSeconds(0.5f);

        //abre o portão
        if (levelGate != null)
        {
            if (levelGate.GetChild(2) != null)
            {
                levelGate.GetChild(2).gameObject.SetActive(false);
            }

            if (levelGate.GetChild(1) != null)
            {
                levelGate.GetChild(1).gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < lastTile.Count; i++)
        {
            freeTiles.Add(lastTile[i].position);
        }
    }

    /// <summary>
    /// Waits in whole seconds: a time of 3 gives three 1-second waits, and 2.5 also gives three
    /// because the counter steps by 1.
    /// </summary>
    IEnumerator DestroyModule(GameObject module, float time = 0f)
    {
        for(float destroyTimer = 0; destroyTimer < time; destroyTimer++)
        {
            yield return new WaitForSeconds(1);
        }

        Destroy(module);
    }

    #region troubleTime
    /// <summary>
    /// Adds the value to karma and updates the icons. Below 5, the first karma children are shown;
    /// at 5 or more, every child except the last is hidden and child 5 is shown. For example, going
    /// from 2 to 3 shows children 0 to 2.
    /// </summary>
    public void ChangeKarma(int value = 1) {
        karma += value;
        boxKarma.GetComponent<Animation>().Play();

        if (karma < 5)
        {
            for (int i = 0; i < karma; i++)
            {
                boxKarma.GetChild(i).gameObject.SetActive(true);
            }
        } else
        {
            for (int i = 0; i < boxKarma.childCount-1; i++)
            {
                boxKarma.GetChild(i).gameObject.SetActive(false);
            }
            boxKarma.GetChild(5).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike ChangeKarma, this also hides the last child.
    /// </summary>
    public void ClearKarma() {
        karma = 0;
        troubleTime = false;

        for (int i = 0; i < boxKarma.childCount; i++)
        {
            boxKarma.GetChild(i).gameObject.SetActive(false);
        }
    }
    #endregion

    //derramamento de sangue
    public void DropBlood(Vector3 tile, int bloodType = 0, Transform parent = null) {
        // Does nothing when blood is turned off. Type 0 spawns pooled drops; any other type also
        // plays the splash particles at the tile and spawns a pool. In both cases the spill
        // overlay flashes at the tile.
        if (Game.manager.isBloodEnable)
        {
            Transform bloodPrefab = null;

            if (bloodType == 0)
            {
                bloodPrefab = objectPool.bloodDrops;
            }
            else
            {
                bloodSplash.position = tile;
                bloodSplash.GetChild(0).GetComponent<ParticleSystem>().Play();
                bloodPrefab = objectPool.bloodPool;
            }

            // Taken from the pool at the tile; a parent, when given, makes it move with that
            // transform.
            Transform bloody = objectPool.request(bloodPrefab, tile, Vector3.zero);

            if (parent != null)
            {
                bloody.parent = parent;
            }
            StartCoroutine(SpillBlood(tile));
        }
    }

    /// <summary>
    /// Shows the spill object for about 0.125 seconds, because the counter rises by 4 per second
    /// until it reaches 0.5.
    /// </summary>
    public IEnumerator SpillBlood(Vector3 tile) {
        bloodSpillPrefab.gameObject.SetActive(true);
        bloodSpillPrefab.localPosition = tile;

        for (float delay = 0; delay < 0.5f; delay += 4*Time.deltaTime)
        {
            yield return 0;
        }
        bloodSpillPrefab.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loot drops only when Random.Range(0, chance) returns 0, so the default of 2 is a coin flip
    /// and a chance of 1 always drops. A lootType of 0 picks type 0 or 1 at random, and a tile that
    /// already holds listed loot gets nothing.
    /// </summary>
    public void DropLoot(Vector3 lootTile, int lootType = 0, int chance = 2, Transform lootParent = null) {

        bool canGen = true;

        //tipo aleatório
        if (lootType == 0)
        {
            lootType = Random.Range(0, 2);
        }

        //verifica se já tem alguma coisa na cena
        for (int i = 0; i < lootInScene.Count; i++)
        {
            if (lootInScene[i].position == lootTile)
            {
                //transform que tem na cena
                canGen = false;
            }
        }

        if (canGen)
        {
            int loot = Random.Range(0, chance);
            if (loot == 0)
            {
                Transform GO = objectPool.request(objectPool.loot[lootType], lootTile, Vector3.zero);
                GO.name = objectPool.loot[lootType].name;

                GO.position = lootTile;
                if (lootParent != null)
                {
                    GO.parent = lootParent;
                }

                lootInScene.Add(GO);
            }
        }
    }
    /// <summary>
    /// Plays the sound and places a pooled dropping at the tile, scaled evenly on all three axes.
    /// </summary>
    public void Shit(Vector3 tile, float shitScale = 1) {
        Audio.manager.Play("animalFart");
        Transform GO = ObjectPool.manager.request(ObjectPool.manager.shit, tile, Vector3.zero);
        GO.localScale = new Vector3(shitScale, shitScale, shitScale);
    }
    /// <summary>
    /// The player may enter any tile in freeTiles; an NPC also needs the tile to be absent from
    /// NPCforbiddenTiles and not to be the player's current tile.
    /// </summary>
    public bool isTileFree(Vector3 tilePosition, bool isNPC = false) {

        bool tileCheck = false;

        for (int i = 0; i < lastTile.Count; i++)
        {
            //chão branco da sala
            if (lastTile[i].position == tilePosition)
            {
                tileCheck = true;
            }
        }

        if (!isNPC)
        {
            if (freeTiles.Contains(tilePosition))
            {
                return true;
            }

            return false;
        }
        else
        {
            if (freeTiles.Contains(tilePosition) && !NPCforbiddenTiles.Contains(tilePosition) && tilePosition != character.currentPlayerTile)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Returns true for the first target found on the tile. If that target is an Animal that is not
    /// a cow, it returns false at once, even if a later target is on the same tile.
    /// </summary>
    public bool tileHasSomeone(Vector3 tilePosition) {

        //verifica quem tem na tile
        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i].position == tilePosition)
            {
                if (targetList[i].GetComponent<Animal>() != null)
                {
                    if (targetList[i].GetComponent<Animal>().cow)
                    {
                        return true;
                    }
                    else
                    {
                        if(targetList[i].GetComponent<Animal>().cow)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                            
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Adds a position only if it is not already there, so this method never puts duplicates into
    /// freeTiles.
    /// </summary>
    public void MakeTileFree(Vector3 tilePosition) {
        if (!freeTiles.Contains(tilePosition))
        {
            freeTiles.Add(tilePosition);
        }
    }
}
