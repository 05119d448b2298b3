// Stand-in for a media processor's (FMP) HTTP playlist API: the digest-protected /ext/SP2/playlist/*
// calls of the web API's CMS routes (setPlaylist, loop, play, pause, seek, preSeek, skip, preSkip). It
// answers {"status":"success"} and keeps the playlist name, loop and play state it was given. The web API
// calls "http://<FMP IP>/ext/...", so it listens on port 80 of the address the FMP is registered with.
//   dotnet run --project stubs/FmpHttpApi -- --urls http://127.0.0.1:80 [--user U --password P]
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:80");
var app = builder.Build();
string user = builder.Configuration["user"];
string password = builder.Configuration["password"];
const string realm = "FMP";
string nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
var state = new Dictionary<string, string> { ["name"] = "", ["loop"] = "0", ["status"] = "stop" };

app.MapPost("/ext/SP2/playlist/{action}", async (HttpContext http, string action) =>
{
    if (!Authorized(http.Request))
    {
        http.Response.Headers["WWW-Authenticate"] = $"Digest realm=\"{realm}\", nonce=\"{nonce}\", qop=\"auth\"";
        return Results.Unauthorized();
    }
    var body = http.Request.ContentLength > 0 ? await JsonNode.ParseAsync(http.Request.Body) : null;
    lock (state)
    {
        switch (action)
        {
            case "setPlaylist": state["name"] = body?["name"]?.ToString() ?? ""; state["status"] = "stop"; break;
            case "loop": state["loop"] = body?["state"]?.ToString() ?? "0"; break;
            case "play": state["status"] = "play"; break;
            case "pause": state["status"] = "pause"; break;
            case "seek": case "preSeek": case "skip": case "preSkip": break;
            default: return Results.NotFound();
        }
        return Results.Json(new { status = "success", playlist = state["name"], loop = state["loop"], state = state["status"] });
    }
});

app.Run();

/// <summary>The request's Digest answer, checked against --user/--password when they are given.</summary>
bool Authorized(HttpRequest request)
{
    string header = request.Headers.Authorization.ToString();
    if (!header.StartsWith("Digest "))
    {
        return false;
    }
    var p = header[7..].Split(',').Select(x => x.Trim().Split('=', 2)).Where(x => x.Length == 2)
        .ToDictionary(x => x[0], x => x[1].Trim('"'));
    if (p.GetValueOrDefault("nonce") != nonce)
    {
        return false;
    }
    if (user == null)
    {
        return true;
    }
    string ha1 = Md5($"{user}:{realm}:{password}");
    string ha2 = Md5($"{request.Method}:{p.GetValueOrDefault("uri")}");
    return p.GetValueOrDefault("username") == user
        && p.GetValueOrDefault("response") == Md5($"{ha1}:{nonce}:{p.GetValueOrDefault("nc")}:{p.GetValueOrDefault("cnonce")}:{p.GetValueOrDefault("qop")}:{ha2}");
}

static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(text))).ToLowerInvariant();
