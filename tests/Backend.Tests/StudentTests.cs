using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Backend.Tests;

/// <summary>Students, fees, donations, attendance and biometrics (jobs D1-D7, D9).</summary>
public class StudentTests
{
    private static string Phone() => "9" + Backend.Unique().ToString("D9");

    private static async Task<JsonNode> Register(string grade, string name = "Asha", string mobile = "9800000001")
    {
        var (status, body) = await Backend.Post("api/StudentRegistrations/PostStudentRegistration/", new
        {
            FirstName = name, LastName = "Rao", Email = name + "@school.example", MobileNumber = mobile, Address = "1 Main St",
            City = "Mysuru", State = "KA", PostalCode = "570001", FatherName = "Ravi", AcademicYear = "2024-2025", AdmissionGrade = grade,
        });
        Assert.Equal(200, status);
        return Backend.Json(body);
    }

    private static async Task<string> Text(string sql, params object[] values) => (string)(await Backend.Sql(sql, values)).Single();

    [Fact]
    public async Task RegisterEnableReadUpdateAndDeleteAStudent()
    {
        // The next SID takes the letters of the largest Sid and its number plus one in four digits.
        await Backend.Sql("""delete from "StudentRegistration" where "Sid" like 'zSID%'""");
        await Backend.Sql("""delete from "A_U_Management" where "UserName" like 'zSID%'""");
        await Backend.Sql("""insert into "StudentRegistration" ("Sid", "FirstName") values ('zSID0009', 'largest')""");
        try
        {
            var grade = "G" + Backend.Unique();
            var mobile = Phone();
            var student = await Register(grade, mobile: mobile);
            var (sid, id) = ((string)student["Sid"], (int)student["Id"]);
            Assert.Equal("zSID0010", sid);
            Assert.Equal($"Asha|2024-2025|{grade}|Active|Not-Done", await Text("""select concat_ws('|', "StudentName", "AcademicYear", "Standard", "Status", "PaymentStatus") from "StudentHistory" where "SID" = $1""", sid));
            Assert.Equal($"Asha|{mobile}|4|true|true", await Text("""select concat_ws('|', "FirstName", "PhoneNumber", "UserRole", "IsActive", "Password" <> "ConfirmPassword") from "A_U_Management" where "UserName" = $1""", sid));

            Assert.Equal((200, "\"zSID0010\""), await Backend.Post($"api/StudentRegistrations/PostStudentID/{sid}"));
            var (status, body) = await Backend.Get($"api/StudentRegistrations/GetStudentDetails/{sid}");
            Assert.Equal((200, true, "Mysuru"), (status, (bool)Backend.Json(body)["IsEnabled"], (string)Backend.Json(body)["City"]));
            Assert.Equal(404, (await Backend.Get("api/StudentRegistrations/GetStudentDetails/NOSID" + Backend.Unique())).Status);
            Assert.Equal(id, (int)Backend.Json((await Backend.Get($"api/StudentRegistrations/GetStudentdeta/{sid}")).Body)["Id"]);

            // The edit replaces the whole row: what the body leaves out becomes null.
            var edit = new { Sid = sid, Id = id, FirstName = "Asha", City = "Hassan", AdmissionGrade = grade };
            Assert.Equal(400, (await Backend.Put($"api/StudentRegistrations/PutStudentRegistration/{id + 1}", edit)).Status);
            Assert.Equal(204, (await Backend.Put($"api/StudentRegistrations/PutStudentRegistration/{id}", edit)).Status);
            Assert.Equal("Hassan|-|-", await Text("""select concat_ws('|', "City", coalesce("MobileNumber", '-'), coalesce("IsEnabled"::text, '-')) from "StudentRegistration" where "Sid" = $1""", sid));

            Assert.Equal((200, "\"suc\""), await Backend.Send(HttpMethod.Delete, $"api/StudentRegistrations/DeleteStudentRegistration/{sid}"));
            var again = (string)(await Register(grade))["Sid"];
            Assert.Equal("zSID0010", again);
            Assert.Equal((200, "\"suc\""), await Backend.Get($"api/Custom/DeleteStudentRegistration/{again}"));
            Assert.Empty(await Backend.Sql("""select "Sid" from "StudentRegistration" where "Sid" = $1 union all select "SID" from "StudentHistory" where "SID" = $1""", sid));
        }
        finally
        {
            await Backend.Sql("""delete from "StudentRegistration" where "Sid" like 'zSID%'""");
        }
    }

