/*
 * Ties a bank-details row to an employee by EmpUniqueId text.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Emp_Bank_Details
    {
        public int ID { get; set; }
        public string EmpUniqueId { get; set; }
    }
}
