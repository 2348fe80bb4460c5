namespace Backend.Tests;

public class DocumentTests
{
    [Fact]
    public async Task PdfViewStoresTheBytesAtTheReturnedPath()
    {
        var bytes = new byte[] { 37, 80, 68, 70, 0, 1, 2, 255 };
        var (status, body) = await Backend.Post("api/DocumentView/PostDownloadandViewDocument", new { Filedata = Convert.ToBase64String(bytes), DocumentType = "pdf" });

        Assert.Equal(200, status);
        var returned = Backend.Json(body).GetValue<string>();
        Assert.StartsWith("DownloadDocs\\PDF", returned);
        var stored = Path.Combine(Backend.Root, "run", "downloads", returned.Substring("DownloadDocs\\".Length));
        Assert.Equal(bytes, File.ReadAllBytes(stored));
    }
}
