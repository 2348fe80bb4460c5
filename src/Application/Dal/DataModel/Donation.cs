/*
 * Stores a donation receipt: the fields of DonationViewModel plus the key and ReceiptDate.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Donation
    {
        public int Id { get; set; }
        /// <summary>
        /// ReceiptUniqueNo is nullable and separate from the key Id.
        /// </summary>
        public Nullable<int> ReceiptUniqueNo { get; set; }
        public string DonorsName { get; set; }
        public string PaymentType { get; set; }
        public Nullable<decimal> ReceiptAmount { get; set; }
        public string ReceiptAmountInWords { get; set; }
        public Nullable<System.DateTime> ReceiptDate { get; set; }
    }
}