    [Fact]
    public async Task ClassListsShowTheGradesStudents()
    {
        var grade = "G" + Backend.Unique();
        var mobile = Phone();
        var a = (string)(await Register(grade, "Asha", mobile))["Sid"];
        var b = (string)(await Register(grade, "Bala"))["Sid"];
        await Backend.Sql("""update "StudentHistory" set "Status" = 'NotActive' where "SID" = $1""", b);
        await Backend.Sql("""update "A_U_Management" set "FirstName" = 'Login' where "UserName" = $1""", a);

        var all = Backend.Json((await Backend.Get("api/StudentRegistrations/GetStudentRegistrations")).Body).AsArray();
        Assert.Equal("Asha", (string)all.Single(s => (string)s["SID"] == a)["StudentName"]);
        Assert.DoesNotContain(all, s => (string)s["SID"] == b);
        var active = Backend.Json((await Backend.Get($"api/StudentRegistrations/GetClassStudents/{grade}")).Body).AsArray();
        Assert.Equal(new[] { $"{a}:Login" }, active.Select(s => $"{s["SID"]}:{s["StudentName"]}"));
        var every = Backend.Json((await Backend.Get($"api/StudentRegistrations/GetClassStudentsList/{grade}")).Body).AsArray();
        Assert.Equal(new[] { $"{a}:Asha", $"{b}:Bala" }, every.Select(s => $"{s["SID"]}:{s["Name"]}").Order());
        var donation = Backend.Json((await Backend.Get($"api/Donation/Getstudentlist/{grade}")).Body).AsArray();
        Assert.Equal(new[] { $"{a}:Asha:{mobile}:1 Main St:Mysuru:KA:570001" }, donation.Select(s => $"{s["SID"]}:{s["StudentName"]}:{s["Mobile"]}:{s["address"]}:{s["city"]}:{s["state"]}:{s["pincode"]}"));
    }

    [Fact]
    public async Task FeeBillAndEnquiryForms()
    {
        var grade = "G" + Backend.Unique();
        var sid = (string)(await Register(grade))["Sid"];
        await Backend.Sql("""insert into "FeeMaster" ("CategoryId", "Standed", "Amount") values (1, $1, 2500)""", grade);
        await Backend.Sql("""insert into "StudentFeePaymentDetail" ("SID", "Ammount") values ($1, 1000), ($1, 250.50)""", sid);

        var fee = Backend.Json((await Backend.Get($"api/StudentRegistrations/GetStudentData/{sid}")).Body);
        Assert.Equal((grade, 2500m, sid), ((string)fee["Standard"], (decimal)fee["Amount"], (string)fee["StudentInfo"]["Sid"]));
        var bill = Backend.Json((await Backend.Get($"api/StudentRegistrations/GetStudent/{sid}")).Body);
        Assert.Equal((sid, "Asha", "Ravi", grade, 2, 1250.50m), ((string)bill["SID"], (string)bill["FirstName"], (string)bill["FName"], (string)bill["standard"], bill["PaymentDetails"].AsArray().Count, (decimal)bill["TotalAmount"]));

        // The fee is only for an active student who has not paid; otherwise the answer is the string "null".
        Assert.Equal((200, "\"null\""), await Backend.Get("api/StudentRegistrations/GetStudentData/NOSID" + Backend.Unique()));
        await Backend.Sql("""update "StudentHistory" set "PaymentStatus" = 'Done' where "SID" = $1""", sid);
        Assert.Equal((200, "\"null\""), await Backend.Get($"api/StudentRegistrations/GetStudentData/{sid}"));

        var slnum = "SL" + Backend.Unique();
        await Backend.Sql("""insert into "EnquiryForm" ("SLNum", "StudentName", "FName", "ApplyingClass", "DateofENtranceTest") values ($1, 'Kiran', 'Mohan', '3', '10-01-2025')""", slnum);
        var form = Backend.Json((await Backend.Get($"api/StudentRegistrations/GetStudentenquiry/{slnum}")).Body);
        Assert.Equal((slnum, "Kiran", "Mohan", "3", "10-01-2025"), ((string)form["SLNum"], (string)form["StudentName"], (string)form["FName"], (string)form["ApplyingClass"], (string)form["DateofENtranceTest"]));
    }

