/*
 * Web API actions that read and write one Entity Framework context, which is created per
 * controller instance and disposed with it. The actions cover user lookup and update, listing
 * stored images and documents, recording uploaded files, and deleting rows. For each file posted
 * to an upload action, Blob.BlobDocuments.GetDocumentorfileUri supplies the link, and the action
 * saves it as a row tagged with a number or id read from the request form. The delete actions look
 * rows up by that number, comparing it as text against the stored string column. The receipt and
 * payment voucher deletes also clear matching ledger rows in tbl_AllReceiptsAndPayments. Nested
 * classes shape the document rows that the list actions return.
 */
using Application.Api.App.modules.Blob;
using Application.Bal.ViewModels;
using Application.Dal.DataModel;
using Microsoft.WindowsAzure.Storage.File;
using Newtonsoft.Json;
using Stripe;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.Hosting;
using System.Web.UI;
using Microsoft.WindowsAzure.Storage.Blob;


namespace Application.Api.App.modules
{
    public class CustomController : ApiController
    {
        /// <summary>
        /// Shared by every action on this controller instance, so entities loaded in one call stay
        /// tracked by the same context until Dispose releases it.
        /// </summary>
        private readonly CPSEntities _db;

        public CustomController()
        {
            _db = new CPSEntities();
        }

        /// <summary>
        /// Returns null rather than a not-found result when no user has this id, which the
        /// framework serialises as an empty response body. The role name comes from a second query
        /// through GetRoleName.
        /// </summary>
        public UserViewModel GetUserDetails([FromUri(Name = "id")] int id)
        {
            var r = _db.A_U_Management.FirstOrDefault(c => c.UserID == id);
            if (r != null)
            {
                // Only these fields are filled in; every other property of the view model keeps
                // its default value.
                var q = new UserViewModel
                {
                    UserID = r.UserID,
                    FirstName = r.FirstName,
                    Email = r.Email,
                    PhoneNumber = r.PhoneNumber,
                    UserName = r.UserName,
                    UserRole = r.UserRole,
                    RoleName = GetRoleName(r.UserRole),
                };
                return q;
            }
            return null;
        }
        /// <summary>
        /// Takes the first RoleName whose RoleID equals the given role and returns null when no row
        /// matches.
        /// </summary>
        private string GetRoleName(int? userRole)
        {
            var r = _db.RoleMasters.Where(c => c.RoleID == userRole).Select(c => c.RoleName).FirstOrDefault();

            return r;
        }
        /// <summary>
        /// Looks the user up by UserID and copies the incoming values onto the tracked entity. When
        /// no row matches, nothing is changed and SaveChanges has nothing to write. The action
        /// returns null on every path, so callers receive no updated copy.
        /// </summary>
        public UserViewModel PostUpdateUser(UserViewModel user)
        {
            var r = _db.A_U_Management.FirstOrDefault(c => c.UserID == user.UserID);
            if (r != null)
            {
                r.UserID = user.UserID;
                r.FirstName = user.FirstName;
                r.LastName = user.LastName;
                r.UserName = user.UserName;
                r.DateofBirth = user.DateofBirth;
                r.Email = user.Email;
                r.PhoneNumber = user.PhoneNumber;
                r.UserRole = user.UserRole;
                // Marking the whole entry Modified makes SaveChanges write every mapped column,
                // not just the properties whose values changed.
                _db.Entry(r).State = EntityState.Modified;
            }
            _db.SaveChanges();
            return null;
        }
        #region Image upload and fetch
        /// <summary>
        /// To get the image bytes as a Base64 string
        /// </summary>
        private string Getimagefrombyte(byte[] imagearray)
        {
            // Base64 output is four characters for each started group of three bytes, so a 5-byte
            // array becomes 8 characters with one padding sign.
            return Convert.ToBase64String(imagearray);
        }

        /// <summary>
        /// Method get the images from database
        /// </summary>
        public IHttpActionResult GetImages()
        {
            // Returns the entity objects of the whole table as they are, with no paging or
            // projection.
            var r = _db.DocumentUploads.ToList();
            return Ok(r);
        }
        public IHttpActionResult GetgalleryImages()
        {
            var r = _db.tbl_UploadGalleryImages.ToList();
            return Ok(r);
        }



