namespace Backend.Tests;

/// <summary>
/// The chart of accounts the voucher and report tests post against: each account is a minor group
/// and a sub head under the same ID and code, in the newest financial year 2024-2025.
/// </summary>
public static class Accounts
{
    public const int Cash = 900001, Bank = 900002, Reserved = 900003, Tuition = 900004, Books = 900005, Transport = 900006, ProfitLoss = 900007;

    public static readonly Dictionary<int, (string Code, string Name)> All = new()
    {
        [Cash] = ("1001-A-001", "Cash"),
        [Bank] = ("1001-1-002", "Bank"),
        [Reserved] = ("1132-2-1", "Fees receivable"),
        [Tuition] = ("2201-1-1", "Tuition Fee"),
        [Books] = ("2201-1-5", "Textbooks"),
        [Transport] = ("2201-1-3", "Transportation"),
        [ProfitLoss] = ("1101-2-1", "Profit and loss"),
    };

    private static readonly Lazy<Task> seeded = new(Seed);

    public static Task Ready => seeded.Value;

    private static async Task Seed()
    {
        foreach (var (id, (code, name)) in All)
        {
            var parent = code.Substring(0, code.LastIndexOf('-'));
            await Backend.Sql("insert into \"MinorGroupMaster\" (\"ID\", \"MinorGroupCode\", \"MinorGroup\", \"ParentId\", \"FinancialYear\", \"OpeningBalance\", \"CurrentBalance\") values ($1, $2, $3, $4, '2024-2025', 1000, 0) on conflict do nothing returning 1", id, code, name, parent);
            await Backend.Sql("insert into \"SubHeadMaster\" (\"ID\", \"SubHeadCode\", \"SubHead\", \"OpeningBalance\") values ($1, $2, $3, 1000) on conflict do nothing returning 1", id, code, name);
        }
    }

    public static string Code(int id) => All[id].Code;
}
