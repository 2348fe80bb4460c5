/*
 * Records receipts as double-entry postings and lets them be edited later. PostReceipt works out
 * the financial year from the receipt date and replaces null text fields with empty strings. It
 * then passes the credit and debit lines as two tables to Proc_Receipt and writes one
 * sp_alltransactions row per debit line and per credit line, with account code and name read from
 * SubHeadMasters. PutReceipt rewrites the stored credit and debit detail rows of one receipt
 * number, logs the edit in tbl_RecPayEditDetails and updates the matching summary rows. Every
 * method reads and writes through the shared db context field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Http;
using Application.Dal.DataModel;
using BILLING.API.Modules.Accounts.Models;
using System.Configuration;

namespace BILLING.API.Modules.Accounts
{
    /// <summary>
    /// Every action and lookup helper goes through the db field. PostReceipt also opens its own
    /// ADO.NET connections for stored procedure calls.
    /// </summary>
    public class ReceiptController : ApiController
    {
        /// <summary>
        /// Returns 1 only after every write has finished, and any exception is rethrown. Each
        /// procedure call runs on its own connection with no enclosing transaction. If a later call
        /// fails, writes made by earlier calls stay in the database.
        /// </summary>
        [HttpPost]
        [Route("api/Receipt/PostReceipt")]
        public int PostReceipt(CreditDebitList receiptdata)
        {
            try
            {
                string financialYear = "";
                // Expects the date as day-month-year separated by '-', so words[1] is the month
                // and words[2] the year. Fewer than three parts gives IndexOutOfRangeException,
                // and non-numeric parts give FormatException.
                string[] words = receiptdata.ReceiptDate.Split('-');
                int month = Convert.ToInt32(words[1]);
                int year = Convert.ToInt32(words[2]);
                // The financial year runs from April to March. Month 3 of year Y gives "Y-1 to Y"
                // (for example "2023-2024" when Y is 2024), while month 4 of the same year gives
                // "2024-2025".
                if (month < 4)
                {
                    financialYear = string.Format("{0}-{1}", year - 1, year);
                }
                else
                {
                    financialYear = string.Format("{0}-{1}", year, year + 1);
                }
                // A SqlClient parameter whose value is null, rather than DBNull.Value, is sent as
                // not supplied. Blanking these fields lets both procedures always receive an empty
                // string instead.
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
                if (receiptdata.address == null)
                {
                    receiptdata.address = "";
                }
                if (receiptdata.areapin == null)
                {
                    receiptdata.areapin = "";
                }
                if (receiptdata.mobnum == null)
                {
                    receiptdata.mobnum = "";
                }
                if (receiptdata.pannum == null)
                {
                    receiptdata.pannum = "";
                }
                if (receiptdata.adharnum == null)
                {
                    receiptdata.adharnum = "";
                }
                if (receiptdata.name == null)
                {
                    receiptdata.name = "";
                }
                if (receiptdata.email == null)
                {
                    receiptdata.email = "";
                }
                if (receiptdata.modeofpayment == null)
                {
                    receiptdata.modeofpayment = "";
                }
                // dt1 holds the credit lines and dt2 the debit lines. They go to Proc_Receipt as
                // table-valued parameters.
                DataTable dt1 = new DataTable();
                DataTable dt2 = new DataTable();
                // Rows are added by position, so this column order and these types must match the
                // table type that Proc_Receipt expects for @CredList.
                dt1.Columns.AddRange(new DataColumn[8]
                {
                    new DataColumn(columnName: "ReceiptNumber", dataType: typeof(int)),
                    new DataColumn(columnName: "CreditToAccountId", dataType: typeof(string)),
                    new DataColumn(columnName: "CreditAmount", dataType: typeof(decimal)),
                    new DataColumn(columnName: "CreditAccountCurrentBalance", dataType: typeof(decimal)),
                    new DataColumn(columnName: "ReceiptDate", dataType: typeof(string)),
                    new DataColumn(columnName: "RemittanceDate", dataType: typeof(string)),
                    new DataColumn(columnName: "VoucherType", dataType: typeof(string)),
                    new DataColumn(columnName: "IndexId", dataType: typeof(int)),
                });
                List<CreditList> cr = new List<CreditList>();
                // A null CreditList throws NullReferenceException here. An empty list leaves dt1
                // without rows, which skips the Proc_Receipt call further down.
                for (int i = 0; i < receiptdata.CreditList.Count; i++)
                {
                    var subGroupCode = GetCreditToSubGroupCode(receiptdata.CreditList[i].CreditToAccountId);
                    // The en-IN culture reads day before month. An unreadable ReceiptDate throws
                    // FormatException, which stops the request before any database write.
                    DateTime receiptDate = DateTime.Parse(receiptdata.CreditList[i].ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    cr.Add(new CreditList()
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
                };
                foreach (var p in cr)
                {
                    // Values are listed in the same order as the dt1 columns. A value that can't
                    // be converted to the column type makes Rows.Add throw.
                    dt1.Rows.Add(p.ReceiptNumber, p.CreditToAccountId, p.CreditAmount, p.CreditAccountCurrentBalance, p.ReceiptDate, p.RemittanceDate, p.VoucherType, p.IndexId);
                };

                // Same layout as dt1, but with debit column names. It must match the table type
                // behind @DebList.
                dt2.Columns.AddRange(new DataColumn[8]
                {
                    new DataColumn(columnName: "ReceiptNumber", dataType: typeof(int)),
                    new DataColumn(columnName: "DebitToAccountId", dataType: typeof(string)),
                    new DataColumn(columnName: "DebitAmount", dataType: typeof(decimal)),
                    new DataColumn(columnName: "DebitAccountCurrentBalance", dataType: typeof(decimal)),
                    new DataColumn(columnName: "ReceiptDate", dataType: typeof(string)),
                    new DataColumn(columnName: "RemittanceDate", dataType: typeof(string)),
                    new DataColumn(columnName: "VoucherType", dataType: typeof(string)),
                    new DataColumn(columnName: "IndexId", dataType: typeof(int)),
                });
                List<DebitList> dr = new List<DebitList>();
                // A null DebitList throws here. An empty list leaves dt2 empty and skips
                // Proc_Receipt.
                for (int i = 0; i < receiptdata.DebitList.Count; i++)
                {
                    var subGroupCode = GetCreditToSubGroupCode(receiptdata.DebitList[i].DebitByAccountId);
                    // Same en-IN parse as for the credit lines, so a bad debit date also fails
                    // before anything is written.
                    DateTime receiptDate = DateTime.Parse(receiptdata.DebitList[i].ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    dr.Add(new DebitList()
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
                };
                foreach (var p in dr)
                {
                    // DebitByAccountId is stored in the column named DebitToAccountId. The name
                    // changes here but the position stays the same.
                    dt2.Rows.Add(p.ReceiptNumber, p.DebitByAccountId, p.DebitAmount, p.DebitAccountCurrentBalance, p.ReceiptDate, p.RemittanceDate, p.VoucherType, p.IndexId);
                };

                // Proc_Receipt runs only when there is at least one credit line and at least one
                // debit line. The two sp_alltransactions loops below run in every case, so a
                // one-sided receipt still writes its per-line rows.
                if (dt1.Rows.Count > 0 && dt2.Rows.Count > 0)
                {
                    // Reads the connection string named "constr" from the application
                    // configuration. If that entry is missing, indexing returns null and
                    // .ConnectionString throws.
                    string constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                    using (SqlConnection con = new SqlConnection(constr))
                    {
                        using (SqlCommand cmd = new SqlCommand("Proc_Receipt"))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Connection = con;
                            // AddWithValue with a DataTable value gives a structured, table-valued
                            // parameter.
                            cmd.Parameters.AddWithValue("@CredList", dt1);
                            cmd.Parameters.AddWithValue("@DebList", dt2);
                            cmd.Parameters.AddWithValue("@ChequeNumber", receiptdata.ChequeNumber);
                            cmd.Parameters.AddWithValue("@DDNumber", receiptdata.DDNumber);
                            cmd.Parameters.AddWithValue("@Narration", receiptdata.Narration);
                            cmd.Parameters.AddWithValue("@address", receiptdata.address);
                            cmd.Parameters.AddWithValue("@areapin", receiptdata.areapin);
                            cmd.Parameters.AddWithValue("@mobnum", receiptdata.mobnum);
                            cmd.Parameters.AddWithValue("@pannum", receiptdata.pannum);
                            cmd.Parameters.AddWithValue("@adharnum", receiptdata.adharnum);
                            cmd.Parameters.AddWithValue("@name", receiptdata.name);
                            cmd.Parameters.AddWithValue("@email", receiptdata.email);
                            cmd.Parameters.AddWithValue("@modeofpayment", receiptdata.modeofpayment);
                            cmd.Parameters.AddWithValue("@BranchId", receiptdata.BranchId);
                            // Receives the "Y-1 to Y" or "Y to Y+1" text computed at the top of
                            // the method.
                            cmd.Parameters.AddWithValue("@FinancialYear", financialYear);
                            cmd.Parameters.AddWithValue("@Flag", true);
                            con.Open();
                            cmd.ExecuteNonQuery();
                            con.Close();
                        }
                    }
                }

                // Writes one summary row per debit line. Two separate queries fetch the account's
                // SubHeadCode and SubHead by comparing the string form of ID with
                // DebitByAccountId. If no row matches, both values are null and those parameters
                // are sent as not supplied.
                for (int i = 0; i < receiptdata.DebitList.Count; i++)
                {
                    Console.WriteLine('1');
                    string acccode1 = receiptdata.DebitList[i].DebitByAccountId;
                    // TransDate is the line's own date parsed with en-IN, not the header
                    // ReceiptDate that was split above.
                    DateTime TransDate = DateTime.Parse(receiptdata.DebitList[i].ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    var SubHeadCode = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode1).Select(c => c.SubHeadCode).FirstOrDefault();
                    var SubHead = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode1).Select(c => c.SubHead).FirstOrDefault();
                    string constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                    using (SqlConnection con = new SqlConnection(constr))
                    {
                        using (SqlCommand cmd = new SqlCommand("sp_alltransactions"))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Connection = con;
                            cmd.Parameters.AddWithValue("@VoucherType", receiptdata.DebitList[i].VoucherType);
                            // PutReceipt later checks this exact text ("Credit") to decide which
                            // summary rows get their account changed, so these literals must stay
                            // in step with it.
                            cmd.Parameters.AddWithValue("@DebitORCredit", "Debit");
                            // The receipt number becomes TransactionNumber. PutReceipt finds rows
                            // by TransactionNumber and by VoucherType "Receipt", so only lines
                            // sent with that VoucherType can be edited later.
                            cmd.Parameters.AddWithValue("@TransactionNumber", receiptdata.DebitList[i].ReceiptNumber);
                            cmd.Parameters.AddWithValue("@AccountId", SubHeadCode);
                            cmd.Parameters.AddWithValue("@AccountName", SubHead);
                            cmd.Parameters.AddWithValue("@Amount", receiptdata.DebitList[i].DebitAmount);
                            cmd.Parameters.AddWithValue("@ChequeNumber", receiptdata.ChequeNumber);
                            cmd.Parameters.AddWithValue("@DDNumber", receiptdata.DDNumber);
                            cmd.Parameters.AddWithValue("@Narration", receiptdata.Narration);
                            cmd.Parameters.AddWithValue("@BranchId", receiptdata.BranchId);
                            // Takes the server's local time at each call, so the rows of one
                            // receipt can carry slightly different CreatedOn values.
                            cmd.Parameters.AddWithValue("@CreatedOn", DateTime.Now);
                            cmd.Parameters.AddWithValue("@TransDate", TransDate);
                            cmd.Parameters.AddWithValue("@address", receiptdata.address);
                            cmd.Parameters.AddWithValue("@areapin", receiptdata.areapin);
                            cmd.Parameters.AddWithValue("@mobnum", receiptdata.mobnum);
                            cmd.Parameters.AddWithValue("@pannum", receiptdata.pannum);
                            cmd.Parameters.AddWithValue("@adharnum", receiptdata.adharnum);
                            cmd.Parameters.AddWithValue("@name", receiptdata.name);
                            cmd.Parameters.AddWithValue("@email", receiptdata.email);
                            cmd.Parameters.AddWithValue("@modeofpayment", receiptdata.modeofpayment);
                            // Every row written here gets the same fixed "-" as its voucher
                            // number.
                            cmd.Parameters.AddWithValue("@vouchernumber", "-");
                            con.Open();
                            cmd.ExecuteNonQuery();
                            con.Close();
                        }
                    }
                }
                // Mirrors the debit loop for the credit lines. It runs after all debit rows are
                // written and marks each row "Credit" with its CreditAmount.
                for (int i = 0; i < receiptdata.CreditList.Count; i++)
                {
                    string acccode1 = receiptdata.CreditList[i].CreditToAccountId;
                    DateTime TransDate = DateTime.Parse(receiptdata.CreditList[i].ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    // Looks up CreditToAccountId in SubHeadMasters, the same table the debit lines
                    // use.
                    var SubHeadCode = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode1).Select(c => c.SubHeadCode).FirstOrDefault();
                    var SubHead = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode1).Select(c => c.SubHead).FirstOrDefault();
                    string constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                    using (SqlConnection con = new SqlConnection(constr))
                    {
                        using (SqlCommand cmd = new SqlCommand("sp_alltransactions"))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Connection = con;
                            cmd.Parameters.AddWithValue("@VoucherType", receiptdata.CreditList[i].VoucherType);
                            cmd.Parameters.AddWithValue("@DebitORCredit", "Credit");
                            cmd.Parameters.AddWithValue("@TransactionNumber", receiptdata.CreditList[i].ReceiptNumber);
                            cmd.Parameters.AddWithValue("@AccountId", SubHeadCode);
                            cmd.Parameters.AddWithValue("@AccountName", SubHead);
                            cmd.Parameters.AddWithValue("@Amount", receiptdata.CreditList[i].CreditAmount);
                            cmd.Parameters.AddWithValue("@ChequeNumber", receiptdata.ChequeNumber);
                            cmd.Parameters.AddWithValue("@DDNumber", receiptdata.DDNumber);
                            cmd.Parameters.AddWithValue("@Narration", receiptdata.Narration);
                            cmd.Parameters.AddWithValue("@BranchId", receiptdata.BranchId);
                            cmd.Parameters.AddWithValue("@CreatedOn", DateTime.Now);
                            cmd.Parameters.AddWithValue("@TransDate", TransDate);
                            cmd.Parameters.AddWithValue("@address", receiptdata.address);
                            cmd.Parameters.AddWithValue("@areapin", receiptdata.areapin);
                            cmd.Parameters.AddWithValue("@mobnum", receiptdata.mobnum);
                            cmd.Parameters.AddWithValue("@pannum", receiptdata.pannum);
                            cmd.Parameters.AddWithValue("@adharnum", receiptdata.adharnum);
                            cmd.Parameters.AddWithValue("@name", receiptdata.name);
                            cmd.Parameters.AddWithValue("@email", receiptdata.email);
                            cmd.Parameters.AddWithValue("@modeofpayment", receiptdata.modeofpayment);
                            cmd.Parameters.AddWithValue("@vouchernumber", "-");
                            con.Open();
                            cmd.ExecuteNonQuery();
                            con.Close();

                        }
                    }
                }
                // Callers always get 1 on success. A failure shows up only as an exception.
                return 1;
            }
            catch (Exception e)
            {
                // Rethrows the caught exception to the Web API pipeline.
                throw e;
            }
        }
        /// <summary>
        /// Returns the SubHeadCode of the first SubHeadMasters row whose ID, as a string, equals
        /// the given id, or null if no row matches. GetCreditToAccountCode and
        /// GetDebitByAccountCode run the same query.
        /// </summary>
        private string GetCreditToSubGroupCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string v = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHeadCode).FirstOrDefault();
            return v;
        }
        /// <summary>
        /// Returns the MinorGroup text of the first MinorGroupMasters row whose ID string matches,
        /// or null.
        /// </summary>
        [HttpGet]
        private string GetAccountName(string creditToAccountId)
        {
            string id = creditToAccountId;
            string v = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroup).FirstOrDefault();
            return v;
        }
        /// <summary>
        /// Returns the MinorGroupCode of the first MinorGroupMasters row whose ID string matches,
        /// or null.
        /// </summary>
        [HttpGet]
        private string GetAccountCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string v = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroupCode).FirstOrDefault();
            return v;
        }
        /// <summary>
        /// Returns the SubHead name of the first SubHeadMasters row whose ID string matches, or
        /// null.
        /// </summary>
        private string GetCreditToAccountName(string creditToAccountId)
        {
            string id = creditToAccountId;
            string v = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHead).FirstOrDefault();
            return v;
        }
        private string GetCreditToAccountCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string v = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHeadCode).FirstOrDefault();
            return v;
        }
        /// <summary>
        /// Same query as GetCreditToAccountName. Only the parameter name differs.
        /// </summary>
        private string GetDebitByAccountName(string debitByAccountId)
        {
            string id = debitByAccountId;
            string v = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHead).FirstOrDefault();
            return v;
        }
        private string GetDebitByAccountCode(string debitByAccountId)
        {
            string id = debitByAccountId;
            string v = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHeadCode).FirstOrDefault();
            return v;
        }
        /// <summary>
        /// Used by PutReceipt to turn CredToAccountId into the code stored in CreditToAccountId and
        /// in the summary AccountId. The id is resolved against MinorGroupMasters, whereas
        /// PostReceipt resolves line accounts against SubHeadMasters.
        /// </summary>
        private string GetCreditToMinorGroupCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string v = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroupCode).FirstOrDefault();
            return v;
        }
        /// <summary>
        /// Returns the MinorGroup name used by PutReceipt for CreditToAccountName and for the
        /// summary AccountName.
        /// </summary>
        private string GetDebitToMinorGroupName(string debitByAccountId)
        {
            string id = debitByAccountId;
            string v = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroup).FirstOrDefault();
            return v;
        }
        /// <summary>
        /// Sets OpeningBalance on every tbl_OBCB row whose Id and AccountID both match the request.
        /// When nothing matches, no row changes and the reply is still Ok("1").
        /// </summary>
        [HttpPost]
        public IHttpActionResult updateob(tbl_OBCB data)
        {
            List<tbl_OBCB> balances = db.tbl_OBCB.Where(c => c.Id == data.Id && c.AccountID == data.AccountID).ToList();
            for (int i = 0; i < balances.Count; i++)
            {
                balances[i].OpeningBalance = data.OpeningBalance;
                db.Entry(balances[i]).State = System.Data.Entity.EntityState.Modified;
                // Saves after each row, so a failure on a later row leaves the earlier rows
                // updated.
                db.SaveChanges();
            }
            return Ok("1");
        }
        /// <summary>
        /// Edits one receipt in a fixed order: credit detail, debit detail, audit row, then summary
        /// rows. Each step saves before the next one starts, so a failure partway keeps the steps
        /// already saved. Exceptions are rethrown.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<IHttpActionResult> PutReceipt(recUpdateVM data1)
        {
            try
            {
                // FirstOrDefault returns null when no credit detail exists for the number, and the
                // next line then throws before anything is saved. If several rows share the
                // number, only the first is changed.
                ReceiptCreditDetail data = db.ReceiptCreditDetails.Where(c => c.ReceiptNumber == data1.ReceiptNumber).FirstOrDefault();
                data.ReceiptNumber = data1.ReceiptNumber;
                data.ReceiptDate = data1.ReceiptDate;
                data.name = data1.name;
                data.mobnum = data1.mobnum;
                data.Narration = data1.Narration;
                data.pannum = data1.pannum;
                data.address = data1.address;
                data.adharnum = data1.adharnum;
                data.areapin = data1.areapin;
                data.ChequeNumber = data1.ChequeNumber;
                data.CreditAmount = data1.CreditAmount;
                // The account name and code both come from MinorGroupMasters for the same
                // CredToAccountId. A non-matching id stores nulls in both fields.
                data.CreditToAccountName = GetDebitToMinorGroupName(data1.CredToAccountId);
                data.CreditToAccountId = GetCreditToMinorGroupCode(data1.CredToAccountId);
                // Marks the whole entity Modified, so every column is written back, not only the
                // ones assigned above.
                await System.Threading.Tasks.Task.Run(() => db.Entry(data).State = System.Data.Entity.EntityState.Modified);
                // The credit change is saved before the debit row is looked up. A missing debit
                // row therefore throws after the credit edit is already stored.
                await db.SaveChangesAsync();

                ReceiptDebitDetail data2 = db.ReceiptDebitDetails.Where(c => c.ReceiptNumber == data1.ReceiptNumber).FirstOrDefault();
                data2.ReceiptNumber = data1.ReceiptNumber;
                data2.ReceiptDate = data1.ReceiptDate;
                data2.name = data1.name;
                data2.mobnum = data1.mobnum;
                data2.Narration = data1.Narration;
                data2.pannum = data1.pannum;
                data2.address = data1.address;
                data2.adharnum = data1.adharnum;
                data2.areapin = data1.areapin;
                data2.ChequeNumber = data1.ChequeNumber;
                // The debit side takes the same new amount as the credit side, which keeps the two
                // detail rows equal. The debit account is left unchanged.
                data2.DebitAmount = data1.CreditAmount;
                await System.Threading.Tasks.Task.Run(() => db.Entry(data2).State = System.Data.Entity.EntityState.Modified);
                await db.SaveChangesAsync();

                // Audit entry for the edit. ChangedAmt holds the new amount as text, and
                // VoucherNumber holds the receipt number.
                tbl_RecPayEditDetails editdata = new tbl_RecPayEditDetails();
                editdata.ChangedAmt = Convert.ToString(data1.CreditAmount);
                editdata.CreatedOn = DateTime.Now;
                editdata.Ename = data1.Ename;
                editdata.Ereason = data1.Ereason;
                editdata.VoucherNumber = data1.ReceiptNumber;
                editdata.VoucherType = "Receipt";
                db.tbl_RecPayEditDetails.Add(editdata);
                db.SaveChanges();

                // Matches summary rows by TransactionNumber and the literal VoucherType "Receipt".
                // This picks up both the Debit and the Credit rows that PostReceipt wrote for
                // lines with that voucher type.
                List<tbl_AllReceiptsAndPayments> summarydata = db.tbl_AllReceiptsAndPayments.Where(c => c.TransactionNumber == data1.ReceiptNumber && c.VoucherType == "Receipt").ToList();
                for (int i = 0; i < summarydata.Count; i++)
                {
                    // Every matched row, debit or credit, gets the new amount and date.
                    summarydata[i].Amount = data1.CreditAmount;
                    // A bad ReceiptDate throws here, after the detail and audit changes are
                    // already saved.
                    summarydata[i].TransDate = DateTime.Parse(data1.ReceiptDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                    // Only rows marked "Credit" are moved to the new account. Debit rows keep
                    // their account.
                    if (summarydata[i].DebitORCredit == "Credit")
                    {
                        summarydata[i].AccountId = GetCreditToMinorGroupCode(data1.CredToAccountId);
                        summarydata[i].AccountName = GetDebitToMinorGroupName(data1.CredToAccountId);
                    }
                    await System.Threading.Tasks.Task.Run(() => db.Entry(summarydata[i]).State = System.Data.Entity.EntityState.Modified);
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
        /// Entity Framework context shared by every action and helper in this controller instance.
        /// It is created when the controller is constructed.
        /// </summary>
        RENDARENEntities db = new RENDARENEntities();
        /// <summary>
        /// Request body for PutReceipt. Its fields are copied into the detail, audit and summary
        /// rows.
        /// </summary>
        public class recUpdateVM
        {
            public int ReceiptNumber { get; set; }
            /// <summary>
            /// Stored as-is on the detail rows, and parsed with en-IN (day before month) for the
            /// summary TransDate.
            /// </summary>
            public string ReceiptDate { get; set; }
            public string ChequeNumber { get; set; }
            public string DDNumber { get; set; }
            public string Narration { get; set; }
            public string address { get; set; }
            public string areapin { get; set; }
            public string mobnum { get; set; }
            public string pannum { get; set; }
            public string adharnum { get; set; }
            public string name { get; set; }
            public string email { get; set; }
            /// <summary>
            /// This single amount is written to the credit detail, the debit detail, the audit row
            /// and every matched summary row.
            /// </summary>
            public decimal CreditAmount { get; set; }
            public string Ename { get; set; }
            public string Ereason { get; set; }
            public DateTime CreatedOn { get; set; }
            public string VoucherType { get; set; }
            public int VoucherNumber { get; set; }
            public int ChangedAmt { get; set; }
            /// <summary>
            /// Compared with the string form of MinorGroupMasters.ID to find the new credit
            /// account's code and name.
            /// </summary>
            public string CredToAccountId { get; set; }
        }
    }
}