        [HttpPost]
        [Route("api/Custom/DeleteImage/{documentID}")]
        public async Task<IHttpActionResult> DeleteImage(int documentID)
        {
            DocumentUpload Image = await _db.DocumentUploads.FindAsync(documentID);
            if (Image == null)
            {
                return NotFound();
            }

            _db.DocumentUploads.Remove(Image);
            await _db.SaveChangesAsync();

            return Ok(Image);
        }

        /// <summary>
        /// Each file in the multipart request becomes one gallery row holding its link, original
        /// file name and local creation time. When no files are posted, the loop never runs and the
        /// action still returns Ok.
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> UploadGallery()
        {
            var httpRequest = HttpContext.Current.Request;

            string doclink = "";
            string sPath = "";
            sPath = HostingEnvironment.MapPath("~/locker/");
            var hfc = HttpContext.Current.Request.Files;
            for (int iCnt = 0; iCnt <= hfc.Count - 1; iCnt++)
            {
                var hpf = hfc[iCnt];
                // The link is obtained before the stream is read below. Disposing the BinaryReader
                // also closes the file's InputStream, so this call must come first.
                doclink = Blob.BlobDocuments.GetDocumentorfileUri(hpf);
                byte[] fileData;
                using (var binaryReader = new BinaryReader(hpf.InputStream))
                {
                    fileData = binaryReader.ReadBytes(hpf.ContentLength);
                }
                tbl_UploadGalleryImages doc = new tbl_UploadGalleryImages()
                {
                    bloblink = doclink,
                    imagename = hpf.FileName,
                    createdOn = DateTime.Now,

                };
                _db.tbl_UploadGalleryImages.Add(doc);
                try
                {
                    // Saving inside the loop commits each file on its own. If a later file fails,
                    // the rows for earlier files remain, and the bare throw passes the original
                    // exception on.
                    _db.SaveChanges();
                }
                catch (Exception e)
                {
                    var msg = e.Message;
                    throw;
                }
            }

            return Ok();
        }

