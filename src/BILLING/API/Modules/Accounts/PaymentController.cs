/*
 * Records payment vouchers and edits them later. PostPaymentData works out an April-to-March
 * financial year from the header date and goes on only if it equals the greatest FinancialYear
 * stored in MinorGroupMasters. It then sends all credit and debit lines to Proc_Payment as two
 * table-valued parameters and writes one sp_alltransactions row per line, with account codes and
 * names looked up in SubHeadMasters. PutPayment uses Entity Framework to rewrite the stored credit
 * and debit detail rows, adds an edit-log row and then updates the matching summary rows. Both
 * actions and the private lookup helpers share the one context field, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using Application.Dal.DataModel;

namespace BILLING.API.Modules.Accounts
{
    /// <summary>
    /// Web API controller whose public methods are the actions. The private helpers only resolve
    /// account ids to codes or names.
    /// </summary>
    public class PaymentController : ApiController
    {

        #region Send PaymentDetail


        /// <summary>
        /// Returns 1 once every stored-procedure call has finished. Returns 0 without writing
        /// anything when the financial year does not match. Any exception goes back to the caller.
        /// </summary>
        [HttpPost]
        public int PostPaymentData(Models.PaymentCreditDebitList paymentdata)
        {
            // The header date must be dash-separated with the month second and the year third,
            // such as 15-06-Y. Fewer than three parts throws IndexOutOfRangeException, and
            // non-numeric parts make Convert.ToInt32 throw FormatException.
            string[] split = paymentdata.PaymentDate.Split(new Char[] { '-' });

            int endYear = 0;
            int startYear = 0;

            string mm = split[1];
            string yy = split[2];

            var year = Convert.ToInt32(yy);
            var month = Convert.ToInt32(mm);

            // The financial year starts in April. For month 06 and year Y the range is Y to Y+1,
            // while months 01 to 03 fall in the year that began the April before. So month 02 and
            // year Y give Y-1 to Y.
            if (month > 3)
            {
                endYear = year + 1;
                startYear = year;
            }
            else
            {
                endYear = year;
                startYear = year - 1;
            }

            // Builds the same "start-end" form as the stored FinancialYear values, so the string
            // comparison below can match.
            string financialyear = startYear + "-" + endYear;

            // Max compares strings, so it picks the lexically greatest value. With four-digit
            // years in one fixed format, that is the latest year. If the table is empty the result
            // is null, nothing matches, and the method returns 0.
            string dbfinancialyear = db.MinorGroupMasters.Max(c => c.FinancialYear);

            int Result;
            // Only a date in the newest stored year is accepted. A date in an older year is
            // rejected, and so is a date in a year later than any stored.
            if (dbfinancialyear == financialyear)
            {
                try
                {
                    // AddWithValue with a null value sends the parameter as if it were missing.
                    // Each optional header text is set to "" here so that every procedure call
                    // below gets a value for it.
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



                    if (paymentdata.address == null)
                    {
                        paymentdata.address = "";
                    }
                    if (paymentdata.areapin == null)
                    {
                        paymentdata.areapin = "";
                    }
                    if (paymentdata.mobnum == null)
                    {
                        paymentdata.mobnum = "";
                    }
                    if (paymentdata.pannum == null)
                    {
                        paymentdata.pannum = "";
                    }
                    if (paymentdata.adharnum == null)
                    {
                        paymentdata.adharnum = "";
                    }
                    if (paymentdata.name == null)
                    {
                        paymentdata.name = "";
                    }
                    if (paymentdata.email == null)
                    {
                        paymentdata.email = "";
                    }
                    if (paymentdata.deductionamount == null)
                    {
                        paymentdata.deductionamount = "";
                    }
                    if (paymentdata.modeofpayment == null)
                    {
                        paymentdata.modeofpayment = "";
                    }
                    if (paymentdata.vouchernumber == null)
                    {
                        paymentdata.vouchernumber = "";
                    }
                    if (paymentdata.voucherdate == null)
                    {
                        paymentdata.voucherdate = "";
                    }

                    // dt holds the credit lines and dtt the debit lines. Each becomes one
                    // table-valued parameter of Proc_Payment, which AddWithValue infers from the
                    // DataTable.
                    DataTable dt = new DataTable();
                    DataTable dtt = new DataTable();
                    // Rows are added by position, so the order and types of these eight columns
                    // must match the values added in the loop below. They must also match the
                    // table type that Proc_Payment expects.
                    dt.Columns.AddRange(new DataColumn[8] { new DataColumn("PaymentNumber", typeof(int)),
                                                new DataColumn("CreditToAccountId", typeof(string)),
                                                new DataColumn("CreditAmount", typeof(decimal)),
                                                new DataColumn("CreditAccountCurrentBalance", typeof(decimal)),
                                                new DataColumn("PaymentDate", typeof(string)),
                                                new DataColumn("RemittanceDate", typeof(string)),
                                                new DataColumn("VoucherType", typeof(string)),
                                                new DataColumn("IndexId", typeof(int))
                        });

                    // Copies each credit line into a fresh model object before it becomes a row. A
                    // null PaymentCreditList throws here, before any database write.
                    var creditlist = new List<Models.PaymentCreditList>();
                    for (int k = 0; k < paymentdata.PaymentCreditList.Count; k++)
                    {
                        creditlist.Add(new Models.PaymentCreditList
                        {
                            PaymentNumber = paymentdata.PaymentCreditList[k].PaymentNumber,
                            CreditToAccountId = paymentdata.PaymentCreditList[k].CreditToAccountId,
                            CreditAmount = paymentdata.PaymentCreditList[k].CreditAmount,
                            CreditAccountCurrentBalance = paymentdata.PaymentCreditList[k].CreditAccountCurrentBalance,
                            PaymentDate = paymentdata.PaymentCreditList[k].PaymentDate,
                            RemittanceDate = paymentdata.PaymentCreditList[k].RemittanceDate,
                            VoucherType = paymentdata.PaymentCreditList[k].VoucherType,
                            IndexId = paymentdata.PaymentCreditList[k].IndexId
                        });
                    }

                    foreach (var emp in creditlist)
                    {
                        // The values are in the same order as the columns declared above.
                        dt.Rows.Add(new object[] {
                        emp.PaymentNumber,
                        emp.CreditToAccountId,
                        emp.CreditAmount,
                        emp.CreditAccountCurrentBalance,
                        emp.PaymentDate,
                        emp.RemittanceDate,
                        emp.VoucherType,
                        emp.IndexId

                });
                    }

                    // Same layout as the credit table, but with debit column names.
                    // DebitByAccountId from each line fills the DebitToAccountId column because
                    // the values are placed by position.
                    dtt.Columns.AddRange(new DataColumn[8] { new DataColumn("PaymentNumber", typeof(int)),
                                                new DataColumn("DebitToAccountId", typeof(string)),
                                                new DataColumn("DebitAmount", typeof(decimal)),
                                                new DataColumn("DebitAccountCurrentBalance", typeof(decimal)),
                                                new DataColumn("PaymentDate", typeof(string)),
                                                new DataColumn("RemittanceDate", typeof(string)),
                                                new DataColumn("VoucherType", typeof(string)),
                                                new DataColumn("IndexId", typeof(int))
                        });


                    var debitlist = new List<Models.PaymentDebitList>();
                    // Each debit line's own PaymentDate is parsed with the en-IN culture, which
                    // puts the day before the month. A bad date throws FormatException here, while
                    // no write has happened yet.
                    for (int i1 = 0; i1 < paymentdata.PaymentDebitList.Count; i1++)

                    {
                        string subgroupcode = GetCreditToSubGroupCode(paymentdata.PaymentDebitList[i1].DebitByAccountId);
                        DateTime debitdate = DateTime.Parse(paymentdata.PaymentDebitList[i1].PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));

                        debitlist.Add(new Models.PaymentDebitList
                        {
                            PaymentNumber = paymentdata.PaymentDebitList[i1].PaymentNumber,
                            DebitByAccountId = paymentdata.PaymentDebitList[i1].DebitByAccountId,
                            DebitAmount = paymentdata.PaymentDebitList[i1].DebitAmount,
                            DebitAccountCurrentBalance = paymentdata.PaymentDebitList[i1].DebitAccountCurrentBalance,
                            PaymentDate = paymentdata.PaymentDebitList[i1].PaymentDate,
                            RemittanceDate = paymentdata.PaymentDebitList[i1].RemittanceDate,
                            VoucherType = paymentdata.PaymentDebitList[i1].VoucherType,
                            IndexId = paymentdata.PaymentDebitList[i1].IndexId
                        });
                    }

                    foreach (var emp in debitlist)
                    {
                        // Values are placed by position to match the dtt column order.
                        dtt.Rows.Add(new object[] {
                        emp.PaymentNumber,
                        emp.DebitByAccountId,
                        emp.DebitAmount,
                        emp.DebitAccountCurrentBalance,
                        emp.PaymentDate,
                        emp.RemittanceDate,
                        emp.VoucherType,
                        emp.IndexId

                });

                    }

                    // Proc_Payment is called only when both lists have at least one line. The two
                    // loops below still run for whichever list has rows.
                    if (dt.Rows.Count > 0 && dtt.Rows.Count > 0)
                    {
                        // The "constr" connection string is read from the application
                        // configuration for each call. Each call opens its own connection.
                        string cs = System.Configuration.ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                        using (var conn = new System.Data.SqlClient.SqlConnection(cs))
                        {
                            using (var cmd = new System.Data.SqlClient.SqlCommand("Proc_Payment"))
                            {
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.Connection = conn;
                                // Both tables go to the procedure in one call, along with the
                                // header fields, the branch and the computed financial year.
                                cmd.Parameters.AddWithValue("@PCredList", dt);
                                cmd.Parameters.AddWithValue("@PDebList", dtt);
                                cmd.Parameters.AddWithValue("@ChequeNumber", paymentdata.ChequeNumber);
                                cmd.Parameters.AddWithValue("@DDNumber", paymentdata.DDNumber);
                                cmd.Parameters.AddWithValue("@Narration", paymentdata.Narration);

                                cmd.Parameters.AddWithValue("@address", paymentdata.address);
                                cmd.Parameters.AddWithValue("@areapin", paymentdata.areapin);
                                cmd.Parameters.AddWithValue("@mobnum", paymentdata.mobnum);
                                cmd.Parameters.AddWithValue("@pannum", paymentdata.pannum);
                                cmd.Parameters.AddWithValue("@adharnum", paymentdata.adharnum);
                                cmd.Parameters.AddWithValue("@name", paymentdata.name);
                                cmd.Parameters.AddWithValue("@email", paymentdata.email);
                                cmd.Parameters.AddWithValue("@deductionamount", paymentdata.deductionamount);
                                cmd.Parameters.AddWithValue("@modeofpayment", paymentdata.modeofpayment);
                                cmd.Parameters.AddWithValue("@vouchernumber", paymentdata.vouchernumber);
                                cmd.Parameters.AddWithValue("@voucherdate", paymentdata.voucherdate);

                                cmd.Parameters.AddWithValue("@BranchId", paymentdata.BranchId);
                                cmd.Parameters.AddWithValue("@FinancialYear", financialyear);
                                cmd.Parameters.AddWithValue("@Flag", true);
                                conn.Open();
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                    }


                    // Writes one summary row per debit line, marked "Debit". The line's
                    // PaymentNumber is the transaction number, and the line's own date is the
                    // transaction date.
                    for (int i2 = 0; i2 < paymentdata.PaymentDebitList.Count; i2++)
                    {
                        string acccode = paymentdata.PaymentDebitList[i2].DebitByAccountId;

                        DateTime TransDate = DateTime.Parse(paymentdata.PaymentDebitList[i2].PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));

                        // The account id is matched against SubHeadMasters.ID converted to text.
                        // If no row matches, both the code and the name are null.
                        string dbacccode = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode).Select(c => c.SubHeadCode).FirstOrDefault();
                        string dbaccname = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode).Select(c => c.SubHead).FirstOrDefault();

                        string cs = System.Configuration.ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                        using (var conn = new System.Data.SqlClient.SqlConnection(cs))
                        {
                            using (var cmd = new System.Data.SqlClient.SqlCommand("sp_alltransactions"))
                            {
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.Connection = conn;
                                cmd.Parameters.AddWithValue("@VoucherType", paymentdata.PaymentDebitList[i2].VoucherType);
                                cmd.Parameters.AddWithValue("@DebitORCredit", "Debit");
                                cmd.Parameters.AddWithValue("@TransactionNumber", paymentdata.PaymentDebitList[i2].PaymentNumber);
                                cmd.Parameters.AddWithValue("@AccountId", dbacccode);
                                cmd.Parameters.AddWithValue("@AccountName", dbaccname);
                                cmd.Parameters.AddWithValue("@Amount", paymentdata.PaymentDebitList[i2].DebitAmount);
                                cmd.Parameters.AddWithValue("@ChequeNumber", paymentdata.ChequeNumber);
                                cmd.Parameters.AddWithValue("@DDNumber", paymentdata.DDNumber);
                                cmd.Parameters.AddWithValue("@Narration", paymentdata.Narration);
                                cmd.Parameters.AddWithValue("@BranchId", paymentdata.BranchId);
                                // CreatedOn takes the server's local clock at the moment of this
                                // call, so rows written in one request can have slightly different
                                // times.
                                cmd.Parameters.AddWithValue("@CreatedOn", DateTime.Now);
                                cmd.Parameters.AddWithValue("@TransDate", TransDate);

                                cmd.Parameters.AddWithValue("@address", paymentdata.address);
                                cmd.Parameters.AddWithValue("@areapin", paymentdata.areapin);
                                cmd.Parameters.AddWithValue("@mobnum", paymentdata.mobnum);
                                cmd.Parameters.AddWithValue("@pannum", paymentdata.pannum);
                                cmd.Parameters.AddWithValue("@adharnum", paymentdata.adharnum);
                                cmd.Parameters.AddWithValue("@name", paymentdata.name);
                                cmd.Parameters.AddWithValue("@email", paymentdata.email);
                                cmd.Parameters.AddWithValue("@modeofpayment", paymentdata.modeofpayment);
                                cmd.Parameters.AddWithValue("@vouchernumber", paymentdata.vouchernumber);

                                // Each line is committed on its own connection, and no call shares
                                // a transaction with Proc_Payment or with the other lines. A
                                // failure partway through leaves the earlier writes in the
                                // database.
                                conn.Open();
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                    }
                    // Mirrors the debit loop for credit lines. It marks rows "Credit" and takes
                    // the amount, account and date from each credit line.
                    for (int i3 = 0; i3 < paymentdata.PaymentCreditList.Count; i3++)
                    {
                        string acccode = paymentdata.PaymentCreditList[i3].CreditToAccountId;
                        DateTime TransDate = DateTime.Parse(paymentdata.PaymentCreditList[i3].PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));
                        string dbacccode = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode).Select(c => c.SubHeadCode).FirstOrDefault();
                        string dbaccname = db.SubHeadMasters.Where(c => c.ID.ToString() == acccode).Select(c => c.SubHead).FirstOrDefault();

                        string cs = System.Configuration.ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
                        using (var conn = new System.Data.SqlClient.SqlConnection(cs))
                        {
                            using (var cmd = new System.Data.SqlClient.SqlCommand("sp_alltransactions"))
                            {
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.Connection = conn;
                                cmd.Parameters.AddWithValue("@VoucherType", paymentdata.PaymentCreditList[i3].VoucherType);
                                cmd.Parameters.AddWithValue("@DebitORCredit", "Credit");
                                cmd.Parameters.AddWithValue("@TransactionNumber", paymentdata.PaymentCreditList[i3].PaymentNumber);
                                cmd.Parameters.AddWithValue("@AccountId", dbacccode);
                                cmd.Parameters.AddWithValue("@AccountName", dbaccname);
                                cmd.Parameters.AddWithValue("@Amount", paymentdata.PaymentCreditList[i3].CreditAmount);
                                cmd.Parameters.AddWithValue("@ChequeNumber", paymentdata.ChequeNumber);
                                cmd.Parameters.AddWithValue("@DDNumber", paymentdata.DDNumber);
                                cmd.Parameters.AddWithValue("@Narration", paymentdata.Narration);
                                cmd.Parameters.AddWithValue("@BranchId", paymentdata.BranchId);
                                cmd.Parameters.AddWithValue("@CreatedOn", DateTime.Now);
                                cmd.Parameters.AddWithValue("@TransDate", TransDate);

                                cmd.Parameters.AddWithValue("@address", paymentdata.address);
                                cmd.Parameters.AddWithValue("@areapin", paymentdata.areapin);
                                cmd.Parameters.AddWithValue("@mobnum", paymentdata.mobnum);
                                cmd.Parameters.AddWithValue("@pannum", paymentdata.pannum);
                                cmd.Parameters.AddWithValue("@adharnum", paymentdata.adharnum);
                                cmd.Parameters.AddWithValue("@name", paymentdata.name);
                                cmd.Parameters.AddWithValue("@email", paymentdata.email);
                                cmd.Parameters.AddWithValue("@modeofpayment", paymentdata.modeofpayment);
                                cmd.Parameters.AddWithValue("@vouchernumber", paymentdata.vouchernumber);

                                conn.Open();
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                    }

                    // Reached only when the procedure and every summary write finished without an
                    // exception.
                    Result = 1;
                }
                catch (Exception ex)
                {
                    // The exception is passed on to the Web API pipeline, which returns an error
                    // response instead of 0 or 1.
                    throw ex;
                }
            }
            else
            {
                // No database writes happen on this path.
                Result = 0;//--> All previous Years must be Closed.First Close it.
            }
            return Result;
        }

        #endregion Send PaymentDetail



        #region Methods

        /// <summary>
        /// Like every helper below, it copies the argument to a local that the query lambda
        /// captures. It compares it with the row ID as text and returns the first match, or null if
        /// there is none.
        /// </summary>
        private string GetCreditToAccountName(string creditToAccountId)
        {
            string id = creditToAccountId;
            string Result = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHead).FirstOrDefault();
            return Result;
        }

        private string GetCreditToAccountCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string Result = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHeadCode).FirstOrDefault();
            return Result;
        }

        /// <summary>
        /// Returns SubHeadCode, the same value GetCreditToAccountCode returns for the same id.
        /// </summary>
        private string GetCreditToSubGroupCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string Result = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHeadCode).FirstOrDefault();

            return Result;
        }


        private string GetDebitByAccountName(string debitByAccountId)
        {
            string id = debitByAccountId;
            string Result = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHead).FirstOrDefault();
            return Result;

        }

        private string GetDebitByAccountCode(string debitByAccountId)
        {
            string id = debitByAccountId;
            string Result = db.SubHeadMasters.Where(c => c.ID.ToString() == id).Select(c => c.SubHeadCode).FirstOrDefault();
            return Result;

        }
        /// <summary>
        /// Web API picks only public methods as actions, so this private method is reached only
        /// from inside the controller, whatever its attribute.
        /// </summary>
        [HttpGet]
        private string GetAccountName(string creditToAccountId)
        {
            string id = creditToAccountId;
            // Looks in MinorGroupMasters rather than SubHeadMasters, so the id here means a
            // minor-group id.
            string Result = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroup).FirstOrDefault();
            return Result;
        }

        [HttpGet]
        private string GetAccountCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string Result = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroupCode).FirstOrDefault();
            return Result;
        }

        /// <summary>
        /// PutPayment uses this to turn CredToAccountId into the MinorGroupCode stored as the
        /// credit account id.
        /// </summary>
        private string GetCreditToMinorGroupCode(string creditToAccountId)
        {
            string id = creditToAccountId;
            string Result = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroupCode).FirstOrDefault();
            return Result;
        }
        /// <summary>
        /// PutPayment uses this for the credit account name, looking up MinorGroup by the same id
        /// as GetCreditToMinorGroupCode.
        /// </summary>
        private string GetDebitToMinorGroupName(string debitByAccountId)
        {
            string id = debitByAccountId;
            string Result = db.MinorGroupMasters.Where(c => c.ID.ToString() == id).Select(c => c.MinorGroup).FirstOrDefault();
            return Result;
        }

        #endregion Methods
        #region UpdateMethods
        /// <summary>
        /// Request body for PutPayment. PaymentNumber finds the voucher. DebitAmount becomes both
        /// the credit and the debit amount. CredToAccountId is a MinorGroupMasters id. Ename and
        /// Ereason go to the edit log.
        /// </summary>
        public class payUpdateVM
        {
            public int PaymentNumber { get; set; }
            public string PaymentDate { get; set; }
            public string Financialyear { get; set; }
            public string ChequeNumber { get; set; }
            public string DDNumber { get; set; }
            public string Narration { get; set; }
            public string BranchId { get; set; }
            public decimal DebitAmount { get; set; }
            public string address { get; set; }
            public string areapin { get; set; }
            public string mobnum { get; set; }
            public string pannum { get; set; }
            public string adharnum { get; set; }
            public string name { get; set; }
            public string email { get; set; }
            public int deductionamount { get; set; }
            public string Ename { get; set; }
            public string Ereason { get; set; }
            public DateTime CreatedOn { get; set; }
            public string VoucherType { get; set; }
            public int VoucherNumber { get; set; }
            public int ChangedAmt { get; set; }
            public string CredToAccountId { get; set; }
        }


        /// <summary>
        /// One context per controller instance. Web API builds a controller for each request, so
        /// both actions and every helper share this context for the whole request.
        /// </summary>
        private RENDARENEntities db = new RENDARENEntities();
        /// <summary>
        /// Saves in stages: the credit detail, the debit detail, the edit-log row, then each
        /// summary row. A failure at any stage leaves the earlier stages saved.
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> PutPayment(payUpdateVM data1)
        {
            try
            {
                // Takes the first credit detail with this payment number. Only this row's absence
                // produces 404.
                var data = db.PaymentCreditDetails.Where(c => c.PaymentNumber == data1.PaymentNumber).FirstOrDefault();
                if (data == null)
                {
                    return NotFound();
                }

                data.address = data1.address;
                data.adharnum = data1.adharnum;
                data.areapin = data1.areapin;
                data.ChequeNumber = data1.ChequeNumber;
                // The credit side gets DebitAmount, so both sides of the voucher end up with the
                // same amount.
                data.CreditAmount = data1.DebitAmount;
                data.DDNumber = data1.DDNumber;
                data.email = data1.email;
                data.mobnum = data1.mobnum;
                data.name = data1.name;
                data.Narration = data1.Narration;
                data.pannum = data1.pannum;
                data.PaymentDate = data1.PaymentDate;
                // The new credit account is looked up in MinorGroupMasters, not SubHeadMasters,
                // which PostPaymentData used.
                data.CreditToAccountId = GetCreditToMinorGroupCode(data1.CredToAccountId);
                data.CreditToAccountName = GetDebitToMinorGroupName(data1.CredToAccountId);
                // Setting the state to Modified marks every property as changed, so the save
                // writes all columns of the row, not only the ones assigned above.
                await Task.Run(() => db.Entry(data).State = System.Data.Entity.EntityState.Modified);
                await db.SaveChangesAsync();


                // Finds the debit detail by the same payment number. If none exists, the next line
                // throws NullReferenceException after the credit changes have already been saved.
                var data2 = db.PaymentDebitDetails.Where(c => c.PaymentNumber == data1.PaymentNumber).FirstOrDefault();
                data2.address = data1.address;
                data2.adharnum = data1.adharnum;
                data2.areapin = data1.areapin;
                data2.ChequeNumber = data1.ChequeNumber;
                data2.DebitAmount = data1.DebitAmount;
                data2.DDNumber = data1.DDNumber;
                data2.email = data1.email;
                data2.mobnum = data1.mobnum;
                data2.name = data1.name;
                data2.Narration = data.Narration;
                data2.pannum = data1.pannum;
                data2.PaymentDate = data1.PaymentDate;


                // data2 was loaded through the same context, so change tracking picks up its edits
                // in this save.
                await Task.Run(() => db.Entry(data).State = System.Data.Entity.EntityState.Modified);
                await db.SaveChangesAsync();

                // Adds an audit row under voucher type "Payment". It stores the new amount as
                // text, together with the editor's name and reason.
                tbl_RecPayEditDetails editdata = new tbl_RecPayEditDetails();
                editdata.ChangedAmt = Convert.ToString(data1.DebitAmount);
                editdata.CreatedOn = DateTime.Now;
                editdata.Ename = data1.Ename;
                editdata.Ereason = data1.Ereason;
                editdata.VoucherNumber = data1.PaymentNumber;
                editdata.VoucherType = "Payment";
                db.tbl_RecPayEditDetails.Add(editdata);
                db.SaveChanges();

                //All Receipts and Payments Update
                var summarydata = db.tbl_AllReceiptsAndPayments.Where(c => c.TransactionNumber == data1.PaymentNumber && c.VoucherType == "Payment").ToList();
                // Updates every summary row with this payment number and voucher type "Payment".
                // Debit and credit rows both get the new amount and date, but only credit rows get
                // the new account.
                for (int i = 0; i < summarydata.Count; i++)
                {
                    summarydata[i].Amount = data1.DebitAmount;
                    // The date is parsed with the en-IN culture, so the day comes before the
                    // month. A parse failure throws after the detail and log rows have been saved.
                    summarydata[i].TransDate = DateTime.Parse(data1.PaymentDate, System.Globalization.CultureInfo.CreateSpecificCulture("en-IN"));

                    if (summarydata[i].DebitORCredit == "Credit")
                    {
                        summarydata[i].AccountId = GetCreditToMinorGroupCode(data1.CredToAccountId);
                        summarydata[i].AccountName = GetDebitToMinorGroupName(data1.CredToAccountId);

                    }
                

                    // Each summary row is saved on its own, so an error stops the loop with the
                    // earlier rows already updated.
                    await Task.Run(() => db.Entry(summarydata[i]).State = System.Data.Entity.EntityState.Modified);
                    await db.SaveChangesAsync();

                }

                // Returns HTTP 200 with the text "success".
                return Ok("success");


            }
            catch (Exception e)
            {
                // The exception goes back to Web API, which turns it into an error response.
                // Changes saved before the failure stay in place.
                throw e;
            }
            finally
            { }
        }

        /// <summary>
        /// Web API disposes the controller after the request, and this releases the shared context
        /// with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
