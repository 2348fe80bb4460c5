/*
 * Request shape for a journal entry: credit lines and debit lines in two lists, with one
 * narration. Each line gives an account id, a nullable amount and current balance, an optional
 * entry number, string dates, a voucher type and an int IndexId that is 0 when not sent. Unlike
 * the contra, payment and receipt shapes, it carries no party details.
 */
using System.Collections.Generic;

namespace BILLING.API.Modules.Accounts.Models
{
    public class JournalEntryCreditDebitList
    {
        public List<JournalEntryCreditList> JournalEntryCreditList { get; set; }
        public List<JournalEntryDebitList> JournalEntryDebitList { get; set; }
        public string Narration { get; set; }
    }

    public class JournalEntryCreditList
    {
        public int? JournalEntryNumber { get; set; }
        public string CreditToAccountId { get; set; }
        public decimal? CreditAmount { get; set; }
        public decimal? CreditAccountCurrentBalance { get; set; }
        public string JournalEntryDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        public int IndexId { get; set; }
    }

    public class JournalEntryDebitList
    {
        public int? JournalEntryNumber { get; set; }
        public string DebitByAccountId { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? DebitAccountCurrentBalance { get; set; }
        public string JournalEntryDate { get; set; }
        public string RemittanceDate { get; set; }
        public string VoucherType { get; set; }
        public int IndexId { get; set; }
    }
}
