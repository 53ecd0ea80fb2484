// Stand-in for the portal web service that the add-in calls, and for the update folder that
// EPUpdate and the add-in download from. It works in memory on its own data file of an organisation
// (org.json, or --data FILE) and serves LyncAddin/Install/update/<file> from the folder given with
// --update FOLDER. Bind it to this machine (--urls http://127.0.0.1:PORT); the programs reach it
// unchanged through http_proxy, and Kestrel answers the absolute URLs a proxy gets.
using Newtonsoft.Json;
using PELREREN.Lync.PortalServer;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();
var portal = new Portal(File.ReadAllText(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "org.json")));
string updateFolder = app.Configuration["update"] ?? Path.Combine(AppContext.BaseDirectory, "update");

app.MapGet("/LyncAddin/Install/update/{file}", (string file) =>
{
    string path = Path.Combine(updateFolder, Path.GetFileName(file));
    Console.WriteLine("UPDATE " + file);
    return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
});

app.MapPost("/lyncaddin/Api/{method}", async (string method, HttpRequest request) =>
{
    string body = await new StreamReader(request.Body).ReadToEndAsync();
    var answer = portal.Call(method, body);
    return answer == null ? Results.NotFound() : Results.Text(JsonConvert.SerializeObject(answer), "application/json");
});

app.MapPost("/lyncaddin/FileUpload", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var files = new List<(string, byte[])>();
    foreach (var file in form.Files)
    {
        using var data = new MemoryStream();
        await file.CopyToAsync(data);
        files.Add((file.FileName, data.ToArray()));
    }
    return Results.Text(portal.Upload(form["UserKey"], files));
});

app.MapGet("/lyncaddin/Message/{userKey}/{messageKey}/{file}", (string userKey, string messageKey, string file) =>
{
    var stored = portal.FindFile(messageKey, file);
    return stored == null ? Results.NotFound() : Results.File(stored.Data, "application/octet-stream", stored.FileName);
});

app.Run();
