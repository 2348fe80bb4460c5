/*
 * Serves Web API actions for student admission records, and also looks up employee and volunteer
 * details and their stored image links, all through one Entity Framework context that the
 * controller instance owns and disposes. Registration picks the next sequential SID while holding
 * a static one-slot semaphore, then saves the registration, an active history row and a student
 * login account, in that order, with a separate save for each. Other actions read, enable, replace
 * or delete registrations, total a student's fee payments, and look up the fee for a standard.
 * Recording a transfer certificate marks the student inactive across registration, login and
 * history. A separate image upload numbers SIDs by the same rule from its own table, and two file
 * actions write and delete PDF files under a configured folder.
 */
using Application.Dal.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Application.Bal.ViewModels;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Threading.Tasks;
using System.Web.Hosting;
using System.Net.Http.Headers;
using System.Configuration;
using System.IO;
using Application.Api.App.shared.ImageCapturing;

namespace Application.Api.App.modules.Admission
{
    /// <summary>
    /// Most lookups match students by the string SID, which links StudentRegistrations,
    /// StudentHistories, StudentPhotoes, payment rows and the login's UserName, while PUT and
    /// StudentRegistrationExists key on the integer Id.
    /// </summary>
    public class StudentRegistrationsController : ApiController
    {
        /// <summary>
        /// Every action of this instance shares this context, so entities it loads stay tracked and
        /// any later SaveChanges in the same action also writes changes made to them. Dispose
        /// releases it.
        /// </summary>
        private RENDARENEntities db = new RENDARENEntities();
        /// <summary>
        /// Being static, it is shared by all controller instances in the process, and with an
        /// initial and maximum count of 1 only one caller holds it at a time.
        /// PostStudentRegistration holds it from reading the highest SID until its three saves
        /// finish.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim studentIds = new System.Threading.SemaphoreSlim(1, 1);

        //GET: api/StudentRegistrations

        public IHttpActionResult GetStudentRegistrations()
        {
            

            // The filter is an exact string match on "Active", and ToList materialises the rows so
            // the loop below can change them.
            List<StudentHistory> students = db.StudentHistories.Where(d => d.Status == "Active").ToList();

            for (int i = 0; i < students.Count; i++)
            {
                string id = students[i].SID;
                // This runs one extra query per history row and replaces StudentName with the
                // registration's FirstName, or null when no registration has that SID. No
                // SaveChanges follows here, so the change only shapes the response.
                students[i].StudentName = db.StudentRegistrations.Where(c => c.Sid == id).Select(c => c.FirstName).FirstOrDefault();
            }
            return Ok(students);
        }

        [ResponseType(typeof(StudentRegistration))]
        public IHttpActionResult GetStudentDetails(string id)
        {

            

            // This returns the first registration with a matching Sid, or a 404 when there is
            // none.
            StudentRegistration student = db.StudentRegistrations.Where(c => c.Sid == id).FirstOrDefault();
            if (student == null)
            {
                return NotFound();
            }

            return Ok(student);
        }