        /// <summary>
        /// To save the employee image in blob storage and its link in the database
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> Uploadempimage()
        {
            try
            {
                var httpRequest = HttpContext.Current.Request;
                var document = httpRequest["document"];
                var empid = httpRequest["id"];
                string doclink = "";
                string sPath = "";
                sPath = HostingEnvironment.MapPath("~/locker/");
                var hfc = HttpContext.Current.Request.Files;
                for (int iCnt = 0; iCnt <= hfc.Count - 1; iCnt++)
                {
                    var hpf = hfc[iCnt];
                    doclink = Blob.BlobDocuments.GetDocumentorfileUri(hpf);
                    byte[] fileData;
                    using (var binaryReader = new BinaryReader(hpf.InputStream))
                    {
                        fileData = binaryReader.ReadBytes(hpf.ContentLength);
                    }

                    tbl_Emp_reg_img doc = new tbl_Emp_reg_img()
                    {
                        bloblink = doclink,
                        empId = empid

                    };
                    _db.tbl_Emp_reg_img.Add(doc);
                    _db.SaveChanges();
                }
                return Ok();
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        [HttpPost]
        public async Task<IHttpActionResult> Uploadvolimage()
        {
            try
            {
                var httpRequest = HttpContext.Current.Request;
                var document = httpRequest["document"];
                var empid = httpRequest["id"];
                string doclink = "";
                string sPath = "";
                sPath = HostingEnvironment.MapPath("~/locker/");
                var hfc = HttpContext.Current.Request.Files;
                for (int iCnt = 0; iCnt <= hfc.Count - 1; iCnt++)
                {
                    var hpf = hfc[iCnt];
                    doclink = Blob.BlobDocuments.GetDocumentorfileUri(hpf);
                    byte[] fileData;
                    using (var binaryReader = new BinaryReader(hpf.InputStream))
                    {
                        fileData = binaryReader.ReadBytes(hpf.ContentLength);
                    }

                    tbl_vol_reg_img doc = new tbl_vol_reg_img()
                    {
                        bloblink = doclink,
                        empId = empid

                    };
                    _db.tbl_vol_reg_img.Add(doc);
                    _db.SaveChanges();
                }
                return Ok();
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        [HttpPost]
        public async Task<IHttpActionResult> Uploadpaymentdoc()
        {
            var httpRequest = HttpContext.Current.Request;
            var paymentnumber = httpRequest["PaymentNumber"];
            string doclink = "";
            string sPath = "";
            sPath = HostingEnvironment.MapPath("~/locker/");
            var hfc = HttpContext.Current.Request.Files;
            for (int iCnt = 0; iCnt <= hfc.Count - 1; iCnt++)
            {
                var hpf = hfc[iCnt];
                doclink = Blob.BlobDocuments.GetDocumentorfileUri(hpf);
                byte[] fileData;
                using (var binaryReader = new BinaryReader(hpf.InputStream))
                {
                    fileData = binaryReader.ReadBytes(hpf.ContentLength);
                }

                try
                {
                    paymentfolderdetail doc = new paymentfolderdetail()
                    {
                        FileBlobLink = doclink,
                        FileName = hpf.FileName,
                        Paymentnumber = paymentnumber,
                        CreatedOn = DateTime.Now,
                        Id = 0

                    };
                    _db.paymentfolderdetails.Add(doc);
                }
                catch (Exception e)
                {
                    throw e;
                }

                // One SaveChanges per file, so a failure partway through keeps the rows already
                // saved.
                _db.SaveChanges();
            }

            return Ok();

        }

        [HttpGet]
        public List<Document> GetpaymentDocuments()
        {
            List<Document> docs = new List<Document>();
            var r = _db.paymentfolderdetails.ToList();
            foreach (var item in r)
            {
                Document g = new Document
                {
                    Id = item.Id,
                    Paymentnumber = item.Paymentnumber,
                    FileName = item.FileName,
                    FileBlobLink = item.FileBlobLink,
                };
                docs.Add(g);
            }
            return docs;
        }

        [HttpGet]
        public List<Document> GetPerticularpaymentDocuments([FromUri(Name = "id")] int paymentnumber)
        {
            List<Document> docs = new List<Document>();
            foreach (var r in _db.paymentfolderdetails.Where(c => c.Paymentnumber == paymentnumber.ToString()).ToList())
            {
                Document g = new Document
                {
                    Id = r.Id,
                    Paymentnumber = r.Paymentnumber,
                    FileName = r.FileName,
                    FileBlobLink = r.FileBlobLink,
                };
                docs.Add(g);
            }

            return docs;
        }

        /// <summary>
        /// Plain carrier for payment file rows returned by the payment document lookups; it omits
        /// CreatedOn.
        /// </summary>
        public class Document
        {
            public int Id { get; set; }
            public string Paymentnumber { get; set; }
            public string FileName { get; set; }
            public string FileBlobLink { get; set; }
        }




        [HttpGet]
        public List<Documentr> GetPerticularrecieptDocuments([FromUri(Name = "id")] int recieptnumber)
        {
            List<Documentr> docs = new List<Documentr>();
            foreach (var r in _db.recieptfolderdetails.Where(c => c.Recieptnumber == recieptnumber.ToString()).ToList())
            {
                Documentr g = new Documentr
                {
                    Id = r.Id,
                    Recieptnumber = r.Recieptnumber,
                    FileName = r.FileName,
                    FileBlobLink = r.FileBlobLink,
                };
                docs.Add(g);
            }

            return docs;
        }
        [HttpGet]
        public async Task<IHttpActionResult> Deleterecdoc(int id)
        {


            recieptfolderdetail doc = _db.recieptfolderdetails.Where(c => c.Recieptnumber == id.ToString()).FirstOrDefault();

            if (doc == null)
            {
                return NotFound();
            }


            _db.recieptfolderdetails.Remove(doc);

            await _db.SaveChangesAsync();

            return Ok(doc);
        }

        [HttpPost]
        public async Task<IHttpActionResult> Uploadrecieptdoc()
        {
            var httpRequest = HttpContext.Current.Request;
            var recieptnumber = httpRequest["ReceiptNumber"];
            string doclink = "";
            string sPath = "";
            sPath = HostingEnvironment.MapPath("~/locker/");
            var hfc = HttpContext.Current.Request.Files;
            for (int iCnt = 0; iCnt <= hfc.Count - 1; iCnt++)
            {
                var hpf = hfc[iCnt];
                doclink = Blob.BlobDocuments.GetDocumentorfileUri(hpf);
                byte[] fileData;
                using (var binaryReader = new BinaryReader(hpf.InputStream))
                {
                    fileData = binaryReader.ReadBytes(hpf.ContentLength);
                }

                try
                {
                    recieptfolderdetail doc = new recieptfolderdetail()
                    {
                        FileBlobLink = doclink,
                        FileName = hpf.FileName,
                        Recieptnumber = recieptnumber,
                        CreatedOn = DateTime.Now,
                        Id = 0

                    };
                    _db.recieptfolderdetails.Add(doc);
                }
                catch (Exception e)
                {
                    throw e;
                }

                await _db.SaveChangesAsync();
            }

            return Ok();

        }
        #endregion

        [HttpGet]
        public async Task<IHttpActionResult> DeleteStudentRegistration([FromUri(Name = "id")] string id)
        {
            StudentRegistration studentRegistration = _db.StudentRegistrations.Where(c => c.Sid == id).FirstOrDefault();
            StudentPhoto sphoto = _db.StudentPhotoes.Where(c => c.Sid == id).FirstOrDefault();
            StudentHistory shistory = _db.StudentHistories.Where(c => c.SID == id).FirstOrDefault();
            if (studentRegistration != null)
            {
                _db.StudentRegistrations.Remove(studentRegistration);
            }
            if (sphoto != null)
            {
                _db.StudentPhotoes.Remove(sphoto);
            }
            if (shistory != null)
            {
                _db.StudentHistories.Remove(shistory);
            }
           

            await _db.SaveChangesAsync();

            return Ok("suc");
        }




        [HttpGet]
        public async Task<IHttpActionResult> deleteRecRow(int id)
        {
            ReceiptCreditDetail reccred = _db.ReceiptCreditDetails.Where(c => c.ReceiptNumber == id).FirstOrDefault();
            ReceiptDebitDetail recdeb = _db.ReceiptDebitDetails.Where(c => c.ReceiptNumber == id).FirstOrDefault();

            var reclist = _db.tbl_AllReceiptsAndPayments.Where(c => c.TransactionNumber == id && c.VoucherType == "Receipt").ToList();

            // This check runs before any removal, so when neither detail row exists, the ledger
            // rows for that number are left untouched and 404 is returned.
            if (reccred == null && recdeb == null)
            {
                return NotFound();
            }

            for(int i=0;i<reclist.Count;i++)
            {
                // Each ledger row is committed separately. If a later save throws, the rows
                // removed before it stay deleted while the detail rows remain.
                _db.tbl_AllReceiptsAndPayments.Remove(reclist[i]);
                await _db.SaveChangesAsync();
            }
                
            if (reccred != null)
            {
                _db.ReceiptCreditDetails.Remove(reccred);
            }
            if (recdeb != null)
            {
                _db.ReceiptDebitDetails.Remove(recdeb);
            }

            // This final save commits the credit and debit removals, which happen only after every
            // ledger row has already been saved as deleted.
            await _db.SaveChangesAsync();

            return Ok();
        }




        [HttpGet]
        public async Task<IHttpActionResult> deletePayRow(int id)
        {
            PaymentCreditDetail paycred = _db.PaymentCreditDetails.Where(c => c.PaymentNumber == id).FirstOrDefault();
            PaymentDebitDetail paydeb = _db.PaymentDebitDetails.Where(c => c.PaymentNumber == id).FirstOrDefault();

            var paylist = _db.tbl_AllReceiptsAndPayments.Where(c => c.TransactionNumber == id && c.VoucherType == "Payment").ToList();

            if (paycred == null && paydeb == null)
            {
                return NotFound();
            }

            for(int i=0; i<paylist.Count; i++)
            {
                _db.tbl_AllReceiptsAndPayments.Remove(paylist[i]);
                await _db.SaveChangesAsync();
            }


            if (paycred != null)
            {
                _db.PaymentCreditDetails.Remove(paycred);
            }
            if (paydeb != null)
            {
                _db.PaymentDebitDetails.Remove(paydeb);
            }

            await _db.SaveChangesAsync();

            return Ok();
        }

        [HttpGet]
        public async Task<IHttpActionResult> Deletepaydoc(int id)
        {


            paymentfolderdetail doc = _db.paymentfolderdetails.Where(c => c.Paymentnumber == id.ToString()).FirstOrDefault();

            if (doc == null)
            {
                return NotFound();
            }


            _db.paymentfolderdetails.Remove(doc);

            await _db.SaveChangesAsync();

            return Ok(doc);
        }


        [HttpPost]
        public async Task<IHttpActionResult> Uploadcontradoc()
        {
            var httpRequest = HttpContext.Current.Request;
            var contranumber = httpRequest["ContraEntryNumber"];
            string doclink = "";
            string sPath = "";
            sPath = HostingEnvironment.MapPath("~/locker/");
            var hfc = HttpContext.Current.Request.Files;
            for (int iCnt = 0; iCnt <= hfc.Count - 1; iCnt++)
            {
                var hpf = hfc[iCnt];
                doclink = Blob.BlobDocuments.GetDocumentorfileUri(hpf);
                byte[] fileData;
                using (var binaryReader = new BinaryReader(hpf.InputStream))
                {
                    fileData = binaryReader.ReadBytes(hpf.ContentLength);
                }

                try
                {
                    contrafolderdetail doc = new contrafolderdetail()
                    {
                        FileBlobLink = doclink,
                        FileName = hpf.FileName,
                        Contranumber = contranumber,
                        CreatedOn = DateTime.Now,
                        Id = 0

                    };
                    _db.contrafolderdetails.Add(doc);
                }
                catch (Exception e)
                {
                    throw e;
                }

                _db.SaveChanges();
            }

            return Ok();

        }



        [HttpGet]
        public List<Documentcontra> GetPerticularcontraDocuments()
        {
            List<Documentcontra> docs = new List<Documentcontra>();
            var r = _db.contrafolderdetails.ToList();
            foreach (var item in r)
            {
                Documentcontra g = new Documentcontra
                {
                    Id = item.Id,
                    Contranumber = item.Contranumber,
                    FileName = item.FileName,
                    FileBlobLink = item.FileBlobLink,
                };
                docs.Add(g);
            }


            return docs;
        }
        /// <summary>
        /// Shape of contra file rows in responses, matching Document but with Contranumber.
        /// </summary>
        public class Documentcontra
        {
            public int Id { get; set; }
            public string Contranumber { get; set; }
            public string FileName { get; set; }
            public string FileBlobLink { get; set; }
        }
        
        
        /// <summary>
        /// Shape of receipt file rows returned by GetPerticularrecieptDocuments.
        /// </summary>
        public class Documentr
        {
            public int Id { get; set; }
            public string Recieptnumber { get; set; }
            public string FileName { get; set; }
            public string FileBlobLink { get; set; }
        }




        [HttpGet]
        public async Task<IHttpActionResult> Deletecontradoc(int id)
        {


            contrafolderdetail doc = _db.contrafolderdetails.Where(c => c.Contranumber == id.ToString()).FirstOrDefault();

            if (doc == null)
            {
                return NotFound();
            }

            _db.contrafolderdetails.Remove(doc);

            await _db.SaveChangesAsync();

            return Ok(doc);
        }

        [HttpGet]
        public async Task<IHttpActionResult> deletecontraRow(int id)
        {
            ContraEntryCreditDetail contracred = _db.ContraEntryCreditDetails.Where(c => c.ContraEntryNumber == id).FirstOrDefault();
            ContraEntryDebitDetail contradeb = _db.ContraEntryDebitDetails.Where(c => c.ContraEntryNumber == id).FirstOrDefault();
            List<contrafolderdetail> contrafolder = _db.contrafolderdetails.Where(c => c.Contranumber == id.ToString()).ToList();
            // When neither detail row exists, the file rows for the number are kept and 404 is
            // returned.
            if (contracred == null && contradeb == null)
            {
                return NotFound();
            }
            if (contracred != null)
            {
                _db.ContraEntryCreditDetails.Remove(contracred);
            }
            if (contradeb != null)
            {
                _db.ContraEntryDebitDetails.Remove(contradeb);
            }
            _db.contrafolderdetails.RemoveRange(contrafolder);

            await _db.SaveChangesAsync();

            return Ok();
        }

        /// <summary>
        /// The framework calls this with disposing true when the controller is released. That
        /// disposes the shared context, so no action may use _db after this point.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _db.Dispose();
            }
            base.Dispose(disposing);
        }



    }
}
