/*
 * Integration tests for student registration, class lists, fee bills and receipts, transfer
 * certificates, donations, attendance and biometric punches, run through the backend's HTTP API
 * and checked against database rows. Register posts a fixed registration and returns one field of
 * the answer, the Sid unless another is named. Read asserts status 200 and parses the JSON. Row
 * reads one row's columns joined by '|' and fails unless exactly one row matches. Unique suffixes
 * on grades, SIDs, phones and names keep each test's rows apart, and FeeCategory gives a grade a
 * new fee category of 5000.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Backend.Tests;

/// <summary>Students, fees, donations, attendance and biometrics (jobs D1-D7, D9).</summary>
public class StudentTests
{
    /// <summary>
    /// "9" followed by the unique number padded to nine digits; for example, 42 gives "9000000042".
    /// </summary>
    private static string Phone() => "9" + Backend.Unique().ToString("D9");

    /// <summary>
    /// field names the property read from the answer, for example "Id" for the new row's id.
    /// </summary>
    private static async Task<string> Register(string grade, string name = "Asha", string mobile = "9800000001", string field = "Sid")
    {
        var (status, body) = await Backend.Post("api/StudentRegistrations/PostStudentRegistration/", new
        {
            FirstName = name, MobileNumber = mobile, Address = "1 Main St", City = "Mysuru", PostalCode = "570001",
            FatherName = "Ravi", AcademicYear = "2024-2025", AdmissionGrade = grade,
        });
        Assert.True(status == 200, body);
        // The field's value is returned as text, whatever its JSON type.
        return Backend.Json(body)[field].ToString();
    }

    private static async Task<JsonNode> Read(string path, object post = null)
    {
        // With no body this sends a GET, otherwise a POST. A failure shows the response body.
        var (status, body) = post == null ? await Backend.Get(path) : await Backend.Post(path, post);
        Assert.True(status == 200, body);
        return Backend.Json(body);
    }

    // The row's columns joined by '|'; a plain name is quoted, an expression is kept.
    private static async Task<string> Row(string table, string key, object value, params string[] columns) =>
        (string)(await Backend.Sql($"select concat_ws('|', {string.Join(", ", columns.Select(c => c.All(char.IsLetterOrDigit) ? $"\"{c}\"" : c))}) from \"{table}\" where \"{key}\" = $1", value)).Single();

    [Fact]
    public async Task RegisterEnableReadUpdateAndDeleteAStudent()
    {
        // The next SID: the letters of the largest Sid, then its number plus one in at least four digits.
        await Backend.Sql("""delete from "A_U_Management" where "UserName" like 'zSID%'; delete from "StudentHistory" where "SID" like 'zSID%'; """ +
            """delete from "StudentRegistration" where "Sid" like 'zSID%'; insert into "StudentRegistration" ("Sid") values ('zSID9999'), ('zSID10000')""");
        // The seeding keeps zSID9999 and zSID10000 as the largest SIDs. Text order would pick
        // zSID9999 and give zSID10000, so expecting zSID10001 checks that the numbers are compared
        // as numbers.
        var (grade, mobile, sid) = ("G" + Backend.Unique(), Phone(), "zSID10001");
        // The Id from the answer is later checked against the lookup and used for the edit.
        var id = int.Parse(await Register(grade, mobile: mobile, field: "Id"));
        // Registration also opens a history row, Active and Not-Done, for the grade and year.
        Assert.Equal($"Asha|2024-2025|{grade}|Active|Not-Done", await Row("StudentHistory", "SID", sid, "StudentName", "AcademicYear", "Standard", "Status", "PaymentStatus"));
        // The last column is an SQL comparison, so "t" means the stored password equals its
        // confirmation. The login has user role 4 and is active.
        Assert.Equal($"Asha|{mobile}|4|t|t", await Row("A_U_Management", "UserName", sid, "FirstName", "PhoneNumber", "UserRole", "IsActive", "\"Password\" = \"ConfirmPassword\""));
        // Each login gets its own password: the old shared default does not open it.
        var login = (int)(await Backend.Sql("""select "UserID" from "A_U_Management" where "UserName" = $1""", sid)).Single();
        Assert.Equal("\"Wrong Password\"", (await Backend.Post("api/AuManagement/ResetNewPassword/", new { UserID = login, CurrentPassword = "<default-password>", NewPassword = "x" })).Body);

        // The call answers the SID as a JSON string and enables the student, as the next check
        // reads.
        Assert.Equal((200, $"\"{sid}\""), await Backend.Post($"api/StudentRegistrations/PostStudentID/{sid}"));
        Assert.True((bool)(await Read($"api/StudentRegistrations/GetStudentDetails/{sid}"))["IsEnabled"]);
        // An SID that was never registered answers 404.
        Assert.Equal(404, (await Backend.Get("api/StudentRegistrations/GetStudentDetails/NO" + Backend.Unique())).Status);
        Assert.Equal(id, (int)(await Read($"api/StudentRegistrations/GetStudentdeta/{sid}"))["Id"]);

        // The edit replaces the whole row: what the body leaves out becomes null.
        var edit = new { Sid = sid, Id = id, FirstName = "Asha", City = "Hassan" };
        // The id in the URL differs from the body's Id, so the edit is refused with 400.
        Assert.Equal(400, (await Backend.Put($"api/StudentRegistrations/PutStudentRegistration/{id + 1}", edit)).Status);
        Assert.Equal(204, (await Backend.Put($"api/StudentRegistrations/PutStudentRegistration/{id}", edit)).Status);
        // The coalesce turns nulls into '-', showing that MobileNumber and IsEnabled were cleared.
        Assert.Equal("Hassan|-|-", await Row("StudentRegistration", "Sid", sid, "City", "coalesce(\"MobileNumber\", '-')", "coalesce(\"IsEnabled\"::text, '-')"));

        Assert.Equal((200, "\"suc\""), await Backend.Send(HttpMethod.Delete, $"api/StudentRegistrations/DeleteStudentRegistration/{sid}"));
        // After the delete, registering in the same grade gives back the same SID.
        Assert.Equal(sid, await Register(grade));
        // A second delete route, reached by GET, also answers "suc"; afterwards neither history
        // nor registration rows remain.
        Assert.Equal((200, "\"suc\""), await Backend.Get($"api/Custom/DeleteStudentRegistration/{sid}"));
        Assert.Empty(await Backend.Sql("""select 1 from "StudentHistory" where "SID" = $1 union all select 1 from "StudentRegistration" where "Sid" = $1""", sid));
        // Removes the seed rows so that later SIDs are no longer numbered from them.
        await Backend.Sql("""delete from "StudentRegistration" where "Sid" in ('zSID9999', 'zSID10000')""");
    }

    [Fact]
    public async Task ClassListsShowTheGradesStudents()
    {
        var (grade, mobile) = ("G" + Backend.Unique(), Phone());
        var a = await Register(grade, "Asha", mobile);
        var b = await Register(grade, "Bala");
        // b is made inactive, and a's login name is changed, so each list shows where its name
        // comes from.
        await Backend.Sql("""update "StudentHistory" set "Status" = 'NotActive' where "SID" = $1""", b);
        await Backend.Sql("""update "A_U_Management" set "FirstName" = 'Login' where "UserName" = $1""", a);

        string Show(JsonNode s, params string[] keys) => string.Join(":", keys.Select(k => (string)s[k]));
        var all = (await Read("api/StudentRegistrations/GetStudentRegistrations")).AsArray().Select(s => Show(s, "SID", "StudentName"));
        // The general list leaves out the inactive b and takes the name from the registration.
        Assert.Equal(new[] { $"{a}:Asha" }, all.Where(s => s.StartsWith(a + ":") || s.StartsWith(b + ":")));
        var active = (await Read($"api/StudentRegistrations/GetClassStudents/{grade}")).AsArray();
        // The class list holds active students only, with the name from the login table.
        Assert.Equal(new[] { $"{a}:Login" }, active.Select(s => Show(s, "SID", "StudentName")));
        var every = (await Read($"api/StudentRegistrations/GetClassStudentsList/{grade}")).AsArray();
        // This list includes inactive students too.
        Assert.Equal(new[] { $"{a}:Asha", $"{b}:Bala" }, every.Select(s => Show(s, "SID", "Name")).Order());
        var listed = (await Read($"api/Donation/Getstudentlist/{grade}")).AsArray();
        // The donation list shows only the active student, with contact details from the
        // registration.
        Assert.Equal(new[] { $"{a}:Asha:{mobile}:1 Main St:Mysuru:570001" }, listed.Select(s => Show(s, "SID", "StudentName", "Mobile", "address", "city", "pincode")));

        // A history row whose registration is gone is left out of the list.
        await Backend.Sql("""insert into "StudentHistory" ("SID", "Standard", "Status") values ($1, $2, 'NotActive')""", "GONE" + Backend.Unique(), grade);
        every = (await Read($"api/StudentRegistrations/GetClassStudentsList/{grade}")).AsArray();
        Assert.Equal(new[] { $"{a}:Asha", $"{b}:Bala" }, every.Select(s => Show(s, "SID", "Name")).Order());
    }

    [Fact]
    public async Task FeeBillAndEnquiryForms()
    {
        var grade = "G" + Backend.Unique();
        var sid = await Register(grade);
        // Before the grade has a fee row, Amount is null.
        Assert.Null((await Read($"api/StudentRegistrations/GetStudentData/{sid}"))["Amount"]);
        await Backend.Sql("""insert into "FeeMaster" ("CategoryId", "Standed", "Amount") values (1, $1, 2500)""", grade);
        // Two payments, 1000 and 250.50; the bill total below is their sum, 1250.50.
        await Backend.Sql("""insert into "StudentFeePaymentDetail" ("SID", "Ammount") values ($1, 1000), ($1, 250.50)""", sid);

        var fee = await Read($"api/StudentRegistrations/GetStudentData/{sid}");
        Assert.Equal((grade, 2500m, sid), ((string)fee["Standard"], (decimal)fee["Amount"], (string)fee["StudentInfo"]["Sid"]));
        var bill = await Read($"api/StudentRegistrations/GetStudent/{sid}");
        // The bill carries the father's name, the grade, one entry per payment, and the total.
        Assert.Equal(("Ravi", grade, 2, 1250.50m), ((string)bill["FName"], (string)bill["standard"], bill["PaymentDetails"].AsArray().Count, (decimal)bill["TotalAmount"]));

        // The fee is only for an active student who has not paid; otherwise the answer is the string "null".
        Assert.Equal((200, "\"null\""), await Backend.Get("api/StudentRegistrations/GetStudentData/NO" + Backend.Unique()));
        // Marking the fee paid makes the fee lookup answer the string "null".
        await Backend.Sql("""update "StudentHistory" set "PaymentStatus" = 'Done' where "SID" = $1""", sid);
        Assert.Equal((200, "\"null\""), await Backend.Get($"api/StudentRegistrations/GetStudentData/{sid}"));

        var slnum = "SL" + Backend.Unique();
        await Backend.Sql("""insert into "EnquiryForm" ("SLNum", "StudentName", "DateofENtranceTest") values ($1, 'Kiran', '10-01-2025')""", slnum);
        var form = await Read($"api/StudentRegistrations/GetStudentenquiry/{slnum}");
        // The entrance-test date comes back as the stored text.
        Assert.Equal(("Kiran", "10-01-2025"), ((string)form["StudentName"], (string)form["DateofENtranceTest"]));
    }

    [Fact]
    public async Task TransferCertificateDeactivatesTheStudent()
    {
        var sid = await Register("G" + Backend.Unique());

        // The certificate row's new Id is returned.
        Assert.True((int)(await Read("api/StudentRegistrations/tcregistration", new { Enroll_No = sid }))["Id"] > 0);

        // concat_ws shows PostgreSQL booleans as "t" or "f": both flags are now false.
        Assert.Equal("f|f", await Row("StudentRegistration", "Sid", sid, "IsActivity", "IsEnabled"));
        Assert.Equal("f", await Row("A_U_Management", "UserName", sid, "IsActive"));
        Assert.Equal("NotActive", await Row("StudentHistory", "SID", sid, "Status"));
        Assert.Contains((await Read("api/Donation/GetTCIsscuedlist")).AsArray(), t => (string)t["Enroll_No"] == sid);
        // A student with a certificate no longer gets a fee answer.
        Assert.Equal("\"null\"", (await Backend.Get($"api/StudentRegistrations/GetStudentData/{sid}")).Body);
    }

    [Fact]
    public async Task DonationReceiptTakesTheNextNumber()
    {
        // The expected next number is the largest stored one plus one, or 1 when the table is
        // empty.
        var next = (int)(await Backend.Sql("""select coalesce(max("ReceiptUniqueNo"), 0) + 1 from "Donation" """)).Single();
        Assert.Equal((200, next.ToString()), await Backend.Get("api/Donation/GetUniqueReceiptNum"));

        var donor = "Donor" + Backend.Unique();
        Assert.Equal((200, "\"success\""), await Backend.Post("api/Donation/PostDonerReceipt/", new { ReceiptUniqueNo = next, DonorsName = donor, PaymentType = "Cash", ReceiptAmount = 1001.5m }));

        var receipt = await Read($"api/Donation/GetReceiptDetails/{next}");
        Assert.Equal((donor, 1001.5m), ((string)receipt["DonorsName"], (decimal)receipt["ReceiptAmount"]));
        // The receipt date is set to the current day, which is compared here with the test
        // machine's date.
        Assert.StartsWith(DateTime.Today.ToString("yyyy-MM-dd"), (string)receipt["ReceiptDate"]);
    }

    private static async Task<(string Name, int Id)> FeeCategory(string grade, string name = null)
    {
        // With no name given, a unique one is used so that categories never clash.
        name ??= "Fee" + Backend.Unique();
        var id = (int)(await Backend.Sql("""insert into "FeeCategoryMaster" ("CategoryName") values ($1) returning "CategoryId" """, name)).Single();
        await Backend.Sql("""insert into "FeeMaster" ("CategoryId", "Standed", "Amount") values ($1, $2, 5000)""", id, grade);
        return (name, id);
    }

    [Fact]
    public async Task OfflineFeeReceiptStoresTheFeeAndSendsTheSms()
    {
        await Accounts.Ready;
        var (grade, home, paying) = ("G" + Backend.Unique(), Phone(), Phone());
        var sid = await Register(grade, mobile: home);
        // The category is named "Tuition Fee", the name the receipt narration and the SMS use.
        var (category, categoryId) = await FeeCategory(grade, "Tuition Fee");

        var stored = await Read("api/Donation/PostSaveOfflineFeeReceipt/", new { StudentName = "Asha", SID = sid, Standard = grade, AmountPaid = "1500", Mobile = paying, FeeType = categoryId.ToString() });

        var id = (int)stored["Id"];
        // Due is 5000 - 1500 = 3500.00. FeeType comes back as the category's name, not its id.
        Assert.Equal(("3500.00", category), ((string)stored["DueAmount"], (string)stored["FeeType"]));
        var message = $"Dear Parent, this is to confirm that payment of 1500 with the due amount 3500.00 was received against Admission No: {sid} with Receipt No: {id} towards Fee. Dortario Public School";
        // The SMS row goes to the paying number, not the registered one.
        Assert.Equal($"{paying}|{message}", await Row("TblPaymentSM", "SID", sid, "MobileNumber", "Message"));
        // The SMS service writes one JSON object per line to this file; the message must appear
        // there with route "4".
        var sms = File.ReadLines(Path.Combine(Backend.Root, "run", "services", "sms", "messages.jsonl")).Select(Backend.Json);
        Assert.Contains(sms, m => (string)m["mobiles"] == paying && (string)m["message"] == message && (string)m["route"] == "4");
        // The receipt is posted with narration "sid,Tuition Fee,sid", crediting 1132-2-1 and
        // debiting 2201-1-1.
        Assert.Equal(new object[] { "1132-2-1:1500.00", "2201-1-1:1500.00" }, await Backend.Sql("""select "CreditToAccountId" || ':' || "CreditAmount" from "ReceiptCreditDetail" where "Narration" = $1 union all select "DebitByAccountId" || ':' || "DebitAmount" from "ReceiptDebitDetail" where "Narration" = $1""", $"{sid},Tuition Fee,{sid}"));
        // Both accounts have a current balance set after the posting.
        Assert.Empty(await Backend.Sql("""select 1 from "MinorGroupMaster" where "MinorGroupCode" in ('1132-2-1', '2201-1-1') and "CurrentBalance" is null"""));

        // A second instalment: the due amount counts the earlier payment too.
        var second = await Read("api/Donation/PostSaveOfflineFeeReceipt/", new { StudentName = "Asha", SID = sid, Standard = grade, AmountPaid = "1000", Mobile = paying, FeeType = categoryId.ToString() });
        // 5000 - 1500 - 1000 = 2500.00.
        Assert.Equal("2500.00", (string)second["DueAmount"]);

        Assert.Equal("1500", (string)(await Read($"api/Donation/GetdonationReceiptDetails/{id}"))["AmountPaid"]);
        Assert.Equal(paying, (string)(await Read($"api/Donation/GetfeeDetails/{id}"))["Mobile"]);
        // The paid list shows the registered grade and home mobile, not the paying number.
        var listed = (await Read("api/Donation/GetFetAllPaidFeeList")).AsArray().Single(r => (int)r["Id"] == id);
        Assert.Equal((grade, home), ((string)listed["Standard"], (string)listed["Mobile"]));

        // The edit sends no Mobile, and the stored Mobile becomes null, shown as '-'.
        var edit = new { Id = id, SID = sid, AmountPaid = "2000", DueAmount = "3000.00", date = "2024-06-05T10:00:00" };
        Assert.Equal("\"success\"", (await Backend.Post("api/Donation/putUpdateOfflineFeeReceipt", edit)).Body);
        Assert.Equal("2000|3000.00|2024-06-05 10:00:00|-", await Row("OfflineFeeDetailsTable", "Id", id, "AmountPaid", "DueAmount", "date", "coalesce(\"Mobile\", '-')"));
        // An id with no row answers "notdone".
        Assert.Equal("\"notdone\"", (await Backend.Post("api/Donation/putUpdateOfflineFeeReceipt", new { Id = -1 })).Body);
        Assert.Equal(5000m, (decimal)(await Read("api/Donation/Getamount", new { selectcategory = categoryId, grade }))["Amount"]);
    }

    [Fact]
    public async Task FeeTypeReceiptCreditsFeesReceivableAndDebitsTheFeeAccount()
    {
        await Accounts.Ready;
        var sid = "S" + Backend.Unique();
        foreach (var (type, account) in new[] { ("Tuition Fee", "2201-1-1"), ("Textbooks, Note Books & Uniform Charges", "2201-1-5"), ("Transportation Charges", "2201-1-3"), ("Library", null) })
        {
            // Every fee type answers with an empty JSON string.
            Assert.Equal("\"\"", (await Backend.Post("api/Donation/PostAddReceipt", new { SID = sid, FeeType = type, AmountPaid = "120", Feepaymentfor = type })).Body);
            var rows = await Backend.Sql("""select "CreditToAccountId" || ':' || "CreditAmount" from "ReceiptCreditDetail" where "Narration" = $1 union all select "DebitByAccountId" || ':' || "DebitAmount" from "ReceiptDebitDetail" where "Narration" = $1""", $"{sid},{type},{sid}");
            // The three mapped types credit 1132-2-1 and debit their own account; "Library" posts
            // nothing.
            Assert.Equal(account == null ? [] : new object[] { "1132-2-1:120.00", account + ":120.00" }, rows);
        }
    }

    [Fact]
    public async Task DueAmountCountsThisFeesPaymentsInTheEnabledFinancialYear()
    {
        var (grade, sid) = ("G" + Backend.Unique(), "S" + Backend.Unique());
        var (category, _) = await FeeCategory(grade);
        // Adds an enabled financial year only when none exists, so an existing one is reused.
        await Backend.Sql("""insert into "FinancialYear" ("StartDate", "Enddate", "IsEnabled") select '2024-04-01'::timestamp, '2025-03-31'::timestamp, true where not exists (select 1 from "FinancialYear" where "IsEnabled")""");
        // Paid 1000 after the start, 500 on the end date, a null amount, 700 just before the
        // start, 700 just after the end, and 300 for another fee type.
        foreach (var (type, amount, at) in new[] { (category, "1000", "\"StartDate\" + interval '1 day'"), (category, "500", "\"Enddate\""), (category, null, "\"Enddate\""),
            (category, "700", "\"StartDate\" - interval '1 day'"), (category, "700", "\"Enddate\" + interval '1 day'"), ("Other", "300", "\"StartDate\"") })
        {
            await Backend.Sql($"""insert into "OfflineFeeDetailsTable" ("SID", "FeeType", "AmountPaid", "date") select $1, $2, $3::text, {at} from "FinancialYear" where "IsEnabled" limit 1""", sid, type, amount);
        }

        var due = await Backend.Post("api/Donation/PostdueAmount", new { categoryId = category, Sid = sid, Amountpaying = "250", Standard = grade });

        // 5000 - 1000 - 500 - 250 = 3250.00. The end date counts, a null amount counts as nothing,
        // and payments outside the year or for another fee are ignored.
        Assert.Equal((200, "\"3250.00\""), due);
    }

    [Fact]
    public async Task AttendanceEntryStoresPresentOrAbsentAndTheMonthOfTheStoredDate()
    {
        var sid = "S" + Backend.Unique();
        // One attendance entry; present is the raw flag the endpoint receives.
        object Mark(string present, string date) => new { Sid = sid, StudentName = "Asha", Standard = "5", classs = "5A", IsPresent = present, AttendanceBy = "teacher", date };

        // "on" is stored as Present and "off" as Absent.
        Assert.Equal((200, "\"success\""), await Backend.Post("api/Donation/PostatendanceData", new { AttendenceList = new[] { Mark("on", "03/04/2024"), Mark("off", "12/01/2024") } }));

        // Dates are read day first (en-IN); the month is the stored date's.
        Assert.Equal(new object[] { "Present|April|2024-04-03|5A|teacher", "Absent|January|2024-01-12|5A|teacher" },
            await Backend.Sql("""select concat_ws('|', "IsPresent", "Month", "date"::date, "class", "AttendanceBy") from "tbl_Attendance" where "Sid" = $1 order by "Id" """, sid));
    }

    [Fact]
    public async Task BiometricsEnrolmentAnswersCreatedAndPunchesFillTheDayInOrder()
    {
        var user = "EMP-" + Backend.Unique();
        var created = await Backend.Http.PostAsJsonAsync("api/Biometrics/PostBiometricsAuthentication", new { ID = 7, UserID = user, UserName = "Meena", Templateone = "t1", Shift = "First Shift" });
        // The answer is 201 Created, with Location set to the route followed by the posted ID.
        Assert.Equal(201, (int)created.StatusCode);
        Assert.Equal(new Uri(Backend.Http.BaseAddress, "api/Biometrics/PostBiometricsAuthentication/7"), created.Headers.Location);
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        // LastUpdate is set to the day of enrolment.
        Assert.Equal($"Meena|t1|{today}", await Row("Biometric", "UserID", user, "UserName", "TemplateOne", "\"LastUpdate\"::date"));

        // A punch dated another day opens today's rows; today's punches then fill them one field at a time.
        // Yesterday's row keeps its empty slots.
        await Backend.Sql("""insert into "InOutData" ("EmpId", "EmpName", "InOne", "LastUpdate") values ($1, 'Meena', '09:00', now() - interval '1 day')""", user);
        // One punch dated yesterday, then three dated today.
        foreach (var day in new[] { DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), today, today, today })
        {
            Assert.Equal(200, (await Backend.Post("api/Biometrics/PostPunchData", new { UserID = user, VerificationDate = day, Shift = "First Shift" })).Status);
        }

        var rows = await Backend.Sql("""select concat_ws('|', "EmpName", "InOne", coalesce("OutOne", '-'), coalesce("InTwo", '-'), coalesce("OutTwo", '-'), coalesce("InThree", '-')) from "InOutData" where "EmpId" = $1 order by "Id" """, user);
        // The seeded row from yesterday is unchanged.
        Assert.Equal("Meena|09:00|-|-|-|-", rows[0]);
        // Today's row has its first four slots filled, one per punch, and InThree still empty.
        var inout = ((string)rows[1]).Split('|');
        Assert.Equal(("Meena", "-"), (inout[0], inout[5]));
        Assert.All(inout[1..5], t => Assert.Matches(@"^\d\d:\d\d$", t));
        // The day's summary row holds first in, break out, break in, total break and extra break.
        var day1 = (await Row("AttendanceMst", "EmpId", user, "EmpName", "\"PunchDate\"::date", "FirstIn", "BreakOut", "BreakIn", "TotalBreak", "ExtraBreak")).Split('|');
        Assert.Equal(("Meena", today, "00:00"), (day1[0], day1[1], day1[6]));
        Assert.All(day1[2..5], t => Assert.Matches(@"^\d\d:\d\d$", t));
        // Total break is break in minus break out, as a TimeSpan string; for example, 10:05 -
        // 10:00 gives "00:05:00".
        Assert.Equal((TimeSpan.Parse(day1[4]) - TimeSpan.Parse(day1[3])).ToString(), day1[5]);

        // Enrolled today, the first punch carries today's date and still opens the day.
        var fresh = "EMP-" + Backend.Unique();
        await Backend.Http.PostAsJsonAsync("api/Biometrics/PostBiometricsAuthentication", new { ID = 8, UserID = fresh, UserName = "Ravi", Shift = "Second Shift" });
        Assert.Equal(200, (await Backend.Post("api/Biometrics/PostPunchData", new { UserID = fresh, VerificationDate = today, Shift = "Second Shift" })).Status);
        // Even this first punch opens an AttendanceMst row for today.
        Assert.Equal($"Ravi|{today}", await Row("AttendanceMst", "EmpId", fresh, "EmpName", "\"PunchDate\"::date"));
    }
}
