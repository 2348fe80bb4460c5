/*
 * Gallery image row with an image name, a blob link string and an optional creation time, keyed by
 * Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class tbl_UploadGalleryImages
    {
        public int Id { get; set; }
        public string imagename { get; set; }
        public string bloblink { get; set; }
        public Nullable<System.DateTime> createdOn { get; set; }
    }
}
