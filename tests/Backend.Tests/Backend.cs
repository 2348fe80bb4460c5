/*
 * Gives the tests one shared HTTP client for the back end on local port 8080 and helpers that
 * return each reply as a status code and body text. It also gives direct PostgreSQL access for
 * seeding rows and reading them back. Each Sql call opens and disposes its own connection, so
 * calls share no session state. The assembly attribute makes tests run one at a time.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Npgsql;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests;

/// <summary>
/// The running back end (scripts/start) over HTTP, and its PostgreSQL database for seeding and
/// reading back what a job stored.
/// </summary>
public static class Backend
{
    /// <summary>
    /// Every helper uses this client, so relative paths such as api/... resolve against the base
    /// address and the three-minute timeout applies to each request.
    /// </summary>
    public static readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:8080/"), Timeout = TimeSpan.FromMinutes(3) };

    public static string Root { get; } = FindRoot();

    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        // Walks up from the test binaries' folder until one holds scripts/start; if none does,
        // GetDirectoryName gives null at the filesystem root and Path.Combine then throws.
        while (!File.Exists(Path.Combine(dir, "scripts", "start")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    public static async Task<(int Status, string Body)> Send(HttpMethod method, string path, object json = null)
    {
        var request = new HttpRequestMessage(method, path);
        if (json != null)
        {
            request.Content = new StringContent(JsonSerializer.Serialize(json), Encoding.UTF8, "application/json");
        }
        var response = await Http.SendAsync(request);
        return ((int)response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    public static Task<(int Status, string Body)> Get(string path) => Send(HttpMethod.Get, path);

    /// <summary>
    /// When no body is given, an empty anonymous object is serialized, so the request still carries
    /// the JSON text {} with a JSON content type.
    /// </summary>
    public static Task<(int Status, string Body)> Post(string path, object json = null) => Send(HttpMethod.Post, path, json ?? new { });

    public static Task<(int Status, string Body)> Put(string path, object json) => Send(HttpMethod.Put, path, json);

    public static async Task<(int Status, string Body)> Upload(string path, string fileName, byte[] bytes, params (string Name, string Value)[] fields)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in fields)
        {
            form.Add(new StringContent(value), name);
        }
        var file = new ByteArrayContent(bytes);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        form.Add(file, "file", fileName);
        var response = await Http.PostAsync(path, form);
        return ((int)response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    public static JsonNode Json(string body) => JsonNode.Parse(body);

    /// <summary>Runs one statement with positional parameters ($1, $2, ...) and returns the first column of every row.</summary>
    public static async Task<List<object>> Sql(string sql, params object[] values)
    {
        await using var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Database=backend");
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var value in values)
        {
            // Values bind in order to $1, $2 and so on, and a null goes out as DBNull so the
            // database sees SQL NULL.
            command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
        }
        var rows = new List<object>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            rows.Add(reader.IsDBNull(0) ? null : reader.GetValue(0));
        }
        return rows;
    }

    /// <summary>A number no other test run has used, for voucher numbers and unique names.</summary>
    public static int Unique() => Interlocked.Increment(ref next);

    /// <summary>
    /// The start is the current tick count modulo 100000, times ten. For example, ticks ending in
    /// 12345 give 123450, and the first Unique call then returns 123451.
    /// </summary>
    private static int next = (int)(DateTime.UtcNow.Ticks % 100000) * 10;
}
