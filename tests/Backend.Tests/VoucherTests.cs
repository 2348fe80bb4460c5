/*
 * Posts receipt, payment, journal and contra vouchers through the API and checks the detail tables
 * and the tbl_AllReceiptsAndPayments summary rows they leave. Line builds one voucher line as a
 * dictionary so its key names can follow each voucher kind, and Receipt and Payment assemble
 * balanced vouchers from such lines. Rows and Summary read stored rows back as colon-joined
 * strings ordered by Id, so expected lists follow insertion order. Each test awaits Accounts.Ready
 * before using account ids and takes fresh voucher numbers from Backend.Unique.
 */
namespace Backend.Tests;

/// <summary>Posting vouchers through the stored procedures and the summary rows.</summary>
public class VoucherTests
{
    public static object Line(string side, int number, int account, decimal amount, string date = "05-06-2024", string type = "Receipt", string numberName = "ReceiptNumber", string dateName = "ReceiptDate")
    {
        // A dictionary is used because the number and date key names change with the voucher kind.
        // Side Credit fills CreditToAccountId and CreditAmount, and any other side fills the Debit
        // keys. Dates are day-month-year (05-06-2024 reads back as 2024-06-05), and the account id
        // is sent as a string.
        var line = new Dictionary<string, object>
        {
            [numberName] = number, [dateName] = date, ["VoucherType"] = type, ["RemittanceDate"] = date, ["IndexId"] = 0,
            [side == "Credit" ? "CreditToAccountId" : "DebitByAccountId"] = account.ToString(),
            [side + "Amount"] = amount,
        };
        return line;
    }

    /// <summary>
    /// Credits of 300 and 200 balance the single cash debit of 500. ChequeNumber is CH plus the
    /// number, so the report read can be matched to this voucher.
    /// </summary>
    public static object Receipt(int number, string date = "05-06-2024", int branch = 1) => new
    {
        ReceiptDate = date, ChequeNumber = "CH" + number, Narration = "fees", name = "Payer", BranchId = branch,
        CreditList = new[] { Line("Credit", number, Accounts.Tuition, 300, date), Line("Credit", number, Accounts.Books, 200, date) },
        DebitList = new[] { Line("Debit", number, Accounts.Cash, 500, date) },
    };

    /// <summary>
    /// A bank credit of 250 is balanced by a transport debit of 250.
    /// </summary>
    public static object Payment(int number, string date = "05-06-2024", int branch = 1) => new
    {
        PaymentDate = date, ChequeNumber = "PC" + number, Narration = "supplies", name = "Vendor", BranchId = branch,
        PaymentCreditList = new[] { Line("Credit", number, Accounts.Bank, 250, date, "Payment", "PaymentNumber", "PaymentDate") },
        PaymentDebitList = new[] { Line("Debit", number, Accounts.Transport, 250, date, "Payment", "PaymentNumber", "PaymentDate") },
    };

    /// <summary>
    /// Table and column names are spliced into the text, while the voucher number goes as parameter
    /// $1.
    /// </summary>
    public static Task<List<object>> Rows(string table, string number, string account, string amount, int n) =>
        Backend.Sql($"select \"{account}\" || ':' || \"{amount}\" from \"{table}\" where \"{number}\" = $1 order by \"Id\"", n);

    /// <summary>
    /// Each summary row reads side:account id:account name:amount, filtered by both number and
    /// voucher type.
    /// </summary>
    public static Task<List<object>> Summary(int n, string type) =>
        Backend.Sql("select \"DebitORCredit\" || ':' || \"AccountId\" || ':' || \"AccountName\" || ':' || \"Amount\" from \"tbl_AllReceiptsAndPayments\" where \"TransactionNumber\" = $1 and \"VoucherType\" = $2 order by \"Id\"", n, type);

    private static Task<List<object>> Branches(int n, string type) =>
        Backend.Sql("select \"BranchId\" from \"tbl_AllReceiptsAndPayments\" where \"TransactionNumber\" = $1 and \"VoucherType\" = $2", n, type);

