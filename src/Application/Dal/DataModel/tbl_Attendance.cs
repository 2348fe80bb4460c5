/*
 * Attendance row for one student on one date. IsPresent and Month are kept as strings rather than
 * a bool and a number.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class tbl_Attendance
    {
        public int Id { get; set; }
        public string Sid { get; set; }
        public string StudentName { get; set; }
        public string Standard { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword class serve as this property's name.
        /// </summary>
        public string @class { get; set; }
        public string AttendenceType { get; set; }
        public string IsPresent { get; set; }
        public string AttendanceBy { get; set; }
        public Nullable<System.DateTime> date { get; set; }
        public string Month { get; set; }
    }
}
