/*
 * Records up to three in and out times per employee as text, with a last update time.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class InOutData
    {
        public int Id { get; set; }
        public string EmpId { get; set; }
        public string EmpName { get; set; }
        /// <summary>
        /// Unused pairs can stay null; e.g. a day with one entry and exit fills InOne and OutOne
        /// only.
        /// </summary>
        public string InOne { get; set; }
        public string OutOne { get; set; }
        public string InTwo { get; set; }
        public string OutTwo { get; set; }
        public string InThree { get; set; }
        public string OutThree { get; set; }
        public Nullable<System.DateTime> LastUpdate { get; set; }
    }
}
