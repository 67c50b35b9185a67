/*
 * Checks Level through the scene that Example.BuildScene builds. Each test drives Engine frames
 * and Level methods, then inspects names, sign text, active flags, PlayerPrefs and console output.
 * The constructor calls Engine.Reset and sends Console to a StringWriter, so every test starts
 * from an empty state and can search printed events by substring. Saved progress is set in
 * PlayerPrefs before Play, because that progress decides which module opens the run. Random
 * choices such as duels, cops and themes are checked by looping NewLevel many times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// the game's state is static: these tests run one at a time, each from a new start
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelTests {
    /// <summary>
    /// Collects everything printed during one test, so output.ToString() can be searched for names
    /// like tutorial_step02 or ACHIEVEMENT_ID_LEVEL_10.
    /// </summary>
    StringWriter output = new StringWriter();

    public LevelTests() {
        Engine.Reset();
        Console.SetOut(output);
    }

    /// <summary>
    /// Runs one frame after building the scene so that the opening module and its gate are in place
    /// before any assertion.
    /// </summary>
    static Level Play() {
        Level level = Example.BuildScene();
        Engine.Frame();
        return level;
    }

    // tutorial done, gift taken and not due again: the run starts in a station
    static Level PlayFromStation() {
        // Setting tutorial skips the tutorial and setting hfg marks the gift as taken. A giftTime
        // of int.MaxValue keeps Game.isGiftAvailable false, because the current Unix time in
        // seconds is below it. Without these keys the run opens in Tutorial or Bank instead.
        PlayerPrefs.SetInt("tutorial", 1);
        PlayerPrefs.SetInt("hfg", 1);
        PlayerPrefs.SetInt("giftTime", int.MaxValue);
        return Play();
    }

    static void Frames(int count) {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Child 0 of the gate is the Sign built by Example.Modules.
    /// </summary>
    static string Sign(Level level) {
        return level.levelGate.GetChild(0).GetComponent<TextMesh>().text;
    }

    static bool[] Marks(Level level) {
        return Enumerable.Range(0, 6).Select(i => level.boxKarma.GetChild(i).gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void NewPlayerStartsInTutorialAndReturningPlayerInBank() {
        // With no saved keys the run opens in Tutorial0. After a reset with only tutorial set, it
        // opens in a Bank module.
        Level level = Play();
        Assert.Equal("Tutorial0", level.lastModule.name);
        Assert.Equal("TUTORIAL", Sign(level));

        Engine.Reset();
        PlayerPrefs.SetInt("tutorial", 1);
        level = Play();
        Assert.StartsWith("Bank", level.lastModule.name);
        Assert.Equal("Bank", Sign(level));
    }

    [Fact]
    public void TutorialRunsEachModuleThenEnds() {
        Level level = Play();
        // Play already shows Tutorial0, so two steps reach Tutorial2. The last step prints
        // tutorial_step02 and turns tutorial off. The following NewLevel saves tutorial as 1 and
        // moves levelGate under the new module.
        level.NewTutorial();
        level.NewTutorial();
        Assert.Equal("Tutorial2", level.lastModule.name);
        Assert.Contains("tutorial_step02", output.ToString());
        Assert.False(level.tutorial);

        level.NewLevel();
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
        Assert.Same(level.lastModule, level.levelGate.parent);
        Assert.Equal("Level 1", Sign(level));
    }

    [Fact]
    public void NewLevelBuildsThemedModule() {
        Level level = PlayFromStation();
        // The connector is expected to move to this tile.
        Character.controller.currentPlayerTile = new Vector3(4, 0, 9);
        level.NewLevel();
        // Themes 1, 2 and 3 stand for City, Mine and Desert. Only Mine (2) uses earth grounds; the
        // others use sand.
        string[] themes = { null, "City", "Mine", "Desert" };
        Assert.StartsWith(themes[level.newModuleTheme], level.lastModule.name);
        Material[] grounds = level.newModuleTheme == 2 ? level.earthGrounds : level.sandGrounds;
        Assert.Same(grounds[1], level.levelConnector.GetChild(1).GetComponent<Renderer>().material);
        Assert.Equal("Level 1", Sign(level));
        Assert.Equal(1, level.levelCount);
        Assert.Equal(new Vector3(4, 0, 9), level.levelConnector.position);

        // NewLevel with levelCount set to 10 must print the level-10 achievement.
        level.levelCount = 10;
        level.NewLevel();
        Assert.Contains("ACHIEVEMENT_ID_LEVEL_10", output.ToString());
    }

    [Fact]
    public void StationSavesCheckpointAndGivesLife() {
        Level level = PlayFromStation();
        // With levelCount at 5 the next module is a station. The run opened in Station0, so this
        // one is Station1. It saves checkpoint 1 as 1 times checkpointSaveMultiplier, sets CptTh,
        // shows windowStation and leaves two lives.
        level.levelCount = 5;
        level.NewLevel();
        Assert.Equal("Station1", level.lastModule.name);
        Assert.Equal("Station 1", Sign(level));
        Assert.Equal(Parameters.checkpointSaveMultiplier, PlayerPrefs.GetInt(Parameters.checkpointLevel));
        Assert.Equal(1, PlayerPrefs.GetInt("CptTh"));
        Assert.Equal(1, Stats.manager.checkpointsReached);
        Assert.True(MainUI.manager.windowStation.activeSelf);
        Assert.Equal(2, Character.controller.lifeCount);
        Assert.Equal(new[] { true, true, false }, Character.controller.lifeIcons.Select(icon => icon.activeSelf));
    }

    [Fact]
    public void ScenarioColorsMoveToPalette() {
        Level level = PlayFromStation();
        // A station run starts on palette 0, with black tap text and dark karma marks.
        Assert.True(level.mainCamera.backgroundColor == level.backgroundColor[0]);
        Assert.Equal(Color.black, level.tapText.color);
        Assert.Equal(Parameters.darkUI, level.boxKarma.GetChild(0).GetComponent<UnityEngine.UI.Image>().color);

        level.levelCount = 1;
        level.isDark = true;
        // The colour fades rather than jumping: after one frame the camera is not yet at palette
        // 2, and after 300 frames it matches. Because isDark is set, the tap text is white and the
        // UI background is bgUIcolors[1].
        level.ChangeScenarioColor(2);
        Engine.Frame();
        Assert.False(level.mainCamera.backgroundColor == level.backgroundColor[2]);
        Frames(300);
        Assert.True(level.mainCamera.backgroundColor == level.backgroundColor[2]);
        Assert.Equal(level.lightIntensity[2], level.mainLight.intensity);
        Assert.Equal(Color.white, level.tapText.color);
        Assert.Equal(level.bgUIcolors[1], level.bgUI.color);
    }

    [Fact]
    public void OpeningGatesClearsEnemiesOpensGateAndFreesLastTiles() {
        Level level = PlayFromStation();
        level.levelCount = 1;
        Transform tile = new GameObject("Tile").transform;
        tile.position = new Vector3(0, 0, 12);
        // A tile in lastTile must end up in freeTiles once the gate has opened.
        level.lastTile.Add(tile);
        bool cleared = false;
        GameEvents.LevelCleared += () => cleared = true;

        // Opening the gates fires LevelCleared and shows the Eagle at once. Within 30 frames the
        // Closed child (2) is hidden and the Open child (1) is shown. The Eagle is gone again by
        // frame 230.
        level.OpenGatesEvent();
        Assert.True(cleared);
        Assert.True(Eagle.controller.gameObject.activeSelf);
        Frames(30);
        Assert.False(level.levelGate.GetChild(2).gameObject.activeSelf);
        Assert.True(level.levelGate.GetChild(1).gameObject.activeSelf);
        Assert.Contains(tile.position, level.freeTiles);
        Frames(200);
        Assert.False(Eagle.controller.gameObject.activeSelf);
    }

    [Fact]
    public void KarmaMarksThenWanted() {
        Level level = Play();
        // The call without an argument adds 1 and the next adds 2, so three marks show. Two more
        // makes 5, which hides marks 0 to 4 and shows only the wanted mark at index 5.
        level.ChangeKarma();
        level.ChangeKarma(2);
        Assert.Equal(new[] { true, true, true, false, false, false }, Marks(level));
        level.ChangeKarma(2);
        Assert.Equal(new[] { false, false, false, false, false, true }, Marks(level));
        level.ClearKarma();
        Assert.Equal(new bool[6], Marks(level));
    }

    [Fact]
    public void BloodDropsOnlyWhenEnabled() {
        Level level = Play();
        Transform body = new GameObject("Body").transform;
        Vector3 tile = new Vector3(2, 0, 3);
        // An amount of 1 adds a BloodPool clone and 0 adds a BloodDrops clone, both parented under
        // body in call order. The splash moves to the tile, and the spill shows briefly before it
        // hides within 10 frames.
        level.DropBlood(tile, 1, body);
        level.DropBlood(tile, 0, body);
        Assert.Equal(new[] { "BloodPool(Clone)", "BloodDrops(Clone)" }, new[] { body.GetChild(0).name, body.GetChild(1).name });
        Assert.Equal(tile, body.GetChild(0).position);
        Assert.Equal(tile, level.bloodSplash.position);
        Assert.True(level.bloodSpillPrefab.gameObject.activeSelf);
        Frames(10);
        Assert.False(level.bloodSpillPrefab.gameObject.activeSelf);

        // With blood disabled, DropBlood adds no child and shows no spill.
        Game.manager.isBloodEnable = false;
        level.DropBlood(tile, 0, body);
        Assert.Equal(2, body.childCount);
        Assert.False(level.bloodSpillPrefab.gameObject.activeSelf);
    }

    [Fact]
    public void LootNeverTwiceOnTile() {
        Level level = Play();
        Vector3 tile = new Vector3(1, 0, 2);
        level.DropLoot(tile, 0, 1);
        // A second drop on the same tile adds nothing, so lootInScene keeps one entry.
        level.DropLoot(tile, 0, 1);
        Assert.Single(level.lootInScene);
        Assert.Equal(tile, level.lootInScene[0].position);
        Assert.Contains(level.lootInScene[0].name, new[] { "Coin", "Whiskey" });

        level.DropLoot(new Vector3(2, 0, 2), 1, 1);
        Assert.Equal("Whiskey", level.lootInScene[1].name);
    }

    [Fact]
    public void DungReusesFreePooledDropping() {
        Level level = Play();
        ObjectPool pool = ObjectPool.manager;
        // The dropping requested from the pool stays active, so the first Shit leaves its scale at
        // 1. Once it is deactivated, the next Shit reuses it at the tile with scale 2 and plays
        // animalFart.
        Transform dung = pool.request(pool.shit, Vector3.zero, Vector3.zero);
        Vector3 tile = new Vector3(3, 0, 1);
        level.Shit(tile, 2);
        Assert.Equal(new Vector3(1, 1, 1), dung.localScale);

        dung.gameObject.SetActive(false);
        level.Shit(tile, 2);
        Assert.True(dung.gameObject.activeSelf);
        Assert.Equal(tile, dung.position);
        Assert.Equal(new Vector3(2, 2, 2), dung.localScale);
        Assert.Contains(Audio.manager.sounds, sound => sound.name == "animalFart" && sound.isPlaying);
    }

    [Theory]
    [InlineData(0, "Bank")]
    [InlineData(1, "Station 0")]
    public void FirstModuleIsBankUntilGiftTaken(int hadGift, string sign) {
        // With hfg at 0 the run opens in the Bank. With hfg at 1 it opens in Station0, signed
        // "Station 0".
        PlayerPrefs.SetInt("tutorial", 1);
        PlayerPrefs.SetInt("hfg", hadGift);
        PlayerPrefs.SetInt("giftTime", int.MaxValue);
        Assert.Equal(sign, Sign(Play()));
    }

    [Theory]
    [InlineData(0, 6)]
    [InlineData(10, 8)]
    [InlineData(16, 11)]
    public void CheckpointSpacingGrowsWithCheckpointReached(int checkpoint, int spacing) {
        // The checkpoint is saved as checkpoint times checkpointSaveMultiplier. The loop stops at
        // the first station (theme 100), or at level 20 as a cap. The station level must be 6 from
        // checkpoint 0, 8 from checkpoint 10 and 11 from checkpoint 16.
        PlayerPrefs.SetInt(Parameters.checkpointLevel, checkpoint * Parameters.checkpointSaveMultiplier);
        Level level = PlayFromStation();
        do
        {
            level.NewLevel();
        } while (level.newModuleTheme != 100 && level.levelCount < 20);
        Assert.Equal(spacing, level.levelCount);
    }

    [Fact]
    public void DuelOnlyFromLevelThreeAndCountedWhenWon() {
        Level level = PlayFromStation();
        // The level is forced back to 2 on each pass, and a duel (98) must never be picked in 30
        // tries. At level 3, one must appear within 100 tries. The NewLevel after the duel must
        // count one won duel.
        for (int i = 0; i < 30; i++)
        {
            level.levelCount = 2;
            level.NewLevel();
            Assert.NotEqual(98, level.newModuleTheme);
        }
        for (int i = 0; i < 100 && level.newModuleTheme != 98; i++)
        {
            level.levelCount = 3;
            level.NewLevel();
        }
        Assert.StartsWith("Duel", level.lastModule.name);
        Assert.Equal("DUEL!", level.troubleText.text);

        level.NewLevel();
        Assert.Equal(1, PlayerPrefs.GetInt(Events.wonDuels));
    }

    [Fact]
    public void FiveKarmaBringsCopsNotDuel() {
        // The choice is random, so each of the 20 rounds starts from a reset. Karma 5 at the
        // second NewLevel must bring the cops and their banner instead of a duel.
        for (int i = 0; i < 20; i++)
        {
            Engine.Reset();
            Level level = PlayFromStation();
            level.NewLevel();
            level.karma = 5;
            level.NewLevel();
            Assert.NotEqual(98, level.newModuleTheme);
            Assert.True(level.troubleTime);
            Assert.True(MainUI.manager.copsBanner.activeSelf);
        }
    }

    [Fact]
    public void ThemeModuleNeverTwiceInARow() {
        Level level = PlayFromStation();
        Dictionary<int, string> last = new Dictionary<int, string>();
        for (int i = 0; i < 30; i++)
        {
            // Forcing the level to 0 keeps stations out of the picks. For each theme, the module
            // must differ from the one last picked for that theme.
            level.levelCount = 0;
            level.NewLevel();
            Assert.NotEqual(last.GetValueOrDefault(level.newModuleTheme), level.lastModule.name);
            last[level.newModuleTheme] = level.lastModule.name;
        }
    }

    [Fact]
    public void TitleTranslatedToPortuguese() {
        // With language set to 1 the Bank sign reads "Banco".
        PlayerPrefs.SetInt("language", 1);
        PlayerPrefs.SetInt("tutorial", 1);
        Assert.Equal("Banco", Sign(Play()));
    }

    [Fact]
    public void TileFreeForPlayerAndForNpcUnlessForbiddenOrPlayers() {
        Level level = Play();
        Vector3 forbidden = new Vector3(1, 0, 1), player = new Vector3(2, 0, 2), open = new Vector3(3, 0, 3);
        // A tile is only free after MakeTileFree, and freeing the same tile twice adds it once, so
        // the count is 3. Without the second argument only freeTiles matters. With true,
        // NPC-forbidden tiles and the player's tile are refused.
        Assert.False(level.isTileFree(open));
        level.MakeTileFree(forbidden);
        level.MakeTileFree(player);
        level.MakeTileFree(open);
        level.MakeTileFree(open);
        Assert.Equal(3, level.freeTiles.Count);
        level.NPCforbiddenTiles.Add(forbidden);
        Character.controller.currentPlayerTile = player;
        Assert.True(level.isTileFree(forbidden));
        Assert.False(level.isTileFree(forbidden, true));
        Assert.False(level.isTileFree(player, true));
        Assert.True(level.isTileFree(open, true));
    }

    [Fact]
    public void TileHasSomeoneUnlessOnlyNonCowAnimal() {
        Level level = PlayFromStation();
        foreach (bool cow in new[] { true, false })
        {
            // A cow counts as someone and a non-cow animal does not. The player's own position
            // counts too, and an empty tile does not.
            Animal animal = new GameObject("Animal").AddComponent<Animal>();
            animal.cow = cow;
            animal.transform.position = new Vector3(cow ? 1 : 2, 0, 0);
            level.targetList.Add(animal.transform);
        }
        Assert.True(level.tileHasSomeone(new Vector3(1, 0, 0)));
        Assert.False(level.tileHasSomeone(new Vector3(2, 0, 0)));
        Assert.True(level.tileHasSomeone(Character.controller.transform.position));
        Assert.False(level.tileHasSomeone(new Vector3(3, 0, 0)));
    }
}
