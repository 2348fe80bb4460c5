// Stand-in for the school's outside servers, working on local folders: the DMS server (staff
// folders and the documents filed under each voucher) and the SMS gateway (keeps every message
// it is sent). It is not the real DMS or gateway. Data folder: SERVICES_DATA; port: SERVICES_PORT.
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

var root = Environment.GetEnvironmentVariable("SERVICES_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
var port = Environment.GetEnvironmentVariable("SERVICES_PORT") ?? "8091";
var app = WebApplication.CreateBuilder(args).Build();

// DMS: a staff member's folders, named by the user id it is sent.
app.MapPost("/api/FileFolder/CreateStaffFolders", (StaffMember staff) =>
{
    var folder = Path.Combine(root, "Staff", Path.GetFileName(staff.StudentId));
    Directory.CreateDirectory(Path.Combine(folder, "Documents"));
    Directory.CreateDirectory(Path.Combine(folder, "Images"));
    File.WriteAllText(Path.Combine(folder, "name.txt"), staff.StudentName ?? "");
    return Results.Ok("Folders created");
});

// DMS: the files filed under one voucher, Vouchers/{number}/, bytes included.
app.MapPost("/api/DocUploads/PostVoucherDocumentFiles", ([FromBody] string id) =>
{
    var folder = Path.Combine(root, "Vouchers", Path.GetFileName(id));
    var files = Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).ToArray() : new string[0];
    return Results.Ok(files.Select((f, i) => new
    {
        Id = i + 1,
        ReceiptNumber = id,
        FileId = i + 1,
        FileName = Path.GetFileName(f),
        FolderName = id,
        Filedata = File.ReadAllBytes(f),
        DocumentName = Path.GetFileNameWithoutExtension(f),
        DocumentType = Path.GetExtension(f).TrimStart('.'),
        DocumentSize = new FileInfo(f).Length.ToString(),
        UploadedOn = File.GetLastWriteTime(f)
    }));
});

// SMS gateway: each message is kept as one JSON line in sms/messages.jsonl.
app.MapPost("/api/sendhttp.php", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var message = new Dictionary<string, string>();
    foreach (var key in new[] { "mobiles", "message", "sender", "route", "country" })
    {
        message[key] = form[key].ToString();
    }
    Directory.CreateDirectory(Path.Combine(root, "sms"));
    await File.AppendAllTextAsync(Path.Combine(root, "sms", "messages.jsonl"), JsonSerializer.Serialize(message) + "\n");
    return Results.Text(Guid.NewGuid().ToString("N"));
});

app.Run("http://127.0.0.1:" + port);

record StaffMember(string StudentId, string StudentName);
