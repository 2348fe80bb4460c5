/*
 * Salary increment row keyed by Id and tied to an employee through the EmpId string. The
 * percentage, amount, effective date and paid flag may all be null.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class SalaryIncrement
    {
        public int Id { get; set; }
        public string EmpId { get; set; }
        public Nullable<decimal> SalaryIncrementinPer { get; set; }
        public Nullable<decimal> SalaryIncrementAmount { get; set; }
        public Nullable<System.DateTime> Effectivedate { get; set; }
        public Nullable<bool> PaidStatus { get; set; }
    }
}
