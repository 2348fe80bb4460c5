/*
 * Exercises the user, password, decision, staff-record and pay endpoints end to end through the
 * Backend helper, which sends HTTP requests to the running service and runs SQL against its
 * database. Each test takes fresh numbers from Backend.Unique, so names, mails, phones and
 * employee ids don't clash with rows left by earlier runs. Small helpers build request bodies and
 * read results back. User formats chosen columns of one A_U_Management row into a colon-joined
 * string. Employee posts the five staff records in order before the salary tests change them.
 * Assertions compare status and body with the stored rows and the files written.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Backend.Tests;

/// <summary>Users, passwords, decisions, staff records and pay (jobs C1-C9).</summary>
public class UserTests
{
    private static string Name(int n) => "user" + n;
    private static string Mail(int n) => $"u{n}@school.example";
    /// <summary>
    /// Prefixes 9 to n padded to nine digits, so 42 gives 9000000042. Name, mail and phone all
    /// derive from one number, which lets a test make any single field collide on purpose.
    /// </summary>
    private static string Phone(int n) => "9" + n.ToString("D9");
    /// <summary>
    /// The password is old in both fields, and later calls to ChangePassword rely on old being the
    /// current password.
    /// </summary>
    private static object NewUser(int n, int role) => new { UserName = Name(n), Password = "old", ConfirmPassword = "old", FirstName = "First" + n, Email = Mail(n), PhoneNumber = Phone(n), UserRole = role, IsActive = true };
    /// <summary>
    /// The job string carries any trailing slash or query the route needs. The body stays null for
    /// routes that take only the path.
    /// </summary>
    private static Task<(int Status, string Body)> Au(string job, object body = null) => Backend.Post("api/AuManagement/" + job, body);
    private static async Task Ok(string job, object body) => Assert.Equal(200, (await Au(job, body)).Status);
    /// <summary>
    /// Reads UserID from the JSON reply, so a refused registration makes the calling test fail
    /// here.
    /// </summary>
    private static async Task<int> Register(int n, int role) => (int)Backend.Json((await Backend.Post("api/Account/Register", NewUser(n, role))).Body)["UserID"];
    /// <summary>
    /// Returns the raw body, which is a JSON string such as "Success" or "Wrong Password", so
    /// callers compare with the quotes included.
    /// </summary>
    private static async Task<string> ChangePassword(int id, string current, string next) => (await Au("ResetNewPassword/", new { UserID = id, CurrentPassword = current, NewPassword = next })).Body;
    private static async Task<JsonNode> Read(string path) => Backend.Json((await Backend.Get(path)).Body);
    private static async Task<JsonArray> List(string path) => (await Read(path)).AsArray();
    private static async Task<List<int>> Ids(string path) => (await List(path)).Select(u => (int)u["UserID"]).ToList();
    /// <summary>
    /// Builds a Postgres format pattern with one %s per comma-separated column, so two columns give
    /// '%s:%s' and a row reads as A:B. Booleans come back as t or f and nulls as empty text. A
    /// column expression containing its own comma would throw off the count. A missing row gives an
    /// empty list.
    /// </summary>
    private static Task<List<object>> User(int id, string columns) => Backend.Sql($"""select format('{string.Join(":", columns.Split(',').Select(_ => "%s"))}', {columns}) from "A_U_Management" where "UserID" = $1""", id);

    private static async Task<string> Employee(decimal basic, decimal? newBasic = null, int? designation = null)
    {
        // A fresh EmpUniqueId per call matters because the staff tables keep only the first record
        // per employee, so a reused id would hide the new values.
        var e = "EMP" + Backend.Unique();
        // Posts the five records in a fixed order under one id. The 20% and 5% allowance rates are
        // the ones the pay figures below are traced from. Ok fails the test on any reply that
        // isn't 200.
        foreach (var (job, body) in new (string, object)[]
        {
            ("PostEmpBasicInfo", new { EmpUniqueId = e, EmpName = "Asha" }),
            ("PostJobDetailsInfo", new { EmpUniqueId = e, BasicPay = basic, NewBasicPay = newBasic, Designation = designation }),
            ("PostEmpBankInfo", new { EmpUniqueId = e }),
            ("PostEmpAllowanceInfo", new { EmpUniqueId = e, Basicpay = basic, HRAinPer = 20m, MAinPer = 5m }),
            ("PostEmpDeductionInfo", new { EmpUniqueId = e, BasicSalary = basic }),
        })
        {
            await Ok(job, body);
        }
        return e;
    }

    [Fact]
    public async Task RegisterStoresAHashedLoginAndRefusesATakenName()
    {
        var n = Backend.Unique();
        var info = Backend.Json((await Backend.Post("api/Account/Register", NewUser(n, 2))).Body);
        Assert.Equal((true, Name(n), "Registered"), ((bool)info["IsSuccess"], (string)info["UserName"], (string)info["Message"]));
        var stored = (string)(await User((int)info["UserID"], "\"UserName\", \"IsActive\", \"IsNew\", \"Password\""))[0];
        // The row reads name, active true, new true, then a password that begins with a PBKDF2
        // prefix, so the plain text old isn't what is stored.
        Assert.StartsWith($"{Name(n)}:t:t:PBKDF2$10000$", stored);

        // Registering the same name again reports failure with UserID 0 instead of adding a second
        // row.
        var again = Backend.Json((await Backend.Post("api/Account/Register", NewUser(n, 2))).Body);
        Assert.Equal((false, 0, "User name is already taken"), ((bool)again["IsSuccess"], (int)again["UserID"], (string)again["Message"]));
    }

    [Fact]
    public async Task CreateUserHashesThePasswordMakesStaffFoldersAndAFacultyRow()
    {
        var n = Backend.Unique();
        // This endpoint answers with the JSON string Success rather than the new id, so the id is
        // looked up by user name.
        Assert.Equal("\"Success\"", (await Au("PostA_U_ManagementAsync/", NewUser(n, 3))).Body);
        var id = (int)(await Backend.Sql("""select "UserID" from "A_U_Management" where "UserName" = $1""", Name(n))).Single();

        // Creating a user also writes run/services/Staff/{id}/name.txt holding the first name, and
        // a FacultyMaster row keyed by UserUID with name, mail and phone.
        Assert.Equal("First" + n, File.ReadAllText(Path.Combine(Backend.Root, $"run/services/Staff/{id}/name.txt")));
        Assert.Equal(new object[] { $"First{n}:{Mail(n)}:{Phone(n)}" }, await Backend.Sql("""select format('%s:%s:%s', "FacultyName", "EmailId", "ContactNo") from "FacultyMaster" where "UserUID" = $1""", id));
        // Password and ConfirmPassword hold equal values. The change from old then succeeds, which
        // shows the stored password still checks against the text sent.
        Assert.Equal(new object[] { "t" }, await User(id, "\"ConfirmPassword\" = \"Password\""));
        Assert.Equal("\"Success\"", await ChangePassword(id, "old", "new"));
    }

    [Fact]
    public async Task CreateUserNamesTheLastTakenOfNameMailAndPhone()
    {
        var n = Backend.Unique();
        await Register(n, 2);
        int a = Backend.Unique(), b = Backend.Unique(), c = Backend.Unique();
        // Sends only name, password, mail, phone and role, so each call differs from the others
        // only in which field is already taken.
        async Task<string> Create(string user, string mail, string phone) => (await Au("PostA_U_ManagementAsync/", new { UserName = user, Password = "p", Email = mail, PhoneNumber = phone, UserRole = 2 })).Body;

        // Each of these three calls clashes on exactly one field: name alone answers username,
        // mail alone answers emaildata, and phone alone answers celldata.
        Assert.Equal("\"username\"", await Create(Name(n), Mail(a), Phone(a)));
        Assert.Equal("\"emaildata\"", await Create(Name(b), Mail(n), Phone(b)));
        Assert.Equal("\"celldata\"", await Create(Name(c), Mail(c), Phone(n)));
        // With all three fields taken the answer is celldata, so when several fields clash the
        // phone check's answer is the one returned.
        Assert.Equal("\"celldata\"", await Create(Name(n), Mail(n), Phone(n)));
        // None of the refused creates left a row behind under the otherwise unused names.
        Assert.Empty(await Backend.Sql("""select 1 from "A_U_Management" where "UserName" = any($1)""", (object)new[] { Name(a), Name(b), Name(c) }));
    }

    [Fact]
    public async Task UserListsCarryRoleNamesAndDetails()
    {
        var r = Backend.Unique();
        // The upsert lets a role id left from an earlier run be reused while giving it a known
        // name.
        await Backend.Sql("""insert into "RoleMaster" ("RoleID", "RoleName") values ($1, $2) on conflict ("RoleID") do update set "RoleName" = $2""", r, "Role" + r);
        var n = Backend.Unique();
        int id = await Register(n, r), admin = await Register(Backend.Unique(), 1), faculty = await Register(Backend.Unique(), 3), student = await Register(Backend.Unique(), 4);

        foreach (var list in new[] { "GetA_U_Management", "GetUserListForPayroll" })
        {
            // Both list endpoints must resolve the custom role's name, leave out the role-4 user
            // and send no password.
            var users = await List("api/AuManagement/" + list);
            Assert.Equal("Role" + r, (string)users.Single(u => (int)u["UserID"] == id)["RoleName"]);
            Assert.DoesNotContain(users, u => (int)u["UserID"] == student);
            Assert.All(users, u => Assert.Null(u["Password"]));
        }
        // GetUserRole answers with the role name as a JSON string.
        Assert.Equal($"\"Role{r}\"", (await Backend.Get($"api/AuManagement/GetUserRole?UserRole={r}")).Body);
        // With 4 in the path, the list holds the role-1 and role-3 users but not the custom-role
        // user. With 3 in the path, it holds role 1 but not role 3.
        var forAdmin = await Ids("api/AuManagement/GetA_U_Managementfaculty/4");
        Assert.True(forAdmin.Contains(admin) && forAdmin.Contains(faculty) && !forAdmin.Contains(id));
        var forFaculty = await Ids("api/AuManagement/GetA_U_Managementfaculty/3");
        Assert.True(forFaculty.Contains(admin) && !forFaculty.Contains(faculty));
        Assert.All((await List("api/AuManagement/GetA_U_Managementfaculty/4")).Concat(await List("api/AuManagement/GetA_U_Managementfaculty/3")), u => Assert.Null(u["Password"]));

        // PostUserDetails takes the id in the path with no body and returns name, mail and role,
        // with both password fields null.
        var details = Backend.Json((await Au($"PostUserDetails/{id}")).Body);
        Assert.Equal((Name(n), Mail(n), r), ((string)details["UserName"], (string)details["Email"], (int)details["UserRole"]));
        Assert.Equal((null, null), (details["Password"], details["ConfirmPassword"]));
        var custom = await Read($"api/Custom/GetUserDetails/{id}");
        Assert.Equal(("First" + n, Phone(n), "Role" + r), ((string)custom["FirstName"], (string)custom["PhoneNumber"], (string)custom["RoleName"]));

        // A user without a role is still read, with no role.
        await Backend.Sql("""update "A_U_Management" set "UserRole" = null where "UserID" = $1""", id);
        var roleless = await Read($"api/Custom/GetUserDetails/{id}");
        Assert.Equal(("First" + n, null), ((string)roleless["FirstName"], roleless["UserRole"]));
    }

    [Fact]
    public async Task UsersAreReplacedUpdatedAndDeleted()
    {
        var n = Backend.Unique();
        var id = await Register(n, 2);
        // Reads first name, role, active flag and date of birth as a date. For example, Put5:2:f:
        // means the date is null.
        Task<List<object>> Row() => User(id, "\"FirstName\", \"UserRole\", \"IsActive\", \"DateofBirth\"::date");

        // The PUT answers 204 with no body.
        Assert.Equal(204, (await Backend.Put("api/AuManagement/PutA_U_Management", new { UserID = id, FirstName = "Put" + n, UserName = Name(n), UserRole = 2, IsActive = false })).Status);
        Assert.Equal(new object[] { $"Put{n}:2:f:" }, await Row()); // the whole row is replaced, but for the password
        Assert.Equal("\"Success\"", await ChangePassword(id, "old", "new"));
        // An id with no row gives 404.
        Assert.Equal(404, (await Backend.Put("api/AuManagement/PutA_U_Management", new { UserID = int.MaxValue })).Status);

        // PostUpdateUser answers with the body null. The row then shows the new name, role and
        // date, while IsActive keeps the false set by the PUT.
        Assert.Equal((200, "null"), await Backend.Post("api/Custom/PostUpdateUser", new { UserID = id, FirstName = "Upd" + n, UserRole = 5, DateofBirth = "1990-05-01T00:00:00" }));
        Assert.Equal(new object[] { $"Upd{n}:5:f:1990-05-01" }, await Row());

        // Deleting goes through a GET and returns the deleted row, which is why its FirstName can
        // still be read.
        var (status, body) = await Backend.Get($"api/AuManagement/DeleteA_U_Management/{id}");
        Assert.Equal((200, "Upd" + n), (status, (string)Backend.Json(body)["FirstName"]));
        Assert.Empty(await Row());
        // A second delete of the same id finds nothing and gives 404.
        Assert.Equal(404, (await Backend.Get($"api/AuManagement/DeleteA_U_Management/{id}")).Status);
    }

    [Fact]
    public async Task PasswordsAreChangedCheckedAndResetByMail()
    {
        var n = Backend.Unique();
        var id = await Register(n, 2);

        // A wrong current password is refused with Wrong Password and leaves old in place for the
        // next call.
        Assert.Equal("\"Wrong Password\"", await ChangePassword(id, "not-it", "x"));
        Assert.Equal("\"Success\"", await ChangePassword(id, "old", "second"));
        // A successful change clears IsNew.
        Assert.Equal(new object[] { "f" }, await User(id, "\"IsNew\""));

        // PutUserInfo sets the password without asking for the current one. The following change
        // from third shows it was stored in a form that checks.
        Assert.Equal(200, (await Backend.Put("api/AuManagement/PutUserInfo", new { UserID = id, Password = "third", ConfirmPassword = "third" })).Status);
        Assert.Equal(new object[] { "t" }, await User(id, "\"ConfirmPassword\" = \"Password\""));
        Assert.Equal("\"Success\"", await ChangePassword(id, "third", "fourth"));

        // The reset mail lands in run/logs/mail.log after the reply, so the log is polled up to 50
        // times at 100 ms, about five seconds. The \b keeps id 12 from matching a link for 123.
        await Ok("GetEmail", new { UserEmail = Mail(n) });
        var log = Path.Combine(Backend.Root, "run/logs/mail.log");
        var link = new Regex($@"resetpsw\?userid={id}\b");
        for (var i = 0; i < 50 && !link.IsMatch(File.ReadAllText(log)); i++) await Task.Delay(100);
        Assert.Matches(link, File.ReadAllText(log));
        // An address with no user gives 404.
        Assert.Equal(404, (await Au("GetEmail", new { UserEmail = "no" + Mail(n) })).Status);

        // This reset route reads userId with a lower-case u. The change from fifth that follows
        // shows the new password took effect.
        Assert.Equal(200, (await Backend.Put("api/AuManagement/PutUserInfoforResetpw", new { userId = id, Password = "fifth", ConfirmPassword = "fifth" })).Status);
        Assert.Equal(new object[] { "t" }, await User(id, "\"ConfirmPassword\" = \"Password\""));
        Assert.Equal("\"Success\"", await ChangePassword(id, "fifth", "sixth"));
    }

    [Fact]
    public async Task DecisionsArePostedListedEditedAndDeleted()
    {
        var d = "Accept" + Backend.Unique();
        // Posting a decision answers success. The row is found by its unique text, and the list
        // shows Admin as CreatedBy.
        Assert.Equal("\"success\"", (await Au("Postdecision", new { Decision = d })).Body);
        var id = (int)(await Backend.Sql("""select "Id" from "Acceptorreject" where "Decision" = $1""", d)).Single();
        Assert.Equal("Admin", (string)(await List("api/AuManagement/Getdecision")).Single(x => (int)x["Id"] == id)["CreatedBy"]);

        // The edit writes CreatedBy and CreatedOn from the body as given and sets ModifiedBy to
        // Admin, as the formatted row shows.
        Assert.Equal("\"success\"", (await Au("Putdcision", new { ID = id, Decision = "Reject" + d, CreatedBy = "Clerk", CreatedOn = "2024-01-02T00:00:00" })).Body);
        Assert.Equal(new object[] { $"Reject{d}:Clerk:2024-01-02:Admin" }, await Backend.Sql("""select format('%s:%s:%s:%s', "Decision", "CreatedBy", "CreatedOn"::date, "ModifiedBy") from "Acceptorreject" where "Id" = $1""", id));

        // Deleting also goes through a GET and answers success.
        Assert.Equal("\"success\"", (await Backend.Get($"api/AuManagement/Deletedecision/{id}")).Body);
        Assert.Empty(await Backend.Sql("""select 1 from "Acceptorreject" where "Id" = $1""", id));
    }

    [Fact]
    public async Task StaffRecordsAreKeptOncePerEmployeeAndRead()
    {
        var title = "Teacher" + Backend.Unique();
        // The designation is stored on the job record by id and read back below as its name.
        var designation = (int)(await Backend.Sql("""insert into "DesignationMaster" ("DesignationName") values ($1) returning "DesignationID" """, title)).Single();
        var e = await Employee(10000, designation: designation);
        // Each record is posted again with other values. The counts below stay at 1 and the reads
        // still show Asha and 10000, so the first values are kept.
        foreach (var job in new[] { "PostEmpBasicInfo", "PostJobDetailsInfo", "PostEmpBankInfo", "PostEmpAllowanceInfo", "PostEmpDeductionInfo" })
        {
            await Ok(job, new { EmpUniqueId = e, EmpName = "Other", BasicPay = 1m, BasicSalary = 1m });
        }
        foreach (var table in new[] { "Emp_BasicInformation_Details", "Emp_Job_Details", "Emp_Bank_Details", "Emp_Allowance_Details", "Emp_Deduction_Details" })
        {
            // count(*) is a bigint, hence the comparison with 1L.
            Assert.Equal(new object[] { 1L }, await Backend.Sql($"""select count(*) from "{table}" where "EmpUniqueId" = $1""", e));
        }
        Assert.Contains(await List("api/AuManagement/GetEmpList"), x => (string)x["EmpUniqueId"] == e && (string)x["EmpName"] == "Asha");
        var emp = await Read($"api/StudentRegistrations/GetempDetails/{e}");
        // GetempDetails replaces the designation id with its name.
        Assert.Equal(("Asha", 10000m, title), ((string)emp["EmpName"], (decimal)emp["BasicPay"], (string)emp["Designation"]));
        // An unknown employee id gives 404.
        Assert.Equal(404, (await Backend.Get($"api/StudentRegistrations/GetempDetails/NO{e}")).Status);

        var v = "VOL" + Backend.Unique();
        await Ok("PostEmpBasicInfovol", new { EmpUniqueId = v, EmpName = "Ravi", Qualification = "BSc" });
        // The second volunteer post is ignored: the list holds one row, and the details still show
        // Ravi and BSc.
        await Ok("PostEmpBasicInfovol", new { EmpUniqueId = v, EmpName = "Other" });
        Assert.Single(await List("api/AuManagement/GetvolList"), x => (string)x["EmpUniqueId"] == v);
        var vol = await Read($"api/StudentRegistrations/GetvolDetails/{v}");
        Assert.Equal(("Ravi", "BSc"), ((string)vol["EmpName"], (string)vol["Qualification"]));
    }

    [Fact]
    public async Task IncrementByPercentOfTheLatestGrossPayOrByAmount()
    {
        var byPercent = await Employee(10000);
        // Two gross amounts are stored for the employee, and the figures below use the later one,
        // 20000.
        await Backend.Sql("""insert into "V_Workflow_History_Payment_Master" ("EmpId", "GrossAmount") values ($1, 10000), ($1, 20000)""", byPercent);
        var byAmount = await Employee(10000);
        // Joins job, allowance and deduction rows into one string: basic, new basic, fixed and
        // variable parts | allowance basic, HRA and MA | deduction basic salary.
        Task<List<object>> Pay(string e) => Backend.Sql("""select format('%s:%s:%s:%s|%s:%s:%s|%s', j."BasicPay", "NewBasicPay", "FixedinAmt", "VariableinAmt", a."Basicpay", "HRAinAmt", "MAinAmt", "BasicSalary") from "Emp_Job_Details" j join "Emp_Allowance_Details" a using ("EmpUniqueId") join "Emp_Deduction_Details" using ("EmpUniqueId") where "EmpUniqueId" = $1""", e);
        Task<List<object>> Increment(string e) => Backend.Sql("""select format('%s:%s:%s', "SalaryIncrementinPer", "SalaryIncrementAmount", "PaidStatus") from "SalaryIncrement" where "EmpId" = $1""", e);

        // 10% of the latest gross (20000); 60% of that is added to the basic pay.
        await Ok("PostSalaryIncrementInfo", new { EmpId = byPercent, SalaryIncrementinPer = 10m, Effectivedate = "2024-07-01T00:00:00" });
        // Traced: the 1200 raise gives 11200, which splits 60/40 into fixed 6720 and variable
        // 4480. HRA at 20% gives 2240 and MA at 5% gives 560.
        Assert.Equal(new object[] { "11200.00:11200.00:6720.00:4480.00|11200.00:2240.00:560.00|11200.00" }, await Pay(byPercent));
        // The increment row keeps the percent, the derived amount 2000 and PaidStatus false.
        Assert.Equal(new object[] { "10.00:2000.00:f" }, await Increment(byPercent));

        // With percent 0 the given amount is used: 60% of 1000 is 600, giving 10600. That splits
        // into 6360 and 4240, with HRA 2120 and MA 530.
        await Ok("PostSalaryIncrementInfo", new { EmpId = byAmount, SalaryIncrementinPer = 0m, SalaryIncrementAmount = 1000m });
        Assert.Equal(new object[] { "10600.00:10600.00:6360.00:4240.00|10600.00:2120.00:530.00|10600.00" }, await Pay(byAmount));
        // PaidStatus formats as empty here, so this path leaves it null.
        Assert.Equal(new object[] { "0.00:1000.00:" }, await Increment(byAmount));
    }

    [Fact]
    public async Task BonusIsAddedToTheNewBasicPayElseToTheBasicPay()
    {
        var fresh = await Employee(10000);
        var raised = await Employee(10000, newBasic: 12000);
        Task<List<object>> Pay(string e) => Backend.Sql("""select format('%s:%s', "BasicPay", "NewBasicPay") from "Emp_Job_Details" where "EmpUniqueId" = $1""", e);

        await Ok("PostBonusInfo", new { EmpId = fresh, BonusAmount = 499.6m });
        // With no new basic, the bonus goes on BasicPay into NewBasicPay: 10000 + 499.6 is stored
        // as 10500.00, so the sum comes out rounded to a whole amount.
        Assert.Equal(new object[] { "10000.00:10500.00" }, await Pay(fresh));

        // These two posts use Au rather than Ok, so only the stored pay is checked, not their
        // status.
        await Au("PostBonusInfo", new { EmpId = raised, BonusAmount = 500m });
        await Au("PostBonusInfo", new { EmpId = raised, BonusAmount = 300m });
        // Both bonuses add to the existing new basic (12000 + 500 + 300 = 12800). Bonus_Table
        // holds a single row with the running total 800.
        Assert.Equal(new object[] { "10000.00:12800.00" }, await Pay(raised));
        Assert.Equal(new object[] { 800.00m }, await Backend.Sql("""select "BonusAmount" from "Bonus_Table" where "EmpId" = $1""", raised));
    }

    [Fact]
    public async Task CardChargeAnswersUnpaid()
    {
        // The charge endpoint answers 200 with body 0 for this amount and token.
        Assert.Equal((200, "0"), await Au("PostCharge?amt=50000&token=tok_visa"));
    }
}
