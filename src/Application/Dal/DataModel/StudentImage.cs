/*
 * Image row keyed by the string Sid, with the image itself stored as a byte array.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class StudentImage
    {
        [Key]
        public string Sid { get; set; }
        public byte[] ImageString { get; set; }
    }
}
