/*
 * Row holding a message text for a SID and a mobile number, with an optional sending date.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class TblPaymentSM
    {
        public int Id { get; set; }
        public string SID { get; set; }
        public string MobileNumber { get; set; }
        public string Message { get; set; }
        public Nullable<System.DateTime> SendingDate { get; set; }
    }
}
