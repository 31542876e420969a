/*
 * Plays whole levels through the Session harness to check how a run ends. It covers winning at the
 * finish line, winning by destroying every target, the end credits after the last world, the pause
 * menu, and level props reacting to the machine. Each test starts a level with Levels.Launch and
 * feeds it keys and waits through game.Do. It then checks the text screen dump that Do returns,
 * along with static state on GameManager and ApplicationManager. Checks on saved progress call
 * game.Restart first, so they read what the next launch loads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelEndTests
{
    /// <summary>
    /// The machine's first child; its y position shows whether the machine is falling or standing
    /// still.
    /// </summary>
    static Transform Core => GameManager.GUN.transform.GetChild(0);

    [Fact]
    public void ReachingTheFinishLineWinsAndTheNextLevelOpens()
    {
        // A single piece with no trigger key, given two seconds to fall through the level to its
        // finish line.
        var game = Levels.Launch(0, 0, (3, 3, -1, 0, null));
        string screen = game.Do("wait 2");
        Assert.Equal(GameManager.GameState.WON, GameManager.currentGameState);
        // The win screen opens with Continue already highlighted and the in-game HUD gone.
        Assert.Contains("Canvas/LevelCleared/Buttons/Continue/Highlight", screen);
        Assert.DoesNotContain("InGameUI", screen);

        // Space on Continue goes back to the map. The trailing newline after 0.1 makes the match
        // exact, so a longer volume such as 0.15 would not pass.
        screen = game.Do("Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);
        Assert.Contains("Sounds: sound menuMusic volume 0.1\n", screen);
        Assert.DoesNotContain("levelMusic1 volume 0.08", screen);
        // Entering world 1's first level must switch to that level's own track and not leave world
        // 0's track playing.
        screen = Levels.FromWorldMap(game, 1, 0).Do();
        Assert.Contains("Sounds: sound levelMusic2 volume 0.08", screen);
        Assert.DoesNotContain("levelMusic1 volume 0.08", screen);
        // Restart reloads the save, so these flags are the ones written at the win: main mission
        // done, secondary not.
        game.Restart();
        Assert.True(ApplicationManager.data.worldsSaves[0].levelList[0].mainMission);
        Assert.False(ApplicationManager.data.worldsSaves[0].levelList[0].secondaryMission);
        // Back in world 0's level list, the second level button has lost its lock because the
        // first level's main mission is now recorded.
        screen = game.Do("Space", "Space", "wait 1", "Space");
        Assert.DoesNotContain("LevelButton(Clone)[1]/Locked", screen);
    }

    [Fact]
    public void DestroyingEveryTargetWinsAndEachCountsOnce()
    {
        var game = Levels.Launch(0, 1, (3, 1, 1, 2, null));
        int destroyed = 0;
        // Counts every raise of the static event, so a target reported twice would push the total
        // past two.
        Target.OnTargetDestroyed += () => destroyed++;
        Engine.SetKey(KeyCode.Z, true);
        var counts = new List<string>();
        // Polls at most 30 steps of 0.05 s, which is 1.5 s, and stops as soon as the state leaves
        // PLAY, so the loop ends on the win.
        for (int i = 0; i < 30 && GameManager.currentGameState == GameManager.GameState.PLAY; i++)
            counts.Add(Session.Line(game.Do("wait 0.05"), "Canvas/InGameUI/Targets/Count"));
        Engine.SetKey(KeyCode.Z, false);
        Assert.Equal(GameManager.GameState.WON, GameManager.currentGameState);
        Assert.Equal(2, destroyed);
        // Starting from two targets, seeing "1x" at some step proves the HUD counted down between
        // the two hits.
        Assert.Contains("Canvas/InGameUI/Targets/Count: \"1x\"", counts);
        Assert.Contains("Canvas/LevelCleared", game.Do());
        Assert.Contains(Engine.Roots, r => r.name == "TargetExplosion(Clone)");
    }

    [Fact]
    public void ClearingTheLastWorldForTheFirstTimeShowsTheEndCredits()
    {
        var game = Levels.Launch(1, 0, (3, 3, -1, 0, null));
        // With all of world 0 and world 1's second level already done, winning this level
        // completes the last world for the first time.
        ApplicationManager.data.worldsSaves[0].levelList.ForEach(level => level.mainMission = true);
        ApplicationManager.data.worldsSaves[1].levelList[1].mainMission = true;
        game.Do("wait 2.5");
        Assert.Equal(GameManager.GameState.WON, GameManager.currentGameState);
        game.Do("Space", "wait 1");
        Assert.Equal("EndCredits", game.Scene);
        Assert.Contains("Canvas/Thanks", game.Do());

        // A Space right after the credits open does not leave them; only after two more seconds
        // does Space return to the map.
        game.Do("Space", "wait 1");
        Assert.Equal("EndCredits", game.Scene);
        game.Do("wait 2", "Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);
        game.Restart();
        Assert.True(ApplicationManager.data.wonClassicMode);
        // ClearState gives 100 once every level of world 1 has its main mission, which this win
        // completes.
        Assert.Equal(100, ApplicationManager.data.worldsSaves[1].ClearState());
    }

    [Fact]
    public void PauseStopsTimeAndItsMenuResumesRestartsOrLeaves()
    {
        var game = Levels.Launch(0, 0, (3, 3, 0, 0, null));
        string screen = game.Do("Escape");
        // Pausing sets the time scale to zero, so the core must not move during the next half
        // second.
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("Canvas/Pause/Buttons/Resume/Highlight", screen);
        float y = Core.position.y;
        game.Do("wait 0.5");
        Assert.Equal(y, Core.position.y);

        game.Do("Space");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(GameManager.GameState.PLAY, GameManager.currentGameState);
        Assert.DoesNotContain("Canvas/Pause", game.Do("wait 0.5"));
        // After resuming, half a second of falling must drop the core by more than one unit.
        Assert.True(Core.position.y < y - 1);

        var first = GameManager.GUN;
        // Fires, then picks the second pause entry. The restart must remove live bullets and
        // destroy the old machine.
        game.Do("Z", "Escape", "DownArrow", "Space");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
        // Unity's overloaded == makes a destroyed object equal null while its reference is still
        // set, so Assert.Null would not see the destruction.
        Assert.True(first == null);
        Assert.True(Core.position.y > -0.5f);
        game.Do("wait 0.6");
        Assert.Equal(GameManager.GameState.PLAY, GameManager.currentGameState);

        // The third pause entry returns to construction. It shows a cost of 10 and two grid
        // blocks, and no machine exists.
        screen = game.Do("Escape", "DownArrow", "DownArrow", "Space");
        Assert.Equal(GameManager.GameState.CONSTRUCTION, GameManager.currentGameState);
        Assert.Contains("Canvas/Construction/Cost/Current: \"10\"", screen);
        Assert.Equal(2, CheckpointConstruction.gridBlocs.Count);
        Assert.True(GameManager.GUN == null);
        game.Do("Return", "wait 0.1", "Space", "wait 0.6");
        Assert.Equal(GameManager.GameState.PLAY, GameManager.currentGameState);
        // A second trip through construction and back must still leave one Blocs(Clone) under the
        // machine's parent, not one per rebuild.
        game.Do("Escape", "DownArrow", "DownArrow", "Space", "Return", "wait 0.1", "Space", "wait 0.6");
        Assert.Single(ApplicationManager.previousGUN.transform.parent.Cast<Transform>(), t => t.name == "Blocs(Clone)");

        // Moving up from Resume reaches the leave entry, which loads the map.
        game.Do("Escape", "UpArrow", "Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);
    }

    [Fact]
    public void TheSwitchTheDestructibleAndTheSignReactToTheMachine()
    {
        var game = Levels.Launch(1, 0, (3, 3, 0, 0, null));
        var door = Levels.Find<ObjectToActivate>().GetComponent<Animator>();
        var crate = Levels.Find<Destructible>();
        // Reads the crate's private health field by reflection, since the test tracks every value
        // it passes through.
        var health = typeof(Destructible).GetField("m_healthPoints", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        var seen = new HashSet<string>();
        Engine.SetKey(KeyCode.Z, true);
        // 40 steps of 0.05 s, about two seconds. Each step records the door state, the crate
        // health and whether the sign popup is up.
        for (int i = 0; i < 40; i++)
        {
            string screen = game.Do("wait 0.05");
            seen.Add("door " + door.GetBool("Activate"));
            seen.Add("health " + health.GetValue(crate));
            if (screen.Contains("InteractablePopup/Name: \"Old sign\""))
            {
                Assert.Contains("InteractablePopup/Description: \"Keep falling\"", screen);
                Assert.Contains("InteractablePopup/Interact/Key: \"C\"", screen);
                seen.Add("sign");
            }
        }
        Engine.SetKey(KeyCode.Z, false);
        // Superset needs seen to contain every listed state at least once: the door both on and
        // off, health 2, 1 and 0, and the sign.
        Assert.Superset(new HashSet<string> { "door True", "door False", "health 2", "health 1", "health 0", "sign" }, seen);
        // Once the machine has moved on, the door ends deactivated and the crate's last animator
        // trigger is Die.
        Assert.False(door.GetBool("Activate"));
        Assert.Equal("Die", crate.GetComponent<Animator>().lastTrigger);
        Assert.DoesNotContain("InteractablePopup", game.Do("wait 1"));
    }
}
