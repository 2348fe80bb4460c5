/*
 * Shapes student data for views: a bare id and name, a registration with its standard and amount,
 * and a bill that joins parent contact data with fee payment rows and a total.
 */
using System.Collections.Generic;
using Application.Dal.DataModel;

namespace Application.Bal.ViewModels
{
    public class StudentDetails
    {
        public string StudentId { get; set; }
        public string StudentName { get; set; }
    }

    public class sDetails
    {
        public StudentRegistration StudentInfo { get; set; }
        public string Standard { get; set; }
        public decimal? Amount { get; set; }
    }

    public class bill
    {
        public string SID { get; set; }
        public string FirstName { get; set; }
        public string mddlename { get; set; }
        public string LastName { get; set; }
        public string FName { get; set; }
        public string FEmail { get; set; }
        public string FMobile { get; set; }
        public string Mname { get; set; }
        public string academicyear { get; set; }
        public string address { get; set; }
        public string standard { get; set; }
        /// <summary>
        /// dob is held as text, not as a date.
        /// </summary>
        public string dob { get; set; }
        public List<StudentFeePaymentDetail> PaymentDetails { get; set; }
        /// <summary>
        /// TotalAmount is set on its own; nothing in this class sums PaymentDetails into it.
        /// </summary>
        public decimal? TotalAmount { get; set; }
    }

    public class Student
    {
        public string SID { get; set; }
        public string Name { get; set; }
    }
}
