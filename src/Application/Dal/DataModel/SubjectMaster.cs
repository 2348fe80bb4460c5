/*
 * Subject row holding an integer Id and the subject name.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class SubjectMaster
    {
        public int Id { get; set; }
        public string Subject { get; set; }
    }
}
