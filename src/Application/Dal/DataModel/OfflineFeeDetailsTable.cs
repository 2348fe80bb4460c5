/*
 * Logs a fee payment per student: standard, amounts, mobile, fee type and date.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class OfflineFeeDetailsTable
    {
        public int Id { get; set; }
        public string StudentName { get; set; }
        public string SID { get; set; }
        public string Standard { get; set; }
        /// <summary>
        /// AmountPaid and DueAmount are text, so any sum needs parsing first, e.g. with
        /// decimal.Parse.
        /// </summary>
        public string AmountPaid { get; set; }
        public string DueAmount { get; set; }
        public string Mobile { get; set; }
        public string FeeType { get; set; }
        public Nullable<System.DateTime> date { get; set; }
    }
}
