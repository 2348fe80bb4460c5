/*
 * Lookup of designation names; [Key] marks DesignationID, which EF's naming convention would not
 * pick.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class DesignationMaster
    {
        [Key]
        public int DesignationID { get; set; }
        public string DesignationName { get; set; }
    }
}
