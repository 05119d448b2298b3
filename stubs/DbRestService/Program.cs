// Stand-in for the database REST service that the program's web API calls at AppConstants.DBUri
// (UriConstant.Initialize; Helper.CreateToDB/UpdateToDB/DeleteToDB/SelectToDB). It keeps the records the
// API sends in tables, one per resource path, and answers create/update/delete/select on them; with
// --data <file> the tables are loaded from and saved to that JSON file.
// It also stands in for the cloud that the desktop program reaches at the same address (AppConfiguration:
// LoginUrl, VssProjectDbUrl, GetStorageInfoUrl, Get(Upload|Download)PresignedUrl, DeleteProjectAllSourceUrl):
// sign-in checks --user/--password and gives a token the later calls carry; the upload and download links
// point back here, where the archives are kept in a new temporary folder up to --quota bytes (10 GiB); the
// project list and storage info are what was uploaded. Sign-ins, list and archives last while it runs.
//   dotnet run --project stubs/DbRestService -- --urls http://127.0.0.1:5081 [--data db.json] --user user --password password
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5081");
// A project archive may be larger than the default request limits.
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Limits.MaxRequestBodySize = null);
builder.Services.Configure<FormOptions>(form => form.MultipartBodyLengthLimit = long.MaxValue);
var app = builder.Build();
var store = new Store(builder.Configuration["data"]);

app.Map("/api/{**path}", async (HttpContext http, string path) =>
{
    if (!http.Request.Headers.ContainsKey("tokeninfo"))
    {
        return Results.Unauthorized();
    }
    JsonNode body = null;
    if (http.Request.ContentLength > 0 || http.Request.Method is "POST" or "PUT")
    {
        body = await JsonNode.ParseAsync(http.Request.Body);
    }
    var query = http.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
    return store.Handle(http.Request.Method, "api/" + path.TrimEnd('/'), query, body);
});

var cloud = new Cloud(builder.Configuration["user"], builder.Configuration["password"], long.Parse(builder.Configuration["quota"] ?? "10737418240"));
app.MapPost("/api/system/login", async (HttpRequest request) => cloud.Login(await JsonNode.ParseAsync(request.Body)));
app.MapGet("/api/vss-project", (HttpRequest request) => cloud.Signed(request, (_, _) => cloud.List()));
app.MapGet("/api/vss-project/storage-info", (HttpRequest request) => cloud.Signed(request, (account, _) => cloud.StorageInfo(account)));
app.MapGet("/api/vss-project/{name}", (HttpRequest request, string name) => cloud.Signed(request, (_, _) => cloud.Find(name)));
app.MapPost("/api/vss-project", (HttpRequest request) => cloud.Signed(request, (_, body) => cloud.Add(body)));
app.MapDelete("/api/vss-project/{id}", (HttpRequest request, string id) => cloud.Signed(request, (_, _) => cloud.Delete(id, false)));
app.MapDelete("/api/projects/delete-all-source", (HttpRequest request) => cloud.Signed(request, (_, body) => cloud.Delete(body?["projectId"]?.ToString(), true)));
app.MapPost("/api/aws-bucket-project/get-upload-presigned", (HttpRequest request) => cloud.Signed(request, (_, body) => cloud.UploadLinks(body, Origin(request))));
app.MapPost("/api/aws-bucket-project/get-download-presigned", (HttpRequest request) => cloud.Signed(request, (_, body) => cloud.DownloadLink(body, Origin(request))));
app.MapPost("/storage", async (HttpRequest request) => await cloud.Receive(await request.ReadFormAsync()));
app.MapGet("/storage/{ticket}", (string ticket) => cloud.Fetch(ticket));

app.Run();

static string Origin(HttpRequest request) => $"{request.Scheme}://{request.Host}";

