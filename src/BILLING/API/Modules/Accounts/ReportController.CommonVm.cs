/*
 * Declares three queryable nullable-decimal properties, fedbankDebitBalance, icicibankDebitBalance
 * and indusbankDebitBalance, on the nested commonvm class inside ReportController. Each holds a
 * deferred query whose rows are read only when a caller enumerates it.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Application.Dal.DataModel;
using Application.Helpers;
using Stripe;
using System.Data.Entity;
using System.Net.Http.Headers;
using Application.Bal;
using BILLING.API.Modules.Accounts.Models;
using System.Web;

namespace BILLING.API.Modules.Accounts
{
    public partial class ReportController : ApiController
    {
        public partial class commonvm
        {
            public IQueryable<decimal?> fedbankDebitBalance { get; set; }
            public IQueryable<decimal?> icicibankDebitBalance { get; set; }
            public IQueryable<decimal?> indusbankDebitBalance { get; set; }

        }
    }
}
