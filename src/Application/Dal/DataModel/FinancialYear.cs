/*
 * Holds a financial year's start and end dates with an IsEnabled flag, all three nullable.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class FinancialYear
    {
        public int Id { get; set; }
        public Nullable<System.DateTime> StartDate { get; set; }
        public Nullable<System.DateTime> Enddate { get; set; }
        public Nullable<bool> IsEnabled { get; set; }
    }
}