/// <summary>The tables, each a list of JSON records, and the request rules over them.</summary>
class Store
{
    /// <summary>Resource path → the field that keys its records (null: link rows keyed by their *Id fields).</summary>
    static readonly Dictionary<string, string> Tables = new()
    {
        ["api/cms/contents"] = "contentId",
        ["api/cms/playlists"] = "playlistId",
        ["api/cms/content-playlist-links"] = null,
        ["api/cms/time-tables"] = "timeTableId",
        ["api/cms/time-table-playlist-links"] = null,
        ["api/cms/schedules"] = "scheduleId",
        ["api/cms/schedule-weekdays"] = null,
        ["api/cms/media-proc-groups"] = "mediaProcGroupId",
        ["api/cms/media-processors"] = "mediaProcId",
        ["api/geo/content-areas"] = "contentAreaId",
        ["api/geo/content-areas/auto-adjustments"] = "contentAreaId",
        ["api/geo/display-devices"] = null,
        ["api/geo/cameras"] = null,
        ["api/geo/cursor-coordinates"] = null,
        ["api/sim/auto-layout-results"] = "simId",
        ["api/projects"] = "projectId",
        ["api/projectors"] = "projectorId",
    };

    /// <summary>Paths that empty whole tables.</summary>
    static readonly Dictionary<string, string[]> DeleteAll = new()
    {
        ["api/sim/delete-all-auto-layout"] = new[] { "api/sim/auto-layout-results" },
        ["api/geo/delete-all-content-areas"] = new[] { "api/geo/content-areas", "api/geo/content-areas/auto-adjustments", "api/geo/display-devices", "api/geo/cameras", "api/geo/cursor-coordinates" },
        ["api/cms/deleteall-content-playlist-links"] = new[] { "api/cms/content-playlist-links" },
    };

    readonly Dictionary<string, List<JsonObject>> data = new();
    readonly string file;
    int nextNumber = 1;

    public Store(string file)
    {
        this.file = file;
        foreach (var table in Tables.Keys)
        {
            data[table] = new List<JsonObject>();
        }
        if (file != null && File.Exists(file))
        {
            foreach (var (table, rows) in JsonNode.Parse(File.ReadAllText(file)).AsObject())
            {
                data[table] = rows.AsArray().Select(r => r.AsObject().DeepClone().AsObject()).ToList();
            }
            nextNumber = 1 + data.Values.SelectMany(r => r).Select(r => r["simId"]).OfType<JsonValue>()
                .Select(v => v.TryGetValue(out int n) ? n : 0).DefaultIfEmpty(0).Max();
        }
    }

    public IResult Handle(string method, string path, Dictionary<string, string> query, JsonNode body)
    {
        lock (data)
        {
            if (method == "DELETE" && DeleteAll.TryGetValue(path, out var cleared))
            {
                foreach (var name in cleared)
                {
                    data[name].Clear();
                }
                return Saved(Results.Ok());
            }
            bool last = path.EndsWith("-last");
            var (table, key) = Resolve(last ? path[..^5] : path);
            if (table == null)
            {
                return Results.NotFound();
            }
            var rows = data[table].Where(r => MatchesQuery(r, query)).ToList();
            switch (method)
            {
                case "GET":
                    if (last)
                    {
                        return rows.Count == 0 ? Results.NotFound() : Json(View(table, rows[^1]));
                    }
                    if (key == null)
                    {
                        return Json(new JsonArray(rows.Select(r => View(table, r)).ToArray()));
                    }
                    if (Tables[table] != null)
                    {
                        var row = rows.FirstOrDefault(r => Text(r[Tables[table]]) == key);
                        return row == null ? Results.NotFound() : Json(View(table, row));
                    }
                    return Json(new JsonArray(rows.Where(r => HasId(r, key)).Select(r => View(table, r)).ToArray()));
                case "POST":
                    var created = (body is JsonArray array ? array.Select(n => n.AsObject()) : new[] { body.AsObject() })
                        .Select(r => Insert(table, Stamp(r.DeepClone().AsObject(), query))).ToList();
                    return Saved(Results.Json(body is JsonArray ? new JsonArray(created.ToArray()) : created[0], statusCode: 201));
                case "PUT":
                    var record = Stamp(body.DeepClone().AsObject(), query);
                    record[Tables[table]] = KeyValue(key);
                    var existing = data[table].FirstOrDefault(r => Text(r[Tables[table]]) == key);
                    if (existing == null)
                    {
                        existing = Insert(table, record);
                    }
                    else
                    {
                        foreach (var (name, value) in record)
                        {
                            existing[name] = value?.DeepClone();
                        }
                    }
                    // A project is answered inside "data", as the project service reads it.
                    return Saved(Json(table == "api/projects" ? new JsonObject { ["data"] = existing.DeepClone() } : existing.DeepClone()));
                case "DELETE":
                    if (key == null)
                    {
                        data[table].RemoveAll(r => MatchesQuery(r, query));
                    }
                    else
                    {
                        data[table].RemoveAll(r => MatchesQuery(r, query) && (Tables[table] != null ? Text(r[Tables[table]]) == key : HasId(r, key)));
                    }
                    return Saved(Results.Ok());
            }
            return Results.StatusCode(405);
        }
    }