    [Fact]
    public async Task ReceiptStoresBothSidesAndASummaryRowPerLine()
    {
        // Accounts.Ready has to complete before any Accounts id is read.
        await Accounts.Ready;
        var n = Backend.Unique();

        var (status, body) = await Backend.Post("api/Receipt/PostReceipt", Receipt(n, branch: 2));

        // The receipt endpoint answers 1 when the voucher is stored.
        Assert.Equal((200, "1"), (status, body));
        // The account ids sent come back stored as codes such as 2201-1-1.
        Assert.Equal(new object[] { "2201-1-1:300.00", "2201-1-5:200.00" }, await Rows("ReceiptCreditDetail", "ReceiptNumber", "CreditToAccountId", "CreditAmount", n));
        Assert.Equal(new object[] { "1001-A-001:500.00" }, await Rows("ReceiptDebitDetail", "ReceiptNumber", "DebitByAccountId", "DebitAmount", n));
        // One summary row per line, debit before credits, with account names filled in. The debit
        // of 500 equals 300 + 200.
        Assert.Equal(new object[] { "Debit:1001-A-001:Cash:500.00", "Credit:2201-1-1:Tuition Fee:300.00", "Credit:2201-1-5:Textbooks:200.00" }, await Summary(n, "Receipt"));
        // BranchId 2 from the voucher is copied onto all three summary rows.
        Assert.Equal(new object[] { 2, 2, 2 }, await Branches(n, "Receipt"));
        // The report read returns the first credit line's account name together with the cheque
        // number.
        var read = Backend.Json((await Backend.Get($"api/Report/GetRecData/{n}")).Body);
        Assert.Equal("Tuition Fee", (string)read["CreditToAccountName"]);
        Assert.Equal("CH" + n, (string)read["ChequeNumber"]);
    }

    [Fact]
    public async Task PaymentIsPostedOnlyInTheNewestFinancialYear()
    {
        await Accounts.Ready;
        var n = Backend.Unique();

        // A February 2025 date is accepted here, and the detail rows record financial year
        // 2024-2025.
        Assert.Equal("1", (await Backend.Post("api/Payment/PostPaymentData", Payment(n, "05-02-2025", 3))).Body);
        Assert.Equal(new object[] { "1001-1-002:250.00" }, await Rows("PaymentCreditDetail", "PaymentNumber", "CreditToAccountId", "CreditAmount", n));
        Assert.Equal(new object[] { "2201-1-3:250.00" }, await Rows("PaymentDebitDetail", "PaymentNumber", "DebitByAccountId", "DebitAmount", n));
        Assert.Equal(new object[] { "2024-2025" }, await Backend.Sql("select \"FinancialYear\" from \"PaymentDebitDetail\" where \"PaymentNumber\" = $1", n));
        Assert.Equal(new object[] { 3, 3 }, await Branches(n, "Payment"));

        var old = Backend.Unique();
        // 31-03-2024 falls in 2023-2024, so the post answers 0 and writes neither summary nor
        // detail rows.
        Assert.Equal("0", (await Backend.Post("api/Payment/PostPaymentData", Payment(old, "31-03-2024"))).Body);
        Assert.Empty(await Summary(old, "Payment"));
        Assert.Empty(await Rows("PaymentCreditDetail", "PaymentNumber", "CreditToAccountId", "CreditAmount", old));
    }

    [Fact]
    public async Task OlderPostingWritesSummaryRowsThenTheProcedures()
    {
        await Accounts.Ready;
        var r = Backend.Unique();
        var p = Backend.Unique();

        // These older endpoints also answer 1 on success.
        Assert.Equal("1", (await Backend.Post("api/GetMethods/PostReceipt", Receipt(r))).Body);
        Assert.Equal("1", (await Backend.Post("api/GetMethods/PostPaymentData", Payment(p))).Body);
        // January to March belong to the financial year that began the April before.
        Assert.Equal("1", (await Backend.Post("api/GetMethods/PostReceipt", Receipt(Backend.Unique(), "05-02-2025"))).Body);
        Assert.Equal("1", (await Backend.Post("api/GetMethods/PostPaymentData", Payment(Backend.Unique(), "05-02-2025"))).Body);
        // 05-02-2024 belongs to 2023-2024 and is refused with 0.
        Assert.Equal("0", (await Backend.Post("api/GetMethods/PostPaymentData", Payment(Backend.Unique(), "05-02-2024"))).Body);

        // Here the summary lists credits before the debit, unlike the newer receipt endpoint.
        Assert.Equal(new object[] { "Credit:2201-1-1:Tuition Fee:300.00", "Credit:2201-1-5:Textbooks:200.00", "Debit:1001-A-001:Cash:500.00" }, await Summary(r, "Receipt"));
        Assert.Equal(2, (await Rows("ReceiptCreditDetail", "ReceiptNumber", "CreditToAccountId", "CreditAmount", r)).Count);
        Assert.Equal(new object[] { "Credit:1001-1-002:Bank:250.00", "Debit:2201-1-3:Transportation:250.00" }, await Summary(p, "Payment"));
        Assert.Equal(new object[] { "2201-1-3:250.00" }, await Rows("PaymentDebitDetail", "PaymentNumber", "DebitByAccountId", "DebitAmount", p));

        // A line that cannot be read after others were: nothing of the voucher stays.
        var (broken, paid) = (Backend.Unique(), Backend.Unique());
        // 31-02-2024 is not a real date, so the debit line fails after the credit line was read.
        var receipt = new { ReceiptDate = "05-06-2024", CreditList = new[] { Line("Credit", broken, Accounts.Tuition, 10) }, DebitList = new[] { Line("Debit", broken, Accounts.Cash, 10, "31-02-2024") } };
        var payment = new { PaymentDate = "05-06-2024", PaymentCreditList = new[] { Line("Credit", paid, Accounts.Bank, 10, type: "Payment", numberName: "PaymentNumber", dateName: "PaymentDate") },
            PaymentDebitList = new[] { Line("Debit", paid, Accounts.Transport, 10, "31-02-2024", "Payment", "PaymentNumber", "PaymentDate") } };
        // Both posts fail with 500 and leave no summary rows for either number.
        Assert.Equal(500, (await Backend.Post("api/GetMethods/PostReceipt", receipt)).Status);
        Assert.Equal(500, (await Backend.Post("api/GetMethods/PostPaymentData", payment)).Status);
        Assert.Empty((await Summary(broken, "Receipt")).Concat(await Summary(paid, "Payment")));
    }

