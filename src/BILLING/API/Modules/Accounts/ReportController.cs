/*
 * Web API report endpoints that turn stored per-account balances into balances as of a chosen
 * date. GetOpeningBalance and GetClosingBalance both parse the posted dates and walk every active
 * tbl_OBCB row. For each row they add the net of receipts and payments posted under its AccountID,
 * then adjust for contra entries found through GetDebitToMinorGroupName, which maps the account
 * code to a minor group ID. The main difference between them is the cut-off date, and both return
 * new tbl_OBCB objects with the computed figure in OpeningBalance. GetRecData and getObCb are
 * plain lookups by receipt number and by financial year.
 */
using Application.Dal.DataModel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Http;

namespace BILLING.API.Modules.Accounts
{
    public partial class ReportController : ApiController
    {
        /// <summary>
        /// Computes each active account's balance at the start of fromdate: the stored
        /// OpeningBalance plus everything dated no later than the day before.
        /// </summary>
        [System.Web.Http.HttpPost]
        public IHttpActionResult GetOpeningBalance(tbl_OBCBDateWiseVM bs)
        {
            var findyr = db.FinancialYearMasters.Where(c => c.Id == bs.financialyr).Select(c => c.FinancialYear).FirstOrDefault();
            List<tbl_OBCB> tblobcb = new List<tbl_OBCB>();
            // The en-IN culture reads the day before the month; a string that does not parse
            // throws FormatException and the request fails.
            var d1 = DateTime.Parse(bs.fromdate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
            var d2 = DateTime.Parse(bs.todate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
            // fDate is the last day counted for an opening balance, so a fromdate on the 1st rolls
            // back into the previous month.
            DateTime fDate = d1.AddDays(-1);
            DateTime tdate = d2.AddDays(-1);

            // Only rows with Status true are reported; inactive accounts are left out of the list
            // entirely.
            var obcb = db.tbl_OBCB.Where(c => c.Status == true).ToList();
            foreach (var item in obcb)
            {
                // Contra tables hold the minor group ID as text rather than the account code, so
                // the code is mapped first; with no matching MinorGroupCode the ID is 0 and the
                // contra queries match the text "0".
                var accId = GetDebitToMinorGroupName(item.AccountID);
                // In LINQ to Entities, summing a nullable column over no matching rows gives null
                // rather than 0, which is why these sums are tested for null below.
                var debitTorec = db.tbl_AllReceiptsAndPayments.Where(c => c.TransDate <= fDate && c.AccountId == item.AccountID && c.VoucherType == "Receipt").Select(c => c.Amount).Sum();
                var creditTorec = db.tbl_AllReceiptsAndPayments.Where(c => c.TransDate <= fDate && c.AccountId == item.AccountID && c.VoucherType == "Payment").Select(c => c.Amount).Sum();

                // Amounts credited to the account's group go into debitTocon and amounts debited
                // from it into creditTocon; the branches below choose a formula by which of the
                // two sums is null.
                var debitTocon = db.ContraEntryCreditDetails.Where(c => c.ContraEntryDate <= fDate && c.CreditToAccountId == accId.ToString()).Select(c => c.CreditAmount).Sum();
                var creditTocon = db.ContraEntryDebitDetails.Where(c => c.ContraEntryDate <= fDate && c.DebitByAccountId == accId.ToString()).Select(c => c.DebitAmount).Sum();
                decimal? obps = 0;
                decimal? contrabp = 0;

                // A side with no entries counts as zero, so the other side still counts.
                if (debitTorec == null)
                    debitTorec = 0;
                if (creditTorec == null)
                    creditTorec = 0;
                if (debitTorec >= creditTorec)
                {
                    obps = debitTorec - creditTorec;
                }
                else
                {
                    // Payments beyond the receipts lower the balance: receipts of 200 against
                    // payments of 500 give -300.
                    obps = debitTorec - creditTorec;
                }
                // contrabp is set only when both contra sums exist; otherwise it stays 0, and the
                // branches use the single non-null sum directly.
                if (debitTocon != null && creditTocon != null)
                {
                    contrabp = debitTocon - creditTocon;
                }

                // Example: a stored balance of 1000, receipts of 500, payments of 200, contra
                // credits of 100 and contra debits of 50 give obps 300, contrabp 50 and a result
                // of 1000 + 300 - 50 = 1250.
                if (obps != null)
                {
                    // Contra credits to the account lower its opening balance and contra debits
                    // raise it, as in the closing balance.
                    if (debitTocon != null && creditTocon == null)
                    { var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps - debitTocon, Id = item.Id }; tblobcb.Add(obcbx); }
                    else if (debitTocon == null && creditTocon != null)
                    { var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps + creditTocon, Id = item.Id }; tblobcb.Add(obcbx); }
                    else if (debitTocon != null && creditTocon != null)
                    { var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps - contrabp, Id = item.Id }; tblobcb.Add(obcbx); }
                    else
                    { var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps, Id = item.Id }; tblobcb.Add(obcbx); }

                }
                else
                { var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance, Id = item.Id }; tblobcb.Add(obcbx); }



            }
            // Each returned object takes only AccountID, AccountName and Id from the stored row,
            // with the computed figure in OpeningBalance.
            return Ok(tblobcb);
        }
        /// <summary>
        /// Runs the same pass as GetOpeningBalance, but with todate as the cut-off, so entries
        /// dated on todate are counted too.
        /// </summary>
        [System.Web.Http.HttpPost]
        public IHttpActionResult GetClosingBalance(tbl_OBCBDateWiseVM bs)
        {
            var findyr = db.FinancialYearMasters.Where(c => c.Id == bs.financialyr).Select(c => c.FinancialYear).FirstOrDefault();
            List<tbl_OBCB> tblobcb = new List<tbl_OBCB>();
            var dfrom = DateTime.Parse(bs.fromdate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
            var dtto = DateTime.Parse(bs.todate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
            DateTime fDate = dfrom.AddDays(-1);
            DateTime tdate = dtto.AddDays(-1);
            var obcb = db.tbl_OBCB.Where(c => c.Status == true).ToList();
            foreach (var item in obcb)
            {
                var accId = GetDebitToMinorGroupName(item.AccountID);
                // Like the opening calculation, the closing calculation counts every transaction
                // before the range as well as those in it, so it is the next day's opening balance.
                var debitTorec = db.tbl_AllReceiptsAndPayments.Where(c=> c.TransDate <= dtto && c.AccountId == item.AccountID && c.VoucherType=="Receipt" ).Select(c => c.Amount).Sum();
                var creditTorec = db.tbl_AllReceiptsAndPayments.Where(c => c.TransDate <= dtto && c.AccountId == item.AccountID && c.VoucherType=="Payment" ).Select(c => c.Amount).Sum();
                
                var debitTocon = db.ContraEntryCreditDetails.Where(c => c.ContraEntryDate <= dtto && c.CreditToAccountId == accId.ToString()).Select(c => c.CreditAmount).Sum();
                var creditTocon = db.ContraEntryDebitDetails.Where(c => c.ContraEntryDate <= dtto && c.DebitByAccountId == accId.ToString()).Select(c => c.DebitAmount).Sum();
                if (debitTorec == null)
                    debitTorec = 0;
                if (creditTorec == null)
                    creditTorec = 0;
                decimal? obps = 0;
                decimal? contrabp = 0;
                if (debitTorec >= creditTorec)
                {
                    obps = debitTorec - creditTorec;
                }
                else
                {
                    obps = debitTorec - creditTorec;
                }
                if (debitTocon != null && creditTocon != null)
                {
                    contrabp = debitTocon - creditTocon;
                }

                if (obps != null)
                {
                    if (debitTocon != null && creditTocon == null)
                    { 
                        // The closing figure is returned in the OpeningBalance property;
                        // ClosingBalance is left unset on these objects.
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps - debitTocon, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                    else if (debitTocon == null && creditTocon != null)
                    { 
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps + creditTocon, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                    else if (debitTocon != null && creditTocon != null)
                    { 
                        // Writing the two contra sums out separately matches the opening formula:
                        // credits of 100 and debits of 50 lower the balance by 50.
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps - debitTocon + creditTocon, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                    else
                    { 
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + obps, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                }
                else
                {
                    // With no receipts-and-payments total, only the contra sums adjust the stored
                    // balance, using the same signs as above.
                    if (debitTocon != null && creditTocon == null)
                    { 
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance - debitTocon, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                    else if (debitTocon == null && creditTocon != null)
                    { 
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance + creditTocon, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                    else if (debitTocon != null && creditTocon != null)
                    { 
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance - debitTocon + creditTocon, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                    else
                    {
                        var obcbx = new tbl_OBCB { AccountID = item.AccountID, AccountName = item.AccountName, OpeningBalance = item.OpeningBalance, Id = item.Id };
                        tblobcb.Add(obcbx);
                    }
                }



            }
            return Ok(tblobcb);
        }

        /// <summary>
        /// Returns the ID of the first MinorGroupMasters row whose MinorGroupCode equals the
        /// account code, or 0 when none matches, because FirstOrDefault on an int yields 0.
        /// </summary>
        private int GetDebitToMinorGroupName(string creditToAccountId)
        {
            var minorGroupId = (from s in db.MinorGroupMasters
                                where s.MinorGroupCode == creditToAccountId
                                select s.ID).FirstOrDefault();
            return minorGroupId;
        }

        [System.Web.Http.HttpGet]
        public IHttpActionResult GetRecData([FromUri(Name = "id")] Int32 rnum)
        {
            // Only the first credit-detail row for the receipt number is returned; when there is
            // none, Ok(null) sends a 200 response with a null body rather than a not-found status.
            var receiptdet = db.ReceiptCreditDetails.Where(c => c.ReceiptNumber == rnum).FirstOrDefault();
            return Ok(receiptdet);
        }
        [System.Web.Http.HttpGet]
        public IHttpActionResult getObCb([FromUri(Name = "id")]string date)
        {
            var tblobcb = new List<tbl_OBCB>();

            // The id is a FinancialYearMasters key, not a date; a non-numeric string throws
            // FormatException, and a null one converts to 0.
            var yr = Convert.ToInt32(date);
            var finyr = db.FinancialYearMasters.Where(c => c.Id == yr).Select(c => c.FinancialYear).FirstOrDefault();
            // Unlike the balance reports, these rows are not filtered on Status, so inactive
            // accounts of that year are returned too.
            var obcb = db.tbl_OBCB.Where(c => c.FinancialYear == finyr).ToList();
            foreach (var item in obcb)
            {

                // Only these seven properties are copied from the stored row; any other properties
                // of the new object keep their defaults.
                var tbl = new tbl_OBCB
                {
                    FinancialYear = item.FinancialYear,
                    Status = item.Status,
                    AccountID = item.AccountID,
                    AccountName = item.AccountName,
                    ClosingBalance = item.ClosingBalance,
                    OpeningBalance=item.OpeningBalance,
                    Id = item.Id,
                };

                tblobcb.Add(tbl);
            }

            return Ok(tblobcb);

        }

    }
}
