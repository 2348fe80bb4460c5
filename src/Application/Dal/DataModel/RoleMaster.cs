/*
 * Role row with an integer RoleID and a name. RoleID carries [Key] because its name is neither Id
 * nor RoleMasterId.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class RoleMaster
    {
        [Key]
        public int RoleID { get; set; }
        public string RoleName { get; set; }
    }
}
