/*
 * Holds a bonus amount for one employee, linked by EmpId text.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Bonus_Table
    {
        public int Id { get; set; }
        public string EmpId { get; set; }
        public Nullable<decimal> BonusAmount { get; set; }
    }
}
