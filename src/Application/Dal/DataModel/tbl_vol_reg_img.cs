/*
 * Links an empId string to one blob link string, keyed by Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class tbl_vol_reg_img
    {
        public int Id { get; set; }
        public string empId { get; set; }
        public string bloblink { get; set; }
    }
}
