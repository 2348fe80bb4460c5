/*
 * File record for a contra number, holding a file name, a blob link string and an optional
 * creation time, keyed by Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class contrafolderdetail
    {
        public int Id { get; set; }
        public string Contranumber { get; set; }
        public string FileName { get; set; }
        public string FileBlobLink { get; set; }
        public Nullable<System.DateTime> CreatedOn { get; set; }
    }
}
