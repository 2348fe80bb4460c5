/*
 * Register refuses a user name that already has a row in A_U_Management. Otherwise it stores a new
 * row with the password replaced by a SecurePasswordHasher hash, IsActive and IsNew set and
 * LastUpdated at local time, saves it and reports the stored UserID. Each call creates and
 * disposes its own context.
 */
using System;
using System.Linq;
using Application.Dal.DataModel;
using Application.Security.PasswordHashing;

namespace Application.Security.UserManagerClass
{
    /// <summary>
    /// Registers logins in A_U_Management.
    /// </summary>
    public class UserManager
    {
        public SecurityInfo Register(RegisterUserModel userModel)
        {
            using (var db = new RENDARENEntities())
            {
                if (db.A_U_Management.Any(c => c.UserName == userModel.UserName))
                {
                    return new SecurityInfo { IsSuccess = false, UserName = userModel.UserName, Message = "User name is already taken" };
                }
                var user = new A_U_Management
                {
                    UserName = userModel.UserName,
                    Password = SecurePasswordHasher.Hash(userModel.Password),
                    FirstName = userModel.FirstName,
                    LastName = userModel.LastName,
                    Email = userModel.Email,
                    PhoneNumber = userModel.PhoneNumber,
                    UserRole = userModel.UserRole,
                    IsActive = true,
                    IsNew = true,
                    LastUpdated = DateTime.Now
                };
                db.A_U_Management.Add(user);
                db.SaveChanges();
                // UserID is read only after SaveChanges, so any key the database assigned on
                // insert is already in the entity.
                return new SecurityInfo { IsSuccess = true, UserID = user.UserID, UserName = user.UserName, Message = "Registered" };
            }
        }
    }
}