        /// <summary>
        /// Both the basic information row and the job row must exist for the EmpUniqueId, otherwise
        /// the result is a 404. The job row's Designation holds an ID, which is resolved to a name
        /// through DesignationMasters and comes out null when no master row matches.
        /// </summary>
        public IHttpActionResult GetempDetails(string id)
        {

            Emp_BasicInformation_Details student = db.Emp_BasicInformation_Details.Where(c => c.EmpUniqueId == id).FirstOrDefault();
            Emp_Job_Details empjob = db.Emp_Job_Details.Where(c => c.EmpUniqueId == id).FirstOrDefault();
            if (student == null || empjob == null)
            {
                return NotFound();
            }
            string designname = db.DesignationMasters.Where(c => c.DesignationID == empjob.Designation).Select(c => c.DesignationName).FirstOrDefault();
            // Only the listed properties are filled. Pincode, PANnum, gender, pay split and the
            // other unlisted fields of the view model stay at their defaults in the response.
            emp_detailsVM emp_details = new emp_detailsVM
            {
                 AadharNumber= student.AadharNumber,
                  ActiveStatus= student.ActiveStatus,
                  Address= student.Address,
                  AppointmentDate = empjob.AppointmentDate,
                  BasicPay= empjob.BasicPay,
                  bloblink= student.bloblink,
                  BloodGroup= student.BloodGroup,
                  Caste= student.Caste,
                  Category= empjob.Category,
                  DateofBirth= student.DateofBirth,
                  DateofJoining= empjob.DateofJoining,
                  Designation= designname,
                  District= student.District,
                  EmployeeNumber= student.EmployeeNumber,
                  EmpName= student.EmpName,
                  EmpUniqueId= student.EmpUniqueId,
                  JobID= empjob.JobID,
                  MobileNumber= student.MobileNumber,

            };
            if (emp_details == null)
            {
                return NotFound();
            }

            return Ok(emp_details);
        }

        /// <summary>
        /// Volunteers come from a single table with no job data, so JobID stays 0 and
        /// AppointmentDate, BasicPay and Designation stay null. Qualification is filled here but
        /// not by the employee lookup.
        /// </summary>
        public IHttpActionResult GetvolDetails(string id)
        {

            vol_BasicInformation_Details student = db.vol_BasicInformation_Details.Where(c => c.EmpUniqueId == id).FirstOrDefault();
            if (student == null)
            {
                return NotFound();
            }
            emp_detailsVM emp_details = new emp_detailsVM
            {
                AadharNumber = student.AadharNumber,
                ActiveStatus = student.ActiveStatus,
                Address = student.Address,              
                bloblink = student.bloblink,
                BloodGroup = student.BloodGroup,
                Qualification = student.Qualification,
                Caste = student.Caste,               
                DateofBirth = student.DateofBirth,               
                District = student.District,
                EmployeeNumber = student.EmployeeNumber,
                EmpName = student.EmpName,
                EmpUniqueId = student.EmpUniqueId,               
                MobileNumber = student.MobileNumber,

            };
            if (emp_details == null)
            {
                return NotFound();
            }

            return Ok(emp_details);
        }
        /// <summary>
        /// This is the shared response shape for the employee and volunteer lookups, and each of
        /// them fills only a subset of the fields.
        /// </summary>
        public class emp_detailsVM
        {
            public int ID { get; set; }
            public string EmpUniqueId { get; set; }
            public string EmpName { get; set; }
            public Nullable<System.DateTime> DateofBirth { get; set; }
            public string Address { get; set; }
            public Nullable<int> Pincode { get; set; }
            public Nullable<int> GenderType { get; set; }
            public string IdentificationMarkOne { get; set; }
            public string IdentificationMarkTwo { get; set; }
            public Nullable<int> MaritalStatus { get; set; }
            public Nullable<int> Religion { get; set; }
            public string Qualification { get; set; }
            public string District { get; set; }
            public string Town { get; set; }
            public string EmployeeNumber { get; set; }
            public string MobileNumber { get; set; }
            public string PANnum { get; set; }
            public string AadharNumber { get; set; }
            public string Caste { get; set; }
            public string BloodGroup { get; set; }
            public Nullable<bool> ActiveStatus { get; set; }
            public string MinorGroupCode { get; set; }
            public string bloblink { get; set; }
            public int JobID { get; set; }
            public Nullable<System.DateTime> AppointmentDate { get; set; }
            public Nullable<System.DateTime> DateofJoining { get; set; }
            public string Designation { get; set; }
            public Nullable<decimal> BasicPay { get; set; }
            public Nullable<decimal> NewBasicPay { get; set; }
            public Nullable<int> Category { get; set; }
            public Nullable<int> FixedinPer { get; set; }
            public Nullable<decimal> FixedinAmt { get; set; }
            public Nullable<int> VariableinPer { get; set; }
            public Nullable<decimal> VariableinAmt { get; set; }
            
        }
        /// <summary>
        /// The HttpGet attribute makes this a GET action even though its name starts with Post.
        /// Each StudentPhoto row for the SID is copied property by property into a new object, so
        /// any property not listed stays at its default in the response. An unknown SID yields an
        /// empty list.
        /// </summary>
        [HttpGet]
        public List<StudentPhoto> PostGetDocuments(string id)
        {
            List<StudentPhoto> studdetails = new List<StudentPhoto>();
            List<StudentPhoto> list1 = db.StudentPhotoes.Where(c => c.Sid == id).ToList();
            foreach (var item in list1)
            {
                StudentPhoto student1 = new StudentPhoto
                {
                    Sid = item.Sid,
                    Id = item.Id,
                    sAdhar = item.sAdhar,
                    sBirth = item.sBirth,
                    Photo = item.Photo,
                    sCaste = item.sCaste,
                    isEnabled = item.isEnabled,
                    sMarkscard = item.sMarkscard,
                    sPhoto = item.sPhoto
                };
                studdetails.Add(student1);
            }


            return studdetails;
        }

