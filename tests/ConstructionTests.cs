/*
 * Plays a classic level from the checkpoint menu through the construction grid. Keys are sent
 * through game.Do, and the tests read both the returned screen text and the static grid, whose
 * keys are cells. At looks up the bloc placed in a cell. Joined checks for a FixedJoint from one
 * bloc to the other's Rigidbody, so it tests one direction only. Menu costs used in the traces
 * below: Block 5, Bar 3, Gun 10, Gatling 15; the core costs nothing and the cap is 50.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ConstructionTests
{
    static GameObject At(int x, int y) =>
        CheckpointConstruction.gridBlocs.TryGetValue(new Vector2(x, y), out var bloc) ? bloc : null;

    static bool Joined(GameObject a, GameObject b) =>
        a.GetComponents<FixedJoint>().Any(j => j.connectedBody == b.GetComponent<Rigidbody>());

    [Fact]
    public void TheLevelOpensOnTheCheckpointMenuThenTheGridWithTheCore()
    {
        var game = Levels.AtCheckpoint();
        string screen = game.Do();
        Assert.Contains("CheckpointPanel/Buttons/Build/Highlight", screen);
        Assert.DoesNotContain("Canvas/Construction", screen);

        screen = game.Do("Space", "wait 0.1");
        Assert.Contains("Canvas/Construction/Cost/Current: \"0\"", screen);
        Assert.Contains("Canvas/Construction/Cost/Max: \"50\"", screen);
        Assert.Single(CheckpointConstruction.gridBlocs);
        Assert.True(At(3, 2).CompareTag("CoreBloc"));
        Assert.Equal(new Vector2(3, 2), Levels.Cursor);
        Assert.Same(ApplicationManager.assets.structureBlocs[0].bloc, Levels.Find<CheckpointConstruction>().m_selectedBloc);
    }

    [Fact]
    public void TheGridPlacesTurnsRemovesAndAssignsTriggers()
    {
        var game = Levels.AtGrid();
        Levels.PlaceAt(game, 3, 3);
        Assert.Equal(new Vector2(3, 3), Levels.Cursor);
        Assert.Contains("Cost/Current: \"5\"", game.Do());
        // Both directions are checked, because each bloc of a joined pair holds its own FixedJoint
        // to the other.
        Assert.True(Joined(At(3, 3), At(3, 2)) && Joined(At(3, 2), At(3, 3)));

        // A bar joins up and down only; turned by 90 degrees it joins left and right.
        Levels.Pick(game, 0, 1);
        Levels.PlaceAt(game, 4, 3);
        Assert.False(Joined(At(4, 3), At(3, 3)));
        game.Do("C");
        Levels.PlaceAt(game, 2, 3);
        Assert.True(Joined(At(2, 3), At(3, 3)));
        // 5 for the block plus 3 for each bar gives 11; removing the bar at 4,3 brings it to 8.
        Assert.Contains("Cost/Current: \"11\"", game.Do());

        Levels.MoveTo(game, 4, 3);
        string screen = game.Do("X");
        Assert.Null(At(4, 3));
        Assert.Contains("Cost/Current: \"8\"", screen);
        Levels.MoveTo(game, 3, 2);
        game.Do("X");
        // The core cannot be removed: X on its cell at 3,2 leaves it in place.
        Assert.NotNull(At(3, 2));

        Levels.Pick(game, 1, 0);
        Levels.PlaceAt(game, 3, 1);
        // A new gun starts on All. Pressing E puts E on its label and stores trigger2 in the bloc.
        Assert.Contains("Blocs/Gun(Clone)/InputCanvas/Key: \"All\"", game.Do());
        Assert.Contains("Blocs/Gun(Clone)/InputCanvas/Key: \"E\"", game.Do("E"));
        Assert.Equal("trigger2", At(3, 1).GetComponent<GunBloc>().trigger);
    }

    [Fact]
    public void TheBlocMenuShowsTwoRowsAndPicksTheBlocToPlace()
    {
        var game = Levels.AtGrid();
        for (int i = 0; i < 4; i++) game.Do("RightArrow");
        string screen = game.Do("wait 0.1");
        Assert.Contains("BlocSelection/Cost: \"Block / Cost :5\"", screen);
        Assert.Contains("Structures/Buttons/StructureButton(Clone)[0]/Highlight", screen);
        Assert.Contains("Guns/Buttons/GunButton(Clone)[4]/BlocSlot/Grenade(Clone)", screen);

        // The costs read here give the menu layout: the top row has Block then Bar, and the bottom
        // row has Gun then Gatling. This matches the costs the other tests trace after
        // Levels.Pick.
        Assert.Contains("BlocSelection/Cost: \"Gun / Cost :10\"", game.Do("DownArrow"));
        Assert.Contains("BlocSelection/Cost: \"Gatling / Cost :15\"", game.Do("RightArrow"));
        Assert.Contains("BlocSelection/Cost: \"Bar / Cost :3\"", game.Do("UpArrow"));
        screen = game.Do("Space", "wait 0.1");
        Assert.DoesNotContain("BlocSelection", screen);
        Assert.Same(ApplicationManager.assets.structureBlocs[1].bloc, Levels.Find<CheckpointConstruction>().m_selectedBloc);
        Assert.Equal(new Vector2(6, 2), Levels.Cursor);
    }

    [Fact]
    public void ValidateRefusesALoneCoreAndUnjoinedBlocs()
    {
        var game = Levels.AtGrid();
        // The lone core is refused first. A block at 5,2 does not touch the core at 3,2, so the
        // machine is refused as unconnected until 4,2 bridges the gap.
        Assert.Contains("Warning/Text: \"The CORE can't be launched alone\"", game.Do("Return", "wait 0.1", "Space"));

        Levels.PlaceAt(game, 5, 2);
        Assert.Contains("Warning/Text: \"All the blocs must be connected\"", game.Do("Return", "wait 0.1", "Space"));
        Assert.Equal(GameManager.GameState.CONSTRUCTION, GameManager.currentGameState);

        Levels.PlaceAt(game, 4, 2);
        game.Do("Return", "wait 0.1", "Space", "wait 0.6");
        Assert.Equal(GameManager.GameState.PLAY, GameManager.currentGameState);
        // GUN holds the three blocs (the core, 4,2 and 5,2) plus two other children.
        Assert.Equal(3, GameManager.GUN.transform.childCount - 2);
    }

    [Fact]
    public void ValidateRefusesAMachineOverTheCostCap()
    {
        var game = Levels.AtGrid();
        // The bloc at menu (1, 2) costs 20. Two of them make 40, and the \n checks that no suffix
        // follows it. A third makes 60, over the cap of 50, which adds (1, 0, 0) and blocks
        // validation.
        Levels.Pick(game, 1, 2);
        Levels.PlaceAt(game, 2, 2);
        Levels.PlaceAt(game, 4, 2);
        Assert.Contains("Cost/Current: \"40\"\n", game.Do());
        Levels.PlaceAt(game, 3, 3);
        Assert.Contains("Cost/Current: \"60\" (1, 0, 0)", game.Do());
        Assert.Contains("Warning/Text: \"The cost of the Cluster is too high\"", game.Do("Return", "wait 0.1", "Space"));
        Assert.Equal(GameManager.GameState.CONSTRUCTION, GameManager.currentGameState);
    }

    [Fact]
    public void ExploreMovesTheCameraAndBackReturnsToTheWorldMap()
    {
        var game = Levels.AtGrid();
        var camera = Levels.Find<InGameCamera>().transform;
        Vector3 before = camera.position;
        string screen = game.Do("Return", "wait 0.1", "DownArrow", "Space");
        Assert.Contains("Canvas/Construction/Explore/Text", screen);
        game.Do("hold LeftArrow 0.5", "wait 0.5");
        // Holding LeftArrow moves the camera towards larger x, by more than one unit in half a
        // second.
        Assert.True(camera.position.x > before.x + 1);
        screen = game.Do("X");
        Assert.DoesNotContain("Explore", screen);
        Assert.Contains("Cost/Current", screen);
        Levels.PlaceAt(game, 3, 3);
        // After X the grid takes placements again: the core plus the new block.
        Assert.Equal(2, CheckpointConstruction.gridBlocs.Count);

        game.Do("Return", "wait 0.1", "DownArrow", "Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);
    }

    [Fact]
    public void TheMachineOfThePreviousLevelIsOnTheNextGridInClassicMode()
    {
        var game = Levels.AtGrid();
        Levels.PlaceAt(game, 3, 3);
        Levels.PlaceAt(game, 3, 4);
        game.Do("Return", "wait 0.1", "Space", "wait 0.6", "Escape", "UpArrow", "Space", "wait 1");
        Assert.Equal("WorldMap", game.Scene);

        Levels.FromWorldMap(game).Do("Space", "wait 0.1");
        // The core and both blocks of the last level come back in their cells, costing 5 + 5 = 10.
        Assert.Equal(3, CheckpointConstruction.gridBlocs.Count);
        Assert.NotNull(At(3, 4));
        Assert.Contains("Cost/Current: \"10\"", game.Do());
    }
}