    [Fact]
    public async Task JournalEntryStoresBothSidesUnlessALineIsInGroup1132_2()
    {
        await Accounts.Ready;
        var n = Backend.Unique();
        // Builds a journal with a 75 credit to tuition and a 75 debit to the given account.
        object Journal(int number, int debitAccount) => new
        {
            Narration = "adjustment",
            JournalEntryCreditList = new[] { Line("Credit", number, Accounts.Tuition, 75, type: "Journal", numberName: "JournalEntryNumber", dateName: "JournalEntryDate") },
            JournalEntryDebitList = new[] { Line("Debit", number, debitAccount, 75, type: "Journal", numberName: "JournalEntryNumber", dateName: "JournalEntryDate") },
        };

        Assert.Equal(200, (await Backend.Post("api/JournalEntry/PostJournalEntryData/", Journal(n, Accounts.Cash))).Status);
        Assert.Equal(new object[] { "2201-1-1:75.00" }, await Rows("JournalEntryCreditDetail", "JournalEntryNumber", "CreditToAccountId", "CreditAmount", n));
        Assert.Equal(new object[] { "1001-A-001:75.00" }, await Rows("JournalEntryDebitDetail", "JournalEntryNumber", "DebitByAccountId", "DebitAmount", n));

        var refused = Backend.Unique();
        // With Accounts.Reserved as the debit, the post still answers 200 but with the JSON string
        // null, and no credit row is stored.
        Assert.Equal((200, "\"null\""), await Backend.Post("api/JournalEntry/PostJournalEntryData/", Journal(refused, Accounts.Reserved)));
        Assert.Empty(await Rows("JournalEntryCreditDetail", "JournalEntryNumber", "CreditToAccountId", "CreditAmount", refused));
    }

    [Fact]
    public async Task ContraEntryKeepsTheGroupIdAndThePayerDetails()
    {
        await Accounts.Ready;
        var n = Backend.Unique();
        var bare = Backend.Unique();
        // When payer is false, name, mobnum and payingfor are sent as null.
        object Contra(int number, bool payer) => new
        {
            name = payer ? "Depositor" : null, mobnum = payer ? "9876543210" : null, payingfor = payer ? "cash deposit" : null,
            ContraEntryCreditList = new[] { Line("Credit", number, Accounts.Cash, 40, type: "Contra", numberName: "ContraEntryNumber", dateName: "ContraEntryDate") },
            ContraEntryDebitList = new[] { Line("Debit", number, Accounts.Bank, 40, type: "Contra", numberName: "ContraEntryNumber", dateName: "ContraEntryDate") },
        };

        Assert.Equal(200, (await Backend.Post("api/JournalEntry/PostContraEntryData/", Contra(n, true))).Status);
        Assert.Equal(200, (await Backend.Post("api/JournalEntry/PostContraEntryData/", Contra(bare, false))).Status);

        // Contra rows keep the account id exactly as sent, while receipts store a code, and the
        // date reads back as 2024-06-05.
        Assert.Equal(new object[] { $"{Accounts.Cash}:Depositor:2024-06-05" }, await Backend.Sql("select \"CreditToAccountId\" || ':' || \"name\" || ':' || \"ContraEntryDate\"::date from \"ContraEntryCreditDetail\" where \"ContraEntryNumber\" = $1", n));
        // payingfor is stored on the debit row as well.
        Assert.Equal(new object[] { $"{Accounts.Bank}:cash deposit" }, await Backend.Sql("select \"DebitByAccountId\" || ':' || \"payingfor\" from \"ContraEntryDebitDetail\" where \"ContraEntryNumber\" = $1", n));
        // The bare voucher's name is null, so coalesce turns it into an empty string and leaves
        // only the account id and the colon.
        Assert.Equal(new object[] { $"{Accounts.Bank}:" }, await Backend.Sql("select \"DebitByAccountId\" || ':' || coalesce(\"name\", '') from \"ContraEntryDebitDetail\" where \"ContraEntryNumber\" = $1", bare));
    }
}
