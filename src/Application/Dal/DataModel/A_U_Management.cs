/*
 * Maps the user account table: login, profile, role number and status flags, keyed by UserID.
 */
namespace Application.Dal.DataModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class A_U_Management
    {
        /// <summary>
        /// [Key] is needed because EF's key convention looks for Id or A_U_ManagementId, and UserID
        /// matches neither.
        /// </summary>
        [Key]
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public Nullable<System.DateTime> DateofBirth { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Gender { get; set; }
        public Nullable<int> UserRole { get; set; }
        public Nullable<bool> IsActive { get; set; }
        public Nullable<bool> IsNew { get; set; }
        public Nullable<System.DateTime> LastUpdated { get; set; }
    }
}
