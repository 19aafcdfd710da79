using System.Diagnostics;
using System.Text.Json;
using Xunit;

// The running web service (./run.sh test starts it): creates CreateDB's objects over HTTP as its users do,
// then loads the sample rows (tests/data.sql) through the SQL Server stand-in.
public class Service
{
    static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    public readonly List<(int Status, string Body)> Created = new List<(int, string)>();

    public Service()
    {
        foreach (var setup in new[] { "3", "3", "1", "2" }) Created.Add(Get("CreateDB.ashx?SETUP=" + setup));
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
        var load = Process.Start("dotnet", new[] { Path.Combine(root, "stubs/SqlServer/bin/SqlServer.dll"), Path.Combine(root, "tests/data.sql") });
        load.WaitForExit();
        Assert.Equal(0, load.ExitCode);
    }

    public static (int Status, string Body) Get(string url)
    {
        var r = Http.GetAsync(url).Result;
        return ((int)r.StatusCode, r.Content.ReadAsStringAsync().Result);
    }

    /// <summary>What PostgreSQL, behind the SQL Server stand-in, holds: the first column of the first row of a query.</summary>
    public static string Stored(string query)
    {
        var psql = Process.Start(new ProcessStartInfo("psql", new[] { "-h", "127.0.0.1", "-p", "15432", "-U", "postgres", "-d", "tsql", "-tAc", query }) { RedirectStandardOutput = true });
        string output = psql.StandardOutput.ReadToEnd().Trim();
        psql.WaitForExit();
        return output;
    }

    /// <summary>The rows of a handler's JSON answer { "Name": [ {..}, .. ] }, as column/value maps.</summary>
    public static List<Dictionary<string, string>> Rows(string body)
    {
        var rows = new List<Dictionary<string, string>>();
        foreach (var table in JsonDocument.Parse(body).RootElement.EnumerateObject())
            foreach (var row in table.Value.EnumerateArray())
                rows.Add(row.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString()));
        return rows;
    }
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<Service> { }
