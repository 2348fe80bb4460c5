/*
 * Student registration row with personal, contact, parent and admission fields. All of them are
 * strings except the nullable birth date and the two nullable flags.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class StudentRegistration
    {
        [Key]
        public string Sid { get; set; }
        /// <summary>
        /// Identity means Entity Framework leaves Id out of inserts and reads the database's value
        /// back afterwards. The key itself is Sid, which the caller must set.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public Nullable<System.DateTime> DateofBirth { get; set; }
        public string Gender { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string FatherName { get; set; }
        public string FatherEmail { get; set; }
        public string FatherMobileNumber { get; set; }
        public string MotherName { get; set; }
        public string AcademicYear { get; set; }
        public string AdmissionGrade { get; set; }
        public Nullable<bool> IsEnabled { get; set; }
        public Nullable<bool> IsActivity { get; set; }
    }
}
