/*
 * Groups the shapes used for user accounts: full profile, admin listing with an active flag,
 * setting a password, changing one, and resetting by email. Each carries only the fields its step
 * needs, keyed by UserID except Email.
 */
using System;

namespace Application.Bal.ViewModels
{
    public class UserViewModel
    {
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// ConfirmPassword is only carried; this class makes no check that it matches Password.
        /// </summary>
        public string ConfirmPassword { get; set; }
        public DateTime? DateofBirth { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// UserRole holds the role as a number; RoleName carries its display name alongside.
        /// </summary>
        public int? UserRole { get; set; }
        public string RoleName { get; set; }
    }

    public class AUmangement
    {
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public int? UserRole { get; set; }
        public string RoleName { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from false.
        /// </summary>
        public bool? IsActive { get; set; }
        public DateTime? LastUpdated { get; set; }
    }

    public class UserInfo
    {
        public int UserID { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }

    public class NewPasswordChange
    {
        public int UserID { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class Email
    {
        public string UserEmail { get; set; }
    }

    public class ResetPassword
    {
        /// <summary>
        /// Named userId in lower camel case, unlike the UserID of the sibling classes.
        /// </summary>
        public int userId { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
