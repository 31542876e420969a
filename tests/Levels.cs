using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Ways through the world map into a level's construction grid, by typed keys.</summary>
public static class Levels
{
    /// <summary>From the start to the checkpoint menu of a level (unlocked in the save first), in the chosen mode.</summary>
    public static Session AtCheckpoint(int world = 0, int level = 0, bool challenge = false)
    {
        var game = new Session();
        game.Do("Space", "Space", "wait 1");
        return FromWorldMap(game, world, level, challenge);
    }

    public static Session FromWorldMap(Session game, int world = 0, int level = 0, bool challenge = false)
    {
        ApplicationManager.data.worldsSaves[world].unlocked = true;
        ApplicationManager.data.worldsSaves[world].levelList[level].unlocked = true;
        if (challenge) game.Do("UpArrow", "Space", "DownArrow");
        for (int i = 0; i < world; i++) game.Do("DownArrow");
        game.Do("Space");
        for (int i = 0; i < level; i++) game.Do("DownArrow");
        game.Do("Space", "wait 1");
        Assert.Equal("Level", game.Scene);
        return game;
    }

    public static Session AtGrid(int world = 0, int level = 0, bool challenge = false)
    {
        var game = AtCheckpoint(world, level, challenge);
        game.Do("Space", "wait 0.1");
        return game;
    }

    public static T Find<T>() where T : Component =>
        Engine.Roots.SelectMany(r => r.GetComponentsInChildren<T>(true)).FirstOrDefault();

    public static Vector2 Cursor =>
        (Vector2)typeof(CheckpointConstruction).GetField("m_cursorCurrentCell", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Find<CheckpointConstruction>());

    public static void MoveTo(Session game, int x, int y)
    {
        while (Cursor.x < x) game.Do("RightArrow");
        while (Cursor.x > x) game.Do("LeftArrow");
        while (Cursor.y < y) game.Do("DownArrow");
        while (Cursor.y > y) game.Do("UpArrow");
    }

    /// <summary>Opens the bloc menu from the grid and picks a bloc of a row (0 structures, 1 guns).</summary>
    public static void Pick(Session game, int row, int index)
    {
        while (Cursor.x < 7) game.Do("RightArrow");
        game.Do("wait 0.1");
        var menu = Find<BlocSelectionMenu>();
        if ((menu.currentMenu == menu.menuList[1]) != (row == 1)) game.Do("DownArrow");
        // Right moves on to the next bloc of a row.
        for (int i = 0; i < index; i++) game.Do("RightArrow");
        game.Do("Space", "wait 0.1");
    }

    public static void PlaceAt(Session game, int x, int y)
    {
        MoveTo(game, x, y);
        game.Do("Space");
    }

    /// <summary>Builds on the grid and validates: each bloc is (x, y, gun index or -1 for a block, quarter turns, trigger key or null).</summary>
    public static Session Launch(int world, int level, params (int x, int y, int gun, int turns, string key)[] blocs)
    {
        var game = AtGrid(world, level);
        int turns = 0;
        foreach (var bloc in blocs)
        {
            Pick(game, bloc.gun < 0 ? 0 : 1, System.Math.Max(bloc.gun, 0));
            for (; turns % 4 != bloc.turns; turns++) game.Do("C");
            PlaceAt(game, bloc.x, bloc.y);
            if (bloc.key != null) game.Do(bloc.key);
        }
        game.Do("Return", "wait 0.1", "Space", "wait 0.6");
        Assert.Equal(GameManager.GameState.PLAY, GameManager.currentGameState);
        return game;
    }
}
