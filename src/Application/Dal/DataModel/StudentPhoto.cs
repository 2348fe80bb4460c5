/*
 * Photo row whose [Key] is the string Sid rather than Id, so there is one row per Sid. The photo
 * and document fields are strings, and isEnabled may be null.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class StudentPhoto
    {
        [Key]
        public string Sid { get; set; }
        public int Id { get; set; }
        public string Photo { get; set; }
        public string sPhoto { get; set; }
        public string sAdhar { get; set; }
        public string sBirth { get; set; }
        public string sCaste { get; set; }
        public string sMarkscard { get; set; }
        public Nullable<bool> isEnabled { get; set; }
    }
}
