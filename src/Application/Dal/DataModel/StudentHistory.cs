/*
 * Student row keyed by the string SID through [Key]. Academic year, standard, status, payment
 * status, mobile and the lower-case address fields are all free strings, so no format is checked
 * here.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class StudentHistory
    {
        [Key]
        public string SID { get; set; }
        public string StudentName { get; set; }
        public string AcademicYear { get; set; }
        public string Standard { get; set; }
        public string Status { get; set; }
        public string PaymentStatus { get; set; }
        public string Mobile { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string pincode { get; set; }
    }
}
