/*
 * Row holding a student SID and an optional decimal Ammount, keyed by Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class StudentFeePaymentDetail
    {
        public int Id { get; set; }
        public string SID { get; set; }
        public Nullable<decimal> Ammount { get; set; }
    }
}
