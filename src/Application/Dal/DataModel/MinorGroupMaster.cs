/*
 * Holds an account group: name, code, parent reference and financial year, with opening, current,
 * credit and debit balances.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class MinorGroupMaster
    {
        public int ID { get; set; }
        public string MinorGroup { get; set; }
        public string MinorGroupCode { get; set; }
        /// <summary>
        /// ParentId is text, unlike the int key ID, so matching a parent needs a conversion.
        /// </summary>
        public string ParentId { get; set; }
        public string FinancialYear { get; set; }
        public Nullable<decimal> OpeningBalance { get; set; }
        public Nullable<decimal> CurrentBalance { get; set; }
        public Nullable<decimal> CreditBalance { get; set; }
        public Nullable<decimal> DebitBalance { get; set; }
    }
}
