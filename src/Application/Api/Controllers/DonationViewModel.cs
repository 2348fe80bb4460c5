/*
 * Carries a donation receipt's number, donor, payment type and amount in figures and in words.
 */
namespace Application.Api.Controllers
{
    public class DonationViewModel
    {
        public int? ReceiptUniqueNo { get; set; }
        public string DonorsName { get; set; }
        public string PaymentType { get; set; }
        public decimal? ReceiptAmount { get; set; }
        public string ReceiptAmountInWords { get; set; }
    }
}
