/*
 * Records receipt and payment vouchers as rows of a combined receipts-and-payments table, through
 * two POST actions that share one database context. Each action takes a header with a cheque
 * number, a DD number and a narration, plus a list of debit lines and a list of credit lines. It
 * turns each line's account ID into a minor group code and name, then writes one row per line,
 * debits first, inside a single transaction. The nested classes are the request shapes bound from
 * the posted body. The context lives as long as the controller and is released in Dispose.
 */
using System;
using System.Web.Http;
using Application.Dal.DataModel;
using System.Collections.Generic;
using System.Linq;


namespace Application.Api.App.modules.Accounts
{
    public class AallPandRController : ApiController
    {
        
        /// <summary>
        /// One context per controller instance, used by every lookup and insert in an action, so
        /// each action's transaction covers them all; Dispose releases it.
        /// </summary>
        readonly CPSEntities _db = new CPSEntities();

        /// <summary>
        /// Returns the MinorGroup text of the master row whose ID, converted to a string, equals
        /// the argument; FirstOrDefault yields null when no row matches.
        /// </summary>
        [HttpGet]
        private string GetAccountName(string creditToAccountId)
        {
            return _db.MinorGroupMasters.Where(c => c.ID.ToString() == creditToAccountId).Select(c => c.MinorGroup).FirstOrDefault();
        }
        /// <summary>
        /// Same text match on the ID as GetAccountName, but returns MinorGroupCode; null when
        /// nothing matches.
        /// </summary>
        [HttpGet]
        private string GetAccountCode(string creditToAccountId)
        {
            return _db.MinorGroupMasters.Where(c => c.ID.ToString() == creditToAccountId).Select(c => c.MinorGroupCode).FirstOrDefault();
        }

        /// <summary>
        /// Stores a receipt voucher: each debit line and then each credit line becomes one row,
        /// with the line's voucher type, receipt number, amount and date, and the header's cheque
        /// number, DD number and narration. For two debit lines and one credit line, three rows are
        /// written, two marked Debit and then one marked Credit. Returns 1 on success.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostReceiptpandl(CreditDebitListVM receiptdata1)
        {
            // Every line is stored or none: a line that fails undoes those saved before it.
            var transaction = _db.Database.BeginTransaction();
            try
            {
                // Both lists must be present. If either is null, nothing is written, but the empty
                // transaction is still committed and the caller still gets 1. An empty list simply
                // skips its loop.
                if (receiptdata1.CreditList != null && receiptdata1.DebitList !=null)
                {
                    for (var i = 0; i < receiptdata1.DebitList.Count; i++)
                    {
                        var accountId = receiptdata1.DebitList[i].DebitByAccountId;
                        // The account is looked up twice, once for the code and once for the name.
                        // An ID with no matching master leaves both null, and the row is still
                        // saved with those nulls.
                        var accountCode = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroupCode).FirstOrDefault();
                        var accountName = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroup).FirstOrDefault();

                        // AccountId receives the group code, not the posted ID. Convert.ToDateTime
                        // turns a null date into DateTime.MinValue, and it throws on text it
                        // cannot parse, which rolls back the whole voucher. BranchId is written as
                        // the constant 1.
                        var receiptvm = new tbl_AllReceiptsAndPayments
                        {
                            VoucherType = receiptdata1.DebitList[i].VoucherType,
                            DebitORCredit = "Debit",
                            TransactionNumber = receiptdata1.DebitList[i].ReceiptNumber,
                            AccountId = accountCode,
                            AccountName = accountName,
                            Amount = receiptdata1.DebitList[i].DebitAmount,
                            TransDate = Convert.ToDateTime(receiptdata1.DebitList[i].ReceiptDate),
                            ChequeNumber = receiptdata1.ChequeNumber,
                            DDNumber = receiptdata1.DDNumber,
                            Narration =receiptdata1.Narration,
                            BranchId = 1,
                            CreatedOn = DateTime.Now
                        };
                        _db.tbl_AllReceiptsAndPayments.Add(receiptvm);
                        // Each save sends its insert at once, but inside the open transaction, so
                        // nothing becomes final until the commit below.
                        _db.SaveChanges();
                    }

                    
                    // Credit lines run only after all debits are saved; they are built the same
                    // way, marked Credit, and take their amount from CreditAmount.
                    for (var i = 0; i < receiptdata1.CreditList.Count; i++)
                    {
                        var accountId = receiptdata1.CreditList[i].CreditToAccountId;
                        var accountCode = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroupCode).FirstOrDefault();
                        var accountName = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroup).FirstOrDefault();