    [Fact]
    public async Task TransferCertificateDeactivatesTheStudent()
    {
        var sid = (string)(await Register("G" + Backend.Unique()))["Sid"];

        var (status, body) = await Backend.Post("api/StudentRegistrations/tcregistration", new { Enroll_No = sid });

        Assert.Equal(200, status);
        Assert.True((int)Backend.Json(body)["Id"] > 0);
        Assert.Equal("false|false|false|NotActive", await Text("""select concat_ws('|', r."IsActivity", r."IsEnabled", u."IsActive", h."Status") from "StudentRegistration" r join "A_U_Management" u on u."UserName" = r."Sid" join "StudentHistory" h on h."SID" = r."Sid" where r."Sid" = $1""", sid));
        Assert.Contains(Backend.Json((await Backend.Get("api/Donation/GetTCIsscuedlist")).Body).AsArray(), t => (string)t["Enroll_No"] == sid);
        Assert.Equal("\"null\"", (await Backend.Get($"api/StudentRegistrations/GetStudentData/{sid}")).Body);
    }

    [Fact]
    public async Task DonationReceiptTakesTheNextNumber()
    {
        var next = (int)(await Backend.Sql("select coalesce(max(\"ReceiptUniqueNo\"), 0) + 1 from \"Donation\"")).Single();
        Assert.Equal((200, next.ToString()), await Backend.Get("api/Donation/GetUniqueReceiptNum"));

        var donor = "Donor" + Backend.Unique();
        Assert.Equal((200, "\"success\""), await Backend.Post("api/Donation/PostDonerReceipt/", new { ReceiptUniqueNo = next, DonorsName = donor, PaymentType = "Cash", ReceiptAmount = 1001.5m, ReceiptAmountInWords = "One thousand one" }));

        var receipt = Backend.Json((await Backend.Get($"api/Donation/GetReceiptDetails/{next}")).Body);
        Assert.Equal((donor, "Cash", 1001.5m), ((string)receipt["DonorsName"], (string)receipt["PaymentType"], (decimal)receipt["ReceiptAmount"]));
        Assert.StartsWith(DateTime.Today.ToString("yyyy-MM-dd"), (string)receipt["ReceiptDate"]);
        Assert.Equal((next + 1).ToString(), (await Backend.Get("api/Donation/GetUniqueReceiptNum")).Body);
    }

    private static async Task<(string Name, int Id)> FeeCategory(string grade, decimal amount)
    {
        var name = "Fee" + Backend.Unique();
        var id = (int)(await Backend.Sql("insert into \"FeeCategoryMaster\" (\"CategoryName\") values ($1) returning \"CategoryId\"", name)).Single();
        await Backend.Sql("""insert into "FeeMaster" ("CategoryId", "Standed", "Amount") values ($1, $2, $3)""", id, grade, amount);
        return (name, id);
    }

