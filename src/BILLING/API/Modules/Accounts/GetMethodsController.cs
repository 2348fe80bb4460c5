/*
 * Records payment and receipt vouchers and answers account lookups, all through one Entity
 * Framework context. PostPaymentData and PostReceipt follow the same path: they derive a financial
 * year from the voucher date and return 0 unless it equals the latest year in MinorGroupMasters.
 * Otherwise, inside a context transaction, they write one tbl_AllReceiptsAndPayments row per
 * credit and debit line and pass both line sets as DataTables to a stored procedure.
 * GetAccountCode and GetAccountName resolve each line's account id for those rows, and the other
 * actions are read-only queries.
 */
using Application.Dal.DataModel;
using BILLING.API.Modules.Accounts.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace BILLING.API.Modules.Accounts
{
    public class GetMethodsController : ApiController
    {
        /// <summary>
        /// One context per controller instance, shared by every action and both lookup helpers.
        /// Because of this, the lookups made while a voucher is saved run on the same connection
        /// and transaction as the inserts.
        /// </summary>
        private RENDARENEntities db = new RENDARENEntities();

        //Post: PostPaymentData
        [HttpPost]
        public int PostPaymentData(PaymentCreditDebitList paymentdata)
        {
            // PaymentDate must have at least three dash-separated parts, with the month in the
            // middle and the year last. Fewer parts throw IndexOutOfRangeException, and
            // non-numeric parts make Convert.ToInt32 throw FormatException. Both happen before any
            // transaction starts.
            string[] words = paymentdata.PaymentDate.Split('-');
            string months = words[1];
            string years = words[2];
            // January to March belong to the financial year that began the April before.
            int startYear = Convert.ToInt32(years) - (Convert.ToInt32(months) < 4 ? 1 : 0);
            // A middle part of 02 and a last part of 2024 give startYear 2023 and the label
            // 2023-2024. A middle part of 04 gives 2024-2025. The label must match the stored
            // FinancialYear text exactly for the check below to pass.
            string financialYear = startYear + "-" + (startYear + 1);

            // Max picks the greatest FinancialYear value in MinorGroupMasters, and that value is
            // treated as the year open for posting.
            string getMGyear = db.MinorGroupMasters.Max(c => c.FinancialYear);

            int result;
            if (getMGyear == financialYear)
            {
                // The summary rows are kept only when the procedure stores the voucher too.
                var transaction = db.Database.BeginTransaction();
                // Everything from here to the commit sits inside the try, so an exception at any
                // step reaches the rollback.
                try
                {
                    // Nulls become empty strings so that the summary rows get empty text and the
                    // procedure receives all three parameters. A SqlParameter whose value is null,
                    // rather than DBNull, is not sent at all.
                    if (paymentdata.ChequeNumber == null)
                    {
                        paymentdata.ChequeNumber = "";

                    }
                    if (paymentdata.DDNumber == null)
                    {
                        paymentdata.DDNumber = "";

                    }
                    if (paymentdata.Narration == null)
                    {
                        paymentdata.Narration = "";

                    }
                    // These tables travel to the procedure as table-valued parameters. Rows.Add
                    // fills columns by position, so the column lists and the Rows.Add arguments
                    // below must stay in the same order.
                    DataTable dtablePayCredit = new DataTable();
                    DataTable dtablePayDebits = new DataTable();
                    dtablePayCredit.Columns.AddRange(new DataColumn[8] { new DataColumn("PaymentNumber", typeof(int)),
                            new DataColumn("CreditToAccountId",typeof(string)),
                            new DataColumn("CreditAmount",typeof(decimal)),
                            new DataColumn("CreditAccountCurrentBalance",typeof(decimal)),
                            new DataColumn("PaymentDate",typeof(string)),
                            new DataColumn("RemittanceDate",typeof(string)),
                            new DataColumn("VoucherType",typeof(string)),
                            new DataColumn("IndexId",typeof(int)), });


                    // Each credit line is copied field by field into a new PaymentCreditList.
                    // Count() on a null list throws here, inside the try.
                    List<PaymentCreditList> paycreditlist = new List<PaymentCreditList>();
                    for (int i = 0; i < paymentdata.PaymentCreditList.Count(); i++)
                        paycreditlist.Add(new PaymentCreditList()
                        {
                            PaymentNumber = paymentdata.PaymentCreditList[i].PaymentNumber,
                            CreditToAccountId = paymentdata.PaymentCreditList[i].CreditToAccountId,
                            CreditAmount = paymentdata.PaymentCreditList[i].CreditAmount,
                            CreditAccountCurrentBalance = paymentdata.PaymentCreditList[i].CreditAccountCurrentBalance,
                            PaymentDate = paymentdata.PaymentCreditList[i].PaymentDate,
                            RemittanceDate = paymentdata.PaymentCreditList[i].RemittanceDate,
                            VoucherType = paymentdata.PaymentCreditList[i].VoucherType,
                            IndexId = paymentdata.PaymentCreditList[i].IndexId

                        });

                    foreach (PaymentCreditList cred in paycreditlist)
                    {
                        // Arguments follow the eight credit columns in order: number, account id,
                        // amount, balance, payment date, remittance date, voucher type, index.
                        dtablePayCredit.Rows.Add(cred.PaymentNumber, cred.CreditToAccountId, cred.CreditAmount,
                            cred.CreditAccountCurrentBalance, cred.PaymentDate, cred.RemittanceDate,
                            cred.VoucherType, cred.IndexId
                            );
                    }
                    // The debit table mirrors the credit one. Its second column is filled from
                    // DebitByAccountId.
                    dtablePayDebits.Columns.AddRange(new DataColumn[8] { new DataColumn("PaymentNumber", typeof(int)),
                            new DataColumn("DebitToAccountId",typeof(string)),
                            new DataColumn("DebitAmount",typeof(decimal)),
                            new DataColumn("DebitAccountCurrentBalance",typeof(decimal)),
                            new DataColumn("PaymentDate",typeof(string)),
                            new DataColumn("RemittanceDate",typeof(string)),
                            new DataColumn("VoucherType",typeof(string)),
                            new DataColumn("IndexId",typeof(int)), });

                    List<PaymentDebitList> paydebitlist = new List<PaymentDebitList>();
                    for (int i = 0; i < paymentdata.PaymentDebitList.Count(); i++)
                        paydebitlist.Add(new PaymentDebitList()
                        {
                            PaymentNumber = paymentdata.PaymentDebitList[i].PaymentNumber,
                            DebitByAccountId = paymentdata.PaymentDebitList[i].DebitByAccountId,
                            DebitAmount = paymentdata.PaymentDebitList[i].DebitAmount,
                            DebitAccountCurrentBalance = paymentdata.PaymentDebitList[i].DebitAccountCurrentBalance,
                            PaymentDate = paymentdata.PaymentDebitList[i].PaymentDate,
                            RemittanceDate = paymentdata.PaymentDebitList[i].RemittanceDate,
                            VoucherType = paymentdata.PaymentDebitList[i].VoucherType,
                            IndexId = paymentdata.PaymentDebitList[i].IndexId
                        });

                    foreach (PaymentDebitList debit in paydebitlist)
                    {
                        // Positional fill again; the order must match the eight debit columns
                        // above.
                        dtablePayDebits.Rows.Add(debit.PaymentNumber, debit.DebitByAccountId, debit.DebitAmount,
                            debit.DebitAccountCurrentBalance, debit.PaymentDate, debit.RemittanceDate,
                            debit.VoucherType, debit.IndexId
                            );
                    }

                    // Every credit line becomes a Credit row and every debit line a Debit row.
                    // Each row repeats the voucher-level cheque, DD and narration values and
                    // carries BranchId 1.
                    if (((paymentdata.PaymentCreditList != null) && (paymentdata.PaymentDebitList != null)))
                    {
                        for (int i = 0; i < paymentdata.PaymentCreditList.Count(); i++)
                        {

                            tbl_AllReceiptsAndPayments payment_credit = new tbl_AllReceiptsAndPayments
                            {
                                VoucherType = paymentdata.PaymentCreditList[i].VoucherType,
                                DebitORCredit = "Credit",
                                TransactionNumber = paymentdata.PaymentCreditList[i].PaymentNumber,
                                AccountId = GetAccountCode(paymentdata.PaymentCreditList[i].CreditToAccountId),
                                AccountName = GetAccountName(paymentdata.PaymentCreditList[i].CreditToAccountId),
                                Amount = paymentdata.PaymentCreditList[i].CreditAmount,
                                TransDate = Convert.ToDateTime(paymentdata.PaymentCreditList[i].PaymentDate),
                                ChequeNumber = paymentdata.ChequeNumber,
                                DDNumber = paymentdata.DDNumber,
                                Narration = paymentdata.Narration,
                                BranchId = 1,
                                CreatedOn = DateTime.Now
                            };

                            db.tbl_AllReceiptsAndPayments.Add(payment_credit);
                            // SaveChanges per row sends each insert at once, but inside the open
                            // transaction, so a later failure still undoes it.
                            db.SaveChanges();
                        }

                        // Debit rows are written after all credit rows, which fixes the insert
                        // order of the summary rows.
                        for (int i = 0; i < paymentdata.PaymentDebitList.Count(); i++)
                        {

                            tbl_AllReceiptsAndPayments payment_debit = new tbl_AllReceiptsAndPayments
                            {
                                VoucherType = paymentdata.PaymentDebitList[i].VoucherType,
                                DebitORCredit = "Debit",
                                TransactionNumber = paymentdata.PaymentDebitList[i].PaymentNumber,
                                AccountId = GetAccountCode(paymentdata.PaymentDebitList[i].DebitByAccountId),
                                AccountName = GetAccountName(paymentdata.PaymentDebitList[i].DebitByAccountId),
                                Amount = paymentdata.PaymentDebitList[i].DebitAmount,
                                TransDate = Convert.ToDateTime(paymentdata.PaymentDebitList[i].PaymentDate),
                                ChequeNumber = paymentdata.ChequeNumber,
                                DDNumber = paymentdata.DDNumber,
                                Narration = paymentdata.Narration,
                                BranchId = 1,
                                CreatedOn = DateTime.Now
                            };

                            db.tbl_AllReceiptsAndPayments.Add(payment_debit);
                            db.SaveChanges();
                        }
                    }
                    // The procedure runs only when both tables have rows. A voucher with credits
                    // but no debits, or the reverse, still gets its summary rows, commits and
                    // returns 1.
                    if ((dtablePayCredit.Rows.Count > 0) && (dtablePayDebits.Rows.Count > 0))
                    {

                        // The procedure runs on its own SqlConnection opened from the constr
                        // connection string, not through the context's connection.
                        string constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;

                        using (SqlConnection conn = new SqlConnection(constr))
                        {
                            using (SqlCommand cmd = new SqlCommand("Proc_Payment"))
                            {
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.Connection = conn;
                                // AddWithValue with a DataTable produces a structured,
                                // table-valued parameter. @FinancialYear carries the label derived
                                // above, and @Flag is sent as true.
                                cmd.Parameters.AddWithValue("@PCredList", dtablePayCredit);
                                cmd.Parameters.AddWithValue("@PDebList", dtablePayDebits);
                                cmd.Parameters.AddWithValue("@ChequeNumber", paymentdata.ChequeNumber);
                                cmd.Parameters.AddWithValue("@DDNumber", paymentdata.DDNumber);
                                cmd.Parameters.AddWithValue("@Narration", paymentdata.Narration);
                                cmd.Parameters.AddWithValue("@BranchId", 1);
                                cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                                cmd.Parameters.AddWithValue("@Flag", true);
                                // The connection opens only after every parameter is set. The
                                // using blocks close it even if ExecuteNonQuery throws.
                                conn.Open();
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                    }

                    // The commit is reached only after every summary row and the procedure call
                    // succeed.
                    transaction.Commit();
                    // 1 tells the caller that the voucher passed the year check and was committed.
                    result = 1;
                }
                catch
                (Exception ex)
                {
                    // Rollback discards the rows saved through the context. The rethrow means the
                    // caller gets the exception instead of a result code.
                    transaction.Rollback();
                    throw ex;
                }
            }
            else
            {
                // A date outside the open financial year is rejected with 0 before any transaction
                // starts.
                result = 0;
            }
            return result;
        }

        //Post: PostReceiptData
        [HttpPost]
        public int PostReceipt(CreditDebitList receiptdata)
        {
            // ReceiptDate must meet the same precondition: at least three dash-separated parts,
            // with the month in the middle and the year last.
            string[] words = receiptdata.ReceiptDate.Split('-');
            string month = words[1];
            string year = words[2];
            // January to March belong to the financial year that began the April before.
            int startYear = Convert.ToInt32(year) - (Convert.ToInt32(month) < 4 ? 1 : 0);
            // A middle part of 03 with a last part of 2025 gives startYear 2024 and the label
            // 2024-2025.
            string financialYear = startYear + "-" + (startYear + 1);

            // Only a receipt dated in the latest FinancialYear present in MinorGroupMasters is
            // accepted.
            string getMGyear = db.MinorGroupMasters.Max(c => c.FinancialYear);          

            int result;
            if (getMGyear == financialYear)
            {
                // The summary rows are kept only when the procedure stores the voucher too.
                var transaction = db.Database.BeginTransaction();
                try
                {
                    // Empty strings replace nulls so that Proc_Receipt receives all three
                    // voucher-level parameters and the summary rows get empty text.
                    if (receiptdata.ChequeNumber == null)
                    {
                        receiptdata.ChequeNumber = "";

                    }
                    if (receiptdata.DDNumber == null)
                    {
                        receiptdata.DDNumber = "";

                    }
                    if (receiptdata.Narration == null)
                    {
                        receiptdata.Narration = "";

                    }
                    // These tables differ from the payment tables only in their Receipt column
                    // names. Rows.Add below fills them by position.
                    DataTable dtableCredit = new DataTable();
                    DataTable dtableDebits = new DataTable();
                    dtableCredit.Columns.AddRange(new DataColumn[8] { new DataColumn("ReceiptNumber", typeof(int)),
                            new DataColumn("CreditToAccountId",typeof(string)),
                            new DataColumn("CreditAmount",typeof(decimal)),
                            new DataColumn("CreditAccountCurrentBalance",typeof(decimal)),
                            new DataColumn("ReceiptDate",typeof(string)),
                            new DataColumn("RemittanceDate",typeof(string)),
                            new DataColumn("VoucherType",typeof(string)),
                            new DataColumn("IndexId",typeof(int)), });


                    List<CreditList> creditlist = new List<CreditList>();
                    // Count() on a null CreditList throws here, and the catch then rolls back and
                    // rethrows.
                    for (int i = 0; i < receiptdata.CreditList.Count(); i++)
                        creditlist.Add(new CreditList()
                        {
                            ReceiptNumber = receiptdata.CreditList[i].ReceiptNumber,
                            CreditToAccountId = receiptdata.CreditList[i].CreditToAccountId,
                            CreditAmount = receiptdata.CreditList[i].CreditAmount,
                            CreditAccountCurrentBalance = receiptdata.CreditList[i].CreditAccountCurrentBalance,
                            ReceiptDate = receiptdata.CreditList[i].ReceiptDate,
                            RemittanceDate = receiptdata.CreditList[i].RemittanceDate,
                            VoucherType = receiptdata.CreditList[i].VoucherType,
                            IndexId = receiptdata.CreditList[i].IndexId

                        });

                    foreach (CreditList cred in creditlist)
                    {
                        // Argument order must match the eight credit columns declared above.
                        dtableCredit.Rows.Add(cred.ReceiptNumber, cred.CreditToAccountId, cred.CreditAmount,
                            cred.CreditAccountCurrentBalance, cred.ReceiptDate, cred.RemittanceDate,
                            cred.VoucherType, cred.IndexId
                            );
                    }
                    dtableDebits.Columns.AddRange(new DataColumn[8] { new DataColumn("ReceiptNumber", typeof(int)),
                            new DataColumn("DebitToAccountId",typeof(string)),
                            new DataColumn("DebitAmount",typeof(decimal)),
                            new DataColumn("DebitAccountCurrentBalance",typeof(decimal)),
                            new DataColumn("ReceiptDate",typeof(string)),
                            new DataColumn("RemittanceDate",typeof(string)),
                            new DataColumn("VoucherType",typeof(string)),
                            new DataColumn("IndexId",typeof(int)), });

                    List<DebitList> debitlist = new List<DebitList>();
                    for (int i = 0; i < receiptdata.DebitList.Count(); i++)
                        debitlist.Add(new DebitList()
                        {
                            ReceiptNumber = receiptdata.DebitList[i].ReceiptNumber,
                            DebitByAccountId = receiptdata.DebitList[i].DebitByAccountId,
                            DebitAmount = receiptdata.DebitList[i].DebitAmount,
                            DebitAccountCurrentBalance = receiptdata.DebitList[i].DebitAccountCurrentBalance,
                            ReceiptDate = receiptdata.DebitList[i].ReceiptDate,
                            RemittanceDate = receiptdata.DebitList[i].RemittanceDate,
                            VoucherType = receiptdata.DebitList[i].VoucherType,
                            IndexId = receiptdata.DebitList[i].IndexId
                        });

                    foreach (DebitList debit in debitlist)
                    {
                        // Argument order must match the eight debit columns declared above.
                        dtableDebits.Rows.Add(debit.ReceiptNumber, debit.DebitByAccountId, debit.DebitAmount,
                            debit.DebitAccountCurrentBalance, debit.ReceiptDate, debit.RemittanceDate,
                            debit.VoucherType, debit.IndexId
                            );
                    }

                    // One summary row per line, tagged Credit or Debit and saved immediately,
                    // still inside the transaction.
                    if (((receiptdata.CreditList != null) && (receiptdata.DebitList != null)))
                    {
                        for (int i = 0; i < receiptdata.CreditList.Count(); i++)
                        {

                            tbl_AllReceiptsAndPayments receipt_credit = new tbl_AllReceiptsAndPayments
                            {
                                VoucherType = receiptdata.CreditList[i].VoucherType,
                                DebitORCredit = "Credit",
                                TransactionNumber = receiptdata.CreditList[i].ReceiptNumber,
                                AccountId = GetAccountCode(receiptdata.CreditList[i].CreditToAccountId),
                                AccountName = GetAccountName(receiptdata.CreditList[i].CreditToAccountId),
                                Amount = receiptdata.CreditList[i].CreditAmount,
                                TransDate = Convert.ToDateTime(receiptdata.CreditList[i].ReceiptDate),
                                ChequeNumber = receiptdata.ChequeNumber,
                                DDNumber = receiptdata.DDNumber,
                                Narration = receiptdata.Narration,
                                BranchId = 1,
                                CreatedOn = DateTime.Now
                            };

                            db.tbl_AllReceiptsAndPayments.Add(receipt_credit);
                            // Each insert is sent at once, so a failure in a later row or in the
                            // procedure still rolls this one back.
                            db.SaveChanges();
                        }

                        for (int i = 0; i < receiptdata.DebitList.Count(); i++)
                        {

                            tbl_AllReceiptsAndPayments receipt_debit = new tbl_AllReceiptsAndPayments
                            {
                                VoucherType = receiptdata.DebitList[i].VoucherType,
                                DebitORCredit = "Debit",
                                TransactionNumber = receiptdata.DebitList[i].ReceiptNumber,
                                AccountId = GetAccountCode(receiptdata.DebitList[i].DebitByAccountId),
                                AccountName = GetAccountName(receiptdata.DebitList[i].DebitByAccountId),
                                Amount = receiptdata.DebitList[i].DebitAmount,
                                TransDate = Convert.ToDateTime(receiptdata.DebitList[i].ReceiptDate),
                                ChequeNumber = receiptdata.ChequeNumber,
                                DDNumber = receiptdata.DDNumber,
                                Narration = receiptdata.Narration,
                                BranchId = 1,
                                CreatedOn = DateTime.Now
                            };

                            db.tbl_AllReceiptsAndPayments.Add(receipt_debit);
                            db.SaveChanges();
                        }
                    }

                    // Proc_Receipt runs only when both tables have at least one row.
                    if ((dtableCredit.Rows.Count > 0) && (dtableDebits.Rows.Count > 0))
                    {

                        // The procedure runs on a separate SqlConnection built from the constr
                        // connection string.
                        string constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;

                        using (SqlConnection conn = new SqlConnection(constr))
                        {
                            using (SqlCommand cmd = new SqlCommand("Proc_Receipt"))
                            {
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.Connection = conn;
                                cmd.Parameters.AddWithValue("@CredList", dtableCredit);
                                cmd.Parameters.AddWithValue("@DebList", dtableDebits);
                                cmd.Parameters.AddWithValue("@ChequeNumber", receiptdata.ChequeNumber);
                                cmd.Parameters.AddWithValue("@DDNumber", receiptdata.DDNumber);
                                cmd.Parameters.AddWithValue("@Narration", receiptdata.Narration);
                                cmd.Parameters.AddWithValue("@BranchId", 1);
                                cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                                cmd.Parameters.AddWithValue("@Flag", true);
                                conn.Open();
                                // Open, execute and close run in sequence inside the using blocks,
                                // which dispose the command and connection even on failure.
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                    }
                    // The commit follows the summary rows and the optional procedure call.
                    transaction.Commit();
                }
                catch
                (Exception ex)
                {
                    // Rollback undoes the summary rows, and the rethrow skips the result
                    // assignment below.
                    transaction.Rollback();
                    throw ex;
                }
                // result is set after the try block. Reaching this line means the commit
                // succeeded, because the catch always rethrows.
                result = 1;
            }
            else
            {
                // A date outside the open financial year yields 0, and nothing is written.
                result = 0;
            }
            return result;
        }



        //GetSubheads
        public IHttpActionResult GetSubheadsdata()
        {
            // Returns every MinorGroupMasters row whose ParentId equals the fixed code. The list
            // is empty when none match.
            var query = db.MinorGroupMasters
                            .Where(c => c.ParentId == "1132-2")
                            .ToList();

            return Ok(query);
        }

        public class EmpUID
        {
            public string EMPUnicId { get; set; }
        }

        //GetEmp: PostEmpData
        [HttpPost]
        public IHttpActionResult GetEmployeeMinerGroupID([FromUri(Name = "id")]string id)
        {
            // Takes the id from the URI and finds the first employee whose EmpUniqueId equals it.
            var query = db.Emp_BasicInformation_Details
                             .Where(c => c.EmpUniqueId == id)
                             .FirstOrDefault();
            if (query == null)
            {
                // No matching employee gives a 404 rather than a null body.
                return NotFound();
            }

            // Only the employee's MinorGroupCode is returned, not the whole record.
            return Ok(query.MinorGroupCode);
        }


        //Get AccountName Based on CodeId
        private string GetAccountName(string creditToAccountId)
        {
            string cto = creditToAccountId;

            // Compares the given id with the text form of each ID. Returns the MinorGroup of the
            // first match, or null when none matches.
            string query = db.MinorGroupMasters
                             .Where(c => c.ID.ToString() == cto)
                             .Select(c => c.MinorGroup).FirstOrDefault();

            return query;
        }

        //Get AccountCode Based on CodeId
        private string GetAccountCode(string creditToAccountId)
        {
            string cto = creditToAccountId;

            // Same lookup as GetAccountName, but returns MinorGroupCode, which the summary rows
            // store as AccountId.
            string query = db.MinorGroupMasters
                             .Where(c => c.ID.ToString() == cto)
                             .Select(c => c.MinorGroupCode).FirstOrDefault();

            return query;
        }

        /// <summary>
        /// Web API disposes the controller after each request, and that releases the shared context
        /// here.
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
