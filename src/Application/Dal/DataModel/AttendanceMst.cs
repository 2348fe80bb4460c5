/*
 * Holds one employee's attendance summary for a punch date, with every time and duration kept as
 * text rather than a time value.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class AttendanceMst
    {
        public int Id { get; set; }
        public string EmpId { get; set; }
        public string EmpName { get; set; }
        /// <summary>
        /// PunchDate is the only typed date; the times below carry no date of their own.
        /// </summary>
        public Nullable<System.DateTime> PunchDate { get; set; }
        public string FirstIn { get; set; }
        public string EarlyIn { get; set; }
        public string LateIn { get; set; }
        public string BreakOut { get; set; }
        public string BreakIn { get; set; }
        public string TotalBreak { get; set; }
        public string ExtraBreak { get; set; }
        public string LastOut { get; set; }
        public string EarlyOut { get; set; }
        public string LateOut { get; set; }
        public string GrossHours { get; set; }
    }
}
