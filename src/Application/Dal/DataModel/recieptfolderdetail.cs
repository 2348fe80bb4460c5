/*
 * File record for a receipt number, holding a file name, a blob link string and an optional
 * creation time, keyed by Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class recieptfolderdetail
    {
        public int Id { get; set; }
        public string Recieptnumber { get; set; }
        public string FileName { get; set; }
        public string FileBlobLink { get; set; }
        public Nullable<System.DateTime> CreatedOn { get; set; }
    }
}
