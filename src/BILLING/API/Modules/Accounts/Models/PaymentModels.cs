/*
 * Request shape for a payment voucher: a date, lists of credit and debit lines, cheque and DD
 * numbers, a narration, party details and an optional branch id. Each line holds an account id, a
 * nullable amount and balance, an optional payment number, string dates, a voucher type and an int
 * IndexId that is 0 when not sent. The lists stay null unless the request sets them.
 */
using System.Collections.Generic;

namespace BILLING.API.Modules.Accounts.Models
{
    public class PaymentCreditDebitList
    {
        public string PaymentDate { get; set; }
        public List<PaymentCreditList> PaymentCreditList { get; set; }
        public List<PaymentDebitList> PaymentDebitList { get; set; }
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
        /// deductionamount is text, not decimal, so it must be parsed before any arithmetic and may
        /// hold whatever the client sent.
        /// </summary>
        public string deductionamount { get; set; }
        public string modeofpayment { get; set; }
        /// <summary>
        /// vouchernumber and voucherdate are strings, held beside the nullable integer
        /// PaymentNumber on each line.
        /// </summary>
        public string vouchernumber { get; set; }
        public string voucherdate { get; set; }
        public int? BranchId { get; set; }
    }

    public class PaymentCreditList
    {
        public int? PaymentNumber { get; set; }
        public string CreditToAccountId { get; set; }
        public decimal? CreditAmount { get; set; }
        public decimal? CreditAccountCurrentBalance { get; set; }
        public string PaymentDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        public int IndexId { get; set; }
    }

    public class PaymentDebitList
    {
        public int? PaymentNumber { get; set; }
        public string DebitByAccountId { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? DebitAccountCurrentBalance { get; set; }
        public string PaymentDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        public int IndexId { get; set; }
    }
}