    /// <summary>"api/geo/content-areas/X/auto-adjustments" → (its sub-table, "X"); "api/cms/contents/X" → (contents, "X").</summary>
    static (string table, string key) Resolve(string path)
    {
        if (Tables.ContainsKey(path))
        {
            return (path, null);
        }
        var parts = path.Split('/');
        for (int i = parts.Length - 1; i > 1; i--)
        {
            var table = string.Join('/', parts[..i]);
            if (Tables.ContainsKey(table) && parts.Length - i <= 2)
            {
                var sub = parts.Length - i == 2 ? table + "/" + parts[^1] : table;
                return Tables.ContainsKey(sub) ? (sub, parts[i]) : (null, null);
            }
        }
        return (null, null);
    }

    JsonObject Insert(string table, JsonObject record)
    {
        var keyField = Tables[table];
        if (keyField != null)
        {
            if (string.IsNullOrEmpty(Text(record[keyField])) || Text(record[keyField]) == "0")
            {
                // A numbered key (simId) is given by the store, as a database sequence would.
                record[keyField] = keyField == "simId" ? nextNumber++ : Guid.NewGuid().ToString();
            }
            data[table].RemoveAll(r => Text(r[keyField]) == Text(record[keyField]));
        }
        else if (!record.ContainsKey("projectId"))
        {
            // A link row belongs to the project of the record it links (its playlist, timetable, ...).
            var owner = record.Select(f => Tables.Where(t => t.Value == f.Key).Select(t => data[t.Key].FirstOrDefault(r => Text(r[t.Value]) == Text(f.Value))).FirstOrDefault(r => r != null))
                .FirstOrDefault(r => r != null && r.ContainsKey("projectId"));
            if (owner != null)
            {
                record["projectId"] = owner["projectId"].DeepClone();
            }
        }
        data[table].Add(record);
        return record;
    }

    /// <summary>Query values (projectId) are kept on the record, so later selects can filter by them.</summary>
    static JsonObject Stamp(JsonObject record, Dictionary<string, string> query)
    {
        foreach (var (name, value) in query)
        {
            if (!record.ContainsKey(name))
            {
                record[name] = int.TryParse(value, out var n) ? n : value;
            }
        }
        return record;
    }

    static JsonNode KeyValue(string key) => int.TryParse(key, out var n) ? n : key;

    static bool MatchesQuery(JsonObject row, Dictionary<string, string> query) =>
        query.All(q => !row.ContainsKey(q.Key) || Text(row[q.Key]) == q.Value);

    /// <summary>A link row belongs to a key when one of its *Id fields holds it.</summary>
    static bool HasId(JsonObject row, string key) =>
        row.Any(f => f.Key.EndsWith("Id", StringComparison.OrdinalIgnoreCase) && !f.Key.EndsWith("UserId") && Text(f.Value) == key);

    static string Text(JsonNode node) => node is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;