    [Fact]
    public async Task OfflineFeeReceiptStoresTheFeeAndSendsTheSms()
    {
        var grade = "G" + Backend.Unique();
        var (home, paying) = (Phone(), Phone());
        var sid = (string)(await Register(grade, mobile: home))["Sid"];
        var (category, categoryId) = await FeeCategory(grade, 5000);

        var (status, body) = await Backend.Post("api/Donation/PostSaveOfflineFeeReceipt/", new { StudentName = "Asha", SID = sid, Standard = grade, AmountPaid = "1500", Mobile = paying, FeeType = categoryId.ToString() });

        Assert.Equal(200, status);
        var id = (int)Backend.Json(body)["Id"];
        Assert.Equal(("3500.00", category), ((string)Backend.Json(body)["DueAmount"], (string)Backend.Json(body)["FeeType"]));
        var message = $"Dear Parent, this is to confirm that payment of 1500 with the due amount 3500.00 was received against Admission No: {sid} with Receipt No: {id} towards Fee. Dortario Public School";
        Assert.Equal($"{paying}|{message}", await Text("""select "MobileNumber" || '|' || "Message" from "TblPaymentSM" where "SID" = $1""", sid));
        var sms = File.ReadLines(Path.Combine(Backend.Root, "run", "services", "sms", "messages.jsonl")).Select(Backend.Json);
        Assert.Contains(sms, m => (string)m["mobiles"] == paying && (string)m["message"] == message && (string)m["route"] == "4" && (string)m["country"] == "91");
        // The receipt hands the category id, not its name, to PostAddReceipt: no fee type matches, no accounting receipt.
        Assert.Empty(await Backend.Sql("""select 1 from "ReceiptCreditDetail" where "Narration" like $1""", sid + ",%"));

        foreach (var read in new[] { $"api/Donation/GetdonationReceiptDetails/{id}", $"api/Donation/GetfeeDetails/{id}" })
        {
            var row = Backend.Json((await Backend.Get(read)).Body);
            Assert.Equal((sid, "1500", paying), ((string)row["SID"], (string)row["AmountPaid"], (string)row["Mobile"]));
        }
        var listed = Backend.Json((await Backend.Get("api/Donation/GetFetAllPaidFeeList")).Body).AsArray().Single(r => (int)r["Id"] == id);
        Assert.Equal((grade, home), ((string)listed["Standard"], (string)listed["Mobile"]));

        var edit = new { Id = id, StudentName = "Asha", SID = sid, Standard = grade, AmountPaid = "2000", DueAmount = "3000.00", Mobile = paying, FeeType = category, date = "2024-06-05T10:00:00" };
        Assert.Equal("\"success\"", (await Backend.Post("api/Donation/putUpdateOfflineFeeReceipt", edit)).Body);
        Assert.Equal("2000|3000.00|2024-06-05 10:00:00", await Text("""select concat_ws('|', "AmountPaid", "DueAmount", "date") from "OfflineFeeDetailsTable" where "Id" = $1""", id));
        Assert.Equal("\"notdone\"", (await Backend.Post("api/Donation/putUpdateOfflineFeeReceipt", new { Id = -1 })).Body);
        Assert.Equal(5000m, (decimal)Backend.Json((await Backend.Post("api/Donation/Getamount", new { selectcategory = categoryId, grade })).Body)["Amount"]);
    }

    [Fact]
    public async Task FeeTypeReceiptCreditsFeesReceivableAndDebitsTheFeeAccount()
    {
        await Accounts.Ready;
        var sid = "S" + Backend.Unique();
        foreach (var (type, account) in new[] { ("Tuition Fee", Accounts.Tuition), ("Textbooks, Note Books & Uniform Charges", Accounts.Books), ("Transportation Charges", Accounts.Transport), ("Library", 0) })
        {
            Assert.Equal((200, "\"\""), await Backend.Post("api/Donation/PostAddReceipt", new { SID = sid, FeeType = type, AmountPaid = "120", Feepaymentfor = type }));
            var rows = await Backend.Sql("""select concat_ws('|', c."CreditToAccountId", c."CreditToAccountName", c."CreditAmount", d."DebitByAccountId", d."DebitByAccountName", d."DebitAmount", d."VoucherType") from "ReceiptCreditDetail" c join "ReceiptDebitDetail" d on d."ReceiptNumber" = c."ReceiptNumber" and d."Narration" = c."Narration" where c."Narration" = $1""", $"{sid},{type},{sid}");
            Assert.Equal(account == 0 ? new object[0] : new object[] { $"1132-2-1|Fees receivable|120.00|{Accounts.Code(account)}|{Accounts.All[account].Name}|120.00|Receipt" }, rows);
        }
    }

    [Fact]
    public async Task DueAmountCountsThisFeesPaymentsInTheEnabledFinancialYear()
    {
        var grade = "G" + Backend.Unique();
        var sid = "S" + Backend.Unique();
        var (category, _) = await FeeCategory(grade, 5000);
        await Backend.Sql("""insert into "FinancialYear" ("StartDate", "Enddate", "IsEnabled") select '2024-04-01'::timestamp, '2025-03-31'::timestamp, true where not exists (select 1 from "FinancialYear" where "IsEnabled")""");
        async Task Paid(string type, string amount, string at) =>
            await Backend.Sql($"""insert into "OfflineFeeDetailsTable" ("SID", "FeeType", "AmountPaid", "date") select $1, $2, $3::text, {at} from "FinancialYear" where "IsEnabled" limit 1""", sid, type, amount);
        await Paid(category, "1000", "\"StartDate\" + interval '1 day'");
        await Paid(category, "500", "\"Enddate\" - interval '1 day'");
        await Paid(category, null, "\"Enddate\" - interval '1 day'");
        await Paid(category, "700", "\"StartDate\" - interval '1 day'");
        await Paid(category, "700", "\"Enddate\" + interval '1 day'");
        await Paid("Other" + Backend.Unique(), "300", "\"StartDate\" + interval '1 day'");

        var (status, body) = await Backend.Post("api/Donation/PostdueAmount", new { categoryId = category, Sid = sid, Amountpaying = "250", Standard = grade });

        Assert.Equal((200, "\"3250.00\""), (status, body));
    }

