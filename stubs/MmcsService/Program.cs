// Stand-in for the MMCS device-monitoring service that the web API's MMCS route calls at
// AppConstants.MMCSUri (MMCSService: Start, GetDeviceIdList, GetDeviceDetail, End under
// /EWS/AwsWebService.svc/MMCS_EWS/). Start checks the user and the upper-case SHA-256 of the password
// (--user/--password) and opens a session (no account is built in: with no --user nobody signs in); the devices
// it reports are the addresses given with --devices.
//   dotnet run --project stubs/MmcsService -- --urls http://127.0.0.1:5082 --user user --password password --devices 127.0.0.2
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5082");
var app = builder.Build();
string user = builder.Configuration["user"] ?? "";
string passwordHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(builder.Configuration["password"] ?? "")));
var devices = (builder.Configuration["devices"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
    .Select((ip, i) => (Id: $"DEV{i + 1:000}", Ip: ip.Trim())).ToList();
var sessions = new HashSet<string>();
const string ews = "/EWS/AwsWebService.svc/MMCS_EWS/";

app.MapPost(ews + "Start", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);
    if (string.IsNullOrEmpty(user) || body?["user"]?.ToString() != user || body?["password"]?.ToString() != passwordHash)
    {
        return Results.Json(new { Result = 1001, Info = new { SessionId = "" } });
    }
    string session = Guid.NewGuid().ToString();
    lock (sessions) sessions.Add(session);
    return Results.Json(new { Result = 0, Info = new { SessionId = session } });
});

app.MapPost(ews + "GetDeviceIdList", async (HttpRequest request) =>
{
    if (!Open(await JsonNode.ParseAsync(request.Body)))
    {
        return Results.Json(new { Result = 1003, Info = Array.Empty<object>() });
    }
    return Results.Json(new { Result = 0, Info = devices.Select(d => new { DeviceId = d.Id }) });
});

app.MapPost(ews + "GetDeviceDetail", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);
    var device = devices.FirstOrDefault(d => d.Id == body?["DeviceId"]?.ToString());
    if (!Open(body) || device.Id == null)
    {
        return Results.Json(new { Info = Array.Empty<object>() });
    }
    return Results.Json(new { Info = new[] { new { Result = 0, DeviceId = device.Id, Name = device.Id, IPAddress = device.Ip, ConnectStatus = 1, PowerStatus = "On" } } });
});

app.MapPost(ews + "End", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);
    lock (sessions) sessions.Remove(body?["SessionId"]?.ToString() ?? "");
    return Results.Json(new { Result = 0 });
});

app.Run();

bool Open(JsonNode body)
{
    lock (sessions) return sessions.Contains(body?["SessionId"]?.ToString() ?? "");
}