    /// <summary>
    /// What a select returns: a link row carries the records its *Id fields name (playlistId → "playlist"),
    /// and a content area is answered in the shape the GEO routes read, with its devices and cameras.
    /// </summary>
    JsonObject View(string table, JsonObject row)
    {
        var view = row.DeepClone().AsObject();
        if (table == "api/geo/content-areas")
        {
            string id = Text(row["contentAreaId"]);
            return new JsonObject
            {
                ["id"] = id,
                ["name"] = row["contentAreaName"]?.DeepClone(),
                ["type"] = row["contentAreaType"]?.DeepClone(),
                ["configuration"] = new JsonObject
                {
                    ["projectorLayout"] = new JsonObject
                    {
                        ["unitHorizontal"] = row["pjLayoutUnitHorizontal"]?.DeepClone(),
                        ["unitVertical"] = row["pjLayoutUnitVertical"]?.DeepClone(),
                        ["stackLayer"] = row["pjLayoutStackLayer"]?.DeepClone(),
                        ["orientation"] = row["pjLayoutOrientation"]?.DeepClone(),
                    },
                    ["cameraLayout"] = new JsonObject
                    {
                        ["layoutType"] = row["cameraLayoutType"]?.DeepClone(),
                        ["unitCount"] = row["cameraLayoutUnitCount"]?.DeepClone(),
                        ["arrangementDirection"] = row["cameraLayoutArrangementDirection"]?.DeepClone(),
                    },
                },
                ["displayDevices"] = new JsonArray(data["api/geo/display-devices"].Where(d => Text(d["contentAreaId"]) == id).Select(d => d["displayDeviceId"]?.DeepClone()).ToArray()),
                ["cameras"] = new JsonArray(data["api/geo/cameras"].Where(c => Text(c["contentAreaId"]) == id).Select(c => c["cameraId"]?.DeepClone()).ToArray()),
                ["lastAdjustedAt"] = row["lastAdjustedAt"]?.DeepClone(),
            };
        }
        foreach (var (field, value) in row.Where(f => f.Key.EndsWith("Id") && !f.Key.EndsWith("UserId")).ToList())
        {
            var target = Tables.FirstOrDefault(t => t.Key != table && string.Equals(t.Value, field, StringComparison.OrdinalIgnoreCase)).Key;
            var match = target == null ? null : data[target].FirstOrDefault(r => Text(r[Tables[target]]) == Text(value));
            if (match != null)
            {
                view[field[..^2]] = match.DeepClone();
            }
        }
        return view;
    }

    static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

    IResult Saved(IResult result)
    {
        if (file != null)
        {
            File.WriteAllText(file, new JsonObject(data.Select(t => KeyValuePair.Create(t.Key, (JsonNode)new JsonArray(t.Value.Select(r => r.DeepClone()).ToArray())))).ToJsonString());
        }
        return result;
    }
}

/// <summary>
/// The desktop program's cloud: the signed-in tokens, the project records (project_id, project_name and the
/// vss_* fields the program posts) and each project's archives, "vss" and "mpcdi", in a folder of its own.
/// The presigned links carry a ticket that names the archive, as a storage bucket's signed links would.
/// </summary>
class Cloud
{
    readonly string user, password, folder;
    readonly long quota;
    readonly Dictionary<string, string> tokens = new();
    readonly Dictionary<string, string> tickets = new();
    readonly List<JsonObject> projects = new();

    public Cloud(string user, string password, long quota)
    {
        (this.user, this.password, this.quota) = (user, password, quota);
        folder = Directory.CreateTempSubdirectory("DbRestService").FullName;
    }

    /// <summary>No account is built in: with no --user nobody signs in.</summary>
    public IResult Login(JsonNode body)
    {
        string account = body?["account"]?.ToString();
        if (string.IsNullOrEmpty(user) || account != user || body?["password"]?.ToString() != password)
        {
            return Results.Json(new { StatusCode = 401 }, statusCode: 401);
        }
        string token = Guid.NewGuid().ToString();
        lock (tokens) tokens[token] = account;
        return Results.Json(new { StatusCode = 200, AccountName = account, TokenInfo = token });
    }

    /// <summary>Runs a call for the account whose token the request carries (401 without one), with its JSON body.</summary>
    public async Task<IResult> Signed(HttpRequest request, Func<string, JsonNode, IResult> call)
    {
        string account;
        lock (tokens) account = tokens.GetValueOrDefault(request.Headers["tokeninfo"].ToString());
        if (account == null)
        {
            return Results.Unauthorized();
        }
        var body = request.ContentLength > 0 ? await JsonNode.ParseAsync(request.Body) : null;
        lock (projects) return call(account, body);
    }

