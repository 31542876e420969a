/*
 * Drives challenge levels by key presses and checks the screen text that game.Do returns, along
 * with static game state. Levels.AtGrid with true as its third argument shows the challenge panel,
 * which is absent without it. The tests then check that each challenge's rule holds on cost, bloc
 * choice, triggers, the machine carried over and the saved missions.
 */
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    /// <summary>
    /// Path of the gun buttons in the bloc menu. The bracketed index picks one button, and a Cross
    /// child marks a bloc that cannot be selected.
    /// </summary>
    const string Guns = "Canvas/Construction/BlocSelection/Guns/Buttons/GunButton(Clone)";

    [Fact]
    public void TheChallengePanelShowsTheMissionOnlyInChallengeMode()
    {
        Assert.Contains("Canvas/Construction/Challenge/Text: \"Win without Laser\"", Levels.AtGrid(0, 0, true).Do());
        Assert.Contains("Canvas/Construction/Challenge/Text: \"Win with one trigger\"", Levels.AtGrid(1, 0, true).Do());
        Assert.DoesNotContain("Canvas/Construction/Challenge", Levels.AtGrid(0, 0).Do());
    }

    [Fact]
    public void LowCostCapsTheMachineAt25()
    {
        var game = Levels.AtGrid(1, 1, true);
        Assert.Contains("Cost/Max: \"25\"", game.Do());
        // Traced costs: the bloc at menu (1, 1) costs 15 and the one at (1, 0) costs 10, so 15 +
        // 10 = 25 meets the cap exactly. A second 10 makes 35, which shows the trailing (1, 0, 0)
        // and is refused when validated.
        Levels.Pick(game, 1, 1);
        Levels.PlaceAt(game, 3, 3);
        Levels.Pick(game, 1, 0);
        Levels.PlaceAt(game, 2, 2);
        Assert.Contains("Cost/Current: \"25\"", game.Do());
        Levels.PlaceAt(game, 4, 2);
        Assert.Contains("Cost/Current: \"35\" (1, 0, 0)", game.Do());
        Assert.Contains("Warning/Text: \"The cost of the Cluster is too high\"", game.Do("Return", "wait 0.1", "Space"));
        Assert.Equal(GameManager.GameState.CONSTRUCTION, GameManager.currentGameState);
    }

    [Fact]
    public void OnlyWithAndWithoutCrossTheirGunBlocs()
    {
        var game = Levels.AtGrid(0, 1, true);
        Levels.Pick(game, 1, 1);
        // Picking a crossed bloc leaves the selection on the first structure bloc. Only moving to
        // an uncrossed gun and pressing Space changes it.
        Assert.Contains(Guns + "[1]/Cross", game.Do());
        Assert.DoesNotContain(Guns + "[0]/Cross", game.Do());
        Assert.Same(ApplicationManager.assets.structureBlocs[0].bloc, Levels.Find<CheckpointConstruction>().m_selectedBloc);
        game.Do("LeftArrow", "Space", "wait 0.1");
        Assert.Same(ApplicationManager.assets.gunBlocs[0].bloc, Levels.Find<CheckpointConstruction>().m_selectedBloc);

        game = Levels.AtGrid(0, 0, true);
        Levels.Pick(game, 1, 2);
        string screen = game.Do();
        Assert.Contains(Guns + "[2]/Cross", screen);
        Assert.DoesNotContain(Guns + "[1]/Cross", screen);
        Assert.Same(ApplicationManager.assets.structureBlocs[0].bloc, Levels.Find<CheckpointConstruction>().m_selectedBloc);
    }

    [Fact]
    public void OneTriggerKeepsEveryGunOnAllAndShowsTheSingleLabel()
    {
        var game = Levels.AtGrid(1, 0, true);
        string screen = game.Do();
        Assert.Contains("Canvas/Construction/Triggers/AllTrigger", screen);
        Assert.DoesNotContain("Canvas/Construction/Triggers/Trigger1", screen);
        Levels.Pick(game, 1, 0);
        Levels.PlaceAt(game, 3, 3);
        // In classic mode E sets the gun's own trigger (see ConstructionTests); here the gun stays
        // on ALL.
        game.Do("E");
        Assert.Equal("ALL", CheckpointConstruction.gridBlocs[new Vector2(3, 3)].GetComponent<GunBloc>().trigger);
    }

    [Fact]
    public void ThePreviousMachineIsNotReloaded()
    {
        var game = Levels.AtGrid(0, 0, true);
        Levels.PlaceAt(game, 3, 3);
        game.Do("Return", "wait 0.1", "Space", "wait 0.6", "Escape", "UpArrow", "Space", "wait 1");
        Levels.FromWorldMap(game).Do("Space", "wait 0.1");
        // Only the core is left. In classic mode the same steps bring the placed bloc back.
        Assert.Single(CheckpointConstruction.gridBlocs);
        Assert.Contains("Cost/Current: \"0\"", game.Do());
    }

    [Fact]
    public void WinningMarksTheSecondaryMission()
    {
        var game = Levels.AtGrid(0, 0, true);
        Levels.PlaceAt(game, 3, 3);
        game.Do("Return", "wait 0.1", "Space", "wait 3", "Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);
        // The flags are read after Restart, so they must survive it through the saved data.
        game.Restart();
        Assert.True(ApplicationManager.data.worldsSaves[0].levelList[0].secondaryMission);
        Assert.False(ApplicationManager.data.worldsSaves[0].levelList[0].mainMission);
    }
}
