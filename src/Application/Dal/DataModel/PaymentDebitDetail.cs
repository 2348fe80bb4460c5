/*
 * Records the debit side of a payment voucher: account debited, amount and balance, cheque or DD
 * numbers, a party's identity and contact data, deduction, voucher number and date, branch,
 * financial year and a flag.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class PaymentDebitDetail
    {
        public int Id { get; set; }
        public Nullable<int> PaymentNumber { get; set; }
        /// <summary>
        /// PaymentDate, RemittanceDate, RealisationDate and voucherdate are text, so comparing them
        /// compares strings, e.g. 10/05 sorts before 9/05.
        /// </summary>
        public string PaymentDate { get; set; }
        public string DebitByAccountId { get; set; }
        public string DebitByAccountName { get; set; }
        public Nullable<decimal> DebitAmount { get; set; }
        public Nullable<decimal> DebitAccountCurrentBalance { get; set; }
        public string RemittanceDate { get; set; }
        public string RealisationDate { get; set; }
        public string VoucherType { get; set; }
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
        /// deductionamount is text, whereas DebitAmount and the balance are decimals.
        /// </summary>
        public string deductionamount { get; set; }
        public string modeofpayment { get; set; }
        public string vouchernumber { get; set; }
        public string voucherdate { get; set; }
        public Nullable<int> BranchId { get; set; }
        public string FinancialYear { get; set; }
        /// <summary>
        /// Flag is nullable, so null, true and false are three distinct states.
        /// </summary>
        public Nullable<bool> Flag { get; set; }
    }
}
