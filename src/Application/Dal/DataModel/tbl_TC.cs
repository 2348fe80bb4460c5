/*
 * Row holding one Enroll_No string, keyed by an integer Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class tbl_TC
    {
        public int Id { get; set; }
        public string Enroll_No { get; set; }
    }
}
