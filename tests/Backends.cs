/*
 * Starts BackendServer on loopback for a test, builds a service pointed at it, and computes
 * expected id orders from data.json. Tests run one at a time, since NewService sets a process-wide
 * environment variable and the server keeps reports between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Forms;
using quameRia.Enderflix.Client.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Backend stand-ins on loopback, and services joined to them as the app joins them.</summary>
public static class Backends
{
    /// <summary>
    /// Read once, when the class is first used; only the minecraft feed, which is also NewService's
    /// default feed.
    /// </summary>
    public static readonly JToken[] Videos = JObject.Parse(File.ReadAllText("data.json"))["minecraft"]["Videos"].ToArray();

    /// <summary>
    /// Orders by PublishedDate newest first, as the server's Videos API does, so tests can compare
    /// id lists directly; reported videos are not left out here.
    /// </summary>
    public static string[] NewestFirst(Func<JToken, bool> where) =>
        Videos.Where(where).OrderByDescending(v => (DateTime)v["PublishedDate"]).Select(v => (string)v["Id"]).ToArray();

    public static string[] Ids(IEnumerable<Video> videos) => videos.Select(v => v.Id).ToArray();

    /// <summary>
    /// Port 0 lets the system choose a free port; after StartAsync, backend.Urls holds the bound
    /// address, which NewService and restarts reuse.
    /// </summary>
    public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0")
    {
        var backend = BackendServer.Create(new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" });
        await backend.StartAsync();
        return backend;
    }

    public static MobileServiceBase NewService(WebApplication backend, string feedType = "minecraft")
    {
        // Set to this backend's bound address before the service is constructed.
        Environment.SetEnvironmentVariable("ENDERFLIX_SERVICE_URL", backend.Urls.First());
        // A new folder under the temp path for each service, so nothing an earlier service saved
        // is loaded.
        return new MobileServiceBase(feedType, new FileStoragePersistence(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
    }
}
