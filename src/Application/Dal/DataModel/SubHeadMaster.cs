/*
 * Sub-head row with a name, a code and an optional decimal opening balance, keyed by ID.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class SubHeadMaster
    {
        public int ID { get; set; }
        public string SubHead { get; set; }
        public string SubHeadCode { get; set; }
        public Nullable<decimal> OpeningBalance { get; set; }
    }
}
