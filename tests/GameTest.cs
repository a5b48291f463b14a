using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh on the host's scenes, with its own save folder, and reads what the game
/// printed.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Engine.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Scenes.Register();
        Console.SetOut(output);
    }

    public void Dispose() => Console.SetOut(console);

    protected string Output => output.ToString();

    protected int Count(string line) => Output.Split('\n').Count(l => l.Trim() == line);

    protected static string SaveFile => File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.data"));

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step(2);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Level_01 with the player landed on the floor, whose top is at y 0.
    /// </summary>
    protected static PlayerController Landed()
    {
        Load("Level_01");
        Engine.Step(90);
        return Find<PlayerController>();
    }

    protected static void MoveTo(Component c, float x, float y) => c.transform.position = new Vector3(x, y);
}
