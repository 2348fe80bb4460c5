/*
 * Holds an employee's job terms: appointment and joining dates, designation and category numbers,
 * old and new basic pay, and fixed and variable parts as percent and amount.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class Emp_Job_Details
    {
        /// <summary>
        /// [Key] marks JobID, since EF's convention would look for Id or Emp_Job_DetailsId.
        /// </summary>
        [Key]
        public int JobID { get; set; }
        public string EmpUniqueId { get; set; }
        public Nullable<System.DateTime> AppointmentDate { get; set; }
        public Nullable<System.DateTime> DateofJoining { get; set; }
        public Nullable<int> Designation { get; set; }
        public Nullable<int> Category { get; set; }
        public Nullable<decimal> BasicPay { get; set; }
        public Nullable<decimal> NewBasicPay { get; set; }
        public Nullable<int> FixedinPer { get; set; }
        public Nullable<decimal> FixedinAmt { get; set; }
        public Nullable<int> VariableinPer { get; set; }
        public Nullable<decimal> VariableinAmt { get; set; }
    }
}
