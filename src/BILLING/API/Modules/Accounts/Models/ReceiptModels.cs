/*
 * Request shape for a receipt voucher, matching the payment shape but without a deduction amount,
 * voucher number or voucher date. It holds a date, credit and debit line lists, cheque and DD
 * numbers, a narration, party details and an optional branch. Each line holds an account id, a
 * nullable amount and current balance, an optional receipt number, string dates, a voucher type
 * and an IndexId. The lists are null when the request omits them.
 */
using System.Collections.Generic;

namespace BILLING.API.Modules.Accounts.Models
{
    public class CreditDebitList
    {
        public string ReceiptDate { get; set; }
        public List<CreditList> CreditList { get; set; }
        public List<DebitList> DebitList { get; set; }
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
        public string modeofpayment { get; set; }
        /// <summary>
        /// BranchId may be null here, unlike the plain int branchId of getledgers.
        /// </summary>
        public int? BranchId { get; set; }
    }

    public class CreditList
    {
        public int? ReceiptNumber { get; set; }
        public string CreditToAccountId { get; set; }
        public decimal? CreditAmount { get; set; }
        public decimal? CreditAccountCurrentBalance { get; set; }
        public string ReceiptDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        public int IndexId { get; set; }
    }

    public class DebitList
    {
        public int? ReceiptNumber { get; set; }
        public string DebitByAccountId { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? DebitAccountCurrentBalance { get; set; }
        public string ReceiptDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        public int IndexId { get; set; }
    }
}
