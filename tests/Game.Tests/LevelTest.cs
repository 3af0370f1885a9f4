using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A level as the start builds it, plus the objects a test adds in the same scene builder (so they
/// wake with the scene, as a scene file's objects do). The console is captured so a test can check
/// that no message, coroutine or listener threw.
/// </summary>
public abstract class LevelTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();

    protected LevelTest()
    {
        Console.SetOut(log);
    }

    public virtual void Dispose()
    {
        Console.SetOut(console);
    }

    public static PlayerData One
    {
        get { return PlayerInfo.Instance.PlayerOneData; }
    }

    public static PlayerData Two
    {
        get { return PlayerInfo.Instance.PlayerTwoData; }
    }

    protected string Log
    {
        get { return log.ToString(); }
    }

    /// <summary>Loads the level with the extra objects, then steps the given frames.</summary>
    public static void LoadLevel(string sceneName, Action extras, int settleFrames)
    {
        EngineLoop.RegisterScene(sceneName, () =>
        {
            LevelScene.Build(sceneName);
            extras?.Invoke();
        });
        SceneManager.LoadScene(sceneName);
        EngineLoop.Step(settleFrames);
    }

    /// <summary>Steps one frame at a time until the condition holds (at most the given frames).</summary>
    public static bool StepUntil(Func<bool> condition, int frames)
    {
        for (int i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.Step();
        }
        return condition();
    }

    /// <summary>No message, coroutine or listener threw (the engine logs those as "Exception").</summary>
    public void AssertNoExceptions()
    {
        string[] lines = Log.Split('\n');
        int index = Array.FindIndex(lines, l => l.Contains("Exception"));
        Assert.True(index < 0, index < 0 ? null : string.Join("\n", lines, index, Math.Min(6, lines.Length - index)));
    }
}
