/*
 * Handles a school's donation receipts, offline fee receipts, attendance entry and the related
 * lookups, all through one shared Entity Framework context. A fee payment enters through
 * PostSaveOfflineFeeReceipt, which works out the remaining due, stores the receipt and an SMS log
 * row, and hands the payment to PostAddReceipt. PostAddReceipt picks a pair of ledger account
 * codes by fee category name and passes them to PostReceiptCF. PostReceiptCF writes a matching
 * credit and debit receipt row and recomputes balances on MinorGroupMasters. Each step calls
 * SaveChanges on its own, so the writes are committed one after another rather than as a single
 * unit.
 */
using Application.Dal.DataModel;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Data.SqlClient;
using Stripe;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;

namespace Application.Api.Controllers
{
    public class DonationController : ApiController
    {
        /// <summary>
        /// Every action and private helper reads and writes through this one context, so when
        /// PostSaveOfflineFeeReceipt calls PostAddReceipt and PostReceiptCF directly, all three
        /// share the same change tracker.
        /// </summary>
        RENDARENEntities db = new RENDARENEntities();

        /// <summary>
        /// Suggests the next donation receipt number as the highest stored ReceiptUniqueNo plus
        /// one, for example 41 gives 42; nothing is stored, so the number is not reserved until a
        /// donation that uses it is posted.
        /// </summary>
        [HttpGet]
        public async Task<IHttpActionResult> GetUniqueReceiptNum()
        {
            var data = await Task.Run(() =>
            {
                return db.Donations.Max(c => c.ReceiptUniqueNo);
            });
            // Max yields null when there are no donations to compare, and numbering then starts at
            // 1.
            if (data == null)
            {
                var uniquerecptnum = 1;

                return Ok(uniquerecptnum);
            }
            else
            {
                var uniquerecptnum = data + 1;

                return Ok(uniquerecptnum);
            }
        }

