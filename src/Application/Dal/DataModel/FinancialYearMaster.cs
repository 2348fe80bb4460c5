/*
 * Names a financial year as text under a numeric Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class FinancialYearMaster
    {
        public int Id { get; set; }
        public string FinancialYear { get; set; }
    }
}
