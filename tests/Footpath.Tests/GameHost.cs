using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Stubs.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Hosts the game for the tests as the start does: one server on 127.0.0.1 for the whole run, a
/// fresh data folder, the scenes registered, the player loop stepped with a fixed delta.
/// </summary>
public static class GameHost
{
    public const float Frame = 1f / 30f;

    public static GameServer Server { get; }

    // The engine's main-thread context: the game's awaits resume in its frames. The test runner
    // keeps its own context outside the test bodies, so none of its work waits on a frame.
    static SynchronizationContext engine;

    static GameHost()
    {
        string data = Path.Combine(Path.GetTempPath(), "footpath-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("FOOTPATH_DATA", data);
        Server = new GameServer();
        Environment.SetEnvironmentVariable("FOOTPATH_SERVER", Server.Start());
        AppDomain.CurrentDomain.ProcessExit += (s, e) =>
        {
            Server.Stop();
            try { Directory.Delete(data, true); } catch (IOException) { }
        };
    }

    /// <summary>A clean start for each test: no objects, no saved keys, no server data, no Facebook user.</summary>
    public static void Reset()
    {
        var runner = SynchronizationContext.Current;
        PlayerLoop.Reset();
        engine = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(runner);
        PlayerPrefs.DeleteAll();
        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", null);
        Facebook.Unity.FB.LogOut();
        Server.Write("", null);
        Scenes.Register();
    }

    /// <summary>Runs the game for that much game time in frames of dt, letting 1 ms of real time pass per frame.</summary>
    public static void Step(float seconds, float dt = Frame)
    {
        Attach();
        for (float t = 0; t < seconds - dt / 2; t += dt)
        {
            PlayerLoop.RunFrame(dt);
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Runs frames of dt paced at real time (so the game's Task.Delay awaits end as they would)
    /// until the condition holds; false after timeoutSeconds of real time.
    /// </summary>
    public static bool Until(Func<bool> condition, float timeoutSeconds = 20, float dt = Frame)
    {
        Attach();
        var clock = Stopwatch.StartNew();
        for (int frames = 1; !condition(); frames++)
        {
            if (clock.Elapsed.TotalSeconds > timeoutSeconds)
                return false;
            PlayerLoop.RunFrame(dt);
            double ahead = frames * dt - clock.Elapsed.TotalSeconds;
            Thread.Sleep(TimeSpan.FromSeconds(Math.Max(ahead, 0.001)));
        }
        return true;
    }

    /// <summary>Game code that the test starts resumes in the frames, as it does in the start.</summary>
    static void Attach() => SynchronizationContext.SetSynchronizationContext(engine);

    /// <summary>Loads "Title" and runs its first frame.</summary>
    public static void LoadTitle()
    {
        Attach();
        SceneManager.LoadScene("Title");
        Step(Frame);
    }

    /// <summary>Title offline (services set up, singletons awake, no login), then the guest login as TitleManager makes it.</summary>
    public static void LoginAsGuest()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        LoadTitle();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        NorriLix.Social.Init(new NorriLix.PrivateSocial());
        var login = NorriLix.Social.Login();
        Assert.True(Until(() => login.IsCompleted, 10) && login.Result, "the guest login failed");
        UserData.Instance.Init();
    }

    /// <summary>Launches as a guest (or as Facebook with TypeLogin "FB") until the main menu of "Gameplay" is up.</summary>
    public static void BootToMenu()
    {
        LoadTitle();
        Assert.True(Until(JobKit.InMenu), "the main menu did not come up");
    }

    /// <summary>Runs one typed command through the start's own Commands; returns what it printed.</summary>
    public static string Run(string line)
    {
        Attach();
        var output = new StringWriter();
        new Commands(output, Frame).Execute(line);
        return output.ToString();
    }
}
