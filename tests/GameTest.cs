/*
 * Gives every test a clean run of the game. The constructor sends console output into log, points
 * Application.dataPath at a new temporary folder and calls Game.Start. Dispose puts standard
 * output back and deletes that folder. Parallel test runs are switched off because the engine's
 * object lists, scene and time are static and shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh, as the start does, with its own data folder.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    readonly string dataPath = Directory.CreateTempSubdirectory("game-test").FullName;

    protected GameTest()
    {
        Console.SetOut(log);
        Application.dataPath = dataPath;
        Game.Start();
    }

    /// <summary>
    /// Only the screen text after the last line is returned, and with no lines the result is null.
    /// </summary>
    protected static string Run(params string[] lines)
    {
        string screen = null;
        foreach (string line in lines)
        {
            screen = Game.Run(line);
        }
        return screen;
    }

    protected static T Find<T>(string name = null) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => name == null || c.name == name);

    protected static string Text(string name) => Find<TMP_Text>(name)?.text;

    protected static bool Shown(string name) => Find<Transform>(name) != null;

    protected static Movement_Controller Player() => Find<Movement_Controller>();

    /// <summary>Hosts a game and spawns the local player.</summary>
    protected static void EnterMap()
    {
        Run("click Host", "wait 10", "click Spawn", "wait 15");
    }

    public void Dispose()
    {
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Directory.Delete(dataPath, true);
    }
}
