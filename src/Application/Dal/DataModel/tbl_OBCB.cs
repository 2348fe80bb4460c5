/*
 * Per-account balance row for a financial year. The opening balance, closing balance and Status
 * flag are nullable, and FinancialYear is a string.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class tbl_OBCB
    {
        public int Id { get; set; }
        public string AccountID { get; set; }
        public string AccountName { get; set; }
        public Nullable<decimal> OpeningBalance { get; set; }
        public Nullable<decimal> ClosingBalance { get; set; }
        public string FinancialYear { get; set; }
        public Nullable<bool> Status { get; set; }
    }
}
