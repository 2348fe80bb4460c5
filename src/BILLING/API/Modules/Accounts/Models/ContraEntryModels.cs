/*
 * Request shape for a contra entry. One object carries a list of credit lines and a list of debit
 * lines, plus the narration and party details shared by both. Each line holds an account id, a
 * nullable amount and balance, an optional entry number, dates as strings and a voucher type. The
 * lists stay null unless the request sets them, and the dates are left as text for the consumer to
 * parse.
 */
using System.Collections.Generic;

namespace BILLING.API.Modules.Accounts.Models
{
    public class ContraEntryCreditDebitList
    {
        public List<ContraEntryCreditList> ContraEntryCreditList { get; set; }
        public List<ContraEntryDebitList> ContraEntryDebitList { get; set; }
        public string Narration { get; set; }
        public string name { get; set; }
        public string adharnum { get; set; }
        public string pannum { get; set; }
        public string mobnum { get; set; }
        public string email { get; set; }
        public string areapin { get; set; }
        public string address { get; set; }
        public string modeofpayment { get; set; }
        public string payingfor { get; set; }
    }

    public class ContraEntryCreditList
    {
        public int? ContraEntryNumber { get; set; }
        public string CreditToAccountId { get; set; }
        public decimal? CreditAmount { get; set; }
        public decimal? CreditAccountCurrentBalance { get; set; }
        public string ContraEntryDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        /// <summary>
        /// IndexId is a plain int, so a line sent without it reads as 0. The same holds for the
        /// debit line below.
        /// </summary>
        public int IndexId { get; set; }
    }

    public class ContraEntryDebitList
    {
        public int? ContraEntryNumber { get; set; }
        public string DebitByAccountId { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? DebitAccountCurrentBalance { get; set; }
        public string ContraEntryDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        public int IndexId { get; set; }
    }
}