                        var receiptvm = new tbl_AllReceiptsAndPayments
                        {
                            VoucherType = receiptdata1.CreditList[i].VoucherType,
                            DebitORCredit = "Credit",
                            TransactionNumber = receiptdata1.CreditList[i].ReceiptNumber,
                            AccountId = accountCode,
                            AccountName = accountName,
                            Amount = receiptdata1.CreditList[i].CreditAmount,
                            TransDate = Convert.ToDateTime(receiptdata1.CreditList[i].ReceiptDate),
                            ChequeNumber = receiptdata1.ChequeNumber,
                            DDNumber = receiptdata1.DDNumber,
                            Narration =receiptdata1.Narration,
                            BranchId = 1,
                            CreatedOn = DateTime.Now
                        };
                        _db.tbl_AllReceiptsAndPayments.Add(receiptvm);
                        _db.SaveChanges();
                    }
                    
                }
                // Reached only when every save succeeded; makes all rows written above permanent
                // together.
                transaction.Commit();
                return Ok(1);
            }
            catch (Exception ex)
            {
                // Undoes every row saved so far in this request, then rethrows so the client sees
                // the failure instead of 1.
                transaction.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Same flow as the receipt action, for a payment voucher: each line's PaymentNumber and
        /// PaymentDate become the row's transaction number and date.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostPaymentpandl(PaymentCreditDebitListVM paymentdata1)
        {
            // Every line is stored or none: a line that fails undoes those saved before it.
            var transaction = _db.Database.BeginTransaction();
            try
            {
                // Same rule as for receipts: if either list is null, no row is written, the
                // transaction still commits and 1 is returned.
                if (paymentdata1.PaymentCreditList != null && paymentdata1.PaymentDebitList != null)
                {
                    for (var i = 0; i < paymentdata1.PaymentDebitList.Count; i++)
                    {
                        var accountId = paymentdata1.PaymentDebitList[i].DebitByAccountId;
                        // Two lookups per line, for code and for name; an unknown ID stores nulls
                        // in both.
                        var accountCode = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroupCode).FirstOrDefault();
                        var accountName = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroup).FirstOrDefault();

                        var paymentvm = new tbl_AllReceiptsAndPayments
                        {
                            VoucherType = paymentdata1.PaymentDebitList[i].VoucherType,
                            DebitORCredit = "Debit",
                            TransactionNumber = paymentdata1.PaymentDebitList[i].PaymentNumber,
                            AccountId = accountCode,
                            AccountName = accountName,
                            Amount = paymentdata1.PaymentDebitList[i].DebitAmount,
                            TransDate = Convert.ToDateTime(paymentdata1.PaymentDebitList[i].PaymentDate),
                            ChequeNumber = paymentdata1.ChequeNumber,
                            DDNumber = paymentdata1.DDNumber,
                            Narration = paymentdata1.Narration,
                            BranchId = 1,
                            CreatedOn = DateTime.Now
                        };
                        _db.tbl_AllReceiptsAndPayments.Add(paymentvm);
                       // Saved inside the transaction, so a later failing line removes this row
                       // again.
                       _db.SaveChanges();
                    }

                  
                    // Credit lines follow all debit lines, each saved as its own row marked
                    // Credit.
                    for (var i = 0; i < paymentdata1.PaymentCreditList.Count; i++)
                    {
                        var accountId = paymentdata1.PaymentCreditList[i].CreditToAccountId;
                        var accountCode = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroupCode).FirstOrDefault();
                        var accountName = _db.MinorGroupMasters.Where(c => c.ID.ToString() == accountId).Select(c => c.MinorGroup).FirstOrDefault();

                        var paymentvm = new tbl_AllReceiptsAndPayments
                        {
                            VoucherType = paymentdata1.PaymentCreditList[i].VoucherType,
                            DebitORCredit = "Credit",
                            TransactionNumber = paymentdata1.PaymentCreditList[i].PaymentNumber,
                            AccountId = accountCode,
                            AccountName = accountName,
                            Amount = paymentdata1.PaymentCreditList[i].CreditAmount,
                            TransDate = Convert.ToDateTime(paymentdata1.PaymentCreditList[i].PaymentDate),
                            ChequeNumber = paymentdata1.ChequeNumber,
                            DDNumber = paymentdata1.DDNumber,
                            Narration = paymentdata1.Narration,
                            BranchId = 1,
                            CreatedOn = DateTime.Now
                        };
                        _db.tbl_AllReceiptsAndPayments.Add(paymentvm);

                        _db.SaveChanges();
                    }

                 }
                // Commits every debit and credit row of this payment at once.
                transaction.Commit();
                return Ok(1);
            }
            catch (Exception ex)
            {
                // Discards all rows of this payment saved before the failure, then rethrows the
                // exception.
                transaction.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Releases the shared context only when disposing managed resources, then lets the base
        /// controller clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _db.Dispose();
            }
            base.Dispose(disposing);
        }

        #region PaymentEntry
        /// <summary>
        /// One credit line of a payment, bound from the request body.
        /// </summary>
        public class PaymentCreditList 
        {
            public int? PaymentNumber { get; set; }
            /// <summary>
            /// Compared as text with the master ID to find the group code and name stored on the
            /// row.
            /// </summary>
            public string CreditToAccountId { get; set; }
            public decimal? CreditAmount { get; set; }
            public decimal? CreditAccountCurrentBalance { get; set; }
            /// <summary>
            /// Passed to Convert.ToDateTime, so it must parse under the server's current culture.
            /// </summary>
            public string PaymentDate { get; set; }
            public string RemittanceDate { get; set; }
            public string VoucherType { get; set; }
            public int IndexId { get; set; }
        }
        /// <summary>
        /// One debit line of a payment; the action reads its number, account ID, amount, date and
        /// voucher type.
        /// </summary>
        public class PaymentDebitList
        {
            public int? PaymentNumber { get; set; }
            public string DebitByAccountId { get; set; }
            public decimal? DebitAmount { get; set; }
            public decimal? DebitAccountCurrentBalance { get; set; }
            public string PaymentDate { get; set; }
            public string RemittanceDate { get; set; }
            public string VoucherType { get; set; }
            public int IndexId { get; set; }
        }
        /// <summary>
        /// Body of a payment post: two line lists, plus header values that are copied onto every
        /// stored row.
        /// </summary>
        public class PaymentCreditDebitListVM
        {
            public string PaymentDate { get; set; }
            /// <summary>
            /// Must be non-null, together with PaymentDebitList, for any row to be written.
            /// </summary>
            public List<PaymentCreditList> PaymentCreditList { get; set; }
            public List<PaymentDebitList> PaymentDebitList { get; set; }
            public string ChequeNumber { get; set; }
            public string DDNumber { get; set; }
            public string Narration { get; set; }
            public int? BranchId { get; set; }
        }
        #endregion

        #region ReceiptPart
        /// <summary>
        /// One credit line of a receipt, bound from the request body.
        /// </summary>
        public class CreditList
        {
            public int? ReceiptNumber { get; set; }
            /// <summary>
            /// Matched as text against the master ID; the stored row gets the resolved code, not
            /// this value.
            /// </summary>
            public string CreditToAccountId { get; set; }
            public decimal? CreditAmount { get; set; }
            public decimal? CreditAccountCurrentBalance { get; set; }
            public string ReceiptDate { get; set; }
            public string RemittanceDate { get; set; }
            public string VoucherType { get; set; }
            public int IndexId { get; set; }
        }
        /// <summary>
        /// One debit line of a receipt; its DebitAmount becomes the row's amount.
        /// </summary>
        public class DebitList
        {
            public int? ReceiptNumber { get; set; }
            public string DebitByAccountId { get; set; }
            public decimal? DebitAmount { get; set; }
            public decimal? DebitAccountCurrentBalance { get; set; }
            /// <summary>
            /// Converted with Convert.ToDateTime; null becomes DateTime.MinValue, and unparseable
            /// text aborts the whole post.
            /// </summary>
            public string ReceiptDate { get; set; }
            public string RemittanceDate { get; set; }
            public string VoucherType { get; set; }
            public int IndexId { get; set; }
        }

        /// <summary>
        /// Body of a receipt post: debit and credit lines, plus the cheque number, DD number and
        /// narration shared by all rows.
        /// </summary>
        public class CreditDebitListVM
        {
            public string ReceiptDate { get; set; }
            /// <summary>
            /// Must be non-null, together with DebitList, or the action writes nothing and still
            /// returns 1.
            /// </summary>
            public List<CreditList> CreditList { get; set; }
            public List<DebitList> DebitList { get; set; }
            public string ChequeNumber { get; set; }
            public string DDNumber { get; set; }
            public string Narration { get; set; }
            public int? BranchId { get; set; }
        }   
        #endregion
    }
}
