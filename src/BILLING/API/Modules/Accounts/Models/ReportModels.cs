/*
 * Shapes for account reports and their filters. LedgerList is one ledger line with a date string,
 * the other account, nullable debit and credit amounts and a voucher type. The other classes carry
 * filters with dates as strings: getledgers adds a subgroup and a branch id, the four reconcil
 * classes add a bank id, and attendancelist adds a grade.
 */
using System.Collections.Generic;

namespace BILLING.API.Modules.Accounts.Models
{
    public class LedgerList
    {
        public string Date { get; set; }
        public string DrCrAccount { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? CreditAmount { get; set; }
        public string VoucherType { get; set; }
    }

    public class getledgers
    {
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string subgroupid { get; set; }
        /// <summary>
        /// branchId is a plain int, so a request that leaves it out reads as 0.
        /// </summary>
        public int branchId { get; set; }
    }

    public class reconcilreceipt
    {
        public string BankId { get; set; }
        public string BankReconcilReceiptFDate { get; set; }
        public string BankReconcilReceiptTDate { get; set; }
    }

    public class reconcilunreceipt
    {
        public string BankId { get; set; }
        public string BankReconcilReceiptFDate { get; set; }
        public string BankReconcilReceiptTDate { get; set; }
    }

    public class reconcilpayment
    {
        public string BankId { get; set; }
        public string BankReconcilPaymentFDate { get; set; }
        public string BankReconcilPaymentTDate { get; set; }
    }

    public class reconcilunpayment
    {
        public string BankId { get; set; }
        public string BankReconcilPaymentFDate { get; set; }
        public string BankReconcilPaymentTDate { get; set; }
    }

    public class attendancelist
    {
        public string FDate { get; set; }
        public string TDate { get; set; }
        public string grade { get; set; }
    }
}
