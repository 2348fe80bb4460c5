/*
 * Builds account reports from the receipt, payment and depreciation tables through the shared db
 * context. PostLedgerData turns a minor group ID into its account code and loads the receipt and
 * payment detail rows that credit or debit that code. For each row it looks up the rows on the
 * other side of the same voucher number and emits one ledger line per counterpart, then sorts all
 * lines by date. PostSundryCreditors returns payment credit rows whose account code starts with a
 * fixed prefix. PostDepreciationTangible returns the depreciation rows of one major head, with
 * each sub head code swapped for its name through GetAssetSubHead.
 */
using Application.Bal;
using Application.Dal.DataModel;
using BILLING.API.Modules.Accounts.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace BILLING.API.Modules.Accounts
{
    public partial class ReportController : ApiController
    {
        /// <summary>
        /// Rows that credit the account become debit lines and rows that debit it become credit
        /// lines, each named after the counterpart account. The two branches below differ only in
        /// whether every query also filters on BranchId.
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> PostLedgerData(getledgers getledgers)
        {
            // Both bounds are read with the en-IN culture, which is day first, so 05/03 means day
            // 5 of month 3. A null or unparsable string throws here, before any query runs.
            DateTime fdate = DateTime.Parse(getledgers.FromDate, CultureInfo.CreateSpecificCulture("en-IN"));
            DateTime tdate = DateTime.Parse(getledgers.ToDate, CultureInfo.CreateSpecificCulture("en-IN"));
            
            string subgroupid = getledgers.subgroupid;
            // The ID is compared as text, so subgroupid must equal ID.ToString() exactly, for
            // example "12" and not "012". With no match, subgrpcode is null.
            string subgrpcode = db.MinorGroupMasters.Where(c => (c.ID).ToString() == subgroupid).Select(c => c.MinorGroupCode).FirstOrDefault();
           
            int branchId = getledgers.branchId;
            List<LedgerList> ledgerlist = new List<LedgerList>();

            // When branchId is 27, no query below filters on BranchId. For any other value, every
            // query, including the per-voucher lookups, is limited to that branch.
            if (branchId == 27)
            {
                // The Where already keeps only rows carrying this code on the reported side, so
                // the id check inside each loop always passes for these rows.
                List<ReceiptCreditDetail> ledgerreceiptscrdetail = db.ReceiptCreditDetails.Where(c => c.CreditToAccountId == subgrpcode).Select(d => d).ToList();
                List<ReceiptDebitDetail> ledgerreceiptsdrdetail = db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == subgrpcode).Select(d => d).ToList();

                List<PaymentCreditDetail> ledgerpaymentscrdetail = db.PaymentCreditDetails.Where(c => c.CreditToAccountId == subgrpcode).Select(d => d).ToList();
                List<PaymentDebitDetail> ledgerpaymentsdrdetail = db.PaymentDebitDetails.Where(c => c.DebitByAccountId == subgrpcode).Select(d => d).ToList();
                // The four loops and the sort run on a thread-pool thread and all add to
                // ledgerlist. The response is built only after this task completes.
                await Task.Run(() =>
                {
                    foreach (ReceiptCreditDetail ritem in ledgerreceiptscrdetail)
                    {
                        // The voucher's own date is captured into the query below. The date test
                        // does not depend on the rows being matched, so a voucher dated outside
                        // fdate to tdate (inclusive) yields an empty list and adds no lines.
                        var dateeee = DateTime.Parse(ritem.ReceiptDate, CultureInfo.CreateSpecificCulture("en-IN"));
                        if (ritem.CreditToAccountId == subgrpcode)
                        {
                            // One query per credit row finds the debit rows with the same receipt
                            // number, and each of them becomes one debit line.
                            var q = db.ReceiptDebitDetails.Where(c => c.ReceiptNumber == ritem.ReceiptNumber && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();
                            foreach (ReceiptDebitDetail f in q)
                            {
                                LedgerList i = new LedgerList();
                                i.Date = ritem.ReceiptDate;
                                i.DrCrAccount = f.DebitByAccountName;                              
                                // The amount is the credit row's own, or each debit row's when
                                // several debit rows meet the credit.
                                i.DebitAmount = q.Count > 1 ? f.DebitAmount : ritem.CreditAmount;
                                i.VoucherType = ritem.VoucherType;
                                ledgerlist.Add(i);
                            }
                        }
                    }

                    // Receipts debited to this account become credit lines, one per credit row of
                    // the same receipt, named after the account that row credits.
                    foreach (ReceiptDebitDetail rritem in ledgerreceiptsdrdetail)
                    {
                        var dateeee = DateTime.Parse(rritem.ReceiptDate, CultureInfo.CreateSpecificCulture("en-IN"));
                        if (rritem.DebitByAccountId == subgrpcode)
                        {
                            var fy = db.ReceiptCreditDetails.Where(c => c.ReceiptNumber == rritem.ReceiptNumber && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();

                            foreach (ReceiptCreditDetail cz in fy)
                            {
                                LedgerList i = new LedgerList();
                                i.Date = rritem.ReceiptDate;
                                i.DrCrAccount = cz.CreditToAccountName;                                
                                // Example: a receipt debits this account 500 and has credit rows
                                // of 300 and 200, giving two lines of 300 and 200. With a single
                                // credit row, the one line carries this row's 500, whatever that
                                // credit row holds.
                                i.CreditAmount = fy.Count > 1 ? cz.CreditAmount : rritem.DebitAmount;
                                i.VoucherType = rritem.VoucherType;
                                ledgerlist.Add(i);

                            }
                        }
                    }

                    // Payments that credit this account appear as debit lines, with the same rule
                    // for the amount as receipts.
                    foreach (PaymentCreditDetail pitem in ledgerpaymentscrdetail)
                    {
                        var dateeee = DateTime.Parse(pitem.PaymentDate, CultureInfo.CreateSpecificCulture("en-IN"));
                        if (pitem.CreditToAccountId == subgrpcode)
                        {
                            // The payment lookup mirrors the receipt one: same voucher number, and
                            // the date test again rests only on the payment's own date.
                            var ec = db.PaymentDebitDetails.Where(c => c.PaymentNumber == pitem.PaymentNumber && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();

                            foreach (PaymentDebitDetail pr in ec)
                            {
                                LedgerList rr = new LedgerList();
                                rr.Date = pitem.PaymentDate;
                                rr.DrCrAccount = pr.DebitByAccountName;                               
                                // Example: a payment credits this account 1000 against one debit
                                // row, giving one line of 1000. Against debit rows of 600 and 400,
                                // it gives two lines of 600 and 400.
                                rr.DebitAmount = ec.Count > 1 ? pr.DebitAmount : pitem.CreditAmount;
                                rr.VoucherType = pitem.VoucherType;
                                ledgerlist.Add(rr);
                            }
                        }
                    }

                    // Payments debited to this account appear as credit lines, named after the
                    // credit rows of the same payment.
                    foreach (PaymentDebitDetail ppitem in ledgerpaymentsdrdetail)
                    {
                        var dateeee = DateTime.Parse(ppitem.PaymentDate, CultureInfo.CreateSpecificCulture("en-IN"));
                        if (ppitem.DebitByAccountId == subgrpcode)
                        {
                            var ef = db.PaymentCreditDetails.Where(c => c.PaymentNumber == ppitem.PaymentNumber && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();

                            foreach (PaymentCreditDetail cla in ef)
                            {
                                LedgerList csv = new LedgerList();
                                csv.Date = ppitem.PaymentDate;
                                csv.DrCrAccount = cla.CreditToAccountName;                                
                                csv.CreditAmount = ef.Count > 1 ? cla.CreditAmount : ppitem.DebitAmount;
                                csv.VoucherType = ppitem.VoucherType;
                                ledgerlist.Add(csv);
                            }
                        }
                    }
                    // Sorting runs once after all four passes so receipt and payment lines are
                    // interleaved. The sort key is the Date text read day first, as a date.
                    ledgerlist.Sort((x, y) => DateTime.Parse(x.Date, CultureInfo.CreateSpecificCulture("en-IN")).CompareTo(DateTime.Parse(y.Date, CultureInfo.CreateSpecificCulture("en-IN"))));
                });
            }
            else
            {
                // These are the same four loads as above, limited to rows of the requested branch.
                List<ReceiptCreditDetail> ledgerreceiptscrdetail = db.ReceiptCreditDetails.Where(c => c.CreditToAccountId == subgrpcode && c.BranchId == branchId).Select(d => d).ToList();
                List<ReceiptDebitDetail> ledgerreceiptsdrdetail = db.ReceiptDebitDetails.Where(c => c.DebitByAccountId == subgrpcode && c.BranchId == branchId).Select(d => d).ToList();

                List<PaymentCreditDetail> ledgerpaymentscrdetail = db.PaymentCreditDetails.Where(c => c.CreditToAccountId == subgrpcode && c.BranchId == branchId).Select(d => d).ToList();
                List<PaymentDebitDetail> ledgerpaymentsdrdetail = db.PaymentDebitDetails.Where(c => c.DebitByAccountId == subgrpcode && c.BranchId == branchId).Select(d => d).ToList();
                await Task.Run(() =>
                {
                    foreach (ReceiptCreditDetail ritem in ledgerreceiptscrdetail)
                    {
                        var dateeee = DateTime.Parse(ritem.ReceiptDate, CultureInfo.CreateSpecificCulture("en-IN"));
                        if (ritem.CreditToAccountId == subgrpcode)
                        {
                            // Counterpart rows must also belong to the branch, so a receipt whose
                            // other side is stored under another branch adds no lines here.
                            var q = db.ReceiptDebitDetails.Where(c => c.ReceiptNumber == ritem.ReceiptNumber && c.BranchId == branchId && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();
                            foreach (ReceiptDebitDetail f in q)
                            {
                                LedgerList i = new LedgerList();
                                i.Date = ritem.ReceiptDate;
                                i.DrCrAccount = f.DebitByAccountName;
                                i.DebitAmount = q.Count > 1 ? f.DebitAmount : ritem.CreditAmount;
                                i.VoucherType = ritem.VoucherType;
                                ledgerlist.Add(i);
                            }
                        }
                    }

                    foreach (ReceiptDebitDetail rritem in ledgerreceiptsdrdetail)
                    {
                        var dateeee = DateTime.Parse(rritem.ReceiptDate, CultureInfo.CreateSpecificCulture("en-IN"));
                        if (rritem.DebitByAccountId == subgrpcode)
                        {
                            var fy = db.ReceiptCreditDetails.Where(c => c.ReceiptNumber == rritem.ReceiptNumber && c.BranchId == branchId && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();

                            foreach (ReceiptCreditDetail cz in fy)
                            {
                                LedgerList i = new LedgerList();
                                i.Date = rritem.ReceiptDate;
                                i.DrCrAccount = cz.CreditToAccountName;
                                i.CreditAmount = fy.Count > 1 ? cz.CreditAmount : rritem.DebitAmount;
                                i.VoucherType = rritem.VoucherType;
                                ledgerlist.Add(i);

                            }
                        }
                    }

                    foreach (PaymentCreditDetail pitem in ledgerpaymentscrdetail)
                    {
                        if (pitem.CreditToAccountId == subgrpcode)
                        {
                            // Here the date is parsed after the account check. The outcome matches
                            // the other loops, because the check holds for every loaded row.
                            var dateeee = DateTime.Parse(pitem.PaymentDate, CultureInfo.CreateSpecificCulture("en-IN"));
                            var ec = db.PaymentDebitDetails.Where(c => c.PaymentNumber == pitem.PaymentNumber && c.BranchId == branchId && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();

                            foreach (PaymentDebitDetail pr in ec)
                            {
                                LedgerList rr = new LedgerList();
                                rr.Date = pitem.PaymentDate;
                                rr.DrCrAccount = pr.DebitByAccountName;
                                rr.DebitAmount = ec.Count > 1 ? pr.DebitAmount : pitem.CreditAmount;
                                rr.VoucherType = pitem.VoucherType;
                                ledgerlist.Add(rr);
                            }
                        }
                    }

                    foreach (PaymentDebitDetail ppitem in ledgerpaymentsdrdetail)
                    {
                        var dateeee = DateTime.Parse(ppitem.PaymentDate, CultureInfo.CreateSpecificCulture("en-IN"));
                        if (ppitem.DebitByAccountId == subgrpcode)
                        {
                            var ef = db.PaymentCreditDetails.Where(c => c.PaymentNumber == ppitem.PaymentNumber && c.BranchId == branchId && dateeee >= fdate && dateeee <= tdate).Select(c => c).ToList();

                            foreach (PaymentCreditDetail cla in ef)
                            {
                                LedgerList csv = new LedgerList();
                                csv.Date = ppitem.PaymentDate;
                                csv.DrCrAccount = cla.CreditToAccountName;
                                csv.CreditAmount = ef.Count > 1 ? cla.CreditAmount : ppitem.DebitAmount;
                                csv.VoucherType = ppitem.VoucherType;
                                ledgerlist.Add(csv);
                            }
                        }
                    }
                    // This is the same day-first date sort as in the unfiltered path.
                    ledgerlist.Sort((x, y) => DateTime.Parse(x.Date, CultureInfo.CreateSpecificCulture("en-IN")).CompareTo(DateTime.Parse(y.Date, CultureInfo.CreateSpecificCulture("en-IN"))));
                });
            }
            // When the code matches no rows, ledgerlist is empty and is still returned with 200
            // OK.
            return Ok(ledgerlist);
        }

        /// <summary>
        /// Loads every payment credit row whose CreditToAccountId starts with the six characters
        /// "1121-2". The Substring comparison is part of the database query, and the full entities
        /// are returned.
        /// </summary>
        [HttpGet]        
        [Route("api/Report/PostSundryCreditors/")]
        public async Task<IHttpActionResult> PostSundryCreditors()
        {

            // Task.Run moves the blocking ToList onto a thread-pool thread. The rows are not
            // filtered by branch or date.
            List<PaymentCreditDetail> pamentdata = await Task.Run(() => db.PaymentCreditDetails.Where(c => c.CreditToAccountId.Substring(0, 6) == "1121-2").ToList());

            return Ok(pamentdata);
        }


        /// <summary>
        /// Returns the rows whose AssetsMajorHead equals "1102", with AssetsSubHead holding a sub
        /// head name in place of its code.
        /// </summary>
        [HttpPost]        
        [Route("api/Report/PostDepreciationTangible/")]
        public async Task<IHttpActionResult> PostDepreciationTangible()
        {
            string code = "1102";

            List<DepreciationOfAsset> tangibledata = db.DepreciationOfAssets.Where(c => c.AssetsMajorHead == code).ToList();

            // Lookups are awaited one at a time, one query per row, because a single context
            // cannot run queries in parallel. A code with no matching sub head sets the field to
            // null.
            foreach (DepreciationOfAsset item in tangibledata)
            {
                item.AssetsSubHead = await GetAssetSubHead(item.AssetsSubHead);
            }
            return Ok(tangibledata);
        }

        /// <summary>
        /// The name of the sub head with this code, or null when there is none.
        /// </summary>
        private async Task<string> GetAssetSubHead(string subHeadCode)
        {
            // The code must match exactly. If several sub heads share the code, the first name the
            // query returns is used.
            return await db.SubHeadMasters.Where(c => c.SubHeadCode == subHeadCode).Select(c => c.SubHead).FirstOrDefaultAsync();
        }
    }
}
