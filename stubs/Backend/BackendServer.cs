/*
 * Backend stand-in, not the real backend: a small server for the Channels, Videos, Popular, Hash and
 * ReportVideo APIs that the app calls, serving the feeds of a JSON data file (data.json beside it,
 * or the file given with --data). Reports are kept in memory for the life of the server.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

await BackendServer.Create(args).RunAsync();

public static class BackendServer
{
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var feeds = JsonNode.Parse(File.ReadAllText(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")))!.AsObject();
        var reported = new HashSet<string>();

        IEnumerable<JsonNode> Listed(JsonNode feed)
        {
            lock (reported)
                return feed["Videos"]!.AsArray().Where(v => !reported.Contains((string)v!["Id"]!)).ToList()!;
        }

        string Hash(JsonNode feed) =>
            Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("\n", Listed(feed).Select(v => v.ToJsonString())))));

        IResult Page(HttpRequest request, IEnumerable<JsonNode> videos)
        {
            var page = int.TryParse(request.Query["page"], out var p) ? p : 1;
            var size = int.TryParse(request.Query["size"], out var s) ? s : 20;
            return Results.Json(videos.Skip((page - 1) * size).Take(size));
        }

        var startHashes = feeds.ToDictionary(f => f.Key, f => Hash(f.Value!));

        IResult WithFeed(HttpRequest request, Func<JsonNode, IResult> answer) =>
            feeds.TryGetPropertyValue(request.Query["feedtype"].ToString(), out var feed) ? answer(feed!) : Results.NotFound();

        app.MapGet("/api/Channels", (HttpRequest request) => WithFeed(request, feed => Results.Json(feed["Channels"])));

        app.MapGet("/api/Videos", (HttpRequest request, string? channelid, string? search) => WithFeed(request, feed => Page(request,
            Listed(feed)
                .Where(v => string.IsNullOrEmpty(channelid) || (string)v["ChannelId"]! == channelid)
                .Where(v => string.IsNullOrEmpty(search) || ((string)v["Title"]!).Contains(search, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(v => (DateTimeOffset)v["PublishedDate"]!))));

        app.MapGet("/api/Popular", (HttpRequest request) => WithFeed(request, feed => Page(request,
            Listed(feed).OrderByDescending(v => (long)v["Views"]!))));

        app.MapGet("/api/Hash", (HttpRequest request) => WithFeed(request, feed =>
            Results.Json(new { Result = Hash(feed) == startHashes[request.Query["feedtype"].ToString()] })));

        app.MapPost("/api/ReportVideo", (string id, string reason) =>
        {
            lock (reported)
                reported.Add(id);
            app.Logger.LogInformation("Video {Id} reported: {Reason}", id, reason);
            return Results.Ok();
        });

        return app;
    }
}
