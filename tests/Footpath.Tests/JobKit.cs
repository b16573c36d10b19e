using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What the job tests read off the screen: the live component, a view's field, whether a panel is on screen.</summary>
public static class JobKit
{
    /// <summary>A clean start, online, with the real server address.</summary>
    public static void Reset()
    {
        GameHost.Reset();
        GameManager.playAgain = false;
        MainUIManager.bypassToCharacter = false;
        // The quality steps down over a whole app session; each test starts a new one.
        QualitySettings.SetQualityLevel(5);
        ObstacleListManager.lowPolyMode = false;
        typeof(Optimizer).GetField("_decreaseQuality", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

    /// <summary>Runs the action with the server out of reach, then brings it back.</summary>
    public static void Offline(Action action)
    {
        string server = Environment.GetEnvironmentVariable("FOOTPATH_SERVER");
        Environment.SetEnvironmentVariable("FOOTPATH_SERVER", "http://127.0.0.1:9");
        try { action(); }
        finally { Environment.SetEnvironmentVariable("FOOTPATH_SERVER", server); }
    }

    public static T Live<T>() where T : Object => Object.FindObjectOfType<T>();

    public static T Field<T>(object target, string name) => (T)SceneKit.Get(target, name);

    public static string Text(object view, string field) => Field<Text>(view, field).text;

    /// <summary>Active and not parked 10000 up (how the panels hide), as the start's `show` sees it.</summary>
    public static bool Shown(Component c) => c != null && Commands.OnScreen(c.transform);

    public static T Wait<T>(System.Threading.Tasks.Task<T> task)
    {
        Assert.True(GameHost.Until(() => task.IsCompleted, 15), "the task did not end");
        return task.Result;
    }

    /// <summary>What the game logged while the action ran.</summary>
    public static System.Collections.Generic.List<string> Logged(Action run)
    {
        var logs = new System.Collections.Generic.List<string>();
        Action<string, string, LogType> log = (message, trace, type) => logs.Add(message);
        Application.logMessageReceived += log;
        try { run(); }
        finally { Application.logMessageReceived -= log; }
        return logs;
    }

    /// <summary>The guest's cloud id, before it has logged in.</summary>
    public static string Guest => "Device_" + NorriLix.Information.System.GetDeviceHash();

    /// <summary>Puts a saved game in the cloud for the guest: the default profiles as edited.</summary>
    public static void SaveInCloud(Action edit)
    {
        NorriLix.Local.Init();
        NorriLix.Local.ResetProfile();
        edit();
        GameHost.Server.Write("Save/" + Guest, new Newtonsoft.Json.Linq.JObject(NorriLix.Local.ProfileKatsu.Objects.Select(
            p => new Newtonsoft.Json.Linq.JProperty(p.GetType().Name, Newtonsoft.Json.Linq.JObject.FromObject(p)))));
    }

    public static bool InMenu()
    {
        var menu = Live<MainMenu>();
        return SceneManager.GetActiveScene().name == "Gameplay" && menu != null && menu.Initialized;
    }

    /// <summary>Runs a command line and lets the game run until the condition holds.</summary>
    public static void Do(string line, Func<bool> until = null, float timeout = 10)
    {
        string printed = GameHost.Run(line);
        Assert.DoesNotContain("error", printed);
        if (until != null)
            Assert.True(GameHost.Until(until, timeout), "no result after: " + line);
        else
            GameHost.Step(0.5f);
    }
}
