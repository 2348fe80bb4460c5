/*
 * Integration tests that post receipts, payments and contra entries through the running backend's
 * HTTP API, then check the results by reading database rows with SQL or by calling report,
 * dashboard and reconciliation endpoints. Row reads the named columns of every row matching a key,
 * joined by ':' and ordered by Id, and Summary applies it to the combined receipts-and-payments
 * table. Account creates a fresh account for one test. Voucher builds a posting with one line per
 * side and sends it through Posted, which asserts the exact status and body. Numbers from
 * Backend.Unique keep each test's vouchers and accounts apart from other tests.
 */
using System.Text.Json.Nodes;
using static Backend.Tests.Accounts;
using static Backend.Tests.VoucherTests;

namespace Backend.Tests;

/// <summary>Voucher edits and deletes, and the reports on vouchers posted through the application.</summary>
public class ReportTests
{
    /// <summary>
    /// Voucher numbers, ids and name suffixes all come from here, so tests running against the same
    /// database do not read each other's rows.
    /// </summary>
    private static int U() => Backend.Unique();

    /// <summary>
    /// The values bind in order to $1, $2 and so on in the SQL text.
    /// </summary>
    private static Task<List<object>> Q(string sql, params object[] values) => Backend.Sql(sql, values);

    /// <summary>
    /// Builds, for example, select "A" || ':' || "B" from "T" where "K" = $1 order by "Id", so each
    /// row comes back as one string such as "1001-A-001:450.50:07-06-2024". Table and column names
    /// go into the SQL text; only the key value is bound. In PostgreSQL, || with a null operand
    /// gives null, so a null column makes the whole row's string null.
    /// </summary>
    private static Task<List<object>> Row(string table, string key, object n, params string[] columns) =>
        Q($"select {string.Join(" || ':' || ", columns.Select(c => $"\"{c}\""))} from \"{table}\" where \"{key}\" = $1 order by \"Id\"", n);

    /// <summary>
    /// Receipts and payments share the TransactionNumber column, so receipt n and payment n both
    /// appear here, in Id order, as side:account id:name:amount:timestamp.
    /// </summary>
    private static Task<List<object>> Summary(int n) => Row("tbl_AllReceiptsAndPayments", "TransactionNumber", n, "DebitORCredit", "AccountId", "AccountName", "Amount", "TransDate");

    /// <summary>
    /// Id 2,000,000 plus a unique number, with code prefix-id; for example, prefix "9901-9" and id
    /// 2000042 give "9901-9-2000042". The account name is "Acct " plus the id, which the asset
    /// report later shows.
    /// </summary>
    private static async Task<(int Id, string Code)> Account(string prefix = "9901-9")
    {
        await Accounts.Ready;
        var id = 2_000_000 + U();
        // A data-modifying WITH clause lets one statement fill both masters: $1 is the id, $2 the
        // name, $3 the code and $4 the prefix. The values are positional, so their order must
        // match the tables' column order.
        await Q("with m as (insert into \"MinorGroupMaster\" values ($1, $3, $2, $4, '2024-2025')) insert into \"SubHeadMaster\" values ($1, $3, $2)", id, $"{prefix}-{id}", $"Acct {id}", prefix);
        return (id, $"{prefix}-{id}");
    }

    /// <summary>
    /// The field names follow the voucher type, for example "ReceiptNumber" and "ReceiptDate", but
    /// contra uses "ContraEntryNumber" and "ContraEntryDate". The line is built with amount 0, and
    /// the real amount is set afterwards.
    /// </summary>
    private static object[] Lines(string side, int n, int account, decimal? amount, string type, string date = "05-06-2024")
    {
        var (number, day) = type == "Contra" ? ("ContraEntryNumber", "ContraEntryDate") : (type + "Number", type + "Date");
        var line = (Dictionary<string, object>)Line(side, n, account, 0, date, type, number, day);
        // Writing the amount here, as for example "CreditAmount", lets a line carry a null amount,
        // which the book-opening test needs.
        line[side + "Amount"] = amount;
        return new object[] { line };
    }

    /// <summary>
    /// credit names the account credited and debit the account debited. Receipts send CreditList
    /// and DebitList, payments PaymentCreditList and PaymentDebitList, and contra
    /// ContraEntryCreditList and ContraEntryDebitList. Receipt and payment posts must answer "1",
    /// and contra posts an empty body.
    /// </summary>
    private static Task Voucher(string type, int n, string date, int credit, int debit, decimal? amount, int branch = 1)
    {
        var (path, list) = type == "Receipt" ? ("Receipt/PostReceipt", "") : type == "Payment" ? ("Payment/PostPaymentData", "Payment") : ("JournalEntry/PostContraEntryData/", "ContraEntry");
        return Posted("api/" + path, new Dictionary<string, object>
        {
            [type + "Date"] = date, ["ChequeNumber"] = "C" + n, ["BranchId"] = branch,
            [list + "CreditList"] = Lines("Credit", n, credit, amount, type, date), [list + "DebitList"] = Lines("Debit", n, debit, amount, type, date),
        }, type == "Contra" ? "" : "1");
    }

    /// <summary>
    /// Awaiting Accounts.Ready first means every post waits for that task. The status and body are
    /// compared together as one tuple.
    /// </summary>
    private static async Task Posted(string path, object body, string expected = "1")
    {
        await Accounts.Ready;
        Assert.Equal((200, expected), await Backend.Post(path, body));
    }

    /// <summary>
    /// With no body this sends a GET, otherwise a POST. The failure message is the response text.
    /// </summary>
    private static async Task<JsonNode> Read(string path, object body = null)
    {
        var (status, text) = body == null ? await Backend.Get(path) : await Backend.Post(path, body);
        Assert.True(status == 200, text);
        return Backend.Json(text);
    }

    /// <summary>
    /// The cast is to a nullable decimal, so an answer of JSON null comes back as null instead of
    /// failing, as the 01-01-1901 dashboard check needs.
    /// </summary>
    private static async Task<decimal?> Num(string path) => (decimal?)await Read(path);

    [Fact]
    public async Task EditsChangeBothSidesEverySummaryRowOfTheirOwnVoucherTypeAndAreLogged()
    {
        // Receipt and payment numbers are separate sequences: receipt N and payment N both exist.
        var n = U();
        await Posted("api/Receipt/PostReceipt", Receipt(n));
        await Posted("api/Payment/PostPaymentData", Payment(n));

        // The edit changes the date, the amount and the credited account at once. The endpoint
        // answers with the JSON string "success".
        await Posted("api/Receipt/PutReceipt", new { ReceiptNumber = n, ReceiptDate = "07-06-2024", CreditAmount = 450.5m, CredToAccountId = $"{Transport}", Ereason = "typo" }, "\"success\"");
        await Posted("api/Payment/PutPayment", new { PaymentNumber = n, PaymentDate = "08-06-2024", DebitAmount = 90.25m, CredToAccountId = $"{Cash}", areapin = "560001", adharnum = "A1", Ereason = "typo" }, "\"success\"");

        // Contains, not Equal, because the receipt has more than one credit line. Detail tables
        // keep the date as dd-MM-yyyy text.
        Assert.Contains("2201-1-3:Transportation:450.50:07-06-2024", await Row("ReceiptCreditDetail", "ReceiptNumber", n, "CreditToAccountId", "CreditToAccountName", "CreditAmount", "ReceiptDate"));
        Assert.Equal(new object[] { "1001-A-001:450.50:07-06-2024" }, await Row("ReceiptDebitDetail", "ReceiptNumber", n, "DebitByAccountId", "DebitAmount", "ReceiptDate"));
        var credit = "Credit:2201-1-3:Transportation:450.50:2024-06-07 00:00:00";
        // The summary stores timestamps. It shows the receipt's debit row, then its two credit
        // rows (both rewritten to the new account and amount), then the payment's two rows.
        Assert.Equal(new object[] { "Debit:1001-A-001:Cash:450.50:2024-06-07 00:00:00", credit, credit,
            "Debit:2201-1-3:Transportation:90.25:2024-06-08 00:00:00", "Credit:1001-A-001:Cash:90.25:2024-06-08 00:00:00" }, await Summary(n));
        Assert.Equal(new object[] { "1001-A-001:Cash:90.25:560001:A1:08-06-2024" }, await Row("PaymentCreditDetail", "PaymentNumber", n, "CreditToAccountId", "CreditToAccountName", "CreditAmount", "areapin", "adharnum", "PaymentDate"));
        Assert.Equal(new object[] { "2201-1-3:90.25:560001:A1:08-06-2024" }, await Row("PaymentDebitDetail", "PaymentNumber", n, "DebitByAccountId", "DebitAmount", "areapin", "adharnum", "PaymentDate"));
        // One log row per edit, holding the new amount unformatted (450.5) and the reason.
        Assert.Equal(new object[] { "Receipt:450.5:typo", "Payment:90.25:typo" }, await Row("tbl_RecPayEditDetails", "VoucherNumber", n, "VoucherType", "ChangedAmt", "Ereason"));
    }

    [Fact]
    public async Task OpeningBalanceEditNeedsTheIdAndTheAccount()
    {
        var account = "OB" + U();
        // The row starts with an opening balance of 100.
        var id = (await Q("insert into \"tbl_OBCB\" (\"AccountID\", \"OpeningBalance\", \"Status\") values ($1, 100, false) returning \"Id\"", account)).Single();

        await Posted("api/Receipt/updateob", new { Id = id, AccountID = account, OpeningBalance = 250 }, "\"1\"");
        // The account does not match the id, yet the call still answers "1". The check below shows
        // that only the first update took effect.
        await Posted("api/Receipt/updateob", new { Id = id, AccountID = "other", OpeningBalance = 999 }, "\"1\"");

        Assert.Equal(new object[] { $"{account}:250.00" }, await Row("tbl_OBCB", "Id", id, "AccountID", "OpeningBalance"));
    }

    [Fact]
    public async Task SummaryPostingAddsARowPerLineWithTheGroupCode()
    {
        var (n, p) = (U(), U());

        // One credit line and one debit line per voucher. The summary lists the debit row before
        // the credit row.
        await Posted("api/AallPandR/PostReceiptpandl", new { CreditList = Lines("Credit", n, Tuition, 300, "Receipt"), DebitList = Lines("Debit", n, Cash, 300, "Receipt") });
        await Posted("api/AallPandR/PostPaymentpandl", new { PaymentCreditList = Lines("Credit", p, Bank, 60, "Payment"), PaymentDebitList = Lines("Debit", p, Transport, 60, "Payment") });

        Assert.Equal(new object[] { "Debit:1001-A-001:Cash:300.00:2024-06-05 00:00:00", "Credit:2201-1-1:Tuition Fee:300.00:2024-06-05 00:00:00" }, await Summary(n));
        Assert.Equal(new object[] { "Debit:2201-1-3:Transportation:60.00:2024-06-05 00:00:00", "Credit:1001-1-002:Bank:60.00:2024-06-05 00:00:00" }, await Summary(p));

        // A later line whose date cannot be read: the lines before it are not kept either.
        var (rb, pb) = (U(), U());
        // 31-02-2024 is not a real date, so the server answers 500.
        Assert.Equal(500, (await Backend.Post("api/AallPandR/PostReceiptpandl", new { CreditList = Lines("Credit", rb, Tuition, 300, "Receipt", "31-02-2024"), DebitList = Lines("Debit", rb, Cash, 300, "Receipt") })).Status);
        Assert.Equal(500, (await Backend.Post("api/AallPandR/PostPaymentpandl", new { PaymentCreditList = Lines("Credit", pb, Bank, 60, "Payment", "31-02-2024"), PaymentDebitList = Lines("Debit", pb, Transport, 60, "Payment") })).Status);
        Assert.Empty((await Summary(rb)).Concat(await Summary(pb)));
    }

    [Fact]
    public async Task DeletesRemoveTheFirstRowOfEachSideAndTheSummary()
    {
        var (r, p, c) = (U(), U(), U());
        await Posted("api/Receipt/PostReceipt", Receipt(r));
        await Posted("api/Payment/PostPaymentData", Payment(p));
        // A contra voucher crediting Cash and debiting Bank with 40.
        await Voucher("Contra", c, "05-06-2024", Cash, Bank, 40);

        // Each delete route answers 200 for an existing voucher number and 404 for a number never
        // posted.
        foreach (var (action, n) in new[] { ("deleteRecRow", r), ("deletePayRow", p), ("deletecontraRow", c) })
        {
            Assert.Equal(200, (await Backend.Get($"api/Custom/{action}/{n}")).Status);
            Assert.Equal(404, (await Backend.Get($"api/Custom/{action}/{U()}")).Status);
        }

        // The receipt had two credit lines: one stays.
        Assert.Single(await Row("ReceiptCreditDetail", "ReceiptNumber", r, "Id"));
        // The receipt's debit side, both payment sides and the contra credit side have no rows
        // left.
        foreach (var (table, key, n) in new[] { ("ReceiptDebit", "Receipt", r), ("PaymentCredit", "Payment", p), ("PaymentDebit", "Payment", p), ("ContraEntryCredit", "ContraEntry", c) })
        {
            Assert.Empty(await Row(table + "Detail", key + "Number", n, "Id"));
        }
        Assert.Empty((await Summary(r)).Concat(await Summary(p)));
    }

    [Fact]
    public async Task AccountListsGiveGroup1132_2AndTheEmployeesCode()
    {
        var emp = "E" + U();
        // Registers an employee whose code sits under group 1132-2.
        await Q("insert into \"Emp_BasicInformation_Details\" (\"EmpUniqueId\", \"MinorGroupCode\") values ($1, $2)", emp, "1132-2-" + emp);
        await Accounts.Ready;

        var groups = (await Read("api/GetMethods/GetSubheadsdata")).AsArray();
        // The list includes the Reserved account, and every entry's parent is 1132-2.
        Assert.Contains(groups, g => (int)g["ID"] == Reserved);
        Assert.All(groups, g => Assert.Equal("1132-2", (string)g["ParentId"]));
        // Posting an empty body returns the employee's code as a JSON string.
        Assert.Equal("1132-2-" + emp, (string)await Read($"api/GetMethods/GetEmployeeMinerGroupID/{emp}", new { }));
    }

    [Fact]
    public async Task DashboardSumsTheDayAndFindsProfitAndLoss()
    {
        const string receipts = "api/Dashboard/GetTodaysReceiptsdata/", payments = "api/Dashboard/GetTodaysPaymentsdata/";
        // Other tests may post on these days, so the checks compare against totals taken before
        // posting. A null answer counts as 0.
        var (received, paid) = (await Num(receipts + "17-11-2024") ?? 0, await Num(payments + "18-11-2024") ?? 0);

        await Posted("api/Receipt/PostReceipt", Receipt(U(), "17-11-2024"));
        await Posted("api/Payment/PostPaymentData", Payment(U(), "18-11-2024"));

        // Receipt() posts 500 and Payment() posts 250, so the day's totals rise by exactly these
        // amounts.
        Assert.Equal(received + 500, await Num(receipts + "17-11-2024"));
        Assert.Equal(paid + 250, await Num(payments + "18-11-2024"));
        // A day with no receipts answers null, not 0.
        Assert.Null(await Num(receipts + "01-01-1901"));
        Assert.Equal("Profit and loss", (string)(await Read("api/Dashboard/GetProfitLossdata"))["MinorGroup"]);
    }

    [Fact]
    public async Task BalancesCountDaysBeforeOrInTheRangeAndNullKeepsTheOpening()
    {
        var (y, code) = await Account();
        var fy = (await Q("insert into \"FinancialYearMaster\" (\"FinancialYear\") values ($1) returning \"Id\"", "FY" + y)).Single();
        // Stored opening 1000 and closing 7 for this account and year.
        await Q("insert into \"tbl_OBCB\" (\"AccountID\", \"OpeningBalance\", \"ClosingBalance\", \"FinancialYear\", \"Status\") values ($1, 1000, 7, $2, true) returning 1", code, "FY" + y);
        await Voucher("Receipt", U(), "10-06-2024", y, Cash, 300);
        await Voucher("Payment", U(), "15-06-2024", Bank, y, 100);
        await Voucher("Payment", U(), "16-06-2024", Bank, y, 500);
        await Voucher("Receipt", U(), "20-06-2024", y, Cash, 50);
        await Voucher("Contra", U(), "12-06-2024", y, Bank, 30);
        // Both reports put the computed value in the OpeningBalance field. The row is picked by
        // this account's code.
        async Task<decimal> Balance(string report, string from, string to) =>
            (decimal)(await Read($"api/Report/{report}", new { financialyr = fy, fromdate = from, todate = to })).AsArray().Single(b => (string)b["AccountID"] == code)["OpeningBalance"];

        // Every day before the range counts: receipts add, payments and contra credits to the account take away.
        Assert.Equal(1000m + 300 - 30, await Balance("GetOpeningBalance", "15-06-2024", "30-06-2024"));
        // Every voucher falls before 21-06: 1000 + 300 + 50 - 100 - 500 - 30 = 720.
        Assert.Equal(1000m + 350 - 600 - 30, await Balance("GetOpeningBalance", "21-06-2024", "30-06-2024"));
        // The closing balance counts every day up to the range end: the next day's opening.
        Assert.Equal(1000m + 300 - 100 - 30, await Balance("GetClosingBalance", "10-06-2024", "15-06-2024"));
        // The end day is counted: up to 20-06 gives the same 720 as the opening from 21-06.
        // Likewise, the 10-06 to 15-06 closing includes the 15-06 payment: 1000 + 300 - 100 - 30 =
        // 1170.
        Assert.Equal(1000m + 350 - 600 - 30, await Balance("GetClosingBalance", "11-06-2024", "20-06-2024"));

        // getObCb returns the stored year row unchanged, with closing 7 as inserted, not computed.
        var year = (await Read($"api/Report/getObCb/{fy}")).AsArray().Single();
        Assert.Equal($"{code}:FY{y}:1000.00:7.00", $"{year["AccountID"]}:{year["FinancialYear"]}:{year["OpeningBalance"]}:{year["ClosingBalance"]}");
    }

    [Fact]
    public async Task LedgerTakesBothEndsAndBranch27TakesEveryBranch()
    {
        // The 01-07 receipt falls after the range, and the 20-05 receipt falls inside it because
        // the range starts 15-05.
        var (x, _) = await Account();
        await Voucher("Receipt", U(), "01-06-2024", x, Cash, 10);
        await Voucher("Receipt", U(), "30-06-2024", x, Cash, 20, branch: 2);
        await Voucher("Receipt", U(), "01-07-2024", x, Cash, 40);
        await Voucher("Receipt", U(), "20-05-2024", x, Cash, 7);
        await Voucher("Payment", U(), "15-06-2024", Bank, x, 5);
        // One credit to the account met by two debit lines: each line shows its own amount.
        var m = U();
        await Posted("api/Receipt/PostReceipt", new { ReceiptDate = "10-06-2024", BranchId = 1, CreditList = Lines("Credit", m, x, 30, "Receipt", "10-06-2024"),
            DebitList = Lines("Debit", m, Cash, 20, "Receipt", "10-06-2024").Concat(Lines("Debit", m, Bank, 10, "Receipt", "10-06-2024")).ToArray() });
        // Each entry becomes date:counter account:debit:credit, with an empty field where there is
        // no amount. A receipt credited to the account appears with its amount in DebitAmount, and
        // the payment in CreditAmount.
        async Task<string[]> Ledger(int branch) => (await Read("api/Report/PostLedgerData", new { FromDate = "15-05-2024", ToDate = "30-06-2024", subgroupid = $"{x}", branchId = branch }))
            .AsArray().Select(l => $"{l["Date"]}:{l["DrCrAccount"]}:{l["DebitAmount"]}:{l["CreditAmount"]}").ToArray();

        // In date order across months; the two lines of one day in either order.
        var all = await Ledger(27);
        // Dates are ordered as dates, not text: 20-05 comes before 01-06. The 01-07 receipt is
        // left out.
        Assert.Equal(new[] { "20-05-2024", "01-06-2024", "10-06-2024", "10-06-2024", "15-06-2024", "30-06-2024" }, all.Select(l => l[..10]));
        // Sorted as strings because the order of the two 10-06 lines is not fixed.
        Assert.Equal(new[] { "01-06-2024:Cash:10.00:", "10-06-2024:Bank:10.00:", "10-06-2024:Cash:20.00:", "15-06-2024:Bank::5.00", "20-05-2024:Cash:7.00:", "30-06-2024:Cash:20.00:" }, all.Order());
        var one = await Ledger(1);
        // Branch 1 leaves out only the 30-06 receipt posted to branch 2.
        Assert.Equal(new[] { "20-05-2024", "01-06-2024", "10-06-2024", "10-06-2024", "15-06-2024" }, one.Select(l => l[..10]));
        Assert.Equal(all.Order().Where(l => !l.StartsWith("30-06")), one.Order());
    }

    [Fact]
    public async Task BookOpeningsCountOnlyDaysBefore()
    {
        const string day = "02-04-2024", before = "01-04-2024", cashBook = "api/Report/getPrevRecandPayCash/", ledger = "api/Report/getPrevRecandPayCashforledger/";
        // The bank book answers an object, and the value is read from its bankcalculatedValue
        // field.
        async Task<decimal?> BankBook() => (decimal?)(await Read($"api/Report/getPrevRecandPayBankCashbook/{day}"))["bankcalculatedValue"];
        // Baselines for the day, the day before, and the bank book, since other tests post to the
        // same accounts.
        var (cash, cashBefore, bank) = (await Num(cashBook + day), await Num(cashBook + before), await BankBook());

        // All three vouchers are dated the day before, so they count toward the opening of day but
        // not of before.
        await Posted("api/Receipt/PostReceipt", Receipt(U(), before));
        await Posted("api/Payment/PostPaymentData", Payment(U(), before));
        await Voucher("Contra", U(), before, Cash, Bank, 40);

        // A receipt line without an amount counts as nothing.
        await Voucher("Receipt", U(), before, Tuition, Cash, null);
        await Voucher("Receipt", U(), before, Tuition, Bank, null);
        // The cash opening rises by the 500 receipt only.
        Assert.Equal(cash + 500, await Num(cashBook + day));
        // Vouchers dated on the day itself do not count toward its opening.
        Assert.Equal(cashBefore, await Num(cashBook + before));
        // The bank opening falls by the 250 payment and rises by the 40 contra.
        Assert.Equal(bank - 250 + 40, await BankBook());

        var (z, _) = await Account();
        // The account is debited 100 by the receipt and credited 30 by the payment, so the ledger
        // opening is 100 - 30 = 70.
        await Voucher("Receipt", U(), before, Tuition, z, 100);
        await Voucher("Payment", U(), before, z, Transport, 30);
        // The path takes the day and the account id separated by a comma.
        Assert.Equal(70m, await Num($"{ledger}{day},{z}"));
        // With nothing before the day, the ledger answers 0, not null.
        Assert.Equal(0m, await Num($"{ledger}{before},{z}"));
        await Voucher("Receipt", U(), before, Tuition, z, null);
        Assert.Equal(70m, await Num($"{ledger}{day},{z}"));
    }

    [Fact]
    public async Task SundryCreditorsAndTangibleAssetsByCode()
    {
        // The code prefix 1121-2 puts the account in the sundry creditors list.
        var (s, code) = await Account("1121-2");
        var p = U();
        await Voucher("Payment", p, "05-06-2024", s, Transport, 75);
        // Two rows under major head 1102, one for the account's code and one for a code that
        // matches no account, and one row under 1103.
        var ids = await Q("insert into \"DepreciationOfAsset\" (\"AssetsMajorHead\", \"AssetsSubHead\") values ('1102', $1), ('1102', $2), ('1103', $1) returning \"Id\"", code, "none" + s);

        var creditors = (await Read("api/Report/PostSundryCreditors/")).AsArray();
        // Every row the report returns has an account under 1121-2.
        Assert.All(creditors, c => Assert.StartsWith("1121-2", (string)c["CreditToAccountId"]));
        Assert.Equal($"{code}:75.00", creditors.Where(c => (int)c["PaymentNumber"] == p).Select(c => $"{c["CreditToAccountId"]}:{c["CreditAmount"]}").Single());

        // Only rows under 1102 come back, and the subhead is shown as the account's name. For the
        // code with no account, the field is empty.
        var assets = (await Read("api/Report/PostDepreciationTangible/", new { })).AsArray().Where(a => ids.Contains((int)a["Id"]));
        Assert.Equal(new[] { $"{ids[0]}:Acct {s}", $"{ids[1]}:" }, assets.Select(a => $"{a["Id"]}:{a["AssetsSubHead"]}").Order());
    }

    [Fact]
    public async Task BankReconciliationTakesBothEndsAndLateCheques()
    {
        var (k, _) = await Account();
        var (r, p) = (new[] { U(), U(), U(), U() }, new[] { U(), U(), U(), U() });
        // The dates are in the range, on its end, after it, and inside it.
        var dates = new[] { "01-06-2024", "30-06-2024", "01-07-2024", "15-06-2024" };
        for (var i = 0; i < 4; i++)
        {
            // Receipts debit the bank account k, and payments credit it.
            await Voucher("Receipt", r[i], dates[i], Tuition, k, 10);
            await Voucher("Payment", p[i], dates[i], k, Transport, 10);
        }
        // Realised after the range end: the first; on it: the second; not yet: the fourth.
        foreach (var (table, type, n) in new[] { ("ReceiptCredit", "Receipt", r), ("PaymentDebit", "Payment", p) })
        {
            // The first voucher of each kind is realised after the range end and the second on it;
            // the others keep no realisation date.
            await Q($"update \"{table}Detail\" set \"RealisationDate\" = case \"{type}Number\" when $1 then '01-07-2024' else '30-06-2024' end where \"{type}Number\" in ($1, $2)", n[0], n[1]);
        }
        // Posts the bank id with type-specific keys such as BankReconcilReceiptFDate, and returns
        // the voucher numbers sorted.
        async Task<int[]> Report(string name, string type) =>
            (await Read($"api/ReportOne/{name}/", new Dictionary<string, string> { ["BankId"] = $"{k}", [$"BankReconcil{type}FDate"] = "01-06-2024", [$"BankReconcil{type}TDate"] = "30-06-2024" }))
            .AsArray().Select(d => (int)d[type + "Number"]).Order().ToArray();

        // Both range ends count; the voucher dated 01-07 is left out.
        Assert.Equal(new[] { r[0], r[1], r[3] }, await Report("PostBankReconcilReceipts", "Receipt"));
        // Cheques realised after the end or not yet realised are uncredited. The one realised on
        // the end date is not.
        Assert.Equal(new[] { r[0], r[3] }, await Report("PostReconcilUnCreditedCheques", "Receipt"));
        // Payments follow the same rule: the 01-06, 30-06 and 15-06 vouchers are listed, and the
        // 01-07 voucher is not.
        Assert.Equal(new[] { p[0], p[1], p[3] }, await Report("PostBankReconcilPayments", "Payment"));
        // Unpaid cheques are the first and the fourth payments; the one realised on the end date
        // is left out.
        Assert.Equal(new[] { p[0], p[3] }, await Report("PostReconcilUnPayedCheques", "Payment"));
    }
}
