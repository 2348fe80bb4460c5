/*
 * Exercises the back end's file features end to end. Files are uploaded as multipart forms; then
 * each list endpoint is searched for the new entry, and its blob link is fetched so the bytes can
 * be compared. Other tests check PDF files written under run/downloads and voucher files that the
 * DMS serves from run/services. Every test tags its data with a Unique number, so the single-match
 * lookups find only their own entries.
 */
using System.Text;
using System.Text.Json.Nodes;

namespace Backend.Tests;

/// <summary>Uploads to blob storage (Azurite), their lists and deletes, PDFs and the DMS stand-in.</summary>
public class DocumentTests
{
    /// <summary>
    /// Requires status 200, then returns the one entry whose field equals value; Single throws on
    /// none or several, which is why callers pass per-run unique values.
    /// </summary>
    private static async Task<JsonNode> Listed(string path, string field, string value)
    {
        var (status, body) = await Backend.Get(path);
        Assert.Equal(200, status);
        return Backend.Json(body).AsArray().Single(d => (string)d[field] == value);
    }

    /// <summary>
    /// The link must point at the local blob endpoint on port 10000, and downloading it must give
    /// back exactly the uploaded bytes.
    /// </summary>
    private static async Task AssertBlobHolds(string link, byte[] bytes)
    {
        Assert.StartsWith("http://127.0.0.1:10000/", link);
        Assert.Equal(bytes, await Backend.Http.GetByteArrayAsync(link));
    }

    [Fact]
    public async Task EveryUploadStoresTheFileInBlobStorageAndItsLinkInTheLists()
    {
        var n = Backend.Unique();
        var bytes = Encoding.UTF8.GetBytes("file " + n);

        Assert.Equal(200, (await Backend.Upload("api/Custom/UploadGallery", $"gallery{n}.png", bytes)).Status);
        await AssertBlobHolds((string)(await Listed("api/Custom/GetgalleryImages", "imagename", $"gallery{n}.png"))["bloblink"], bytes);

        // Employee and volunteer uploads reuse one file name; the unique id sent as form field id
        // tells their entries apart.
        Assert.Equal(200, (await Backend.Upload("api/Custom/Uploadempimage", "emp.png", bytes, ("id", "EMP" + n))).Status);
        await AssertBlobHolds((string)(await Listed($"api/StudentRegistrations/PostGetempDocuments/EMP{n}", "empId", "EMP" + n))["bloblink"], bytes);
        Assert.Equal(200, (await Backend.Upload("api/Custom/Uploadvolimage", "vol.png", bytes, ("id", "VOL" + n))).Status);
        await AssertBlobHolds((string)(await Listed($"api/StudentRegistrations/PostGetvolDocuments/VOL{n}", "empId", "VOL" + n))["bloblink"], bytes);

        // Voucher uploads are keyed by the number sent in a form field, which the lists return
        // under Paymentnumber, Recieptnumber and Contranumber.
        Assert.Equal(200, (await Backend.Upload("api/Custom/Uploadpaymentdoc", "pay.pdf", bytes, ("PaymentNumber", n.ToString()))).Status);
        await AssertBlobHolds((string)(await Listed("api/Custom/GetpaymentDocuments", "Paymentnumber", n.ToString()))["FileBlobLink"], bytes);
        Assert.Equal("pay.pdf", (string)(await Listed($"api/Custom/GetPerticularpaymentDocuments/{n}", "Paymentnumber", n.ToString()))["FileName"]);

        Assert.Equal(200, (await Backend.Upload("api/Custom/Uploadrecieptdoc", "rec.pdf", bytes, ("ReceiptNumber", n.ToString()))).Status);
        await AssertBlobHolds((string)(await Listed($"api/Custom/GetPerticularrecieptDocuments/{n}", "Recieptnumber", n.ToString()))["FileBlobLink"], bytes);

        // A voucher's list holds every file uploaded for it.
        await Backend.Upload("api/Custom/Uploadpaymentdoc", "pay2.pdf", bytes, ("PaymentNumber", n.ToString()));
        await Backend.Upload("api/Custom/Uploadrecieptdoc", "rec2.pdf", bytes, ("ReceiptNumber", n.ToString()));
        foreach (var (list, files) in new[] { ("GetPerticularpaymentDocuments", new[] { "pay.pdf", "pay2.pdf" }), ("GetPerticularrecieptDocuments", new[] { "rec.pdf", "rec2.pdf" }) })
        {
            // Names are sorted before comparing, so the order in which the back end lists a
            // voucher's files does not matter.
            Assert.Equal(files, Backend.Json((await Backend.Get($"api/Custom/{list}/{n}")).Body).AsArray().Select(d => (string)d["FileName"]).Order());
        }

        Assert.Equal(200, (await Backend.Upload("api/Custom/Uploadcontradoc", "con.pdf", bytes, ("ContraEntryNumber", n.ToString()))).Status);
        await AssertBlobHolds((string)(await Listed("api/Custom/GetPerticularcontraDocuments", "Contranumber", n.ToString()))["FileBlobLink"], bytes);
    }

