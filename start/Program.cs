using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;
using Stubs.Server;

/// <summary>
/// The host: serves the game's servers on 127.0.0.1 (unless FOOTPATH_SERVER names one), loads
/// "Title", runs the player loop in real time on this thread and executes the commands read from
/// standard input between frames. Ends on `quit` or at the end of the input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameServer server = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FOOTPATH_SERVER")))
        {
            server = new GameServer(Path.Combine(UnityEngine.Application.persistentDataPath, "server.json"));
            Environment.SetEnvironmentVariable("FOOTPATH_SERVER", server.Start());
        }
        Console.WriteLine("server: " + Environment.GetEnvironmentVariable("FOOTPATH_SERVER"));

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var commands = new Commands();
        Scenes.Register();
        SceneManager.LoadScene("Title");
        while (!commands.Quit && !lines.IsCompleted)
        {
            if (lines.TryTake(out string line))
                commands.Execute(line);
            else
                commands.Frame();
        }
        server?.Stop();
    }
}
