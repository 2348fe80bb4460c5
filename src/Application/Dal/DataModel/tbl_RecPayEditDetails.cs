/*
 * Record of a voucher edit: the voucher type and optional number, the changed amount as a string,
 * a name, a reason and an optional creation time.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class tbl_RecPayEditDetails
    {
        public int Id { get; set; }
        public string VoucherType { get; set; }
        public Nullable<int> VoucherNumber { get; set; }
        public string ChangedAmt { get; set; }
        public string Ename { get; set; }
        public string Ereason { get; set; }
        public Nullable<System.DateTime> CreatedOn { get; set; }
    }
}