    [Fact]
    public async Task StoredDocumentsAreListedAndDeletedWith404ForAnUnknownNumber()
    {
        var n = Backend.Unique();
        var sid = "SIDD" + n;
        // Seeds a photo row directly; the document list for that Sid must then show its stored
        // link.
        await Backend.Sql("insert into \"StudentPhoto\" (\"Sid\", \"Id\", \"sPhoto\") values ($1, $2, 'photo-link') returning 1", sid, n);
        Assert.Equal("photo-link", (string)(await Listed($"api/StudentRegistrations/PostGetDocuments/{sid}", "Sid", sid))["sPhoto"]);

        // A row of default values is inserted only to get a fresh Id, which the image list must
        // hold exactly once.
        var imageId = (int)(await Backend.Sql("insert into \"DocumentUpload\" default values returning \"Id\"")).Single();
        Assert.Single(Backend.Json((await Backend.Get("api/Custom/GetImages")).Body).AsArray(), d => (int)d["Id"] == imageId);
        Assert.Equal(200, (await Backend.Post($"api/Custom/DeleteImage/{imageId}")).Status);
        Assert.Equal(404, (await Backend.Post($"api/Custom/DeleteImage/{imageId}")).Status);

        // The same number n serves as receipt, payment and contra number. Each kind gets one
        // upload, then a delete by number that must succeed and a second that must find nothing.
        foreach (var (upload, field, delete) in new[] { ("Uploadrecieptdoc", "ReceiptNumber", "Deleterecdoc"), ("Uploadpaymentdoc", "PaymentNumber", "Deletepaydoc"), ("Uploadcontradoc", "ContraEntryNumber", "Deletecontradoc") })
        {
            await Backend.Upload($"api/Custom/{upload}", "doc.pdf", new byte[] { 1 }, (field, n.ToString()));
            Assert.Equal(200, (await Backend.Get($"api/Custom/{delete}/{n}")).Status);
            Assert.Equal(404, (await Backend.Get($"api/Custom/{delete}/{n}")).Status);
        }
    }

    [Fact]
    public async Task StudentImageUploadStoresTheImageUnderTheNextSid()
    {
        var max = (string)(await Backend.Sql("select max(\"Sid\") from \"StudentImage\"")).Single();
        // The expected Sid is one past the highest stored, padded to four digits. For example, a
        // max of SID0041 gives SID0042, and an empty table gives SID0000. This holds only because
        // no other test inserts between this read and the upload.
        var expected = max == null ? "SID0000" : "SID" + (int.Parse(max.Substring(3)) + 1).ToString("D4");
        var bytes = new byte[] { 255, 216, 255, 224, 7 };

        var (status, body) = await Backend.Upload("api/StudentRegistrations/postStudentImageDetailss/1", "face.jpg", bytes);

        Assert.Equal(200, status);
        Assert.Equal(expected, Backend.Json(body).GetValue<string>());
        // The raw uploaded bytes must be stored in the ImageString column.
        Assert.Equal(bytes, (byte[])(await Backend.Sql("select \"ImageString\" from \"StudentImage\" where \"Sid\" = $1", expected)).Single());
    }

    [Fact]
    public async Task PdfWritesStoreTheBytesAtTheReturnedPathAndDeleteRemovesThem()
    {
        var bytes = new byte[] { 37, 80, 68, 70, 0, 1, 2, 255 };
        var (status, body) = await Backend.Post("api/DocumentView/PostDownloadandViewDocument", new { Filedata = Convert.ToBase64String(bytes), DocumentType = "pdf" });
        Assert.Equal(200, status);
        var returned = Backend.Json(body).GetValue<string>();
        // The reply is a backslash-separated relative path. For example, DownloadDocs\PDF12.pdf
        // maps to run/downloads/PDF12.pdf under Backend.Root.
        Assert.StartsWith("DownloadDocs\\PDF", returned);
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Backend.Root, "run", "downloads", returned.Substring("DownloadDocs\\".Length))));

        var (status2, body2) = await Backend.Post("api/StudentRegistrations/DownloadandViewDocument", new { Documents = Convert.ToBase64String(bytes) });
        Assert.Equal(200, status2);
        // This endpoint's reply starts with Downloads\ instead, and the rest is the file name
        // under run/downloads.
        var name = Backend.Json(body2).GetValue<string>().Substring("Downloads\\".Length);
        var stored = Path.Combine(Backend.Root, "run", "downloads", name);
        Assert.Equal(bytes, File.ReadAllBytes(stored));

        // Delete takes the name without its extension and must remove the file from disk.
        Assert.Equal(200, (await Backend.Post($"api/StudentRegistrations/PostDeleteDocument/{Path.GetFileNameWithoutExtension(name)}")).Status);
        Assert.False(File.Exists(stored));
    }

    [Fact]
    public async Task VoucherDocumentsAreTheFilesTheDmsHoldsForThatVoucher()
    {
        var n = Backend.Unique();
        // The test plays the DMS's part itself by creating run/services/Vouchers/<n> with one file
        // in it.
        var folder = Path.Combine(Backend.Root, "run", "services", "Vouchers", n.ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "bill.pdf"), new byte[] { 1, 2, 3 });

        var listed = Backend.Json((await Backend.Post($"api/DocumentUploads/PostVoucherDocument/{n}")).Body).AsArray();
        // A number with no folder must list as an empty array.
        var none = Backend.Json((await Backend.Post($"api/DocumentUploads/PostVoucherDocument/{Backend.Unique()}")).Body).AsArray();

        var document = Assert.Single(listed);
        Assert.Equal("bill.pdf", (string)document["FileName"]);
        Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), (string)document["Filedata"]);
        Assert.Empty(none);
    }
}
