namespace Application.Dal.DataModel
{
    /// <summary>
    /// The date range and financial year of the opening and closing balance reports.
    /// </summary>
    public class tbl_OBCBDateWiseVM
    {
        public int financialyr { get; set; }
        public string fromdate { get; set; }
        public string todate { get; set; }
    }
}
