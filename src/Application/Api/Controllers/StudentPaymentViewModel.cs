/*
 * Carries a student's payment details: course, amounts held as strings, contact and name fields,
 * transaction id and status, and fee category.
 */
namespace Application.Api.Controllers
{
    public class StudentPaymentViewModel
    {
        public string sid { get; set; }
        public int ID { get; set; }
        public string Course { get; set; }
        public string TotalAmount { get; set; }
        public string Price { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string FirstName { get; set; }
        public string FullName { get; set; }
        public string DescribeYourbusiness { get; set; }
        public string TransactionId { get; set; }
        public bool TransactionStatus { get; set; }
        public int FeeCategory { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// The internal setter limits assignment of Standerad to code in this assembly.
        /// </summary>
        public object Standerad { get; internal set; }
    }
}
