/*
 * One receipt or payment line with a voucher type, a DebitORCredit text, an account id and name,
 * an amount, dates, cheque and DD numbers and a narration. The transaction number, amount, dates
 * and branch may be null. The lower-case fields keep the party's contact and identity details as
 * plain strings, and vouchernumber is a string held beside the integer TransactionNumber.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class tbl_AllReceiptsAndPayments
    {
        public int Id { get; set; }
        public string VoucherType { get; set; }
        public string DebitORCredit { get; set; }
        public Nullable<int> TransactionNumber { get; set; }
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public Nullable<decimal> Amount { get; set; }
        public Nullable<System.DateTime> TransDate { get; set; }
        public string ChequeNumber { get; set; }
        public string DDNumber { get; set; }
        public string Narration { get; set; }
        public Nullable<int> BranchId { get; set; }
        public Nullable<System.DateTime> CreatedOn { get; set; }
        public string address { get; set; }
        public string areapin { get; set; }
        public string mobnum { get; set; }
        public string pannum { get; set; }
        public string adharnum { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string modeofpayment { get; set; }
        public string vouchernumber { get; set; }
    }
}
