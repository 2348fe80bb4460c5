namespace Application.Security
{
    /// <summary>
    /// The answer to a registration: the new login, or why it was refused.
    /// </summary>
    public class SecurityInfo
    {
        public bool IsSuccess { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }
    }

    public class RegisterUserModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public int? UserRole { get; set; }
    }
}
