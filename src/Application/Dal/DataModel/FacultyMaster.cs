/*
 * Lists faculty with name, email and contact number; UserUID is a nullable int.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class FacultyMaster
    {
        public int Id { get; set; }
        public string FacultyName { get; set; }
        public string EmailId { get; set; }
        public string ContactNo { get; set; }
        public Nullable<int> UserUID { get; set; }
    }
}