    [Fact]
    public async Task AttendanceEntryStoresPresentOrAbsentAndTheMonthOfTheFirstDateField()
    {
        var sid = "S" + Backend.Unique();
        object Row(string present, string date) => new { Sid = sid, StudentName = "Asha", Standard = "5", classs = "5A", IsPresent = present, AttendenceType = "Morning", AttendanceBy = "teacher", date };

        var (status, body) = await Backend.Post("api/Donation/PostatendanceData", new { AttendenceList = new[] { Row("on", "03/04/2024"), Row("off", "12/01/2024") } });

        Assert.Equal((200, "\"success\""), (status, body));
        // The month is named from the first field; the date itself is read day first (en-IN).
        Assert.Equal(new object[] { "Present|March|2024-04-03|5A|5|Morning|teacher", "Absent|December|2024-01-12|5A|5|Morning|teacher" },
            await Backend.Sql("select concat_ws('|', \"IsPresent\", \"Month\", \"date\"::date, \"class\", \"Standard\", \"AttendenceType\", \"AttendanceBy\") from \"tbl_Attendance\" where \"Sid\" = $1 order by \"Id\"", sid));
    }

    [Fact]
    public async Task BiometricsEnrolmentAnswersCreatedAndPunchesFillTheDayInOrder()
    {
        var user = "EMP-" + Backend.Unique();
        var created = await Backend.Http.PostAsJsonAsync("api/Biometrics/PostBiometricsAuthentication", new { ID = 7, UserID = user, UserName = "Meena", Templateone = "t1", Templatetwo = "t2", Shift = "First Shift" });
        Assert.Equal(201, (int)created.StatusCode);
        Assert.Equal(new Uri(Backend.Http.BaseAddress, "api/Biometrics/PostBiometricsAuthentication/7"), created.Headers.Location);
        Assert.Equal(user, (string)Backend.Json(await created.Content.ReadAsStringAsync())["UserID"]);
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        Assert.Equal($"Meena|t1|t2|First Shift|{today}", await Text("""select concat_ws('|', "UserName", "TemplateOne", "TemplateTwo", "Shift", "LastUpdate"::date) from "Biometric" where "UserID" = $1""", user));

        // A punch dated another day opens today's rows; today's punches then fill them one field at a time.
        foreach (var day in new[] { DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), today, today, today })
        {
            Assert.Equal(200, (await Backend.Post("api/Biometrics/PostPunchData", new { UserID = user, VerificationDate = day, Shift = "First Shift" })).Status);
        }

        var inout = (await Text("""select concat_ws('|', "EmpName", "InOne", "OutOne", "InTwo", "OutTwo", coalesce("InThree", '-')) from "InOutData" where "EmpId" = $1""", user)).Split('|');
        Assert.Equal(("Meena", "-"), (inout[0], inout[5]));
        Assert.All(inout[1..5], t => Assert.Matches(@"^\d\d:\d\d$", t));
        var day1 = (await Text("""select concat_ws('|', "EmpName", "PunchDate"::date, "FirstIn", "BreakOut", "BreakIn", "TotalBreak", "ExtraBreak") from "AttendanceMst" where "EmpId" = $1""", user)).Split('|');
        Assert.Equal(("Meena", today, "00:00"), (day1[0], day1[1], day1[6]));
        Assert.All(day1[2..5], t => Assert.Matches(@"^\d\d:\d\d$", t));
        Assert.Equal((TimeSpan.Parse(day1[4]) - TimeSpan.Parse(day1[3])).ToString(), day1[5]);
    }
}