        /// <summary>
        /// Stores a donation with the receipt number supplied by the caller, usually the one
        /// GetUniqueReceiptNum suggested, and replies "success" once the row is committed.
        /// </summary>
        [HttpPost]
        [Route("api/Donation/PostDonerReceipt/")]
        public async Task<IHttpActionResult> PostDonerReceipt(DonationViewModel dondata)
        {
            try
            {
                // The receipt date comes from the server clock, not from the request.
                DateTime date = System.DateTime.Now;

                Donation dt = new Donation
                {
                    ReceiptUniqueNo = dondata.ReceiptUniqueNo,
                    DonorsName = dondata.DonorsName,
                    PaymentType = dondata.PaymentType,
                    ReceiptAmount = dondata.ReceiptAmount,
                    ReceiptAmountInWords = dondata.ReceiptAmountInWords,
                    ReceiptDate = date,
                };
                db.Donations.Add(dt);
                db.SaveChanges();
                return Ok("success");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Looks up a donation by receipt number; Ok carries null when no donation has that number.
        /// </summary>
        [HttpGet]
        [Route("api/Donation/GetReceiptDetails/{data}")]
        public async Task<IHttpActionResult> GetReceiptDetails(string data)
        {
            // Convert.ToInt32 throws a FormatException for a non-numeric route value, so such a
            // request fails instead of returning an empty result.
            var id = Convert.ToInt32(data);
            var receiptdetails = db.Donations.Where(c => c.ReceiptUniqueNo == id).FirstOrDefault();
            return Ok(receiptdetails);
        }

        /// <summary>
        /// Despite the donation wording in its route, this reads the offline fee receipt table by
        /// its Id and returns null when none matches.
        /// </summary>
        [HttpGet]
        [Route("api/Donation/GetdonationReceiptDetails/{data}")]
        public async Task<IHttpActionResult> GetdonationReceiptDetails(string data)
        {
            var id = Convert.ToInt32(data);
            var receiptdetails = db.OfflineFeeDetailsTables.Where(c => c.Id == id).FirstOrDefault();
            return Ok(receiptdetails);
        }

        /// <summary>
        /// Returns every offline fee receipt, first filling in each row's Standard and Mobile from
        /// the student tables, which costs two extra queries per row.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetFetAllPaidFeeList()
        {
            var FetAllPaidFeeList = db.OfflineFeeDetailsTables.ToList();
            for (int i = 0; i < FetAllPaidFeeList.Count; i++)
            {
                var studId = FetAllPaidFeeList[i].SID;
                // Only the student's Active history row supplies the standard; a student without
                // one gets a null Standard.
                var std = db.StudentHistories.Where(c => c.SID == studId && c.Status == "Active").Select(c => c.Standard).FirstOrDefault();
                // These assignments only change the loaded entities for the response; this method
                // never calls SaveChanges.
                FetAllPaidFeeList[i].Standard = std;
                var mobilenumber = db.StudentRegistrations.Where(c => c.Sid == studId).Select(c => c.MobileNumber).FirstOrDefault();
                FetAllPaidFeeList[i].Mobile = mobilenumber;
            }

            return Ok(FetAllPaidFeeList);
        }



        /// <summary>
        /// Records an offline fee payment, computes the amount still due for that fee and standard,
        /// logs and sends an SMS, and posts the ledger entries through PostAddReceipt. The saved
        /// receipt is returned even if the SMS request fails.
        /// </summary>
        [HttpPost]
        [Route("api/Donation/PostSaveOfflineFeeReceipt/")]
        public async Task<IHttpActionResult> PostSaveOfflineFeeReceipt(OfflineFeeDetailsTableDataModel data)
        {
            // The incoming FeeType carries a category id as text, but the stored receipt keeps the
            // category name looked up from it.
            var catid = Convert.ToInt32(data.FeeType);
            var feetype = db.FeeCategoryMasters.Where(c => c.CategoryId == catid).Select(c => c.CategoryName).FirstOrDefault();
            // The fee amount is matched on both the category and the student's standard.
            var amount = db.FeeMasters.Where(c => c.CategoryId == catid && c.Standed == data.Standard).Select(c => c.Amount).FirstOrDefault();
            // Earlier instalments of this fee for the same standard are paid too.
            var due = Convert.ToDecimal(data.AmountPaid) + db.OfflineFeeDetailsTables.Where(c => c.SID == data.SID && c.FeeType == feetype && c.Standard == data.Standard).Select(c => c.AmountPaid).ToList().Sum(c => Convert.ToDecimal(c));
            // For example, a fee of 10000 with earlier receipts of 3000 and 2000 and a payment of
            // 1500 gives due 6500 and a due amount of 3500. Earlier receipts are matched by
            // category name, because that is what the FeeType column holds.
            var dueAmt = amount - due;
            // The Id is copied from the request instead of being left for the database to assign.
            OfflineFeeDetailsTable dt = new OfflineFeeDetailsTable
            {
                Id = data.Id,
                AmountPaid = data.AmountPaid,
                DueAmount = dueAmt.ToString(),
                StudentName = data.StudentName,
                SID = data.SID,
                FeeType = feetype,
                Standard = data.Standard,
                Mobile = data.Mobile,
                date = DateTime.Now,

            };
            db.OfflineFeeDetailsTables.Add(dt);
            // The receipt is committed before the SMS text is built, so the message uses whatever
            // Id the row holds after the save.
            db.SaveChanges();
            string messages = "Dear Parent, this is to confirm that payment of " + dt.AmountPaid + " with the due amount " + dt.DueAmount + " was received against Admission No: " + dt.SID + " with Receipt No: " + dt.Id.ToString() + " towards Fee. Dortario Public School";

            //SMS
            TblPaymentSM paySms = new TblPaymentSM();
            // Every call adds a new SMS log row that records the message text, the number and the
            // student.
            paySms.Id = 0;
            paySms.MobileNumber = dt.Mobile;
            paySms.Message = messages;
            paySms.SendingDate = DateTime.Now;
            paySms.SID = dt.SID;
            db.TblPaymentSMS.Add(paySms);
            db.SaveChanges();

            var feedetails = new Paymentdetails
            {
                Id = dt.Id,
                AmountPaid = dt.AmountPaid,
                DueAmount = dt.DueAmount,
                SID = dt.SID,
                FeeType = dt.FeeType,
                Standard = dt.Standard,
                Mobile = dt.Mobile,
                date = dt.date,
                Feepaymentfor = dt.FeeType
            };
            // Ledger posting runs after the receipt is saved, and its result is ignored; only the
            // three category names that PostAddReceipt recognises produce ledger rows.
            PostAddReceipt(feedetails);

            string authKey = "YOUR_SMS_AUTH_KEY";
            string mobileNumber = dt.Mobile;
            string senderId = "YOUR_SENDER_ID";
            // Only the message is URL-encoded before it goes into the form body; the number and
            // other values are inserted as they are.
            string message = HttpUtility.UrlEncode(messages);

            //Prepare you post parameters
            StringBuilder sbPostData = new StringBuilder();
            sbPostData.AppendFormat("authkey={0}", authKey);
            sbPostData.AppendFormat("&mobiles={0}", mobileNumber);
            sbPostData.AppendFormat("&message={0}", message);
            sbPostData.AppendFormat("&sender={0}", senderId);
            sbPostData.AppendFormat("&route={0}", "4");
            sbPostData.AppendFormat("&country={0}", "91");
            sbPostData.AppendFormat("&DLT_TE_ID={0}", "YOUR_DLT_TEMPLATE_ID");

            // The gateway address comes from the SmsUrl app setting; any SystemException raised
            // while sending is caught and ignored, so the receipt and ledger rows already written
            // stay in place.
            try
            {
                string sendSMSUri = System.Configuration.ConfigurationManager.AppSettings["SmsUrl"];
                //Create HTTPWebrequest
                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(sendSMSUri);
                //Prepare and Add URL Encoded data
                UTF8Encoding encoding = new UTF8Encoding();
                // ContentLength must equal the UTF-8 byte count of the body, not its character
                // count, which is why the body is encoded before the length is set.
                byte[] data1 = encoding.GetBytes(sbPostData.ToString());
                //Specify post method
                httpWReq.Method = "POST";
                httpWReq.ContentType = "application/x-www-form-urlencoded";
                httpWReq.ContentLength = data1.Length;
                using (Stream stream = httpWReq.GetRequestStream())
                {
                    stream.Write(data1, 0, data1.Length);
                }
                //Get the response
                using (HttpWebResponse response = (HttpWebResponse)httpWReq.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    // The gateway's reply is read to the end and then discarded; the outcome of
                    // the send is not checked.
                    string responseString = reader.ReadToEnd();

                    //Close the response
                    reader.Close();
                    response.Close();
                }
            }
            catch (SystemException)
            {

            }
            // The reply is the saved entity, including the computed DueAmount.
            return Ok(dt);
        }

        /// <summary>
        /// Maps a fee category name to a credit and debit account code pair and forwards the
        /// payment to PostReceiptCF. Names are compared exactly, so any other category, or a
        /// difference in case or spacing, posts nothing.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostAddReceipt(Paymentdetails data)
        {
            string c = "";
            // All three recognised categories share the same DebitByAccountId and differ only in
            // CreditToAccountId.
            if (data.Feepaymentfor== "Tuition Fee")
            {
                data.CreditToAccountId = "2201-1-1";
                data.DebitByAccountId = "1132-2-1";
                PostReceiptCF(data);
            }
            if (data.Feepaymentfor == "Textbooks, Note Books & Uniform Charges")
            {
                data.CreditToAccountId = "2201-1-5";
                data.DebitByAccountId = "1132-2-1";
                PostReceiptCF(data);
            }
            if (data.Feepaymentfor == "Transportation Charges")
            {
                data.CreditToAccountId = "2201-1-3";
                data.DebitByAccountId = "1132-2-1";
                PostReceiptCF(data);
            }
            // The reply is always an empty string, whether or not any posting happened.
            return Ok(c);
        }

        /// <summary>
        /// Writes one receipt voucher as a credit row and a debit row under a shared new receipt
        /// number, then recomputes the stored balances of both accounts in MinorGroupMasters. The
        /// two accounts must exist there, because the rows are looked up and modified without a
        /// null check.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostReceiptCF(Paymentdetails data)
        {
            // Used below as a multiplier that turns a negative Additions value positive.
            int i = -1;
            try
            {
                var lastid = db.ReceiptCreditDetails.Max(c => c.ReceiptNumber);
                // The new receipt number is one above the highest in ReceiptCreditDetails; when
                // that maximum is null, Convert.ToInt32 gives 0 and numbering starts at 1.
                int receiptnum = Convert.ToInt32(lastid) + 1;
                var list = new CreditDebitList();
                var now = System.DateTime.Now;
                // The credit row takes the payment's DebitByAccountId and the debit row takes its
                // CreditToAccountId. For Tuition Fee, that puts the credit row on 1132-2-1 and the
                // debit row on 2201-1-1.
                var CreditList = new CreditList
                {
                    ReceiptDate = now.ToString("dd/MM/yyyy"),
                    ReceiptNumber = receiptnum,
                    VoucherType = "Receipt",
                    CreditToAccountId = data.DebitByAccountId,
                    AmountPaid = data.AmountPaid,
                    CreditAccountCurrentBalance = null,
                    RemittanceDate = now.ToString("dd/MM/yyyy")
                };
                var DebitList = new DebitList
                {
                    ReceiptDate = now.ToString("dd/MM/yyyy"),
                    ReceiptNumber = receiptnum,
                    VoucherType = "Receipt",
                    DebitByAccountId = data.CreditToAccountId,
                    AmountPaid = data.AmountPaid,
                    DebitAccountCurrentBalance = null,
                    RemittanceDate = now.ToString("dd/MM/yyyy"),
                };


                // The narration holds the student id, the fee category name and the student id
                // again, separated by commas.
                list.Narration = data.SID+","+ data.FeeType+","+ data.SID;
                list.ChequeNumber = null;
                list.DDNumber = null;



                // The code and name lookups return null when the account is not in
                // MinorGroupMasters. Convert.ToDecimal parses AmountPaid with the server culture
                // and throws on text that is not a number.
                var credit = new ReceiptCreditDetail
                {
                    ReceiptDate = CreditList.ReceiptDate,
                    ReceiptNumber = CreditList.ReceiptNumber,
                    CreditToAccountId = GetCreditToAccountCode(CreditList.CreditToAccountId),
                    CreditToAccountName = GetCreditToAccountName(CreditList.CreditToAccountId),
                    CreditAmount = Convert.ToDecimal(CreditList.AmountPaid),
                    CreditAccountCurrentBalance = CreditList.CreditAccountCurrentBalance,
                    ChequeNumber = list.ChequeNumber,
                    DDNumber = list.DDNumber,
                    RemittanceDate = CreditList.RemittanceDate,
                    Narration = list.Narration,
                    VoucherType = CreditList.VoucherType,
                    BranchId = 1
                };
                db.ReceiptCreditDetails.Add(credit); //Receipt Credit Details
                // The credit row is committed here, before the debit row, so a failure later in
                // this method leaves it stored.
                db.SaveChanges();

                var debit = new ReceiptDebitDetail
                {
                    ReceiptDate = DebitList.ReceiptDate,
                    ReceiptNumber = DebitList.ReceiptNumber,
                    DebitByAccountId = GetDebitByAccountCode(DebitList.DebitByAccountId), //Credit to dropdown
                    DebitByAccountName = GetDebitByAccountName(DebitList.DebitByAccountId), //Credit to dropdown
                    DebitAmount = Convert.ToDecimal(DebitList.AmountPaid),
                    DebitAccountCurrentBalance = DebitList.DebitAccountCurrentBalance,
                    ChequeNumber = list.ChequeNumber,
                    DDNumber = list.DDNumber,
                    RemittanceDate = DebitList.RemittanceDate,
                    Narration = list.Narration,
                    VoucherType = DebitList.VoucherType,
                    BranchId = 1
                };
                db.ReceiptDebitDetails.Add(debit); //Receipt Debit Details
                db.SaveChanges();

                // ACCOUNT
                //Credit For Journal or Receipt

                string craccountid = CreditList.CreditToAccountId;
                // The account is read by the same code that the credit row was written against.
                var CrCurrntBln = db.MinorGroupMasters.Where(c => c.MinorGroupCode == craccountid).FirstOrDefault();
                // CreditAccountCurrentBalance is set to null above, so the sum is null and ??
                // keeps the existing CurrentBalance. In this path, both branches leave the value
                // as it was.
                if (CrCurrntBln.CurrentBalance == 0)
                {
                    CrCurrntBln.CurrentBalance = credit.CreditAccountCurrentBalance + CrCurrntBln.OpeningBalance ?? CrCurrntBln.CurrentBalance;
                }
                else
                {
                    CrCurrntBln.CurrentBalance = credit.CreditAccountCurrentBalance ?? CrCurrntBln.CurrentBalance;
                }
                db.Entry(CrCurrntBln).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                //Paymemt and daily entry

                string creditaccode = GetCreditToAccountCode(CreditList.CreditToAccountId);
                // The credit row saved above is already counted in this sum, and an empty set sums
                // to null, which is then replaced by 0.
                var sumcreditfromdailry = db.ReceiptCreditDetails.Where(c => c.CreditToAccountId == creditaccode).Select(c => c.CreditAmount).Sum();
                if (sumcreditfromdailry == null) { sumcreditfromdailry = 0; }
                var sumdebitfromdailry = db.PaymentDebitDetails.Where(c => c.DebitByAccountId == creditaccode).Select(c => c.DebitAmount).Sum();
                if (sumdebitfromdailry == null) { sumdebitfromdailry = 0; }
                var sumopeningbalancecr = db.MinorGroupMasters.Where(c => c.MinorGroupCode == creditaccode).Select(c => c.OpeningBalance).FirstOrDefault();
                // Closing balance is opening plus receipt credits minus payment debits; for
                // example, 5000 + 12000 − 2000 = 15000 is stored as CreditBalance with
                // DebitBalance 0. A null OpeningBalance makes the result null, which fails the >=
                // 0 test and falls to the else branch.
                decimal? closingbalance = sumopeningbalancecr + sumcreditfromdailry - sumdebitfromdailry;

                //Cr
                if (closingbalance >= 0)
                {

                    var CrEntryCrModel = db.MinorGroupMasters.Where(c => c.MinorGroupCode == creditaccode).FirstOrDefault();
                    CrEntryCrModel.CreditBalance = closingbalance;
                    CrEntryCrModel.DebitBalance = 0;
                    db.Entry(CrEntryCrModel).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();

                }
                //Dr
                else
                {
                    // A negative closing balance is stored as a positive DebitBalance; for
                    // example, −800 becomes 800, and CreditBalance is zeroed.
                    var CrEntryDrModel = db.MinorGroupMasters.Where(c => c.MinorGroupCode == creditaccode).FirstOrDefault();
                    CrEntryDrModel.DebitBalance = (closingbalance) * -1;
                    CrEntryDrModel.CreditBalance = 0;
                    db.Entry(CrEntryDrModel).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();

                }

                //Debit For Journal or Payment

                string draccountid = DebitList.DebitByAccountId;
                // As on the credit side, the null DebitAccountCurrentBalance makes ?? keep the
                // current CurrentBalance in both branches.
                var DrCurrntBln = db.MinorGroupMasters.Where(c => c.MinorGroupCode == draccountid).FirstOrDefault();
                if (DrCurrntBln.CurrentBalance == 0)
                {
                    DrCurrntBln.CurrentBalance = debit.DebitAccountCurrentBalance + DrCurrntBln.OpeningBalance ?? DrCurrntBln.CurrentBalance;
                }
                else
                {
                    DrCurrntBln.CurrentBalance = debit.DebitAccountCurrentBalance ?? DrCurrntBln.CurrentBalance;
                }
                db.Entry(DrCurrntBln).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                //Payemt and daily entry

                string debititaccode = GetDebitByAccountCode(DebitList.DebitByAccountId);
                // For this account, closing balance is opening plus receipt debits minus payment
                // credits; for example, 1000 + 1500 − 300 = 2200 goes into CreditBalance with
                // DebitBalance 0.
                var sumdebitfromdailry1 = db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == debititaccode).Select(c => c.DebitAmount).Sum();
                if (sumdebitfromdailry1 == null) { sumdebitfromdailry1 = 0; }
                var sumCreditfromdailry2 = db.PaymentCreditDetails.Where(c => c.CreditToAccountId == debititaccode).Select(c => c.CreditAmount).Sum();
                if (sumCreditfromdailry2 == null) { sumCreditfromdailry2 = 0; }
                var sumopeningbalancecr2 = db.MinorGroupMasters.Where(c => c.MinorGroupCode == debititaccode).Select(c => c.OpeningBalance).FirstOrDefault();
                decimal? closingbalance2 = sumopeningbalancecr2 + sumdebitfromdailry1 - sumCreditfromdailry2;

                //Cr
                if (closingbalance2 >= 0)
                {
                    var CrEntryCrModel = db.MinorGroupMasters.Where(c => c.MinorGroupCode == debititaccode).FirstOrDefault();
                    CrEntryCrModel.CreditBalance = closingbalance2;
                    CrEntryCrModel.DebitBalance = 0;
                    db.Entry(CrEntryCrModel).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();

                }
                //Dr
                else
                {
                    // Mirrors the credit side: a negative closing balance is flipped to a positive
                    // DebitBalance and CreditBalance is set to 0.
                    var CrEntryDrModel = db.MinorGroupMasters.Where(c => c.MinorGroupCode == debititaccode).FirstOrDefault();
                    CrEntryDrModel.DebitBalance = (closingbalance2) * -1;
                    CrEntryDrModel.CreditBalance = 0;
                    db.Entry(CrEntryDrModel).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();
                }

                //for trailbalance total credit sum
                var totalcredit = db.ReceiptCreditDetails.Sum(c => c.CreditAmount);
                // Sum over an empty table yields null here, which is replaced by 0.
                if (totalcredit == null) { totalcredit = 0; }
                var totaldebit = db.PaymentDebitDetails.Sum(c => c.DebitAmount);
                if (totaldebit == null) { totaldebit = 0; }

                // Picks the accounts whose code begins with the five characters 2222A.
                var results2 = db.MinorGroupMasters.Where(c => c.MinorGroupCode.Substring(0, 5) == "2222A").ToList();
                List<AdditionsforProfitLoss> listaddition = new List<AdditionsforProfitLoss>();
                foreach (var eve in results2)
                {
                    var data1 = new AdditionsforProfitLoss();
                    data1.OpeningBalance = eve.OpeningBalance;
                    data1.DebitBalance = eve.DebitBalance;
                    // Additions is opening balance minus debit balance; for example, 1000 − 1500 =
                    // −500 becomes 500 after the multiply by i below.
                    data1.Additions = eve.OpeningBalance - eve.DebitBalance;

                    if (data1.Additions < 0)
                    {
                        data1.Additions *= i;
                    }
                    listaddition.Add(data1);
                }
                db.SaveChanges();

                // Replies "1" when every step above succeeds; any exception is rethrown to the
                // caller.
                return Ok("1");
               

            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Returns the account's MinorGroup name for an exact code match, or null.
        /// </summary>
        private string GetCreditToAccountName(string creditToAccountId)
        {
            var name = db.MinorGroupMasters.Where(c => c.MinorGroupCode == creditToAccountId).Select(c => c.MinorGroup).FirstOrDefault();
            return name;
        }

        /// <summary>
        /// Returns the code itself when an account with that code exists, and null otherwise, so
        /// callers can use it as an existence check.
        /// </summary>
        private string GetCreditToAccountCode(string creditToAccountId)
        {
            var code = db.MinorGroupMasters.Where(c => c.MinorGroupCode == creditToAccountId).Select(c => c.MinorGroupCode).FirstOrDefault();
            return code;
        }
        /// <summary>
        /// Same lookup as GetCreditToAccountName, used for the debit row's account.
        /// </summary>
        private string GetDebitByAccountName(string debitByAccountId)
        {
            var name = db.MinorGroupMasters.Where(c => c.MinorGroupCode == debitByAccountId).Select(c => c.MinorGroup).FirstOrDefault();
            return name;
        }

        /// <summary>
        /// Same check as GetCreditToAccountCode, used for the debit row's account.
        /// </summary>
        private string GetDebitByAccountCode(string debitByAccountId)
        {
            var code = db.MinorGroupMasters.Where(c => c.MinorGroupCode == debitByAccountId).Select(c => c.MinorGroupCode).FirstOrDefault();
            return code;
        }


        /// <summary>
        /// Returns every row of tbl_TC without filtering.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetTCIsscuedlist()
        {
            var data = db.tbl_TC.ToList();
            return Ok(data);
        }

        /// <summary>
        /// Returns the offline fee receipt with this Id, or null when there is none.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetfeeDetails(int id)
        {
            var feedetails = db.OfflineFeeDetailsTables.Where(c => c.Id == id).FirstOrDefault();
            return Ok(feedetails);
        }

        /// <summary>
        /// Lists the Active students of one standard, enriched with contact fields from their
        /// registration record.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Getstudentlist(string id)
        {
            var students = db.StudentHistories.Where(c => c.Standard == id && c.Status == "Active").ToList();
            for (int i = 0; i < students.Count; i++)
            {
                var sid = students[i].SID;
                // Each field is fetched by a separate query, so six queries run per student; a
                // missing registration leaves all six fields null, and nothing is saved.
                students[i].StudentName = db.StudentRegistrations.Where(c => c.Sid == sid).Select(c => c.FirstName).FirstOrDefault();
                students[i].Mobile = db.StudentRegistrations.Where(c => c.Sid == sid).Select(c => c.MobileNumber).FirstOrDefault();
                students[i].address = db.StudentRegistrations.Where(c => c.Sid == sid).Select(c => c.Address).FirstOrDefault();
                students[i].city = db.StudentRegistrations.Where(c => c.Sid == sid).Select(c => c.City).FirstOrDefault();
                students[i].state = db.StudentRegistrations.Where(c => c.Sid == sid).Select(c => c.State).FirstOrDefault();
                students[i].pincode = db.StudentRegistrations.Where(c => c.Sid == sid).Select(c => c.PostalCode).FirstOrDefault();
            }
            return Ok(students);
        }

        /// <summary>
        /// Returns the first FeeMaster row for the grade and category, or null when none matches.
        /// </summary>
        [HttpPost]
        public IHttpActionResult Getamount(amountDataVM amtdata)
        {
            var data = db.FeeMasters.Where(c => c.Standed == amtdata.grade && c.CategoryId == amtdata.selectcategory).FirstOrDefault();
            return Ok(data);
        }

        /// <summary>
        /// Request body for Getamount; selectcategory is compared to CategoryId and grade to
        /// Standed.
        /// </summary>
        public class amountDataVM
        {
            public int selectcategory { get; set; }
            public string grade { get; set; }
        }

        //Attendance


        public async Task<IHttpActionResult> PostatendanceData(attendance data1)
        {

            // Each entry is committed on its own, so when a later entry fails, the ones before it
            // stay stored.
            try
            {
                for (var j = 0; j < data1.AttendenceList.Count; j++)
                {
                    // Only the exact value "on", as sent by a ticked HTML checkbox, counts as
                    // present; anything else, including null, is recorded as absent.
                    if (data1.AttendenceList[j].IsPresent == "on")
                    {
                        presnt = "Present";
                    }
                    else
                    {
                        presnt = "Absent";
                    }
                    // The date text is split as day/month/year; only the month part is used, to
                    // choose a month name.
                    var date = data1.AttendenceList[j].date.Split('/');
                    int yy = Convert.ToInt32(date[2]);
                    int dd = Convert.ToInt32(date[0]);
                    int mm = Convert.ToInt32(date[1]);

                    // A month outside 1–12 matches none of these tests, so month keeps the value
                    // set for the previous entry, or null for the first.
                    if (mm == 1)
                    {
                        month = "January";
                    }
                    if (mm == 2)
                    {
                        month = "February";
                    }

                    if (mm == 3)
                    {
                        month = "March";
                    }

                    if (mm == 4)
                    {
                        month = "April";
                    }

                    if (mm == 5)
                    {
                        month = "May";
                    }

                    if (mm == 6)
                    {
                        month = "June";
                    }

                    if (mm == 7)
                    {
                        month = "July";
                    }

                    if (mm == 8)
                    {
                        month = "August";
                    }

                    if (mm == 9)
                    {
                        month = "September";
                    }

                    if (mm == 10)
                    {
                        month = "October";
                    }

                    if (mm == 11)
                    {
                        month = "November";
                    }

                    if (mm == 12)
                    {
                        month = "December";
                    }


                    // The stored date comes from Convert.ToDateTime with the server culture,
                    // separately from the day/month split above, so the two can disagree if the
                    // server does not read dates day first.
                    tbl_Attendance prev = new tbl_Attendance()
                    {
                        Sid = data1.AttendenceList[j].Sid,
                        AttendenceType = data1.AttendenceList[j].AttendenceType,
                        IsPresent = presnt,
                        @class = data1.AttendenceList[j].classs,
                        Standard = data1.AttendenceList[j].Standard,
                        StudentName = data1.AttendenceList[j].StudentName,
                        date = Convert.ToDateTime(data1.AttendenceList[j].date),
                        AttendanceBy = data1.AttendenceList[j].AttendanceBy,
                        Month = month
                    };
                    db.tbl_Attendance.Add(prev);
                    // Saving inside the loop gives each attendance row its own commit.
                    await db.SaveChangesAsync();
                }
                return Ok("success");
            }
            catch (Exception e)
            {
                throw e;
            }

            finally
            {
            }

        }


        /// <summary>
        /// These properties are scratch values shared across the loop iterations of
        /// PostatendanceData.
        /// </summary>
        public string presnt { get; private set; }
        public string month { get; private set; }


        /// <summary>
        /// Returns as text what remains of a fee after the amount now being paid and all receipts
        /// already recorded in the enabled financial year. For example, a fee of 12000, a payment
        /// of 2000 and earlier receipts of 4000 gives "6000".
        /// </summary>
        [HttpPost]//offlinereceipt
        public IHttpActionResult PostdueAmount(DueVM data)
        {

            // The incoming categoryId is matched against CategoryName, so it must carry the
            // category's name.
            var feetype = db.FeeCategoryMasters.Where(f => f.CategoryName == data.categoryId).Select(f => f.CategoryId).FirstOrDefault();

            var PricingLessons = db.FeeMasters.Where(f => f.CategoryId == feetype && f.Standed == data.Standard).Select(f => f.Amount).FirstOrDefault();

            //check year
            var yeardates = db.FinancialYears.Where(y => y.IsEnabled == true).FirstOrDefault();
            // This reads the first enabled FinancialYear and needs one to exist; when there is
            // none, yeardates is null and reading StartDate throws.
            DateTime? startdate = yeardates.StartDate;
            DateTime? EndDate = yeardates.Enddate;

            decimal? amountpaying = Convert.ToDecimal(data.Amountpaying);
            // Earlier receipts are filtered by student, category name and a date range that
            // includes both ends, but not by standard, unlike the due calculation in
            // PostSaveOfflineFeeReceipt.
            var OfflineFeeDetailsTable = db.OfflineFeeDetailsTables.Where(p => p.SID == data.Sid && p.FeeType == data.categoryId && p.date >= startdate && p.date <= EndDate).ToList();
            for (int i = 0; i < OfflineFeeDetailsTable.Count; i++)
            {
                if (OfflineFeeDetailsTable[i].AmountPaid != null)
                {
                    amountpaying = amountpaying + Convert.ToDecimal(OfflineFeeDetailsTable[i].AmountPaid);
                }
            }
            // The result is null when no FeeMaster amount matches, because the fee amount is
            // nullable here and null minus a value is null.
            var restPrice = PricingLessons - amountpaying; // to check due price
            return Ok(restPrice.ToString());

        }

        /// <summary>
        /// Overwrites every field of an existing offline fee receipt with the request values,
        /// including the stored DueAmount, with no recalculation.
        /// </summary>
        [HttpPost]
        public IHttpActionResult putUpdateOfflineFeeReceipt(OfflineFeeDetailsTable data)
        {
            string message = "notdone";
            // When no receipt has this Id, nothing is written and the reply stays "notdone".
            var offlinereceipt = db.OfflineFeeDetailsTables.Where(f => f.Id == data.Id).FirstOrDefault();
            if (offlinereceipt != null)
            {
                offlinereceipt.Id = data.Id;
                offlinereceipt.AmountPaid = data.AmountPaid;
                offlinereceipt.DueAmount = data.DueAmount;
                offlinereceipt.StudentName = data.StudentName;
                offlinereceipt.SID = data.SID;
                offlinereceipt.FeeType = data.FeeType;
                offlinereceipt.Standard = data.Standard;
                offlinereceipt.Mobile = data.Mobile;
                offlinereceipt.date = data.date;
                db.Entry(offlinereceipt).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                message = "success";
            }
            return Ok(message);

        }


        //FEE DATA AND FUNCTIONS

        public class OfflineFeeDetailsTableDataModel
        {

            /// <summary>
            /// Request body for PostSaveOfflineFeeReceipt; its Id is copied straight into the
            /// stored receipt.
            /// </summary>
            public int Id { get; set; }
            public string StudentName { get; set; }
            public string SID { get; set; }
            public string Standard { get; set; }
            /// <summary>
            /// Text amount, converted with Convert.ToDecimal when the due amount is computed.
            /// </summary>
            public string AmountPaid { get; set; }
            public decimal? DueAmount { get; set; }
            public string Mobile { get; set; }
            /// <summary>
            /// Carries the fee category id as text; the saved receipt stores the category name
            /// instead.
            /// </summary>
            public string FeeType { get; set; }
            public DateTime? date { get; set; }
        }

        /// <summary>
        /// One row of the profit-and-loss additions that PostReceiptCF builds; Additions is opening
        /// balance minus debit balance, made positive.
        /// </summary>
        public class AdditionsforProfitLoss
        {
            public string SubHeadCode { get; set; }
            public string SubHead { get; set; }
            public decimal? OpeningBalance { get; set; }
            public decimal? DebitBalance { get; set; }
            public decimal? Additions { get; set; }
        }
        /// <summary>
        /// Payment details handed from PostSaveOfflineFeeReceipt to the ledger methods;
        /// Feepaymentfor selects the account pair in PostAddReceipt.
        /// </summary>
        public class Paymentdetails
        {
            public int Id { get; set; }
            public string AmountPaid { get; set; }
            public string DueAmount { get; set; }
            public string FeeType { get; set; }
            public string SID { get; set; }
            public string Standard { get; set; }
            public string Mobile { get; set; }
            public DateTime? date { get; set; }
            public string Feepaymentfor { get; set; }
            /// <summary>
            /// Filled in by PostAddReceipt and read, crossed over, by PostReceiptCF.
            /// </summary>
            public string CreditToAccountId { get; set; }
            public string DebitByAccountId { get; set; }
            public decimal? TotalAmount { get; internal set; }
        }
        /// <summary>
        /// In PostReceiptCF, only ChequeNumber, DDNumber and Narration are set and read, and they
        /// are copied onto both voucher rows.
        /// </summary>
        public class CreditDebitList
        {
            public List<CreditList> CreditList { get; set; }
            public List<DebitList> DebitList { get; set; }
            public string ChequeNumber { get; set; }
            public string DDNumber { get; set; }
            public string Narration { get; set; }
            public object ReceiptDate { get; internal set; }
        }

        /// <summary>
        /// Staging values for the credit row; AmountPaid is text and is converted to the stored
        /// CreditAmount.
        /// </summary>
        public class CreditList
        {
            public int ReceiptNumber { get; set; }
            public string CreditToAccountId { get; set; }
            public decimal? CreditAmount { get; set; }
            public decimal? CreditAccountCurrentBalance { get; set; }
            public string ReceiptDate { get; set; }
            public string RemittanceDate { get; set; }
            public string VoucherType { get; set; }
            public string AmountPaid { get; set; }
        }
        /// <summary>
        /// Staging values for the debit row, converted the same way as CreditList.
        /// </summary>
        public class DebitList
        {
            public int ReceiptNumber { get; set; }
            public string DebitByAccountId { get; set; }
            public decimal? DebitAmount { get; set; }
            public decimal? DebitAccountCurrentBalance { get; set; }
            public string ReceiptDate { get; set; }
            public string RemittanceDate { get; set; }
            public string VoucherType { get; set; }
            public string AmountPaid { get; set; }
        }


        /// <summary>
        /// Request body for PostatendanceData; the list must not be null, because its Count is read
        /// directly.
        /// </summary>
        public class attendance
        {
            public List<attendanceVM> AttendenceList { get; set; }
        }

        public class attendanceVM
        {
            public int Id { get; set; }
            public string Sid { get; set; }
            public string StudentName { get; set; }
            public string Standard { get; set; }
            /// <summary>
            /// The value "on" marks present; any other value marks absent.
            /// </summary>
            public string IsPresent { get; set; }
            public string AttendenceType { get; set; }
            public string AttendanceBy { get; set; }
            /// <summary>
            /// Expected as day/month/year text, both for the month split and for
            /// Convert.ToDateTime.
            /// </summary>
            public string date { get; set; }
            public string classs { get; set; }
        }
        public class OfflineVM
        {
            public int Id { get; set; }
            public string StudentName { get; set; }
            public string SID { get; set; }
            public string Standard { get; set; }
            public string AmountPaid { get; set; }
            public string DueAmount { get; set; }
            public string Mobile { get; set; }
            public string FeeType { get; set; }
            public DateTime? date { get; set; }
        }

        /// <summary>
        /// Request body for PostdueAmount; Amountpaying is text converted with Convert.ToDecimal.
        /// </summary>
        public class DueVM
        {
            /// <summary>
            /// Despite its name, this holds the category name, not its id.
            /// </summary>
            public string categoryId { get; set; }
            public string Sid { get; set; }
            public string Amountpaying { get; set; }
            public string Standard { get; set; }
        }
    }
}
