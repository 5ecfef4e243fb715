// Stand-in for what the TordaBex shell talks to over HTTP, since the real ones can't be had here:
// - the attachments API: GetDownloadUrl and GetUploadUrl answer, for a bearer token, the URL of
//   <StorageFolder>/<AttachmentsId>/<File> in this program's own storage as a JSON string;
// - that storage: GET and PUT of the file under /storage/<AttachmentsId>/<File>;
// - the web till: the page at / posts the shell's commands and lists the shell's replies.
// Start: dotnet run --project stubs/AttachmentsApi -- --urls http://127.0.0.1:5080 --StorageFolder storage

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var storageFolder = Path.GetFullPath(app.Configuration["StorageFolder"] ?? "storage");

const string api = "/AttachmentsFrontend/Attachments/Attachments";

string StoragePath(string attachmentsId, string file) => Path.Combine(storageFolder, attachmentsId, file);

string StorageUrl(HttpRequest request, string attachmentsId, string file) =>
    $"{request.Scheme}://{request.Host}/storage/{Uri.EscapeDataString(attachmentsId)}/{Uri.EscapeDataString(file)}";

bool HasBearer(HttpRequest request) =>
    request.Headers.Authorization.ToString() is var authorization
    && authorization.StartsWith("Bearer ") && authorization.Length > "Bearer ".Length;

app.MapGet(api + "/GetDownloadUrl", (HttpRequest request, string AttachmentsId, string File) =>
{
    if (!HasBearer(request))
    {
        return Results.Unauthorized();
    }
    if (!System.IO.File.Exists(StoragePath(AttachmentsId, File)))
    {
        return Results.NotFound();
    }
    return Results.Json(StorageUrl(request, AttachmentsId, File));
});

app.MapGet(api + "/GetUploadUrl", (HttpRequest request, string AttachmentsId, string File) =>
    HasBearer(request) ? Results.Json(StorageUrl(request, AttachmentsId, File)) : Results.Unauthorized());

app.MapGet("/storage/{attachmentsId}/{file}", (string attachmentsId, string file) =>
{
    var path = StoragePath(attachmentsId, file);
    return File.Exists(path) ? Results.File(path, "application/pdf") : Results.NotFound();
});

app.MapPut("/storage/{attachmentsId}/{file}", async (HttpRequest request, string attachmentsId, string file) =>
{
    var path = StoragePath(attachmentsId, file);
    Directory.CreateDirectory(Path.GetDirectoryName(path)!);
    using (var stream = File.Create(path))
    {
        await request.Body.CopyToAsync(stream);
    }
    return Results.Ok();
});

app.MapGet("/", () => Results.Content("""
    <!DOCTYPE html>
    <html>
    <head><meta charset="utf-8"><title>Till stand-in</title></head>
    <body>
    <h1>Till stand-in</h1>
    <p>
      <label>Access token <input id="accessToken" value="token"></label>
      <label>Attachment id <input id="attachmentId"></label>
      <label>File <input id="file"></label>
    </p>
    <p>
      <button onclick="send('RUNNINGINSHELL')">RUNNINGINSHELL</button>
      <button onclick="send('SIGNPAD', {
          accessToken: value('accessToken'), attachmentId: value('attachmentId'), file: value('file') })">SIGNPAD</button>
      <button onclick="send('CANCELPAD')">CANCELPAD</button>
    </p>
    <h2>Replies</h2>
    <ol id="replies"></ol>
    <script>
      function value(id) { return document.getElementById(id).value; }
      function send(command, data) {
        window.chrome.webview.postMessage(JSON.stringify({ command: command, data: data ?? null }));
      }
      window.chrome.webview.addEventListener('message', function (e) {
        var item = document.createElement('li');
        item.textContent = e.data;
        document.getElementById('replies').appendChild(item);
      });
    </script>
    </body>
    </html>
    """, "text/html"));

app.Run();
