// Stand-in for the database REST service that the program's web API calls at AppConstants.DBUri
// (UriConstant.Initialize; Helper.CreateToDB/UpdateToDB/DeleteToDB/SelectToDB). It keeps the records the
// API sends in tables, one per resource path, and answers create/update/delete/select on them; with
// --data <file> the tables are loaded from and saved to that JSON file.
//   dotnet run --project stubs/DbRestService -- --urls http://127.0.0.1:5081 [--data db.json]
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5081");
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

app.Run();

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
