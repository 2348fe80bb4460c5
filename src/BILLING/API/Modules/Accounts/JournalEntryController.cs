/*
 * Accepts journal and contra vouchers over HTTP, each made of a credit list and a debit list. It
 * copies every line into an ADO.NET DataTable and passes both tables to a SQL Server stored
 * procedure as table-valued parameters. The journal path first looks up each account's minor group
 * code through the Entity Framework context held in db, and it stops early with Ok("null") when
 * any account's first two code segments equal "1132-2"; the contra path has no such check. Both
 * paths write only when both tables have at least one row, and they otherwise still answer 200 OK.
 * The db context lives as long as the controller and is released in Dispose.
 */
using Application.Dal.DataModel;
using BILLING.API.Modules.Accounts.Models;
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
    public class JournalEntryController : ApiController
    {
        #region Global Variable

        /// <summary>
        /// Entity Framework context shared by every action and helper of one controller instance;
        /// Web API creates a controller per request, so this context lives for one request and is
        /// freed in Dispose.
        /// </summary>
        CPSEntities db = new CPSEntities();
        #endregion
        #region Journal Entry

        /// <summary>
        /// API  for  Journal Entry Data Insert
        /// </summary>
        /// <param name="journalentrydata"></param>
        /// <returns>returns response of journalentry</returns>
        [Route("api/JournalEntry/PostJournalEntryData/")]
        public IHttpActionResult PostJournalEntryData(JournalEntryCreditDebitList journalentrydata)
        {
            // Checks every credit line before anything is built; a single matching account ends
            // the whole request, so nothing reaches the database.
            foreach (var v in journalentrydata.JournalEntryCreditList)
            {
                // The account id is compared with MinorGroupMasters.ID turned to text, so the
                // lookup returns null when no row has that id.
                var MinorGroupCodeDB = GetCreditToMinorGroupCode(v.CreditToAccountId);
                // Splitting needs a code with at least one hyphen: a null code throws
                // NullReferenceException and a code without a hyphen throws
                // IndexOutOfRangeException at codeParts[1], and either surfaces as a server error.
                string[] codeParts = MinorGroupCodeDB.Split('-');
                // Only the first two segments are compared: "1132-2-07" becomes "1132-2" and
                // matches, while "1132-20" splits into "1132" and "20", gives "1132-20" and does
                // not match.
                var Currentaccountcode = codeParts[0] + "-" + codeParts[1];

                if (Currentaccountcode == "1132-2")
                {
                    // Answers 200 with the string "null" as the body rather than an error status,
                    // so callers must read the body to tell that no voucher was saved.
                    return Ok("null");
                }
            }
            // Same check for the debit lines; it runs only when no credit line matched.
            foreach (var v in journalentrydata.JournalEntryDebitList)
            {
                var MinorGroupCodeDB = GetDebitToMinorGroupCode(v.DebitByAccountId);
                string[] codeParts = MinorGroupCodeDB.Split('-');
                var Currentaccountcode = codeParts[0] + "-" + codeParts[1];

                if (Currentaccountcode == "1132-2")
                {
                    return Ok("null");
                }
            }

            // A null narration becomes an empty string, so @Narration never receives a C# null,
            // which ADO.NET does not send as SQL NULL.
            if (journalentrydata.Narration == null)
            {
                journalentrydata.Narration = "";
            }
            // Both tables are sent as table-valued parameters whose columns are matched by
            // position, so the column order here and the argument order in Rows.Add must stay in
            // step with the procedure's table type.
            DataTable JCredit = new DataTable();
            DataTable JDebit = new DataTable();
            JCredit.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("JournalEntryNumber",typeof(int)),
                new DataColumn("CreditToAccountId",typeof(string)),
                new DataColumn("CreditAmount",typeof(decimal)),
                new DataColumn("CreditAccountCurrentBalance",typeof(decimal)),
                new DataColumn("JournalEntryDate",typeof(string)),
                new DataColumn("RemittanceDate",typeof(string)),
                new DataColumn("VoucherType",typeof(string)),
                new DataColumn("IndexId",typeof(int))
            });
            // Copies each credit line field by field into a fresh list; the rows added to JCredit
            // come from these copies and hold the same values as the request.
            List<JournalEntryCreditList> listCreditnew = new List<JournalEntryCreditList>();
            for (int i = 0; i < journalentrydata.JournalEntryCreditList.Count; i++)
            {
                listCreditnew.Add(new JournalEntryCreditList
                {
                    JournalEntryNumber = journalentrydata.JournalEntryCreditList[i].JournalEntryNumber,
                    CreditToAccountId = journalentrydata.JournalEntryCreditList[i].CreditToAccountId,
                    CreditAmount = journalentrydata.JournalEntryCreditList[i].CreditAmount,
                    CreditAccountCurrentBalance = journalentrydata.JournalEntryCreditList[i].CreditAccountCurrentBalance,
                    JournalEntryDate = journalentrydata.JournalEntryCreditList[i].JournalEntryDate,
                    RemittanceDate = journalentrydata.JournalEntryCreditList[i].RemittanceDate,
                    VoucherType = journalentrydata.JournalEntryCreditList[i].VoucherType,
                    IndexId = journalentrydata.JournalEntryCreditList[i].IndexId,


                });
            }
            foreach (var c in listCreditnew)
            {
                // Rows.Add maps its arguments to columns by position, so this argument order must
                // follow the column list above.
                JCredit.Rows.Add(
                    c.JournalEntryNumber, c.CreditToAccountId, c.CreditAmount, c.CreditAccountCurrentBalance,
                    c.JournalEntryDate, c.RemittanceDate, c.VoucherType, c.IndexId);
            }

            // DataTable for Debit List
            JDebit.Columns.AddRange(new DataColumn[]
            {
                 new DataColumn("JournalEntryNumber",typeof(int)),
                new DataColumn("DebitToAccountId",typeof(string)),
                new DataColumn("DebitAmount",typeof(decimal)),
                new DataColumn("DebitAccountCurrentBalance",typeof(decimal)),
                new DataColumn("JournalEntryDate",typeof(string)),
                new DataColumn("RemittanceDate",typeof(string)),
                new DataColumn("VoucherType",typeof(string)),
                new DataColumn("IndexId",typeof(int))
            });
            // DebitByAccountId is written into the column named DebitToAccountId; because the
            // table travels by position, the differing name has no effect on the call.
            List<JournalEntryDebitList> listDebitnew = new List<JournalEntryDebitList>();
            for (int i = 0; i < journalentrydata.JournalEntryDebitList.Count; i++)
            {

                listDebitnew.Add(new JournalEntryDebitList
                {
                    JournalEntryNumber = journalentrydata.JournalEntryDebitList[i].JournalEntryNumber,
                    DebitByAccountId = journalentrydata.JournalEntryDebitList[i].DebitByAccountId,
                    DebitAmount = journalentrydata.JournalEntryDebitList[i].DebitAmount,
                    DebitAccountCurrentBalance = journalentrydata.JournalEntryDebitList[i].DebitAccountCurrentBalance,
                    JournalEntryDate = journalentrydata.JournalEntryDebitList[i].JournalEntryDate,
                    RemittanceDate = journalentrydata.JournalEntryDebitList[i].RemittanceDate,
                    VoucherType = journalentrydata.JournalEntryDebitList[i].VoucherType,
                    IndexId = journalentrydata.JournalEntryDebitList[i].IndexId,

                });

            }
            foreach (var c in listDebitnew)
            {
                JDebit.Rows.Add(
                    c.JournalEntryNumber, c.DebitByAccountId, c.DebitAmount, c.DebitAccountCurrentBalance,
                    c.JournalEntryDate, c.RemittanceDate, c.VoucherType, c.IndexId);
            }
            // Both lists must hold at least one line for the voucher to be written; if either is
            // empty, the database is skipped and the method still returns Ok().
            if (JCredit.Rows.Count > 0 && JDebit.Rows.Count > 0)
            {

                // Reads the connection string named constr from the application configuration; a
                // missing entry makes ConnectionStrings return null and throws
                // NullReferenceException here.
                string constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                using (SqlConnection con = new SqlConnection(constr))

                {

                    // All persistence for the journal voucher happens in this one procedure call;
                    // the controller itself inserts no rows.
                    using (SqlCommand cmd = new SqlCommand("Proc_JournalEntry"))
                    {

                        {

                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Connection = con;
                            cmd.Parameters.AddWithValue("@JCredList", JCredit);
                            cmd.Parameters.AddWithValue("@JDebList", JDebit);
                            cmd.Parameters.AddWithValue("@Narration", journalentrydata.Narration); //Narration
                            // Branch is always sent as 1, whatever the request holds.
                            cmd.Parameters.AddWithValue("@BranchId", 1);

                            // The connection opens only after the command is fully built; the
                            // using block closes it even if ExecuteNonQuery throws.
                            con.Open();
                            cmd.ExecuteNonQuery();
                            con.Close();
                        }
                    }
                }
            }

            // Reached both after a successful write and when either list was empty, so a bare 200
            // OK does not prove a voucher was stored.
            return Ok();
        }

        /// <summary>
        /// Resolves an account id to its minor group code through db, and FirstOrDefault gives null
        /// when no row matches. Because ID is converted with ToString, the match is textual, so
        /// "007" would not match ID 7.
        /// </summary>
        private string GetDebitToMinorGroupCode(string debitByAccountId)
        {
            string MinorId = debitByAccountId;
            string GetDebitMinorGroupCode = db.MinorGroupMasters.Where(c => c.ID.ToString() == MinorId).Select(x => x.MinorGroupCode).FirstOrDefault();
            return GetDebitMinorGroupCode;
        }
        /// <summary>
        /// Same lookup as GetDebitToMinorGroupCode, applied to credit account ids.
        /// </summary>
        private string GetCreditToMinorGroupCode(string creditToAccountId)
        {
            string MinorId = creditToAccountId;
            string GetCreditMinorGroupCode = db.MinorGroupMasters.Where(c => c.ID.ToString() == MinorId).Select(x => x.MinorGroupCode).FirstOrDefault();
            return GetCreditMinorGroupCode;
        }
        /// <summary>
        /// Returns the MinorGroup name column instead of the code, using the same textual id match.
        /// </summary>
        private string GetDebitToMinorGroupName(string debitByAccountId)
        {
            string MinorId = debitByAccountId;
            string GetDebitMinorGroupname = db.MinorGroupMasters.Where(c => c.ID.ToString() == MinorId).Select(x => x.MinorGroup).FirstOrDefault();
            return GetDebitMinorGroupname;
        }
        /// <summary>
        /// Credit-side twin of GetDebitToMinorGroupName, returning the same MinorGroup column.
        /// </summary>
        private string GetCreditToMinorGroupName(string creditToAccountId)
        {
            string MinorId = creditToAccountId;
            string GetCreditMinorGroupname = db.MinorGroupMasters.Where(c => c.ID.ToString() == MinorId).Select(x => x.MinorGroup).FirstOrDefault();
            return GetCreditMinorGroupname;
        }
        #endregion

        #region Contra Entry

        /// <summary>
        /// API  for  Contra Entry Data Insert
        /// </summary>
        /// <param name="contraentrydata"></param>
        /// <returns>returns response of contraentry</returns>
        [Route("api/JournalEntry/PostContraEntryData/")]
        public IHttpActionResult PostContraEntryData(ContraEntryCreditDebitList contraentrydata)
        {
            // Any exception is caught and thrown again, so failures still reach Web API as a
            // server error.
            try
            {
                // Same null-to-empty rule as the journal path, so @Narration always carries a
                // value.
                if (contraentrydata.Narration == null)
                {
                    contraentrydata.Narration = "";
                }
                DataTable CCredit = new DataTable();
                DataTable CDebit = new DataTable();
                // Column order and types here must match the table type behind @CCredList, since
                // columns are matched by position.
                CCredit.Columns.AddRange(new DataColumn[]
                {
                new DataColumn("ContraNumber",typeof(int)),
                new DataColumn("CreditToAccountId",typeof(string)),
                new DataColumn("CreditAmount",typeof(decimal)),
                new DataColumn("CreditAccountCurrentBalance",typeof(decimal)),
                new DataColumn("ContraEntryDate",typeof(string)),
                new DataColumn("RemittanceDate",typeof(string)),
                new DataColumn("VoucherType",typeof(string)),
                new DataColumn("IndexId",typeof(int))
                });
                List<ContraEntryCreditList> listCreditnew = new List<ContraEntryCreditList>();

                // Unlike the journal path, contra lines are not checked against minor group codes
                // before they are copied.
                for (int i = 0; i < contraentrydata.ContraEntryCreditList.Count; i++)
                {
                    listCreditnew.Add(new ContraEntryCreditList
                    {
                        ContraEntryNumber = contraentrydata.ContraEntryCreditList[i].ContraEntryNumber,
                        CreditToAccountId = contraentrydata.ContraEntryCreditList[i].CreditToAccountId,
                        CreditAmount = contraentrydata.ContraEntryCreditList[i].CreditAmount,
                        CreditAccountCurrentBalance = contraentrydata.ContraEntryCreditList[i].CreditAccountCurrentBalance,
                        ContraEntryDate = contraentrydata.ContraEntryCreditList[i].ContraEntryDate,
                        RemittanceDate = contraentrydata.ContraEntryCreditList[i].RemittanceDate,
                        VoucherType = contraentrydata.ContraEntryCreditList[i].VoucherType,
                        IndexId = contraentrydata.ContraEntryCreditList[i].IndexId
                    });
                }
                foreach (var c in listCreditnew)
                {
                    CCredit.Rows.Add(
                        c.ContraEntryNumber, c.CreditToAccountId, c.CreditAmount, c.CreditAccountCurrentBalance,
                        c.ContraEntryDate, c.RemittanceDate, c.VoucherType, c.IndexId);
                }

                // DataTable for Debit List
                CDebit.Columns.AddRange(new DataColumn[]
                {
                new DataColumn("ContraEntryNumber",typeof(int)),
                new DataColumn("DebitToAccountId",typeof(string)),
                new DataColumn("DebitAmount",typeof(decimal)),
                new DataColumn("DebitAccountCurrentBalance",typeof(decimal)),
                new DataColumn("ContraEntryDate",typeof(string)),
                new DataColumn("RemittanceDate",typeof(string)),
                new DataColumn("VoucherType",typeof(string)),
                new DataColumn("IndexId",typeof(int))
                });
                List<ContraEntryDebitList> listDebitnew = new List<ContraEntryDebitList>();
                for (int i = 0; i < contraentrydata.ContraEntryDebitList.Count; i++)
                {
                    // RemittanceDate is always sent as an empty string for debit lines, whatever
                    // the request holds, while credit lines keep the value they were given.
                    listDebitnew.Add(new ContraEntryDebitList
                    {
                        ContraEntryNumber = contraentrydata.ContraEntryDebitList[i].ContraEntryNumber,
                        DebitByAccountId = contraentrydata.ContraEntryDebitList[i].DebitByAccountId,
                        DebitAmount = contraentrydata.ContraEntryDebitList[i].DebitAmount,
                        DebitAccountCurrentBalance = contraentrydata.ContraEntryDebitList[i].DebitAccountCurrentBalance,
                        ContraEntryDate = contraentrydata.ContraEntryDebitList[i].ContraEntryDate,
                        RemittanceDate = "",
                        VoucherType = contraentrydata.ContraEntryDebitList[i].VoucherType,
                        IndexId = contraentrydata.ContraEntryDebitList[i].IndexId
                    });

                }
                foreach (var c in listDebitnew)
                {
                    CDebit.Rows.Add(
                        c.ContraEntryNumber, c.DebitByAccountId, c.DebitAmount, c.DebitAccountCurrentBalance,
                        c.ContraEntryDate, c.RemittanceDate, c.VoucherType, c.IndexId);
                }
                // As in the journal path, nothing is written unless both lists have at least one
                // line, yet Ok() is still returned.
                if (CCredit.Rows.Count > 0 && CDebit.Rows.Count > 0)
                {

                    string constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                    using (SqlConnection con = new SqlConnection(constr))

                    {

                        // Contra vouchers go to their own procedure, which takes the payer fields
                        // below in addition to the two tables, narration and branch.
                        using (SqlCommand cmd = new SqlCommand("Proc_ContraEntry"))
                        {

                            {

                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.Connection = con;
                                cmd.Parameters.AddWithValue("@CCredList", CCredit);
                                cmd.Parameters.AddWithValue("@CDebList", CDebit);
                                cmd.Parameters.AddWithValue("@Narration", contraentrydata.Narration); //Narration
                                cmd.Parameters.AddWithValue("@BranchId", 1);

                                // The payer fields name, adharnum, pannum, mobnum, email, areapin,
                                // address, modeofpayment and payingfor are passed straight from
                                // the request; a null field is passed as a C# null, which ADO.NET
                                // does not send as SQL NULL.
                                cmd.Parameters.AddWithValue("@name", contraentrydata.name);
                                cmd.Parameters.AddWithValue("@adharnum", contraentrydata.adharnum);
                                cmd.Parameters.AddWithValue("@pannum", contraentrydata.pannum);
                                cmd.Parameters.AddWithValue("@mobnum", contraentrydata.mobnum);
                                cmd.Parameters.AddWithValue("@email", contraentrydata.email);
                                cmd.Parameters.AddWithValue("@areapin", contraentrydata.areapin);
                                cmd.Parameters.AddWithValue("@address", contraentrydata.address);
                                cmd.Parameters.AddWithValue("@modeofpayment", contraentrydata.modeofpayment);
                                cmd.Parameters.AddWithValue("@payingfor", contraentrydata.payingfor);

                                con.Open();
                                cmd.ExecuteNonQuery();
                                con.Close();
                            }
                        }
                    }
                }
                // SaveChanges runs on the EF context after the procedure has already run on its
                // own SqlConnection, so the two do not share a transaction.
                db.SaveChanges();
                return Ok();
            }
            
                catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// Frees the EF context when Web API disposes the controller at the end of the request,
        /// then lets the base class release its own resources.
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
