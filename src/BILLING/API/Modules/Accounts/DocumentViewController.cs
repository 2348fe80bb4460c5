/*
 * Writes document bytes sent by the client to a PDF file in the configured download folder. It
 * returns the relative path under which that file can be fetched.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;

namespace BILLING.API.Modules.Accounts
{
    /// <summary>
    /// Request body for the view action; only Filedata is read, and it is written out unchanged
    /// whatever DocumentType says.
    /// </summary>
    public class DocumentViewModel
    {
        public byte[] Filedata { get; set; }
        public string DocumentType { get; set; }
        public string DocumentSize { get; set; }
        public DateTime? UploadedOn { get; set; }
    }
    public class DocumentViewController : ApiController
    {
       
            [Route("api/DocumentView/PostDownloadandViewDocument")]
            public IHttpActionResult PostDownloadandViewDocument(DocumentViewModel doc)
            {
                string scrutinypath = "";
                string accessPath = "DownloadDocs\\" + "PDF";
                string dPath = ConfigurationManager.AppSettings["documentDownloadPath"].ToString();
                Random generator = new Random();
                // Next excludes its upper bound, so r is a six-digit number from 100000 to 999999.
                // With r = 123456, the file goes to the documentDownloadPath value followed by
                // PDF123456.pdf, and the method returns DownloadDocs\PDF123456.pdf.
                int r = generator.Next(100000, 1000000);
                String dlPath = accessPath + r.ToString() + ".pdf";
                scrutinypath = dPath + "PDF" + r.ToString() + ".pdf";

                // WriteAllBytes creates the file, or overwrites an existing file of the same name.
                File.WriteAllBytes(scrutinypath, doc.Filedata);
                return Ok(dlPath);
            }
    }
}
