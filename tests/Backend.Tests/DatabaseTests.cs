/*
 * Drives back-end endpoints that reach PostgreSQL and checks the results both in the JSON replies
 * and by reading tables directly. Each test scopes its rows with a Unique value, used as a chapter
 * or a grade, so rows left from earlier runs do not change the counts.
 */
namespace Backend.Tests;

/// <summary>Entity Framework through the SQL Server stand-in: the question bank, MARS, errors.</summary>
public class DatabaseTests
{
    [Fact]
    public async Task QuestionBankPostsListsEditsAndDeletes()
    {
        var chapter = Backend.Unique();
        // Two questions in a fresh chapter, with answers 4 and 6 from 4 + 2 * i and option texts
        // tagged by index, so each option can be traced in the replies.
        var questions = new[] { "What is 2+2?", "What is 3+3?" }.Select((q, i) => new
        {
            Class = 1, Subject = 2, Chapter = chapter, Question = q, Answer = (4 + 2 * i).ToString(), IsEnabled = true,
            OptionOne = "a" + i, OptionTwo = "b" + i, OptionThree = "c" + i, OptionFour = "d" + i
        }).ToArray();
        Assert.Equal(200, (await Backend.Post("api/QuestionMasters/PostQuestionMaster/", questions)).Status);

        var all = Backend.Json((await Backend.Get("api/QuestionMasters/GetQuestionMasters")).Body).AsArray();
        Assert.Contains(all, q => (string)q["Question"] == "What is 3+3?");

        var (status, body) = await Backend.Get($"api/QuestionMasters/GetQuestions/{chapter}");
        Assert.Equal(200, status);
        var listed = Backend.Json(body).AsArray();
        Assert.Equal(2, listed.Count);
        // The first listed question's options must come back in the order one, four, two, three.
        Assert.Equal(new[] { "a0", "d0", "b0", "c0" }, listed[0]["Options"].AsArray().Select(o => (string)o["Option"]));

        var stored = Backend.Json((await Backend.Get($"api/QuestionMasters/GetQuestionMaster/{chapter}")).Body).AsArray();
        var id = (int)stored[0]["Id"];
        var edited = new { Id = id, Class = 1, Subject = 2, Chapter = chapter, Question = "What is 2*2?", Answer = "4", IsEnabled = false };
        Assert.Equal(204, (await Backend.Put("api/QuestionMasters/PutQuestionMaster", edited)).Status);
        // The update sent IsEnabled false, yet the stored row must still read true; PostgreSQL
        // renders the boolean as the text true when it is concatenated.
        Assert.Equal("What is 2*2?|true", (await Backend.Sql("select \"Question\" || '|' || \"IsEnabled\" from \"QuestionMaster\" where \"Id\" = $1", id)).Single());

        // Delete goes through GET; afterwards one question remains in the chapter, and deleting
        // the same id again must give 404.
        Assert.Equal(200, (await Backend.Get($"api/QuestionMasters/DeleteQuestionMaster/{id}")).Status);
        Assert.Single(Backend.Json((await Backend.Get($"api/QuestionMasters/GetQuestionMaster/{chapter}")).Body).AsArray());
        Assert.Equal(404, (await Backend.Get($"api/QuestionMasters/DeleteQuestionMaster/{id}")).Status);
    }

    [Fact]
    public async Task AttendanceReportListsTheGradesStudentsRowsInRangeOnce()
    {
        var grade = "G" + Backend.Unique();
        foreach (var date in new[] { "2024-06-03", "2024-06-10", "2024-07-20" })
        {
            // Two of the three dates fall in June and one in July, so the June range sent below
            // must return exactly two rows.
            await Backend.Sql("insert into \"tbl_Attendance\" (\"Sid\", \"Standard\", \"IsPresent\", \"date\") values ('SIDA', $1, 'Present', $2::timestamp)", grade, date);
        }

        var (status, body) = await Backend.Post("api/ReportOne/Postattendance/", new { FDate = "01-06-2024", TDate = "30-06-2024", grade });

        Assert.Equal(200, status);
        var rows = Backend.Json(body).AsArray();
        Assert.Equal(2, rows.Count);
        Assert.All(rows, r => Assert.StartsWith("2024-06-", (string)r["date"]));
    }

    [Fact]
    public async Task AStatementPostgreSqlRejectsAnswers500WithTheSqlException()
    {
        // The question text holds a NUL character, which PostgreSQL refuses in text values, so the
        // insert fails in the database.
        var bad = new[] { new { Chapter = Backend.Unique(), Question = "nul\u0000byte", Answer = "x", IsEnabled = true } };

        var (status, body) = await Backend.Post("api/QuestionMasters/PostQuestionMaster/", bad);

        Assert.Equal(500, status);
        Assert.Contains("SqlException", body);
    }
}
