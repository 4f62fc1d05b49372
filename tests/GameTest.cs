using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the app as the example does: a fresh data folder, the example's scenes, "home" loaded.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A folder per test, so save files never pass from one test to the next.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "hitup-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Objects left over by an earlier test are removed before this one starts.
        Host.Reset();
        Application.persistentDataPath = data;
        Application.systemLanguage = SystemLanguage.English;
        // A fixed seed makes refill values the same on every run.
        UnityEngine.Random.InitState(7);
        Scenes.Register();
        SceneManager.LoadScene("home");
        // A second of frames lets the home scene start up and play its intro.
        Host.Run(1);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    protected static void Click(string button, float seconds = 1)
    {
        Assert.True(Host.Click(Scenes.Buttons[button]), button + " does not answer");
        // The click is followed by `seconds` of frames so its effects can finish.
        Host.Run(seconds);
    }
}
