// Set-up that the job tests share: the server replacement with a fresh store, a fresh APP_DATA,
// a scene from the example's builder, and the example's own commands to play a job.
using System;
using System.IO;
using UnityEngine;
using VideoContestServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class AppTest : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("app-test").FullName;

    protected AppTest()
    {
        Environment.SetEnvironmentVariable("APP_DATA", data);
        Environment.SetEnvironmentVariable("SERVER_URL", BackendServer.StartAsync().GetAwaiter().GetResult());
    }

    protected static Store Store => BackendServer.Store;

    protected static string Screen => EngineHost.ScreenText();

    protected static string Start(string scene = Scenes.Main) => Program.Start(scene);

    protected static string Do(string command) => Commands.Execute(command);

    protected static bool RunUntil(Func<bool> done, float seconds = 30) => EngineHost.RunUntil(done, seconds);

    protected static bool Shows(string path) => EngineHost.IsVisible(EngineHost.Find(path));

    // The lines printed while act runs (the log, the host's callbacks).
    protected static string Printed(Action act)
    {
        TextWriter screen = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { act(); } finally { Console.SetOut(screen); }
        return printed.ToString();
    }

    // What act gives with the server away (a dead port), as without a network.
    protected static T Offline<T>(Func<T> act)
    {
        string server = Environment.GetEnvironmentVariable("SERVER_URL");
        Environment.SetEnvironmentVariable("SERVER_URL", "http://127.0.0.1:9");
        try { return act(); } finally { Environment.SetEnvironmentVariable("SERVER_URL", server); }
    }

    protected static string LogIn(string name, string password)
    {
        Do("type Canvas/LOGIN_UI/inputUserName " + name);
        Do("type Canvas/LOGIN_UI/inputPassword " + password);
        return Do("click Canvas/LOGIN_UI/btnLogin");
    }

    /// <summary>
    /// Starts the main scene and plays the start: the splash to its end, start, log in (when the
    /// login panel shows), then LoadVideos. Returns that screen.
    /// </summary>
    protected static string SignIn(string name = "ana", string password = "ana123")
    {
        Start();
        Assert.True(RunUntil(() => Shows("Canvas/SPLASH_UI/btnStart")), Screen);
        Do("click Canvas/SPLASH_UI/btnStart");
        if (Shows("Canvas/LOGIN_UI"))
            LogIn(name, password);
        return LoadVideos();
    }

    /// <summary>
    /// After a login: skips the tutorial (when it shows), then a second on the video panel.
    /// Returns that screen.
    /// </summary>
    protected static string LoadVideos()
    {
        Assert.True(RunUntil(() => Shows("Canvas/LOAD_INFO_UI") || Shows("Canvas/VIDEO_UI")), Screen);
        if (Shows("Canvas/LOAD_INFO_UI/tutorialGO/buttonSkip"))
            Do("click Canvas/LOAD_INFO_UI/tutorialGO/buttonSkip");
        Assert.True(RunUntil(() => Shows("Canvas/VIDEO_UI")), Screen);
        EngineHost.Run(1);
        return Screen;
    }

    public void Dispose()
    {
        string[] errors = EngineHost.Errors.ToArray();
        EngineHost.Reset();
        BackendServer.StopAsync().GetAwaiter().GetResult();
        Directory.Delete(data, true);
        Assert.Empty(errors);
    }
}
