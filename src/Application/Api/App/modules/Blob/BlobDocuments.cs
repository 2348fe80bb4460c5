/*
 * Uploads a posted file to Azure Blob Storage and returns the blob's URI; the account and
 * container are read from configuration on every call.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Application.Api.App.modules.Blob
{
    public class BlobDocuments
    {
        /// <summary>
        /// Puts the posted file into the blob container that Web.config names and returns the blob's URI.
        /// </summary>
        public static string GetDocumentorfileUri(HttpPostedFile file)
        {
            var account = CloudStorageAccount.Parse(ConfigurationManager.ConnectionStrings["BlobStorage"].ConnectionString);
            var container = account.CreateCloudBlobClient().GetContainerReference(ConfigurationManager.AppSettings["BlobContainer"]);
            container.CreateIfNotExists(BlobContainerPublicAccessType.Blob);
            // A 32-hex-digit GUID and an underscore prefix the file name, so two uploads of a.pdf
            // never share a blob; GetFileName drops any client path.
            var blob = container.GetBlockBlobReference(Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(file.FileName));
            blob.Properties.ContentType = file.ContentType;
            blob.UploadFromStream(file.InputStream);
            return blob.Uri.ToString();
        }
    }
}
