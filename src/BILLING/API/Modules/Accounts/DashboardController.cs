/*
 * Serves dashboard figures read through an Entity Framework context. It returns the total of
 * receipt credits for one date, the total of payment debits for one date, and one fixed
 * MinorGroupMasters row.
 */
using Application.Dal.DataModel;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace BILLING.API.Modules.Accounts
{
    public class DashboardController : ApiController
    {
        /// <summary>
        /// Context owned by this controller. Every action here queries through it, and Dispose
        /// releases it.
        /// </summary>
        private RENDARENEntities db = new RENDARENEntities();


        // GET: GetTodaysReceiptsdata
        [HttpGet]
        [Route("api/Dashboard/GetTodaysReceiptsdata/{rdate}")]
        public IHttpActionResult GetTodaysReceiptsdata(string rdate)
        {
            // ReceiptDate is compared as an exact string, so rdate must use the same text format
            // as the stored values. The matching CreditAmount values are summed in the database,
            // not in memory.
            var query = db.ReceiptCreditDetails
                            .Where(c => c.ReceiptDate == rdate)
                            .Select(c => c.CreditAmount).Sum();

            return Ok(query);
        }

        // GET: GetTodaysPaymentsdata
        [HttpGet]
        [Route("api/Dashboard/GetTodaysPaymentsdata/{pdate}")]
        public IHttpActionResult GetTodaysPaymentsdata(string pdate)
        {
            // Same as the receipts total, but it filters PaymentDebitDetails on PaymentDate and
            // sums DebitAmount.
            var query = db.PaymentDebitDetails
                            .Where(c => c.PaymentDate == pdate)
                            .Select(c => c.DebitAmount).Sum();

            return Ok(query);
        }

        // Get: Profit/Loss
        public IHttpActionResult GetProfitLossdata()
        {
            // Returns the first row carrying the fixed MinorGroupCode. When no row has that code,
            // the OK response holds null.
            var query = db.MinorGroupMasters
                        .Where(c => c.MinorGroupCode == "1101-2-1")
                        .FirstOrDefault();

            return Ok(query);
        }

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