        /// <summary>
        /// This is a GET action as well. Only bloblink and empId are copied for each employee image
        /// row, and every other column of tbl_Emp_reg_img is left at its default.
        /// </summary>
        [HttpGet]
        public List<tbl_Emp_reg_img> PostGetempDocuments(string id)
        {
            List<tbl_Emp_reg_img> studdetails = new List<tbl_Emp_reg_img>();
            List<tbl_Emp_reg_img> list1 = db.tbl_Emp_reg_img.Where(c => c.empId == id).ToList();
            foreach (var item in list1)
            {
                tbl_Emp_reg_img student1 = new tbl_Emp_reg_img
                {
                    bloblink = item.bloblink,
                    empId = item.empId                   
                };
                studdetails.Add(student1);
            }


            return studdetails;
        }

        /// <summary>
        /// This does the same for volunteer images: only bloblink and empId are carried over from
        /// tbl_vol_reg_img, and no matching rows gives an empty list.
        /// </summary>
        [HttpGet]
        public List<tbl_vol_reg_img> PostGetvolDocuments(string id)
        {
            List<tbl_vol_reg_img> studdetails = new List<tbl_vol_reg_img>();
            List<tbl_vol_reg_img> list1 = db.tbl_vol_reg_img.Where(c => c.empId == id).ToList();
            foreach (var item in list1)
            {
                tbl_vol_reg_img student1 = new tbl_vol_reg_img
                {
                    bloblink = item.bloblink,
                    empId = item.empId
                };
                studdetails.Add(student1);
            }


            return studdetails;
        }


        // PUT: api/StudentRegistrations/5
        [ResponseType(typeof(void))]
        public async Task<IHttpActionResult> PutStudentRegistration(int id, StudentRegistration studentRegistration)
        {
            // Model validation runs first, then the route id must equal the body's Id, so a
            // mismatch never reaches the database.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            if (id != studentRegistration.Id)
            {
                return BadRequest();
            }

            // Marking the whole entity Modified makes EF write every mapped column from the
            // request body, so properties the client left out are stored as null or default rather
            // than kept.
            db.Entry(studentRegistration).State = EntityState.Modified;

            try
            {
                await db.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency exception here means no row was updated. If the Id no longer
                // exists the result is a 404, and any other cause is rethrown.
                if (!StudentRegistrationExists(id))
                {
                    return NotFound();
                }
                else
                {
                    throw;
                }
            }

            // A successful update returns 204 with no body.
            return StatusCode(HttpStatusCode.NoContent);
        }

