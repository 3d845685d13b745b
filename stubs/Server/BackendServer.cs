// Replacement for the app's backend: starts the minimal API (in-process for the example and the tests,
// or alone through Main), routes /admin/*, /domain/domain.php and /web/resources/* to a fresh store.
using Microsoft.AspNetCore.StaticFiles;

namespace VideoContestServer;

public static class BackendServer
{
    static WebApplication running;

    // The store of the server last started, for the tests to look at.
    public static Store Store { get; private set; }

    // Starts a server with a fresh store on a free loopback port (stopping any earlier one); files go to
    // dataFolder, or to a new temporary folder removed at stop. Returns the base URL, e.g. http://127.0.0.1:PORT.
    public static async Task<string> StartAsync(string dataFolder = null)
    {
        await StopAsync();
        running = Build(["--urls", "http://127.0.0.1:0", "--hostBuilder:reloadConfigOnChange=false"], dataFolder, true);
        await running.StartAsync();
        return running.Urls.First();
    }

    public static async Task StopAsync()
    {
        if (running == null) return;
        await running.StopAsync();
        await running.DisposeAsync();
        running = null;
    }

    // dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data FOLDER]
    public static void Main(string[] args) => Build(args, null, false).Run();

    static WebApplication Build(string[] args, string data, bool quiet)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (quiet) builder.Logging.ClearProviders();
        if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
        data ??= builder.Configuration["data"];
        var temp = data == null ? Path.Combine(Path.GetTempPath(), "video-contest-server-" + Guid.NewGuid().ToString("N")) : null;
        var store = Store = new Store(Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "seed"), data ?? temp);
        var app = builder.Build();
        if (temp != null) app.Lifetime.ApplicationStopped.Register(() => { if (Directory.Exists(temp)) Directory.Delete(temp, true); });

        // Range headers are not honoured here: the whole text, status 200 (404 for an unknown path or video).
        app.Map("/admin/{name}", async (string name, HttpRequest request) =>
        {
            var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            var reply = store.Handle(name, k => form?[k].FirstOrDefault() ?? request.Query[k].FirstOrDefault(), k => form?.Files[k]);
            return reply == null ? Results.NotFound() : Results.Text(reply);
        });
        app.Map("/domain/domain.php", () => Store.Host);
        app.MapGet("/web/resources/{**path}", (string path) =>
        {
            var full = store.Full(path ?? "");
            if (!full.StartsWith(store.Root + Path.DirectorySeparatorChar) || !File.Exists(full)) return Results.NotFound();
            return Results.File(full, new FileExtensionContentTypeProvider().TryGetContentType(full, out var type) ? type : "application/octet-stream", enableRangeProcessing: true);
        });
        return app;
    }
}
