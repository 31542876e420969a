/*
 * Navigates the world map: launching unlocked levels, refusing locked worlds and levels, and the
 * mode switch. AtWorldMap walks from the splash screen to the map. WithSave edits the loaded save,
 * writes it, and restarts onto the map, so unlocking is judged from what the next launch reads.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldMapTests
{
    /// <summary>
    /// Inside this class the constant hides the Levels helper class, so Levels here always means
    /// this path.
    /// </summary>
    const string Levels = "Canvas/Levels/Buttons/LevelButton(Clone)";

    static Session AtWorldMap(Session game = null)
    {
        game = game ?? new Session();
        // Space leaves the splash, Space picks Play, and the wait lets the map load.
        game.Do("Space", "Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);
        return game;
    }

    /// <summary>Marks missions done in the save file, then starts the program again.</summary>
    static Session WithSave(System.Action<DallaNoData> change)
    {
        var game = new Session();
        change(ApplicationManager.data);
        ApplicationManager.data.worldsSaves = ApplicationManager.data.worldsSaves;
        ApplicationManager.SaveData();
        // Restarting after the save makes the map rebuild its locks from the edited file.
        return AtWorldMap(game.Restart());
    }

    [Fact]
    public void PickingAnUnlockedLevelLaunchesIt()
    {
        var game = AtWorldMap();
        // Set beforehand so the launch can be seen clearing it.
        ApplicationManager.isFromLevel = true;
        string screen = game.Do("Space");
        Assert.Contains(Levels + "[0]/Number: \"01\"", screen);
        Assert.Contains(Levels + "[0]/Highlight", screen);

        game.Do("Space", "wait 1");
        Assert.Equal("Level", game.Scene);
        Assert.Equal(0, ApplicationManager.data.lastSelectedWorld);
        Assert.Equal(0, ApplicationManager.data.lastSelectedLevel);
        Assert.False(ApplicationManager.isFromLevel);
        Assert.Same(ApplicationManager.assets.worldList[0].levelList[0], GameManager.selectedLevel);
    }

    [Fact]
    public void LockedWorldsAndLevelsCannotBeLaunched()
    {
        var game = AtWorldMap();
        // World 1 is still locked, so selecting it opens no level list.
        Assert.DoesNotContain("Canvas/Levels", game.Do("DownArrow", "Space"));

        string screen = game.Do("UpArrow", "Space");
        Assert.Contains(Levels + "[1]/Locked", screen);
        Assert.DoesNotContain(Levels + "[0]/Locked", screen);
        // Selecting the locked second level stays on the map.
        game.Do("DownArrow", "Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);

        Assert.Contains("Canvas/Worlds", game.Do("X"));
        Assert.All(Engine.Roots.SelectMany(r => r.GetComponentsInChildren<WorldMapButton>()), b => Assert.Equal(1, b.transform.GetChild(0).childCount));
        Assert.DoesNotContain("Canvas/Levels", game.Do());

        // With world 0's first level done, its second level unlocks, launches, and is recorded as
        // the last level selected.
        game = WithSave(data => data.worldsSaves[0].levelList[0].mainMission = true);
        Assert.DoesNotContain(Levels + "[1]/Locked", game.Do("Space"));
        game.Do("DownArrow", "Space", "wait 1");
        Assert.Equal("Level", game.Scene);
        Assert.Equal(1, ApplicationManager.data.lastSelectedLevel);

        // Finishing every level of world 0 unlocks world 1, which then launches.
        game = WithSave(data => data.worldsSaves[0].levelList.ForEach(level => level.mainMission = true));
        game.Do("DownArrow", "Space", "Space", "wait 1");
        Assert.Equal("Level", game.Scene);
        Assert.Equal(1, ApplicationManager.data.lastSelectedWorld);
    }

    [Fact]
    public void TheModeSwitchChangesTheModeShown()
    {
        var game = AtWorldMap();
        Assert.Contains("Mode/Label: \"Classic\"", game.Do());
        // Moving up from the first world reaches the mode switch, and each Space flips
        // challengeMode and its label.
        Assert.Contains("Mode/Label: \"Challenge\"", game.Do("UpArrow", "Space"));
        Assert.True(ApplicationManager.data.challengeMode);
        Assert.Contains("Mode/Label: \"Classic\"", game.Do("Space"));
        Assert.False(ApplicationManager.data.challengeMode);
    }
}
