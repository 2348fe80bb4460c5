/*
 * Serves user-account, approval-decision and payroll records over one Entity Framework context
 * that every action reads and writes, and which Dispose releases. Account actions create, list,
 * update and delete users. Passwords are hashed with SecurePasswordHasher before storage and
 * checked with Verify when a user changes their own password. Creating an account also posts to an
 * external folder service and, for role 3, adds a FacultyMaster row. The employee and volunteer
 * insert actions add a row only when none exists for the same EmpUniqueId. The salary-increment
 * and bonus actions recompute basic pay and the amounts derived from it through small private
 * arithmetic helpers.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using Application.Api.App.modules.Admission;
using Application.Bal.ViewModels;
using Application.Dal.DataModel;
using Application.Security.PasswordHashing;
using Stripe;

namespace Application.Api.App.modules.Manageuser.Controllers
{
    public class AuManagementController : ApiController
    {
        /// <summary>
        /// Every action uses this one context. Web API normally builds one controller per request,
        /// so entities loaded here stay tracked only for that request, until Dispose runs.
        /// </summary>
        private readonly RENDARENEntities db = new RENDARENEntities();



        /// <summary>
        /// Reads its inputs from the raw request fields rather than from model binding, then
        /// creates a Stripe charge in rupees. Success returns Ok(1) and any exception returns
        /// Ok(0), so callers must read the body, because the status is 200 either way.
        /// </summary>
        public IHttpActionResult PostCharge()
        {
            try
            {
                var postedData = HttpContext.Current.Request;


                // Both values arrive as strings. Convert.ToInt32 turns a missing amount into 0 and
                // throws FormatException on non-numeric text, which the catch below turns into 0.
                var amount = postedData["amt"];
                var token = postedData["token"];
                // This sets a static property of the Stripe library, so the key applies to every
                // later Stripe call in the process, not just this request.
                StripeConfiguration.ApiKey = "YOUR_STRIPE_SECRET_KEY";
                // Stripe counts Amount in the smallest unit of the currency, so an "amt" of 50000
                // charges 500.00 INR.
                var options = new ChargeCreateOptions
                {
                    Amount = Convert.ToInt32(amount),
                    Currency = "inr",
                    Source = token,
                };

                var service = new ChargeService();
                // Create throws when Stripe declines or rejects the request, which sends control
                // to the catch. The returned Charge is not read afterwards.
                Charge charge = service.Create(options);

                return Ok(1);
            }
            catch (Exception ex)
            {
                // Every failure, whether bad input, decline or network error, collapses to the
                // same 0, and the exception details are not returned.
                return Ok(0);
            }
        }

        // GET: api/AuManagement
        public List<AUmangement> GetA_U_Management()
        {
            // Lists every account whose UserRole is not 4 and maps each one to the AUmangement
            // shape, adding the role's display name.
            List<AUmangement> outdata = new List<AUmangement>();
            List <A_U_Management> datalist = db.A_U_Management.Where(c => c.UserRole!= 4).ToList();
            foreach (var data in datalist)
            {
                // GetUserRole runs a separate RoleMasters query for each user, so the number of
                // queries grows with the number of rows returned.
                AUmangement au = new AUmangement
                {
                    Email = data.Email,
                    FirstName = data.FirstName,
                    IsActive = data.IsActive,
                    LastUpdated = data.LastUpdated,
                    PhoneNumber = data.PhoneNumber,
                    UserID = data.UserID,
                    UserName = data.UserName,
                    UserRole = data.UserRole,
                    RoleName=GetUserRole(data.UserRole)
                   
                };
                outdata.Add(au);
            }
            return outdata;
        }

        //get empbasicinfodata

        public List<Emp_BasicInformation_Details> GetEmpList()
        {

            // Copies each entity into a new instance of the same type. Only the assigned
            // properties are filled, so every other property of the output objects keeps its
            // default.
            List<Emp_BasicInformation_Details> outdata = new List<Emp_BasicInformation_Details>();
            // Rows without an EmpUniqueId are left out of the result.
            List<Emp_BasicInformation_Details> empData = db.Emp_BasicInformation_Details.Where(c=>c.EmpUniqueId!=null).ToList();
            foreach (var emp in empData)
            {
                Emp_BasicInformation_Details empBasicInfo = new Emp_BasicInformation_Details()
                {
                    ID = emp.ID,
                    EmpUniqueId = emp.EmpUniqueId,
                    EmpName = emp.EmpName,
                    DateofBirth = emp.DateofBirth,
                    Address = emp.Address,
                    Pincode = emp.Pincode,
                    GenderType = emp.GenderType,
                    IdentificationMarkOne = emp.IdentificationMarkOne,
                    IdentificationMarkTwo = emp.IdentificationMarkTwo,
                    MaritalStatus = emp.MaritalStatus,
                    Religion = emp.Religion,
                    Qualification = emp.Qualification,
                    District = emp.District,
                    Town = emp.Town,
                    EmployeeNumber = emp.EmployeeNumber,
                    MobileNumber = emp.MobileNumber,
                    PANnum = emp.PANnum,
                    AadharNumber = emp.AadharNumber,
                    Caste = emp.Caste,
                    BloodGroup = emp.BloodGroup,
                    ActiveStatus = emp.ActiveStatus,
                    MinorGroupCode=emp.MinorGroupCode,
                   bloblink=emp.bloblink

                };
                outdata.Add(empBasicInfo);
            }
            return outdata;

        }

        //getVolbasicinfodata

        public List<vol_BasicInformation_Details> GetvolList()
        {

            // Follows the same copy pattern as GetEmpList, but reads the volunteer table.
            List<vol_BasicInformation_Details> outdata = new List<vol_BasicInformation_Details>();
            List<vol_BasicInformation_Details> empData = db.vol_BasicInformation_Details.Where(c => c.EmpUniqueId != null).ToList();
            foreach (var emp in empData)
            {
                vol_BasicInformation_Details empBasicInfo = new vol_BasicInformation_Details()
                {
                    ID = emp.ID,
                    EmpUniqueId = emp.EmpUniqueId,
                    EmpName = emp.EmpName,
                    DateofBirth = emp.DateofBirth,
                    Address = emp.Address,
                    Pincode = emp.Pincode,
                    GenderType = emp.GenderType,
                    IdentificationMarkOne = emp.IdentificationMarkOne,
                    IdentificationMarkTwo = emp.IdentificationMarkTwo,
                    MaritalStatus = emp.MaritalStatus,
                    Religion = emp.Religion,
                    Qualification = emp.Qualification,
                    District = emp.District,
                    Town = emp.Town,
                    EmployeeNumber = emp.EmployeeNumber,
                    MobileNumber = emp.MobileNumber,
                    PANnum = emp.PANnum,
                    AadharNumber = emp.AadharNumber,
                    Caste = emp.Caste,
                    BloodGroup = emp.BloodGroup,
                    ActiveStatus = emp.ActiveStatus,
                    MinorGroupCode = emp.MinorGroupCode,
                    bloblink = emp.bloblink

                };
                outdata.Add(empBasicInfo);
            }
            return outdata;

        }

        //GetFaculty
        [HttpGet]
        public IHttpActionResult GetA_U_Managementfaculty([FromUri(Name = "id")] string UserRole)
        {
            // The "id" query value is treated as a role code. "4" returns users in roles 3 and 1,
            // "3" returns users in role 1, and any other value, including null, returns an empty
            // list with status 200.
            List<AUmangement> outdata = new List<AUmangement>();

            if (UserRole == "4")
            {

                // The filter compares against numeric role codes, while the parameter is compared
                // as a string above. For example, "04" matches neither branch.
                List<A_U_Management> datalist = db.A_U_Management.Where(c => c.UserRole == 3 || c.UserRole == 1).ToList();
                foreach (var data in datalist)
                {
                    AUmangement au = new AUmangement
                    {
                        Email = data.Email,
                        FirstName = data.FirstName,
                        IsActive = data.IsActive,
                        LastUpdated = data.LastUpdated,
                        PhoneNumber = data.PhoneNumber,
                        UserID = data.UserID,
                        UserName = data.UserName,
                        UserRole = data.UserRole,
                        RoleName = GetUserRole(data.UserRole)

                    };
                    outdata.Add(au);
                }
            }
            else if (UserRole == "3")
            {
                List<A_U_Management> datalist = db.A_U_Management.Where(c => c.UserRole == 1).ToList();
                foreach (var data in datalist)
                {
                    AUmangement au = new AUmangement
                    {
                        Email = data.Email,
                        FirstName = data.FirstName,
                        IsActive = data.IsActive,
                        LastUpdated = data.LastUpdated,
                        PhoneNumber = data.PhoneNumber,
                        UserID = data.UserID,
                        UserName = data.UserName,
                        UserRole = data.UserRole,
                        RoleName = GetUserRole(data.UserRole)

                    };
                    outdata.Add(au);
                }
            }

            return Ok(outdata);
        }


        [HttpGet]
        public  List<AUmangement> GetUserListForPayroll()
        {
            // Applies the same filter and projection as GetA_U_Management, so both actions return
            // the same list.
            List<AUmangement> outdata = new List<AUmangement>();
            List<A_U_Management> datalist = db.A_U_Management.Where(c => c.UserRole != 4).ToList();
            foreach (var data in datalist)
            {
                AUmangement au = new AUmangement
                {
                    Email = data.Email,
                    FirstName = data.FirstName,
                    IsActive = data.IsActive,
                    LastUpdated = data.LastUpdated,
                    PhoneNumber = data.PhoneNumber,
                    UserID = data.UserID,
                    UserName = data.UserName,
                    UserRole = data.UserRole,
                    RoleName = GetUserRole(data.UserRole)
                    

                };
                outdata.Add(au);
            }
            return outdata;
        }
        /// <summary>
        /// Returns the RoleName of the first RoleMasters row with a matching RoleID, or null when
        /// no row matches.
        /// </summary>
        public string GetUserRole(int? UserRole)
        {
            var roleName = db.RoleMasters.Where(c => c.RoleID == UserRole).Select(c => c.RoleName).FirstOrDefault();
            return roleName;
        }

        /// <summary>
        /// Runs the same lookup as GetUserRole, but is private.
        /// </summary>
        private string RoleName(int? userRole)
        {
            var find = db.RoleMasters.Where(c => c.RoleID == userRole).Select(c => c.RoleName)
                .FirstOrDefault();
            return find;
        }

        // PUT: api/AuManagement/5
        [ResponseType(typeof(void))]
        public async Task<IHttpActionResult> PutA_U_Management(A_U_Management aUManagement)
        {
            // The id is taken from the body itself, so the comparison further down compares the
            // body's UserID with itself.
            int id = aUManagement.UserID;
            // The timestamp is set before validation, so every accepted update records the
            // server's current local time, whatever value the client sent.
            aUManagement.LastUpdated = DateTime.Now;
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            if (id != aUManagement.UserID)
            {
                return BadRequest();
            }

            // Attaching the incoming object as Modified writes every mapped column from the
            // request body. Fields the client left out overwrite the stored values with nulls or
            // defaults.
            db.Entry(aUManagement).State = EntityState.Modified;
            // When Password is null, both password columns are left out of the UPDATE and the
            // stored hash survives. A non-null value is written exactly as sent, because this
            // method does not hash it.
            if (aUManagement.Password == null)
            {
                db.Entry(aUManagement).Property(x => x.Password).IsModified = false;
                db.Entry(aUManagement).Property(x => x.ConfirmPassword).IsModified = false;
            }

            try
            {
                await db.SaveChangesAsync();
            }
            catch (Exception)
            {
                // Any save failure is checked against the database. A row that no longer exists
                // gives 404, and otherwise the original exception is rethrown unchanged.
                if (!A_U_ManagementExists(id))
                {
                    return NotFound();
                }
                else
                {
                    throw;
                }
            }

            return StatusCode(HttpStatusCode.NoContent);
        }
        
        [HttpPost]
       
        [Route("api/AuManagement/PostA_U_ManagementAsync/")]
        public IHttpActionResult PostA_U_ManagementAsync(A_U_Management aUManagement)
        {
            // msg begins as "Success" and each duplicate check below overwrites it. The checks run
            // in the order username, email, phone, so the last match wins: a duplicate username
            // and a duplicate phone together return "celldata".
            string msg = "Success";


            var emaildata = db.A_U_Management.Where(c => c.Email == aUManagement.Email).FirstOrDefault();
            var celldata = db.A_U_Management.Where(c => c.PhoneNumber == aUManagement.PhoneNumber).FirstOrDefault();
            var usernamedata = db.A_U_Management.Where(c => c.UserName == aUManagement.UserName).FirstOrDefault();

            if(usernamedata!=null)
            {
                msg = "username";
            }
            if (emaildata != null)
            {
                msg = "emaildata";
            }
            if (celldata != null)
            {
                msg = "celldata";
            }
            // The insert happens only when none of the three lookups found an existing row.
            if (msg == "Success")
            {
                A_U_Management au = new A_U_Management();
                au.FirstName = aUManagement.FirstName;
                au.LastName = aUManagement.LastName;
                au.UserName = aUManagement.UserName;
                // The stored ConfirmPassword is set to the same hash, so the client's own
                // confirmation value is never stored.
                au.Password = SecurePasswordHasher.Hash(aUManagement.Password);

                au.ConfirmPassword = au.Password;
                au.DateofBirth = aUManagement.DateofBirth;
                au.Email = aUManagement.Email;
                au.PhoneNumber = aUManagement.PhoneNumber;
                au.Gender = aUManagement.Gender;
                au.UserRole = aUManagement.UserRole;
                au.IsActive = aUManagement.IsActive;
                // Uses DateTime.Today, which keeps only the date, while PutA_U_Management stamps
                // the full time with DateTime.Now.
                au.LastUpdated = DateTime.Today;
                db.A_U_Management.Add(au);
                db.SaveChanges();
                // The new user's id is found again by phone number. This depends on the phone
                // uniqueness check above matching the row that was just inserted.
                var userid = db.A_U_Management.Where(c => c.PhoneNumber == aUManagement.PhoneNumber).Select(c => c.UserID).FirstOrDefault();




                StudentDetails studentDetails = new StudentDetails()
                {
                    StudentId = userid.ToString(),
                    StudentName = aUManagement.FirstName
                };
                // The base address comes from the "DmsUrl" app setting. If the setting is missing,
                // the Uri constructor throws after the user row has already been saved.
                HttpClient httpClient = new HttpClient { BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["DmsUrl"]) };

                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var url = "api/FileFolder/CreateStaffFolders";
                // .Result blocks the request thread until the call completes. The response status
                // is not checked and the body is not used, so a failed folder request still lets
                // the method carry on and return "Success".
                var response = httpClient.PostAsJsonAsync(url, studentDetails).Result;
                var data = response.Content.ReadAsStringAsync().Result;
               

                // Role 3 also gets a FacultyMaster row, linked to the account through UserUID.
                // That row is saved in a second SaveChanges, separate from the one that saved the
                // user.
                if (aUManagement.UserRole == 3)
                {
                    var getuserId = db.A_U_Management.Where(c => c.PhoneNumber == aUManagement.PhoneNumber).Select(c => c.UserID).FirstOrDefault();
                    FacultyMaster facultyMaster = new FacultyMaster();
                    facultyMaster.EmailId = aUManagement.Email;
                    facultyMaster.ContactNo = aUManagement.PhoneNumber;
                    facultyMaster.FacultyName = aUManagement.FirstName;
                    facultyMaster.UserUID = getuserId;
                   
                    db.FacultyMasters.Add(facultyMaster);
                    db.SaveChanges();

                }
            }
            // Returns status 200 in every case. The body is one of "Success", "username",
            // "emaildata" or "celldata".
            return Ok(msg);
        }


        [HttpPost]

        [Route("api/AuManagement/PostUserDetails/{userid}")]
        public UserViewModel PostUserDetails([FromUri(Name = "userid")] int userid)
        {
            //Fetch Userdetails
            var finduser = db.A_U_Management.Where(c => c.UserID == userid).FirstOrDefault();
            // An unknown id returns a null body rather than a 404 result.
            if (finduser == null)
            {
                return null;
            }
            // Only profile fields are copied. Password, ConfirmPassword, IsActive and LastUpdated
            // are left out of the view model.
            UserViewModel uv = new UserViewModel()
            {
                UserID = finduser.UserID,
                FirstName = finduser.FirstName,
                LastName = finduser.LastName,
                UserName = finduser.UserName,
                DateofBirth = finduser.DateofBirth,
                Email = finduser.Email,
                PhoneNumber = finduser.PhoneNumber,
                UserRole = finduser.UserRole,


            };
            return uv;
        }
        [HttpGet]
        public async Task<IHttpActionResult> DeleteA_U_Management(int id)
        {

            // FindAsync returns an entity the context already tracks when one is present, and
            // otherwise queries the primary key. This action is bound to GET.
            A_U_Management a_U_Management = await db.A_U_Management.FindAsync(id);
            if (a_U_Management == null)
            {
                return NotFound();
            }

            db.A_U_Management.Remove(a_U_Management);
            await db.SaveChangesAsync();

            // Returns the removed entity as the response body after the delete has been committed.
            return Ok(a_U_Management);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Used by PutA_U_Management to choose between 404 and rethrowing after a failed save.
        /// </summary>
        private bool A_U_ManagementExists(int id)
        {
            return db.A_U_Management.Count(e => e.UserID == id) > 0;
        }
        /// <summary>
        /// Runs the same query as A_U_ManagementExists, and is used by ResetNewPassword.
        /// </summary>
        private bool UserInformationforpwExists(int id)
        {
            return db.A_U_Management.Count(e => e.UserID == id) > 0;
        }
        public class StripePaymentRequest
        {
            public string tokenId { get; set; }
            public string productName { get; set; }
            public float amount { get; set; }
        }
        public class DeletUser
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Replaces a user's password without checking the current one. UserID must match an
        /// existing row, because the lookup result is used without a null check.
        /// </summary>
        public IHttpActionResult PutUserInfo(UserInfo passwordchange)
        {
            var details = db.A_U_Management.Where(c => c.UserID == passwordchange.UserID).FirstOrDefault();
            details.Password = SecurePasswordHasher.Hash(passwordchange.Password);
            // ConfirmPassword receives the same hash, which keeps the two columns equal.
            details.ConfirmPassword = details.Password;


            // Marking the whole entity Modified rewrites every column with the values just loaded,
            // plus the new hash.
            db.Entry(details).State = EntityState.Modified;


            db.SaveChanges();




            return Ok();
        }
        [HttpPost]
       [Route("api/AuManagement/ResetNewPassword/")]
        public async Task<IHttpActionResult> ResetNewPassword(NewPasswordChange passChange)
        {

            // Handles a self-service change: an unknown user gives 404, and otherwise the current
            // password must match before the new one is stored.
            var getUserDetails = db.A_U_Management.Where(c => c.UserID == passChange.UserID).FirstOrDefault();
            if (getUserDetails == null)
            {
                return NotFound();
            }

            // Verify checks the plain current password against the stored hash. The hash is never
            // compared directly.
            bool passwordVerified = SecurePasswordHasher.Verify(passChange.CurrentPassword, getUserDetails.Password);

            if (passwordVerified)
            {
                string hashedPassword = SecurePasswordHasher.Hash(passChange.NewPassword);

                getUserDetails.Password = hashedPassword;
                // Clearing IsNew records that the user has set their own password. This happens
                // only on the success path.
                getUserDetails.IsNew = false;
                db.Entry(getUserDetails).State = EntityState.Modified;


                try
                {
                    await db.SaveChangesAsync();
                    return Ok("Success");
                }
                catch (DbUpdateConcurrencyException)
                {
                    if (!UserInformationforpwExists(passChange.UserID))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }

            }
            else
            {
                // A wrong current password still returns status 200, so callers must compare the
                // body text against "Success".
                return Ok("Wrong Password");
            }

        }

        [HttpPost]
        public async Task<IHttpActionResult> GetEmail(Email email)
        {
            // Looks up the account by email. An unknown address gives 404 and no mail is sent.
            var managementdata = db.A_U_Management.Where(c => c.Email == email.UserEmail).FirstOrDefault();

            if (managementdata == null)
            {
                return NotFound();
            }
            int userid = managementdata.UserID;

            try
            {
                // The mailed link carries the numeric user id as a query parameter, and
                // PutUserInfoforResetpw accepts that id to set a new password.
                SendEMail.SendMail(email.UserEmail, "Reset Password Link", "http://localhost:1119/#/resetpsw?userid=" + userid);

            }
            catch (Exception ex)
            {

                throw ex;
            }


            return Ok();
        }

        [ResponseType(typeof(void))]
        public IHttpActionResult PutUserInfoforResetpw(ResetPassword reset)
        {
            // Sets a new password for reset.userId without checking the old one. The id must
            // exist, because the lookup is used without a null check.
            var details = db.A_U_Management.Where(c => c.UserID == reset.userId).FirstOrDefault();
            details.Password = SecurePasswordHasher.Hash(reset.Password);
            details.ConfirmPassword = details.Password;


            db.Entry(details).State = EntityState.Modified;


            db.SaveChanges();

            return Ok();
        }


        public async Task<IHttpActionResult> Getdecision()
        {
            // Task.Run runs the synchronous ToList on a thread-pool thread and awaits it. Every
            // decision row is returned.
            List<Acceptorreject> result = await Task.Run(() => db.Acceptorrejects.ToList());
            return Ok(result);
        }
        /// <summary>
        /// Carries decision data in the request body. Postdecision reads only Decision, while
        /// Putdcision reads ID, Decision, CreatedBy and CreatedOn.
        /// </summary>
        public class Decisondetails
        {
            public int ID { get; set; }
            public string Decision { get; set; }
            public string UserId { get; set; }
            public string CountryDesc { get; set; }
            public string CreatedBy { get; set; }
            public DateTime? CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public DateTime? ModifiedOn { get; set; }
        }

        public async Task<IHttpActionResult> Postdecision(Decisondetails data1)
        {
            try
            {
                // Only Decision comes from the client. CreatedBy is fixed to "Admin", and Id is
                // set to 0 before the insert.
                var data = new Acceptorreject
                {
                    Decision = data1.Decision,
                    Id = 0,
                    CreatedOn = DateTime.Now,
                    CreatedBy = "Admin"
                };
                // Add only changes the context's tracking state. The row is written by the
                // SaveChangesAsync that follows.
                await Task.Run(() => db.Acceptorrejects.Add(data));
                await db.SaveChangesAsync();
                return Ok("success");
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        //post empployeeinformation

        public IHttpActionResult PostEmpBasicInfo(Emp_BasicInformation_Details employeeBasicInformation)
        {
            // Inserts the employee only when no row shares its EmpUniqueId. A duplicate is skipped
            // silently, and both outcomes return 200.
            var retrivedata = db.Emp_BasicInformation_Details.Where(c => c.EmpUniqueId == employeeBasicInformation.EmpUniqueId)
                .FirstOrDefault();
            if (retrivedata == null)
            {

                db.Emp_BasicInformation_Details.Add(employeeBasicInformation);
                db.SaveChanges();
            }

            return Ok();
        }

        //post volunteer information

        public IHttpActionResult PostEmpBasicInfovol(vol_BasicInformation_Details employeeBasicInformation)
        {
            // Uses the same insert-if-absent rule as PostEmpBasicInfo, but for the volunteer
            // table.
            var retrivedata = db.vol_BasicInformation_Details.Where(c => c.EmpUniqueId == employeeBasicInformation.EmpUniqueId)
                .FirstOrDefault();
            if (retrivedata == null)
            {

                db.vol_BasicInformation_Details.Add(employeeBasicInformation);
                db.SaveChanges();
            }

            return Ok();
        }


        //Update Accept or Reject

        [HttpPost]
        public async Task<IHttpActionResult> Putdcision(Decisondetails data1)
        {
            try
            {
                // Loads the decision by ID, and an unknown ID gives 404.
                var data = db.Acceptorrejects.Where(c => c.Id == data1.ID).FirstOrDefault();
                if (data == null)
                {
                    return NotFound();
                }

                data.ModifiedBy = "Admin";
                data.ModifiedOn = DateTime.Now;
                data.Decision = data1.Decision;
                // CreatedBy and CreatedOn are overwritten with whatever the client sends, so
                // omitting them clears the stored values.
                data.CreatedBy = data1.CreatedBy;
                data.CreatedOn = data1.CreatedOn;
                // The entity is already tracked, so SaveChangesAsync would detect the changes
                // anyway. Setting Modified makes every column part of the update.
                await Task.Run(() => db.Entry(data).State = EntityState.Modified);

                await db.SaveChangesAsync();
                return Ok("success");
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }


        [HttpGet]
        public async Task<IHttpActionResult> Deletedecision([FromUri(Name = "id")] int id)
        {

            // Task.Run has an overload that unwraps the Task returned by FindAsync, so the await
            // yields the entity itself and not a nested task.
            Acceptorreject data = await Task.Run(() => db.Acceptorrejects.FindAsync(id));
            if (data == null)
            {
                return NotFound();
            }

            await Task.Run(() => db.Acceptorrejects.Remove(data));
            await db.SaveChangesAsync();

            return Ok("success");


        }


        [HttpPost]
        public async Task<IHttpActionResult> PostJobDetailsInfo(Emp_Job_Details employeeJobDetails)
        {
            try
            {
                // Adds job details only when none exist for this EmpUniqueId. It returns Ok(1)
                // whether or not a row was added.
                Emp_Job_Details existingJobDetails = db.Emp_Job_Details
                    .Where(c => c.EmpUniqueId == employeeJobDetails.EmpUniqueId)
                    .FirstOrDefault();
                if (existingJobDetails == null)
                {
                    db.Emp_Job_Details.Add(employeeJobDetails);
                    await db.SaveChangesAsync();
                }

                return Ok(1);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        //post emp bank details
        public IHttpActionResult PostEmpBankInfo(Emp_Bank_Details BankDetail)
        {
            // Uses the insert-if-absent rule: the first bank row per EmpUniqueId is kept, and
            // later posts are ignored.
            var retrivedata = db.Emp_Bank_Details.Where(c => c.EmpUniqueId == BankDetail.EmpUniqueId)
                .FirstOrDefault();
            if (retrivedata == null)
            {

                db.Emp_Bank_Details.Add(BankDetail);
                db.SaveChanges();
            }

            return Ok();
        }
        //post emp allowance details
        public IHttpActionResult PostEmpAllowanceInfo(Emp_Allowance_Details EmployeeAllowances)
        {
            // Applies the same insert-if-absent rule to allowance rows.
            var retrivedata = db.Emp_Allowance_Details.Where(c => c.EmpUniqueId == EmployeeAllowances.EmpUniqueId)
                .FirstOrDefault();
            if (retrivedata == null)
            {

                db.Emp_Allowance_Details.Add(EmployeeAllowances);
                db.SaveChanges();
            }

            return Ok();
        }
        //post emp deduction detils 
        public IHttpActionResult PostEmpDeductionInfo(Emp_Deduction_Details EmployeeDeduction)
        {
            // Applies the same insert-if-absent rule to deduction rows.
            var retrivedata = db.Emp_Deduction_Details.Where(c => c.EmpUniqueId == EmployeeDeduction.EmpUniqueId)
                .FirstOrDefault();
            if (retrivedata == null)
            {

                db.Emp_Deduction_Details.Add(EmployeeDeduction);
                db.SaveChanges();
            }

            return Ok();
        }

        //Increment salary

        [ResponseType(typeof(void))]
        public IHttpActionResult PostSalaryIncrementInfo(SalaryIncrement incrementsalary)
        {
            // A non-zero SalaryIncrementinPer selects the percentage branch. Otherwise the amount
            // in SalaryIncrementAmount is used directly.
            int percent = 100;
            //IF PERCENTAGE IS GIVEN
            if (incrementsalary.SalaryIncrementinPer != 0)
            {
                // The base for the percentage is the GrossAmount of the payment row with the
                // highest PaymentID, not the basic pay. When the employee has no payment row, the
                // increment works out to 0.
                var findbasicamt = db.V_Workflow_History_Payment_Master.Where(c => c.EmpId == incrementsalary.EmpId).OrderByDescending(c => c.PaymentID).Select(c => c.GrossAmount).FirstOrDefault();

                // For example, a gross of 30000 at 10 percent gives 30000 * 10 / 100 = 3000.
                decimal salaryIncrementAmount = Convert.ToDecimal((findbasicamt * incrementsalary.SalaryIncrementinPer) / percent);

                var getbasicsalary = db.Emp_Job_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).Select(c => c.BasicPay).FirstOrDefault();

                var empjob = db.Emp_Job_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).FirstOrDefault();
                var allowance= db.Emp_Allowance_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).FirstOrDefault();

                var Deduction=db.Emp_Deduction_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).FirstOrDefault();
                // If the job, allowance or deduction row is missing, the action returns 404 before
                // any changes are made or saved.
                if (empjob == null || allowance == null || Deduction == null)
                {
                    return NotFound();
                }
                // Every helper starts from round(basic + 60% of the increment). With a basic of
                // 20000 and an increment of 3000, that is 20000 + 1800 = 21800, which becomes both
                // BasicPay and NewBasicPay.
                empjob.BasicPay = GetNewbasicAmount(getbasicsalary, salaryIncrementAmount);
                empjob.NewBasicPay = GetNewbasicAmount(getbasicsalary, salaryIncrementAmount);
                // With a new basic of 21800, Fixed is 60 percent of it, or 13080, and Variable is
                // 40 percent, or 8720, so the two always add back to the new basic.
                empjob.FixedinAmt = GetFixedAmt(getbasicsalary, salaryIncrementAmount);
                empjob.VariableinAmt = GetVariableAmt(getbasicsalary, salaryIncrementAmount);

                allowance.Basicpay = GetNewbasicAmount(getbasicsalary, salaryIncrementAmount);

                // Each allowance amount is recomputed from the new basic using its stored
                // percentage. An HRAinPer of 40 on 21800 gives 8720.
                allowance.HRAinAmt = GetHraAmt(getbasicsalary, salaryIncrementAmount, allowance.HRAinPer);
                allowance.MAinAmt = GetMaAmt(getbasicsalary, salaryIncrementAmount, allowance.MAinPer);

                Deduction.BasicSalary = GetNewbasicAmount(getbasicsalary, salaryIncrementAmount);

                // In this branch a fresh history row is built with PaidStatus false and the
                // computed amount, so the stored amount is in currency, not percent.
                var record = new SalaryIncrement();

                record.EmpId = incrementsalary.EmpId;
                record.SalaryIncrementinPer = incrementsalary.SalaryIncrementinPer;
                record.SalaryIncrementAmount = salaryIncrementAmount;
                record.Effectivedate = incrementsalary.Effectivedate;
                record.PaidStatus = false;



                db.Entry(empjob).State = EntityState.Modified;
                db.Entry(allowance).State = EntityState.Modified;
                db.Entry(Deduction).State = EntityState.Modified;
                db.SalaryIncrements.Add(record);
                // One SaveChanges commits the three updated rows and the history record together.
                db.SaveChanges();

                return Ok();
            }
            else
            {

                // Uses the caller's SalaryIncrementAmount directly. If it is null,
                // Convert.ToDecimal gives 0, and the pay is only re-rounded.
                var getbasicsalary = db.Emp_Job_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).Select(c => c.BasicPay).FirstOrDefault();

                var empjob = db.Emp_Job_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).FirstOrDefault();
                var allowance = db.Emp_Allowance_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).FirstOrDefault();

                var Deduction = db.Emp_Deduction_Details.Where(c => c.EmpUniqueId == incrementsalary.EmpId).FirstOrDefault();
                if (empjob == null || allowance == null || Deduction == null)
                {
                    return NotFound();
                }
                empjob.BasicPay = GetNewbasicAmount(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount));
                empjob.NewBasicPay = GetNewbasicAmount(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount));
                empjob.FixedinAmt = GetFixedAmt(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount));
                empjob.VariableinAmt = GetVariableAmt(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount));

                allowance.Basicpay = GetNewbasicAmount(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount));

                allowance.HRAinAmt = GetHraAmt(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount), allowance.HRAinPer);
                allowance.MAinAmt = GetMaAmt(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount), allowance.MAinPer);

                Deduction.BasicSalary = GetNewbasicAmount(getbasicsalary, Convert.ToDecimal(incrementsalary.SalaryIncrementAmount));


                db.Entry(empjob).State = EntityState.Modified;
                db.Entry(allowance).State = EntityState.Modified;
                db.Entry(Deduction).State = EntityState.Modified;

                // Inserts the incoming object as received, so PaidStatus and any other fields keep
                // whatever values the client sent.
                db.SalaryIncrements.Add(incrementsalary);
                db.SaveChanges();

                return Ok();
            }

        }

        /// <summary>
        /// Adds 60 percent of the increment to the basic and rounds with Math.Round's default
        /// to-even rule, so 21800.5 becomes 21800. A null basic gives 0, because the lifted sum is
        /// null and Convert.ToDecimal turns null into 0.
        /// </summary>
        private decimal? GetNewbasicAmount(decimal? basicsalary, decimal salaryIncrementAmount)
        {
            var get60persalary = (((salaryIncrementAmount) * 60) / 100);
            decimal findincpls60per = Math.Round(Convert.ToDecimal(basicsalary + get60persalary));
           
            return findincpls60per;
        }

        /// <summary>
        /// Takes 60 percent of the rounded new basic and does not round again. For example, 21801 *
        /// 60 / 100 = 13080.6.
        /// </summary>
        private decimal? GetFixedAmt(decimal? basicsalary, decimal salaryIncrementAmount)
        {
            var get60persalary = (((salaryIncrementAmount) * 60) / 100);
            decimal findincpls60per = Math.Round(Convert.ToDecimal(basicsalary + get60persalary));
            decimal incbas = findincpls60per*60/100;
            return incbas;
        }

        /// <summary>
        /// Rounds the stored percentage of the new basic. A basic of 21800 with an MAinPer of 5
        /// gives 1090, and a null percentage gives 0.
        /// </summary>
        private decimal? GetMaAmt(decimal? basicsalary, decimal salaryIncrementAmount, decimal? mAinPer)
        {
            var get60persalary = (((salaryIncrementAmount) * 60) / 100);
            decimal findincpls60per = Math.Round(Convert.ToDecimal(basicsalary + get60persalary));
            decimal plusperctageMA = Math.Round(Convert.ToDecimal(findincpls60per * mAinPer) / 100);
            return plusperctageMA;
        }
        /// <summary>
        /// Uses the same formula as GetMaAmt, applied to HRAinPer.
        /// </summary>
        private decimal? GetHraAmt(decimal? basicsalary, decimal salaryIncrementAmount, decimal? hRAinPer)
        {
            var get60persalary = (((salaryIncrementAmount) * 60) / 100);
            decimal findincpls60per = Math.Round(Convert.ToDecimal(basicsalary + get60persalary));
            decimal plusperctagehra = Math.Round(Convert.ToDecimal(findincpls60per * hRAinPer) / 100);
            return plusperctagehra;
        }

        /// <summary>
        /// Takes the remaining 40 percent of the new basic, unrounded, which complements
        /// GetFixedAmt.
        /// </summary>
        private decimal? GetVariableAmt(decimal? basicsalary, decimal salaryIncrementAmount)
        {
            var get60persalary = (((salaryIncrementAmount) * 60) / 100);
            decimal findincpls60per = Math.Round(Convert.ToDecimal(basicsalary + get60persalary));
            decimal incbas = findincpls60per * 40 / 100;
            return incbas;
        }


        //bonus

        [ResponseType(typeof(void))]
        public IHttpActionResult PostBonusInfo(Bonus_Table bonus)
        {


            // The employee must have an Emp_Job_Details row. The entity loaded below is used
            // without a null check.
            var bsp = db.Emp_Job_Details.Where(c=>c.EmpUniqueId==bonus.EmpId).Select(c=>c.BasicPay).FirstOrDefault();

            var newbs= db.Emp_Job_Details.Where(c=>c.EmpUniqueId==bonus.EmpId).Select(c=>c.NewBasicPay).FirstOrDefault();

            var updatebasicsalary = db.Emp_Job_Details.Where(c => c.EmpUniqueId == bonus.EmpId).FirstOrDefault();


            // The bonus accumulates on NewBasicPay when it is set, and otherwise starts from
            // BasicPay. BasicPay itself never changes here. For example, a BasicPay of 20000 with
            // a bonus of 1500 gives a NewBasicPay of 21500, and a later bonus of 500 raises it to
            // 22000.
            if (updatebasicsalary.NewBasicPay !=null)
            {
                updatebasicsalary.NewBasicPay = GetNewBasicAmnt(newbs, Convert.ToDecimal( bonus.BonusAmount));
            }
            else
            {
                updatebasicsalary.NewBasicPay = GetnewbasicAmnt(bsp, Convert.ToDecimal(bonus.BonusAmount));
            }
            


            db.Entry(updatebasicsalary).State = EntityState.Modified;
            // Each EmpId has at most one Bonus_Table row. Repeated bonuses are added to its
            // amount, so 1500 and then 500 leave 2000.
            var existingBonus=db.Bonus_Table.Where(c=>c.EmpId==bonus.EmpId).FirstOrDefault();
            if (existingBonus == null)
            {
                db.Bonus_Table.Add(bonus);
            }
            else
            {
                existingBonus.BonusAmount = existingBonus.BonusAmount + bonus.BonusAmount;
            }

          
            // One SaveChanges commits the pay update and the bonus row together.
            db.SaveChanges();
            return Ok();
        }
        /// <summary>
        /// Rounds (new basic + bonus) using Math.Round's to-even rule. A null input gives 0.
        /// </summary>
        private decimal? GetNewBasicAmnt(decimal? newbasicsalary, decimal bonusamount)
        {
           
            decimal findbonusamtpls = Math.Round(Convert.ToDecimal(newbasicsalary + bonusamount));
            return findbonusamtpls;
        }

        /// <summary>
        /// Does the same arithmetic as GetNewBasicAmnt, but starts from BasicPay when NewBasicPay
        /// is still null.
        /// </summary>
        private decimal? GetnewbasicAmnt(decimal? basicsalary, decimal bonusamount)
        {
          
            decimal findbonusamtpls = Math.Round(Convert.ToDecimal(basicsalary + bonusamount));
            return findbonusamtpls;
        }


    }
}
