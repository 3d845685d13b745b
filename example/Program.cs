// The start: plays the host's part. It starts the server replacement (unless SERVER_URL is set),
// builds the main scene or the one named, and reads one command a line (see Commands).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using VideoContestServer;

public static class Program
{
    public static void Main(string[] args)
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SERVER_URL")))
            Environment.SetEnvironmentVariable("SERVER_URL", BackendServer.StartAsync().GetAwaiter().GetResult());
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APP_DATA")))
            Environment.SetEnvironmentVariable("APP_DATA", Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VideoContest"));
        Console.WriteLine("server " + Environment.GetEnvironmentVariable("SERVER_URL")
            + ", data " + Environment.GetEnvironmentVariable("APP_DATA"));

        Console.WriteLine(Start(args.Length > 0 ? args[0] : Scenes.Main));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string screen = Commands.Execute(line.Trim());
            if (screen == null) break;
            Console.WriteLine(screen);
        }
        BackendServer.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Resets the engine, registers the scenes, loads the named one and runs its first second.
    /// </summary>
    public static string Start(string scene)
    {
        EngineHost.Reset();
        EngineHost.BuildScenes = Scenes.BuildList;
        EngineHost.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene(scene);
        EngineHost.Run(1f);
        return EngineHost.ScreenText();
    }
}