        // POST: api/StudentRegistrations
        [HttpPost]
        [Route("api/StudentRegistrations/PostStudentRegistration/")]
        [ResponseType(typeof(StudentRegistration))]
        public async Task<IHttpActionResult> PostStudentRegistration(StudentRegistration student)
        {
            // One registration at a time takes the next SID and stores it, so two never get the same one.
            await studentIds.WaitAsync();
            // The finally block releases the semaphore even when a save throws, so later
            // registrations are not blocked forever.
            try
            {
                // Ordering by length before value keeps numbering right past four digits. As plain
                // strings "SID9999" sorts above "SID10000", but the longer string wins here.
                string studentid = db.StudentRegistrations.OrderByDescending(c => c.Sid.Length).ThenByDescending(c => c.Sid).Select(c => c.Sid).FirstOrDefault();

           


                string newStr = "";
                // With no registrations at all, numbering starts at "SID0000".
                if(studentid==null)
                {
                    newStr = "SID0000";
                }
                else { 
                // Every digit anywhere in the SID is joined, and so is every letter. For example,
                // "SID0042" gives "0042" and "SID", the next number 43, and "D4" padding gives
                // "SID0043". After 9999 the result is "SID10000", which the length-first ordering
                // still ranks highest.
                string digits = new string(studentid.Where(c => Char.IsDigit(c)).ToArray());
                string letters = new string(studentid.Where(c => Char.IsLetter(c)).ToArray());
                int nextNumber = Convert.ToInt32(digits) + 1;
                newStr = letters + nextNumber.ToString("D4");

                }
                // The generated SID overwrites any Sid the client sent.
                student.Sid = newStr;

                // Each student login gets a password of its own, random; the student sets one through the reset mail.
                string hashedPassword = Application.Security.PasswordHashing.SecurePasswordHasher.Hash(Guid.NewGuid().ToString("N"));
                // UserName is set to the new SID, which is how GetClassStudents and tcregistration
                // later find this login. The same hash goes into both Password and
                // ConfirmPassword.
                A_U_Management aa = new A_U_Management
                {
                    ConfirmPassword= hashedPassword,
                    IsActive = true,
                    PhoneNumber = student.MobileNumber,
                    FirstName = student.FirstName,
                    LastName = student.LastName,
                    UserName = student.Sid,
                    UserRole = 4, // Student
                    Email = student.Email,
                    DateofBirth = student.DateofBirth,
                    Password = hashedPassword,
                    Gender = student.Gender,
                    LastUpdated = DateTime.Now,
                    IsNew = false
                };

                // The history row starts as "Active" and "Not-Done", the exact strings
                // GetStudentData filters on and that tcregistration changes to "NotActive".
                StudentHistory sh = new StudentHistory
                {
                    SID = student.Sid,
                    StudentName = student.FirstName,
                    AcademicYear = student.AcademicYear,
                    Standard = student.AdmissionGrade,
                    Status = "Active",
                    PaymentStatus = "Not-Done",
                };
                try
                {

                    // Each of the three saves commits on its own, and no transaction wraps them.
                    // If the history or login save fails, the rows already saved stay stored and
                    // the exception leaves the action after the semaphore is released.
                    db.StudentRegistrations.Add(student);
                    await db.SaveChangesAsync();


                    db.StudentHistories.Add(sh);
                    await db.SaveChangesAsync();


                    db.A_U_Management.Add(aa);
                   await db.SaveChangesAsync();


                }
                catch (System.Data.Entity.Validation.DbEntityValidationException e)
                {
                    throw e;
                }
            }
            finally
            {
                studentIds.Release();
            }

            HttpClient client = new HttpClient
            {
                BaseAddress = new Uri("http://chatapi.school.example/")
                
            };

            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));

