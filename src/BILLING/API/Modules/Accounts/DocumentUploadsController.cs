/*
 * Fetches the documents attached to a receipt from an external service. The id from the URI is
 * posted as JSON to the URL in the DmsApiUrl setting. The JSON reply is deserialized into
 * ReceiptDocument objects and returned to the caller as they came.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Newtonsoft.Json;

namespace BILLING.API.Modules.Accounts
{
    /// <summary>
    /// Shape of each item in the service's JSON reply. Json.NET matches properties by name, and it
    /// reads Filedata from a base64 string into bytes.
    /// </summary>
    public class ReceiptDocument
    {
        public int Id { get; set; }
        public string ReceiptNumber { get; set; }
        public int? FileId { get; set; }
        public string FileName { get; set; }
        public int? FolderId { get; set; }
        public string FolderName { get; set; }
        public byte[] Filedata { get; set; }
        public string DocumentName { get; set; } 
        public string DocumentType { get; set; }
        public string DocumentSize { get; set; }
        public DateTime? UploadedOn { get; set; }
    }
        
    public class DocumentUploadsController : ApiController
    {
        // POST: PostVoucherDocument
        public IHttpActionResult PostVoucherDocument([FromUri(Name = "id")]string id)
        {

            string url = System.Configuration.ConfigurationManager.AppSettings["DmsApiUrl"];
            // Only the id string forms the request body, so it is sent as a bare JSON string
            // rather than an object.
            object data = id;
            List<ReceiptDocument> list1 = new List<ReceiptDocument>();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Clear();
                // Asks the service for JSON, which the deserialization below depends on.
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response;
                string res = "";
                try
                {
                     // .Result blocks the request thread until the service answers. It blocks
                     // again until the response body has been read as text.
                     response = client.PostAsJsonAsync(url, data).Result;
                     res = response.Content.ReadAsStringAsync().Result;

                }
                catch (Exception e) { }

                // The reply must be a JSON array of objects shaped like ReceiptDocument for this
                // to produce a list.
                list1 = JsonConvert.DeserializeObject<List<ReceiptDocument>>(res);
            }

            return Ok(list1);
        }
    }
}
