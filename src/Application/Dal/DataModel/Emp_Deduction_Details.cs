/*
 * Holds a basic salary figure per employee, linked by EmpUniqueId text.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Emp_Deduction_Details
    {
        public int ID { get; set; }
        public string EmpUniqueId { get; set; }
        public Nullable<decimal> BasicSalary { get; set; }
    }
}