    public IResult List() => Results.Text(new JsonArray(projects.Select(p => p.DeepClone()).ToArray()).ToJsonString(), "application/json");

    public IResult Find(string name)
    {
        var project = projects.FirstOrDefault(p => p["project_name"]?.ToString() == name);
        return project == null ? Results.NotFound() : Results.Text(project.ToJsonString(), "application/json");
    }

    public IResult Add(JsonNode body)
    {
        var project = body.DeepClone().AsObject();
        project["project_id"] = Guid.NewGuid().ToString();
        project["project_name"] = body["vss_project_name"]?.DeepClone();
        projects.Add(project);
        return Results.Text(project.ToJsonString(), "application/json", statusCode: 201);
    }

    /// <summary>Removes a project's record, and with its archives when all its sources go.</summary>
    public IResult Delete(string id, bool archives)
    {
        var project = projects.FirstOrDefault(p => p["project_id"]?.ToString() == id);
        if (project == null)
        {
            return Results.NotFound();
        }
        projects.Remove(project);
        if (archives && Directory.Exists(Archives(project["project_name"]?.ToString())))
        {
            Directory.Delete(Archives(project["project_name"]?.ToString()), true);
        }
        return Results.Ok();
    }

    public IResult StorageInfo(string account) => Results.Json(new { account, usedSize = Used(null), totalSzie = quota });

    /// <summary>Links for the project's two archives, refused when they would pass the quota.</summary>
    public IResult UploadLinks(JsonNode body, string origin)
    {
        string name = body?["projectName"]?.ToString();
        if (string.IsNullOrEmpty(name) || Used(name) + (long)body["uploadFileSize"] > quota)
        {
            return Results.Json(new { code = 413 }, statusCode: 413);
        }
        Directory.CreateDirectory(Archives(name));
        object Link(string archive) => new { uploadUrl = origin + "/storage", formFields = new Dictionary<string, string> { ["ticket"] = Ticket(name, archive) }, objectKey = name + "/" + archive };
        return Results.Json(new { code = 200, vss = Link("vss"), mpcdi = Link("mpcdi") });
    }

    /// <summary>The program (appType 1) gets the project's own archive; another application its MPCDI.</summary>
    public IResult DownloadLink(JsonNode body, string origin)
    {
        var project = projects.FirstOrDefault(p => p["project_id"]?.ToString() == body?["projectId"]?.ToString());
        string archive = (int?)body?["appType"] == 1 ? "vss" : "mpcdi";
        if (project == null || !File.Exists(Path.Combine(Archives(project["project_name"]?.ToString()), archive)))
        {
            return Results.Json(new { code = 404 }, statusCode: 404);
        }
        return Results.Json(new { code = 200, downloadUrl = origin + "/storage/" + Ticket(project["project_name"].ToString(), archive) });
    }

    /// <summary>The form post an upload link is sent: its ticket field and the archive as "file".</summary>
    public async Task<IResult> Receive(IFormCollection form)
    {
        string path;
        lock (tickets) path = tickets.GetValueOrDefault(form["ticket"].ToString());
        if (path == null || form.Files["file"] == null)
        {
            return Results.StatusCode(403);
        }
        using (var file = File.Create(path))
        {
            await form.Files["file"].CopyToAsync(file);
        }
        return Results.NoContent();
    }

    public IResult Fetch(string ticket)
    {
        string path;
        lock (tickets) path = tickets.GetValueOrDefault(ticket);
        return path != null && File.Exists(path) ? Results.File(path, "application/zip") : Results.StatusCode(403);
    }

    string Ticket(string name, string archive)
    {
        string ticket = Guid.NewGuid().ToString("N");
        lock (tickets) tickets[ticket] = Path.Combine(Archives(name), archive);
        return ticket;
    }

    string Archives(string name) => Path.Combine(folder, Uri.EscapeDataString(name));

    /// <summary>Bytes stored, leaving out the named project's archives (which an upload replaces).</summary>
    long Used(string except) => Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
        .Where(f => except == null || Path.GetDirectoryName(f) != Archives(except)).Sum(f => new FileInfo(f).Length);
}
