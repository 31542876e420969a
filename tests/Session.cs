using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the program as a user starts it: a fresh process state (every static of the game
/// and the stand-in back to its initial value), a save folder of its own, the splash scene, typed keys.
/// </summary>
public sealed class Session
{
    public readonly string DataDir;
    public Player Player { get; private set; }
    public string SavePath => Path.Combine(DataDir, DallaNoData.SavedData.FILENAME);

    public Session(string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Restart();
    }

    /// <summary>Quits and starts the program again on the same save folder.</summary>
    public Session Restart()
    {
        foreach (var type in typeof(Player).Assembly.GetTypes().Where(t => !t.Name.StartsWith("<") && !t.ContainsGenericParameters))
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
        Time.timeScale = 1;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Player = new Player();
        Player.Start();
        return this;
    }

    /// <summary>Runs the commands, then returns the screen.</summary>
    public string Do(params string[] commands)
    {
        foreach (var command in commands) Player.Command(command);
        Assert.Empty(Engine.exceptions);
        return Player.Show();
    }

    public string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>The screen line of the object at that path ("" when it is not shown).</summary>
    public static string Line(string screen, string path) =>
        screen.Split('\n').FirstOrDefault(l => l.StartsWith(path + ":")) ?? "";
}