            string url = "api/FileFolder/CreateFileandFolders";
            // The returned entity carries the assigned Sid and any store-generated key that
            // SaveChanges filled in.
            return Ok(student);
        }

        [HttpPost]
        [Route("api/StudentRegistrations/PostStudentID/{id}")]
        public IHttpActionResult PostStudentID(string id)
        {

            // The registration is matched by SID, and a 404 is returned when none exists.
            StudentRegistration user = db.StudentRegistrations.Where(c => c.Sid == id).FirstOrDefault();
            if (user == null)
            {
                return NotFound();
            }

            user.IsEnabled = true;
            // The entity is already tracked, and setting the state to Modified makes the update
            // write all of its columns, not just IsEnabled.
            db.Entry(user).State = EntityState.Modified;
            db.SaveChanges();
            return Ok(user.Sid);
        }



        /// <summary>
        /// The admission form needs a history row that is both "Active" and "Not-Done".
        /// </summary>
        public IHttpActionResult GetStudentData(string id) //Admission Form

        {
           StudentRegistration st = db.StudentRegistrations.FirstOrDefault(c => c.Sid == id);
            StudentHistory sh = db.StudentHistories.Where(s => s.SID == id && s.Status== "Active" && s.PaymentStatus== "Not-Done").FirstOrDefault();
            // With no such row the action answers 200 with the literal string "null" rather than a
            // 404, so callers have to test for that value.
            if (sh == null)
            {
                return Ok("null");
            }
            else
            {
                // The fee row is matched on Standed equal to the history Standard. The
                // null-conditional leaves Amount null when no fee row exists, and StudentInfo is
                // null when the registration itself is missing.
                FeeMaster feemaster =db.FeeMasters.Where(f => f.Standed == sh.Standard).FirstOrDefault();
                            sDetails studAmount = new sDetails
                            {
                                StudentInfo = st,
                                Standard = sh.Standard,
                                Amount = feemaster?.Amount
                            };
                           
                return Ok(studAmount);
            }
        }

        public IHttpActionResult GetClassStudents(string id) //sidemenuPersign

        {
               
            // Only active history rows for the given standard are returned, with one extra query
            // per row for the name.
            List<StudentHistory> students = db.StudentHistories.Where(s => s.Standard == id && s.Status== "Active").ToList();
            for (int i = 0; i < students.Count ; i++)
            {
                string Id = students[i].SID;
                // Here the name comes from the login account's FirstName, found by UserName equal
                // to the SID, and not from the registration as in GetStudentRegistrations. It is
                // null when no login exists.
                students[i].StudentName = db.A_U_Management.Where(c => c.UserName == Id).Select(c => c.FirstName).FirstOrDefault();
            }

            return Ok(students);
        }

        public IHttpActionResult GetStudent(string id)

        {
            // The total starts at 0, so a student with no payment rows reports 0.
            decimal? totamount = 0;
            StudentRegistration application = db.StudentRegistrations.Where(s => s.Sid == id).FirstOrDefault();
            if (application == null)
            {
                return NotFound();
            }
            List<StudentFeePaymentDetail> pdetails = db.StudentFeePaymentDetails.Where(p => p.SID == id).ToList();

            foreach (var item in pdetails)
            {
                // This is nullable decimal addition, so one payment with a null Ammount makes the
                // total null from then on. For example, 500 plus null gives null, and adding 300
                // afterwards still gives null.
                totamount = totamount + item.Ammount;
            }
           
            bill obj = new bill
            {
                FirstName = application.FirstName,
                LastName = application.LastName,
                FEmail = application.FatherEmail,
                Mname = application.MotherName,
                FMobile = application.FatherMobileNumber,
                FName = application.FatherName,               
                mddlename = application.MiddleName,
                SID = application.Sid,
                academicyear = application.AcademicYear,
                address = application.Address,
                standard = application.AdmissionGrade,
                dob = Convert.ToString(application.DateofBirth),
                PaymentDetails = pdetails,
                TotalAmount = totamount
            };

            return Ok(obj);
        }

        public IHttpActionResult GetStudentenquiry(string id)

        {
           
            // The enquiry is matched on SLNum, and a 404 is returned when none is found.
            EnquiryForm forms = db.EnquiryForms.Where(s => s.SLNum == id).FirstOrDefault();
            if (forms == null)
            {
                return NotFound();
            }

            // The listed fields are copied into a new, untracked EnquiryForm, and any field not
            // listed stays at its default in the response.
            EnquiryForm objForm = new EnquiryForm
            {
                StudentName = forms.StudentName,
                AadhaarNum = forms.AadhaarNum,
                ApplicantName = forms.ApplicantName,
                ApplicationReceiptNum = forms.ApplicationReceiptNum,
                ApplyingClass = forms.ApplyingClass,
                FName = forms.FName,
                Bording = forms.Bording,
                ClassApplying = forms.ClassApplying,
                Comments = forms.Comments,
                CurrentSchool = forms.CurrentSchool,
                DateofEnquiry = forms.DateofEnquiry,
                DateofENtranceTest = Convert.ToString(forms.DateofENtranceTest),
                DOB = forms.DOB,
                DateofPInterviewSone = forms.DateofPInterviewSone,
                DateofPInterviewStwo = forms.DateofPInterviewStwo,
                DayBoarder = forms.DayBoarder,
                EFId = forms.EFId,
                FEmail = forms.FEmail,
                FmobileNum = forms.FmobileNum,
                FOccupation = forms.FOccupation,
                HouseAddress = forms.HouseAddress,
                MName = forms.MName,
                Img = forms.Img,
                LastDateforFeePayment = forms.LastDateforFeePayment,
                IssuedBy = forms.IssuedBy,
                Landline = forms.Landline,
                MEmail = forms.MEmail,
                MMobileNum = forms.MMobileNum,
                MOccupation = forms.MOccupation,
                Remarks = forms.Remarks,
                RemarksIVSone = forms.RemarksIVSone,
                RemarksIVSthree = forms.RemarksIVSthree,
                RemarksIVStwo = forms.RemarksIVStwo,
                SLNum = forms.SLNum,
                UDICE = forms.UDICE
            };

            return Ok(objForm);
        }

        public List<Student> GetClassStudentsList(string id)
        {
            List<Student> Sl = new List<Student>();

            // Unlike GetClassStudents, this takes every history row for the standard whatever its
            // Status. A student with several rows in that standard appears once per row.
            List<StudentHistory> list = db.StudentHistories.Where(s => s.Standard == id).ToList();
            foreach (var item in list)
            {
                StudentRegistration stu = db.StudentRegistrations.Where(n => n.Sid == item.SID).FirstOrDefault();
                // History rows whose SID has no registration are skipped rather than returned with
                // a null name.
                if (stu == null)
                {
                    continue;
                }
                Student st = new Student
                {
                    Name = stu.FirstName,
                    SID = stu.Sid
                };
                Sl.Add(st);
            }
           
            return Sl;
        }

        // DELETE: api/StudentRegistrations/5
        public async Task<IHttpActionResult> DeleteStudentRegistration([FromUri(Name= "id")] string id)
        {
                // Each of the three sets is looked up by key with the same route id. Whatever is
                // found is removed, and all removals go out in the single SaveChanges below.
                StudentRegistration studentRegistration = await db.StudentRegistrations.FindAsync(id);
                StudentPhoto sphoto = await db.StudentPhotoes.FindAsync(id);
                StudentHistory shistory = await db.StudentHistories.FindAsync(id);


            if (studentRegistration != null)
            {
                db.StudentRegistrations.Remove(studentRegistration);

            }

            if (sphoto != null)
            {
                db.StudentPhotoes.Remove(sphoto);

            }

            if (shistory != null)
            {
                db.StudentHistories.Remove(shistory);

            }

            await db.SaveChangesAsync();
         
            // The action answers "suc" with 200 even when none of the three rows existed.
            return Ok("suc");
            }
        [HttpPost]
        public IHttpActionResult tcregistration(tbl_TC student) //tc registration
        {
            try
            {
                // The transfer certificate is saved first. Its Enroll_No is then treated as the
                // student's SID for the three deactivation steps below.
                db.tbl_TC.Add(student);
                db.SaveChanges();

                StudentRegistration st = db.StudentRegistrations.Where(c => c.Sid == student.Enroll_No).FirstOrDefault();
                if (st != null)
                {
                    // Both IsActivity and IsEnabled are cleared on the registration, and the step
                    // is skipped when no registration matches.
                    st.IsActivity = false;
                    st.IsEnabled = false;
                    db.Entry(st).State = EntityState.Modified;
                    db.SaveChanges();
                }

                A_U_Management ut = db.A_U_Management.Where(c => c.UserName == student.Enroll_No).FirstOrDefault();
                if (ut != null)
                {
                    // Clearing IsActive on the login account whose UserName equals the SID
                    // deactivates the student's login.
                    ut.IsActive = false;                  
                    db.Entry(ut).State = EntityState.Modified;
                    db.SaveChanges();
                }

                // Only the first "Active" history row is moved to "NotActive". Each step saves on
                // its own, so if a later step fails the certificate and earlier changes stay
                // stored.
                StudentHistory sh = db.StudentHistories.Where(s => s.SID == student.Enroll_No && s.Status== "Active").FirstOrDefault();
                if (sh != null)
                {
                    sh.Status = "NotActive";
                    db.Entry(sh).State = EntityState.Modified;
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {

                throw e;
            }

            return Ok(student);
        }
        [HttpGet]
        public IHttpActionResult GetStudentdeta(string id)
        {
            // Unlike GetStudentDetails, an unknown SID gives 200 with a null body instead of a
            // 404.
            StudentRegistration stu = db.StudentRegistrations.Where(c => c.Sid == id).FirstOrDefault();
            return Ok(stu);
        }

        public IHttpActionResult DownloadandViewDocument(DMS.DAL.ViewModel.RENDARENStudentDocuments doc)
        {
            ErrorTable er = new ErrorTable();
            er.Error = "Hitting";
            db.ErrorTables.Add(er);
            db.SaveChanges();
            string filepath = string.Empty;
            try
            {
                string localPath = "";
                // A missing documentDownloadPath setting makes ToString throw inside the try, so
                // it is logged and answered like any other failure.
                string OriginalPath = ConfigurationManager.AppSettings["documentDownloadPath"].ToString();
                Random generator = new Random();
                // Next's upper bound is exclusive, so the number always has six digits, from
                // 100000 to 999999.
                int r = generator.Next(100000, 1000000);
                // The caller gets the relative path, for example "Downloads\PDF123456.pdf", while
                // the bytes go to the configured folder under the name "PDF123456.pdf".
                filepath = "Downloads\\PDF" + r.ToString() + ".pdf";
                localPath = OriginalPath + "PDF" + r.ToString() + ".pdf";
                File.WriteAllBytes(localPath, doc.Documents);
              
            }
            catch (Exception ex)
            {
                // The exception message is stored in ErrorTables before a 500 carrying the
                // exception is returned.
                ErrorTable e = new ErrorTable()
                {
                    Error = ex.Message
                };
                db.ErrorTables.Add(e);
                db.SaveChanges();
                return InternalServerError(ex);
            }
            return Ok(filepath);
        }

        [HttpPost]
        [Route("api/StudentRegistrations/PostDeleteDocument/{data}")]
        public IHttpActionResult PostDeleteDocument([FromUri(Name ="data")] string data)
        {
            string OriginalPath = ConfigurationManager.AppSettings["documentDownloadPath"].ToString();

            // Path.GetFileName strips any directory part from data, so only a file directly in the
            // configured folder is targeted. ".pdf" is appended, so callers pass a name such as
            // "PDF123456" from DownloadandViewDocument's result.
            string localPath = OriginalPath + Path.GetFileName(data) + ".pdf";
            // File.Delete raises no error when the file is already absent, so the action still
            // answers 200 in that case.
            File.Delete(localPath);
            return Ok();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the context here ties its lifetime to the controller's own disposal.
                db.Dispose();
            }
            base.Dispose(disposing);
        }

        private bool StudentRegistrationExists(int id)
        {
            // The PUT concurrency handler uses this to tell a deleted row apart from other update
            // conflicts.
            return db.StudentRegistrations.Count(e => e.Id == id) > 0;
        }

        [HttpPost]
        [Route("api/StudentRegistrations/postStudentImageDetailss/{id}")]
        public string postStudentImageDetailss([FromUri(Name = "id")] string id)
        {
            string newSid;
            // This uses the same length-then-value ordering and numbering as registration, but
            // over StudentImages. Image SIDs therefore form their own sequence, starting at
            // "SID0000" when the table is empty.
            string lastSid = db.StudentImages.OrderByDescending(c => c.Sid.Length).ThenByDescending(c => c.Sid).Select(c => c.Sid).FirstOrDefault();
            if (lastSid == null)
            {
                newSid = "SID0000";
            }
            else
            {
                string digits = new string(lastSid.Where(c => Char.IsDigit(c)).ToArray());
                string letters = new string(lastSid.Where(c => Char.IsLetter(c)).ToArray());
                int nextNumber = Convert.ToInt32(digits) + 1;
                newSid = letters + nextNumber.ToString("D4");
            }

            byte[] imageData = null;
            string firstPath1 = "";
            firstPath1 = System.Web.Hosting.HostingEnvironment.MapPath("~/locker/");
    
                System.Web.HttpFileCollection hfc = System.Web.HttpContext.Current.Request.Files;
                // Only the first file of the current request is read, whatever other files were
                // posted.
                System.Web.HttpPostedFile hpf = hfc[0];

                using (BinaryReader br = new BinaryReader(hpf.InputStream))
                {
                    // ContentLength bytes are read, so an empty upload gives a zero-length array
                    // and nothing is stored below.
                    imageData = br.ReadBytes(hpf.ContentLength);
                }
            if (imageData.Length > 0)
            {
                StudentImage sfd = new StudentImage
                {
                    Sid = newSid,
                    ImageString = imageData,
                };

                db.StudentImages.Add(sfd);
                try
                {
                    db.SaveChanges();
                }
                catch (Exception ee)
                {
                    string rr = ee.Message;
                    throw;
                }

              

            }
            // The new SID is returned even when no image row was saved.
            return newSid;
        }

       
        /// <summary>
        /// Only the exact "data:image/jpeg;base64," prefix is removed. Any other data URL prefix
        /// stays in the string, and FromBase64String then throws a FormatException.
        /// </summary>
        private ImageClass LoadImage(string base64String, string id)
        {

            id += new Random().Next(0, int.MaxValue).ToString();

            // Remove header from base64 string. It looks something like this 'data:image/jpeg;base64'
            var data = base64String.Replace("data:image/jpeg;base64,", string.Empty);
            var bytes = Convert.FromBase64String(data);
            System.Drawing.Image image;
            // The stream stays open on purpose, because an Image created by FromStream needs its
            // source stream for as long as the image is used.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes);
            image = System.Drawing.Image.FromStream(ms);

            var returnImage = new ImageClass();
            returnImage.Image = image;

            return returnImage;
        }

        /// <summary>
        /// Copying into a new Bitmap and saving with ImageFormat.Jpeg re-encodes any input format
        /// as JPEG. The result is the encoded bytes held in the memory stream.
        /// </summary>
        public byte[] ImageToByteArray(System.Drawing.Image imageIn)
        {
            var ms = new MemoryStream();
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(imageIn);

            b.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            return ms.ToArray();
        }

        public class tbl_FileUploadVM
        {
            public int Id { get; set; }
            public string Paymentnumber { get; set; }
            public string FileName { get; set; }
            public string FileBlobLink { get; set; }
            public Nullable<System.DateTime> CreatedOn { get; set; }
        }
    }




}
