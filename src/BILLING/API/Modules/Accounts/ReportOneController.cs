/*
 * Serves POST report endpoints for bank reconciliation of receipts and payments, and one endpoint
 * that lists attendance. Each reconciliation action parses a from/to date pair in en-IN culture
 * and looks up the bank's MinorGroupCode in MinorGroupMasters by ID. It then walks every debit
 * line (receipts) or credit line (payments) booked to that code and scans all detail rows on the
 * other side. It keeps the rows whose number matches the line's and whose day-month-year string
 * date falls in the range. Every scan runs inside Task.Run against the controller's single
 * CPSEntities context, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Application.Dal.DataModel;
using Application.Helpers;
using Stripe;
using System.Data.Entity;
using System.Net.Http;
using System.Net.Http.Headers;
using Application.Bal;
using BILLING.API.Modules.Accounts.Models;
using System.Web;
using System.Threading.Tasks;
using System.Net.Http.Formatting;
using System.Data;
using System.Globalization;

namespace BILLING.API.Modules.Accounts
{
    public class ReportOneController : ApiController
    {



        /// <summary>
        /// One context per controller instance, shared by every action and by the Task.Run bodies;
        /// it lives until Dispose runs.
        /// </summary>
        private CPSEntities db = new CPSEntities();
        [HttpPost]
        [Route("api/ReportOne/PostReconcilUnCreditedCheques/")]
        public async Task<IHttpActionResult> PostReconcilUnCreditedCheques(reconcilunreceipt uncrediteddata)
        {

            // The en-IN culture reads day-first dates; both bounds are inclusive in the
            // comparisons below, and a string that cannot be parsed throws before any query runs.
            DateTime fdate = DateTime.Parse(uncrediteddata.BankReconcilReceiptFDate, CultureInfo.CreateSpecificCulture("en-IN"));
            DateTime tdate = DateTime.Parse(uncrediteddata.BankReconcilReceiptTDate, CultureInfo.CreateSpecificCulture("en-IN"));
            string bankid = uncrediteddata.BankId;
            // FirstOrDefault yields null when no master row's ID, as a string, equals bankid.
            string bankcode = db.MinorGroupMasters.Where(c => c.ID.ToString() == bankid).Select(c => c.MinorGroupCode).FirstOrDefault();
            List<ReceiptCreditDetail> unlist = new List<ReceiptCreditDetail>();
            List<ReceiptCreditDetail> receiptslist = new List<ReceiptCreditDetail>();

            // The scan runs on a thread-pool thread, and the action waits for it to finish before
            // building the response.
            await Task.Run(() =>
            {
                // A receipt booked to the bank on several debit lines matches once per line; each
                // credit detail is still added once.
                foreach (var i in db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == bankcode))
                {
                    // All credit details are read again for each matching debit line, so the work
                    // grows as the number of debit lines times the number of credit rows.
                    foreach (var q in db.ReceiptCreditDetails)
                    {
                            // The stored date is split on '-' as day, month, year in parts 0, 1
                            // and 2; fewer parts or non-numeric text throws and fails the whole
                            // request.
                            string[] sarr = q.ReceiptDate.Split('-');
                            int year = Convert.ToInt32(sarr[2]);
                            int month = Convert.ToInt32(sarr[1]);
                            int date = Convert.ToInt32(sarr[0]);
                            DateTime rconvertedDate = new DateTime(year, month, date);


                            // A receipt with no realisation date is not cleared yet, so it is listed
                            // as uncredited too.
                            if (q.RealisationDate != null)
                            {
                                string[] sarr1 = q.RealisationDate.Split('-');
                                int year1 = Convert.ToInt32(sarr1[2]);
                                int month1 = Convert.ToInt32(sarr1[1]);
                                int date1 = Convert.ToInt32(sarr1[0]);
                                // A realisation date after tdate means the cheque cleared only
                                // after the period ended, so it still counts as uncredited at
                                // period end.
                                DateTime rcdate = new DateTime(year1, month1, date1);
                                // The row must have a receipt date in range, a non-empty cheque
                                // number, the debit line's receipt number and a later clearing
                                // date; Contains stops a second add of the same entity from the
                                // context.
                                if (rconvertedDate >= fdate && rconvertedDate <= tdate && q.ChequeNumber != "" &&
                                    q.ReceiptNumber == i.ReceiptNumber && rcdate > tdate && !receiptslist.Contains(q))
                                {
                                    receiptslist.Add(q);

                                }


                            }
                            else if (rconvertedDate >= fdate && rconvertedDate <= tdate && q.ChequeNumber != "" &&
                                q.ReceiptNumber == i.ReceiptNumber && !receiptslist.Contains(q))
                            {
                                receiptslist.Add(q);
                            }

                    }

                }
            });
            // The collected credit details are serialized as the response body, an empty list when
            // nothing matched.
            return Ok(receiptslist);

        }

        [HttpPost]
        [Route("api/ReportOne/PostBankReconcilReceipts/")]
        public async Task<IHttpActionResult> PostBankReconcilReceipts(reconcilreceipt rr)
        {
            // The same en-IN parsing as the uncredited-cheques action gives an inclusive range on
            // both ends.
            DateTime fdate = DateTime.Parse(rr.BankReconcilReceiptFDate, CultureInfo.CreateSpecificCulture("en-IN"));
            DateTime tdate = DateTime.Parse(rr.BankReconcilReceiptTDate, CultureInfo.CreateSpecificCulture("en-IN"));
            string bankid = rr.BankId;
            string bankcode = db.MinorGroupMasters.Where(c => c.ID.ToString() == bankid).Select(c => c.MinorGroupCode).FirstOrDefault();
            List<ReceiptCreditDetail> reconcilreceiptslist = new List<ReceiptCreditDetail>();
            
            await Task.Run(() =>
            {
                // Receipts reach the bank on their debit side, so only debit lines naming this
                // bank code drive the match.
                foreach (var i in db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == bankcode))
                {
                    foreach (var q in db.ReceiptCreditDetails)
                    {
                        string[] sarr = q.ReceiptDate.Split('-');
                        int year = Convert.ToInt32(sarr[2]);
                        int month = Convert.ToInt32(sarr[1]);
                        int date = Convert.ToInt32(sarr[0]);
                        DateTime convertedDate = new DateTime(year, month, date);


                        // Matching is by receipt number alone; which bank the credit side names
                        // does not matter. A receipt on several bank lines is listed once.
                        if (convertedDate >= fdate && convertedDate <= tdate && q.ReceiptNumber == i.ReceiptNumber && !reconcilreceiptslist.Contains(q))
                        {
                            // Unlike the uncredited report, no cheque number or realisation date
                            // is required, so cash and cleared receipts are listed as well.
                            reconcilreceiptslist.Add(q);

                        }
                    }

                }
            });
            return Ok(reconcilreceiptslist);

        }

        [HttpPost]
        [Route("api/ReportOne/PostBankReconcilPayments/")]
        public async Task<IHttpActionResult> PostBankReconcilPayments(reconcilpayment pr)
        {
            DateTime fdate = DateTime.Parse(pr.BankReconcilPaymentFDate, CultureInfo.CreateSpecificCulture("en-IN"));
            DateTime tdate = DateTime.Parse(pr.BankReconcilPaymentTDate, CultureInfo.CreateSpecificCulture("en-IN"));
            string bankid = pr.BankId;
            string bankcode = db.MinorGroupMasters.Where(c => c.ID.ToString() == bankid).Select(c => c.MinorGroupCode).FirstOrDefault();
            List<PaymentDebitDetail> reconcilpaymentslist = new List<PaymentDebitDetail>();
            await Task.Run(() =>
             {
                 // Payments leave the bank on their credit side, so credit lines naming this bank
                 // code drive the match.
                 foreach (var i in db.PaymentCreditDetails.Where(c => c.CreditToAccountId == bankcode))
                 {
                     foreach (var q in db.PaymentDebitDetails)
                     {
                         // PaymentDate uses the same day-month-year string layout as the receipt
                         // dates.
                         string[] sarr = q.PaymentDate.Split('-');
                         int year = Convert.ToInt32(sarr[2]);
                         int month = Convert.ToInt32(sarr[1]);
                         int date = Convert.ToInt32(sarr[0]);
                         DateTime convertedDate = new DateTime(year, month, date);


                         // There is no Contains check here, so a payment with two credit lines to
                         // this bank is added twice.
                         if (convertedDate >= fdate && convertedDate <= tdate && q.PaymentNumber == i.PaymentNumber)
                         {
                             reconcilpaymentslist.Add(q);

                         }
                     }

                 }
             });
            return Ok(reconcilpaymentslist);

        }

        /// <summary>
        /// Lists the attendance rows dated within the range for every student who has a row in the
        /// requested grade.
        /// </summary>
        [HttpPost]
        [Route("api/ReportOne/Postattendance/")]
        public async Task<IHttpActionResult> Postattendance(attendancelist pr)
        {
            try
            {
                // Convert.ToDateTime uses the current thread culture, not en-IN, so the order of
                // day and month depends on the server setting.
                DateTime fdate = Convert.ToDateTime(pr.FDate);
                DateTime tdate = Convert.ToDateTime(pr.TDate);
                string grade = pr.grade;
                // sd is the stored Standard whose string form equals grade; when no row matches it
                // stays null.
                string sd = db.tbl_Attendance.Where(c => c.Standard.ToString() == grade).Select(c => c.Standard).FirstOrDefault();

                List<tbl_Attendance> attlist = new List<tbl_Attendance>();
                await Task.Run(() =>
                {
                    // Every attendance row of the grade is an outer row; a student's in-range rows
                    // are added once, however many rows the student has in the grade.
                    foreach (var i in db.tbl_Attendance.Where(c => c.Standard == sd))
                    {
                        // Every attendance row is rechecked for each row of the grade, so a
                        // student with many rows is scanned many times.
                        foreach (var q in db.tbl_Attendance)
                        {
                            // q.date is parsed with the current culture as well, and a value that
                            // cannot be read throws.
                            DateTime datetime = Convert.ToDateTime(q.date);
                            // Rows from any grade qualify as long as their Sid belongs to a
                            // student found in the requested grade.
                            if ((datetime >= fdate && datetime <= tdate) && q.Sid == i.Sid && !attlist.Contains(q))
                            {
                                attlist.Add(q);

                            }


                        }

                    }
                });
                return Ok(attlist);
            }

            catch (Exception e)
            {
                // The caught exception propagates unchanged to the Web API pipeline, which turns
                // it into an error response.
                throw e;
            }

        }

        [HttpPost]
        [Route("api/ReportOne/PostReconcilUnPayedCheques/")]
        public async Task<IHttpActionResult> PostReconcilUnPayedCheques(reconcilunpayment unpayeddata)
        {

            DateTime fdate = DateTime.Parse(unpayeddata.BankReconcilPaymentFDate, CultureInfo.CreateSpecificCulture("en-IN"));
            DateTime tdate = DateTime.Parse(unpayeddata.BankReconcilPaymentTDate, CultureInfo.CreateSpecificCulture("en-IN"));
            string bankid = unpayeddata.BankId;
            string bankcode = db.MinorGroupMasters.Where(c => c.ID.ToString() == bankid).Select(c => c.MinorGroupCode).FirstOrDefault();
            List<PaymentDebitDetail> paymentslist = new List<PaymentDebitDetail>();

            await Task.Run(() =>
            {
                // Only credit lines booked to the bank code drive the match, as in the payments
                // reconciliation report.
                foreach (var i in db.PaymentCreditDetails.Where(c => c.CreditToAccountId == bankcode))
                {
                    foreach (var q in db.PaymentDebitDetails)
                    {
                        string[] sarr = q.PaymentDate.Split('-');
                        int year = Convert.ToInt32(sarr[2]);
                        int month = Convert.ToInt32(sarr[1]);
                        int date = Convert.ToInt32(sarr[0]);
                        DateTime convertedDate = new DateTime(year, month, date);


                        // A payment with no realisation date is not presented yet, so it is listed
                        // as unpaid too.
                        if (q.RealisationDate != null)
                        {

                            // A realisation date after tdate means the cheque was presented after
                            // the period, so it is still unpaid at period end.
                            string[] sarr1 = q.RealisationDate.Split('-');
                            int year1 = Convert.ToInt32(sarr1[2]);
                            int month1 = Convert.ToInt32(sarr1[1]);
                            int date1 = Convert.ToInt32(sarr1[0]);
                            DateTime rcdate = new DateTime(year1, month1, date1);

                            // There is no Contains guard, so a payment with several credit lines
                            // to this bank is listed once per line.
                            if (convertedDate >= fdate && convertedDate <= tdate && q.ChequeNumber != "" &&
                                q.PaymentNumber == i.PaymentNumber && rcdate > tdate)
                            {
                                paymentslist.Add(q);

                            }

                        }
                        else if (convertedDate >= fdate && convertedDate <= tdate && q.ChequeNumber != "" &&
                            q.PaymentNumber == i.PaymentNumber)
                        {
                            paymentslist.Add(q);
                        }
                    }

                }
            });
            return Ok(paymentslist);

        }

        /// <summary>
        /// Releases the shared context when Web API disposes the controller after the request.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
