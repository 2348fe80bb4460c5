/*
 * Three Web API GET endpoints compute an account's opening balance as of a given date by adding up
 * voucher detail rows dated before it. Each takes a comma-separated route segment whose first part
 * is a date in en-IN format, and the ledger endpoint also reads a sub-head ID from the second
 * part. Rows are loaded from the shared entity context, filtered only by account. Each row's date
 * is then parsed and compared in memory, and the totals are combined with fixed signs into one
 * balance.
 */
using Application.Dal.DataModel;
using BILLING.API.Modules.Accounts.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
namespace BILLING.API.Modules.Accounts {
    public partial class ReportController : ApiController {
        /// <summary>
        /// One context per controller instance, shared by every query in all three endpoints of
        /// this partial class.
        /// </summary>
        private RENDARENEntities db = new RENDARENEntities();

        #region Bank Cash Book
        /// <summary>
        /// Bank book opening balance for the fixed account code "1001-1-002". It combines receipts,
        /// payments and contra entries on both sides, each counted only when dated strictly before
        /// the requested date.
        /// </summary>
        [HttpGet]
        [Route("api/Report/getPrevRecandPayBankCashbook/{datee}")]
        public async Task<IHttpActionResult> getPrevRecandPayBankCashbook(string datee) {
            try {
                // Only the first part is used here. A value without a comma leaves the whole
                // string in dates[0].
                string[] dates = datee.Split(',');

                // The en-IN culture reads the date day-first. A value that cannot be parsed throws
                // and reaches the catch below.
                DateTime fdate = DateTime.Parse(dates[0], System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                // The date filter cannot run in the database because ReceiptDate is stored as text
                // that must be parsed. So every row for the account is loaded, and the date test
                // happens in the loop.
                List<ReceiptDebitDetail> bankbookreceiptt = db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == "1001-1-002").ToList();
                decimal? obbanktotalrec = 0;
                foreach (var item in bankbookreceiptt) {

                    DateTime Receiptdate = DateTime.Parse(item.ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    // The comparison is strict, so entries on the requested date itself are left
                    // out. With no time part, both dates fall at midnight and are equal.
                    if (Receiptdate < fdate) {
                        // A row without an amount adds nothing, so the running total stays a number.
                        obbanktotalrec = obbanktotalrec + (item.DebitAmount ?? 0);
                    }

                }



                #region BankRecPay
                // Payment rows credit the account with the same code as the receipts above, and
                // their total is subtracted.
                List<PaymentCreditDetail> bankbookpayment = db.PaymentCreditDetails.Where(c => c.CreditToAccountId == "1001-1-002").ToList();
                decimal? obbanktotalpay = 0;
                foreach (var item in bankbookpayment) {
                    DateTime paymentdate = DateTime.Parse(item.PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    if (paymentdate < fdate) {
                        // As in the receipt sum, a row without an amount adds nothing.
                        obbanktotalpay = obbanktotalpay + (item.CreditAmount ?? 0);
                    }
                #endregion

                }
                #region BankContraRec
                // Contra rows store the sub-head's ID as text rather than the account code, so the
                // code is first mapped to its SubHeadMasters ID and turned into a string.
                string subheadid = db.SubHeadMasters.Where(c => c.SubHeadCode == "1001-1-002").Select(c => c.ID).FirstOrDefault().ToString();
                List<ContraEntryCreditDetail> contrapayment = db.ContraEntryCreditDetails.Where(c => c.CreditToAccountId == subheadid).ToList();

                decimal? obbanktotalcon = 0;
                foreach (var item in contrapayment) {
                    DateTime? contradate = item.ContraEntryDate;
                    // ContraEntryDate is nullable. A lifted comparison with null is false, so
                    // undated contra rows are skipped rather than throwing.
                    if (contradate < fdate) {
                        obbanktotalcon = obbanktotalcon + (item.CreditAmount ?? 0);
                    }



                }

                #endregion

                #region BankContrapayment
                // Contra debits use the same ID string as the contra credits, and their total is
                // added back.
                List<ContraEntryDebitDetail> contrarec = db.ContraEntryDebitDetails.Where(c => c.DebitByAccountId == subheadid).ToList();

                decimal? obbanktotalconrec = 0;

                foreach (var item in contrarec) {
                    DateTime? contradate = item.ContraEntryDate;
                    if (contradate < fdate) {
                        // A row without an amount adds nothing, the same as the receipt sum.
                        obbanktotalconrec = obbanktotalconrec + (item.DebitAmount ?? 0);
                    }



                }

                #endregion

                // Bank opening balance = receipts - payments - contra credits + contra debits. For
                // example, 1000 - 300 - 200 + 50 = 550. Rows without an amount add nothing, so no
                // total is null.
                decimal? bankcalculatedValue = obbanktotalrec - obbanktotalpay - obbanktotalcon + obbanktotalconrec;
                // Wrapping the value in an anonymous object gives the JSON a named
                // bankcalculatedValue property. The two cash endpoints instead return the bare
                // number.
                var calculatedValue = new { bankcalculatedValue };
                return Ok(calculatedValue);

            } catch (Exception e) {
                // Parse errors and query failures are rethrown to the Web API pipeline rather than
                // turned into an error result here.
                throw e;
            }

        }
        #endregion

        #region Cash Book
        /// <summary>
        /// Cash book opening balance for the fixed code "1001-A-001". Unlike the bank book it has
        /// no contra sums; it adds payment rows debited to the cash account instead.
        /// </summary>
        [HttpGet]
        [Route("api/Report/getPrevRecandPayCash/{datee}")]
        public async Task<IHttpActionResult> getPrevRecandPayCash(string datee) {
            try {
                string[] dates = datee.Split(',');

                DateTime fdate = DateTime.Parse(dates[0], System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                List<ReceiptDebitDetail> cashbookreceiptt = db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == "1001-A-001").ToList();
                decimal? obcashtotalrec = 0;
                foreach (var item in cashbookreceiptt) {

                    DateTime Receiptdate = DateTime.Parse(item.ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    if (Receiptdate < fdate) {
                        obcashtotalrec = obcashtotalrec + (item.DebitAmount ?? 0);
                    }

                }

                #region CashRecPay
                List<PaymentCreditDetail> cashbookpayment = db.PaymentCreditDetails.Where(c => c.CreditToAccountId == "1001-A-001").ToList();
                decimal? obcashtotalpay = 0;
                foreach (var item in cashbookpayment) {
                    DateTime paymentdate = DateTime.Parse(item.PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    if (paymentdate < fdate) {
                        obcashtotalpay = obcashtotalpay + (item.CreditAmount ?? 0);
                    }



                }

                #endregion

                #region CashRecPayDeb
                // Payment rows debiting the cash account raise the balance, the opposite sign to
                // the payment credits above.
                List<PaymentDebitDetail> cashbookpaymentdeb = db.PaymentDebitDetails.Where(c => c.DebitByAccountId == "1001-A-001").ToList();
                decimal? obcashtotalpaydeb = 0;
                foreach (var item in cashbookpaymentdeb) {
                    DateTime paymentdate = DateTime.Parse(item.PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    if (paymentdate < fdate) {
                        obcashtotalpaydeb = obcashtotalpaydeb + (item.DebitAmount ?? 0);
                    }



                }

                #endregion
                // Cash opening balance = receipts - payment credits + payment debits. For example,
                // 800 - 500 + 100 = 400. A row without an amount adds nothing.
                decimal? calculatedValue = obcashtotalrec - obcashtotalpay + obcashtotalpaydeb;
                // Returns a plain decimal, so the response body is a bare number.
                return Ok(calculatedValue);

            } catch (Exception e) {
                throw e;
            }

        }
        #endregion

        #region Cash Ledger

        /// <summary>
        /// Opening balance for any sub-head, named by its ID in the second part of the route value,
        /// for example "dd-MM-yyyy,7". Only receipts and payments count toward it.
        /// </summary>
        [HttpGet]
        [Route("api/Report/getPrevRecandPayCashforledger/{datee}")]
        public async Task<IHttpActionResult> getPrevRecandPayCashforledger(string datee) {
            try {
                string[] dates = datee.Split(',');

                DateTime fdate = DateTime.Parse(dates[0], System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                // A value with no comma makes dates[1] throw IndexOutOfRangeException, and a
                // non-numeric ID makes Convert.ToInt32 throw FormatException. Both are rethrown by
                // the catch.
                var subcode = Convert.ToInt32(dates[1]);
                // Receipt and payment rows are keyed by the sub-head's code, so the ID is first
                // translated to that code.
                var subheadcode = db.SubHeadMasters.Where(c => c.ID == subcode).Select(c => c.SubHeadCode).FirstOrDefault();
                var ob = db.SubHeadMasters.Where(c => c.ID == subcode).Select(c => c.OpeningBalance).FirstOrDefault();

                // Same in-memory date filtering as the cash book, but on the looked-up code
                // instead of a fixed one.
                List<ReceiptDebitDetail> cashbookreceiptt = db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == subheadcode).ToList();
                decimal? obcashtotalrec = 0;
                foreach (var item in cashbookreceiptt) {

                    DateTime Receiptdate = DateTime.Parse(item.ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    if (Receiptdate < fdate) {
                        obcashtotalrec = obcashtotalrec + (item.DebitAmount ?? 0);
                    }

                }

                #region CashRecPay
                List<PaymentCreditDetail> cashbookpayment = db.PaymentCreditDetails.Where(c => c.CreditToAccountId == subheadcode).ToList();
                decimal? obcashtotalpay = 0;
                foreach (var item in cashbookpayment) {
                    DateTime paymentdate = DateTime.Parse(item.PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    if (paymentdate < fdate) {
                        obcashtotalpay = obcashtotalpay + (item.CreditAmount ?? 0);
                    }



                }

                #endregion
                // Ledger opening balance = receipts - payments. For example, 1200 - 700 = 500.
                // Contra entries and payment debits play no part here, and a row without an amount
                // adds nothing.
                decimal? calculatedValue = obcashtotalrec - obcashtotalpay;
                // The result is returned as a bare number, as in the cash book endpoint.
                return Ok(calculatedValue);

            } catch (Exception e) {
                throw e;
            }

        }

        #endregion

    }


}
