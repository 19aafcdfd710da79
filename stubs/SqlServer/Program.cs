// SQL Server stand-in for the web service's tests and tries: not a database. It speaks TDS 7.4 (no TLS)
// to System.Data.SqlClient on 127.0.0.1:1433, answers SQL Browser requests on UDP 1434 for any instance,
// rewrites the few T-SQL forms that this project's SQL uses and hands every statement to PostgreSQL,
// which computes every answer. Each SQL Server database is a PostgreSQL schema of one PostgreSQL database;
// table-valued functions and procedures are kept in public.tsql_objects and expanded where they are called.
// Usage: SqlServer [--reset] [--db NAME] [script.sql ...] [--serve]
//   --reset  starts from empty databases; a script runs T-SQL split on GO lines; --serve listens.
// PostgreSQL is reached through SQLSTUB_PG (default Host=127.0.0.1;Port=15432;Username=postgres;Database=tsql).
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

static class Program
{
    public static readonly string PgConn = Environment.GetEnvironmentVariable("SQLSTUB_PG") ?? "Host=127.0.0.1;Port=15432;Username=postgres;Database=tsql";

    static void Main(string[] args)
    {
        string db = "BORSA";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--reset") Reset();
            else if (args[i] == "--db") db = args[++i];
            else if (args[i] == "--serve") Tds.Serve();
            else
            {
                using var s = new Session(db);
                foreach (var chunk in Regex.Split(File.ReadAllText(args[i]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    if (chunk.Trim() != "") s.Run(chunk, null);
            }
        }
    }

    static void Reset()
    {
        var b = new NpgsqlConnectionStringBuilder(PgConn);
        string name = b.Database;
        b.Database = "postgres";
        using (var c = new NpgsqlConnection(b.ConnectionString))
        {
            c.Open();
            new NpgsqlCommand($"DROP DATABASE IF EXISTS {name} WITH (FORCE)", c).ExecuteNonQuery();
            new NpgsqlCommand($"CREATE DATABASE {name}", c).ExecuteNonQuery();
            new NpgsqlCommand($"ALTER DATABASE {name} SET DateStyle = 'ISO, DMY'", c).ExecuteNonQuery();
        }
        using var pg = new NpgsqlConnection(PgConn);
        pg.Open();
        new NpgsqlCommand(@"
CREATE TABLE public.tsql_objects (schema text, name text, kind text, params text, body text, PRIMARY KEY (schema, name));
CREATE TABLE public.tsql_names (schema text, name text, spelling text, PRIMARY KEY (schema, name));
CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
CREATE FUNCTION public.getdate() RETURNS timestamp AS 'SELECT LOCALTIMESTAMP(3)' LANGUAGE sql;
CREATE FUNCTION public.month(timestamp) RETURNS int AS 'SELECT extract(month FROM $1)::int' LANGUAGE sql;
CREATE FUNCTION public.year(timestamp) RETURNS int AS 'SELECT extract(year FROM $1)::int' LANGUAGE sql;
CREATE FUNCTION public.round(float8, int) RETURNS float8 AS 'SELECT round($1::numeric, $2)::float8' LANGUAGE sql IMMUTABLE;
CREATE FUNCTION public.tsql_datetime(text, int) RETURNS timestamp AS $$
  SELECT CASE $2 WHEN 102 THEN to_timestamp($1, 'YYYY.MM.DD HH24:MI:SS')::timestamp
                 WHEN 103 THEN to_timestamp($1, 'DD.MM.YYYY HH24:MI:SS')::timestamp ELSE $1::timestamp END $$ LANGUAGE sql;
CREATE FUNCTION public.tsql_varchar(timestamp, int) RETURNS text AS $$
  SELECT to_char($1, CASE $2 WHEN 102 THEN 'YYYY.MM.DD' ELSE 'DD/MM/YYYY' END) $$ LANGUAGE sql;", pg).ExecuteNonQuery();
    }
}

/// <summary>A SQL Server error that the stand-in raises itself, worded as SQL Server words it.</summary>
class SqlError : Exception
{
    public readonly int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

class Result
{
    public string[] Names;
    public Type[] Types;
    public List<object[]> Rows = new List<object[]>();
    public int Count;
}

/// <summary>One client's connection: its current database and its PostgreSQL connection.</summary>
class Session : IDisposable
{
    static readonly Regex Tok = new Regex(@"[Nn]?'(?:[^']|'')*'|--[^\n]*|/\*.*?\*/|\[[^\]]*\]|@@?\w+|[A-Za-z_]\w*|\d+(?:\.\d+)?|\s+|.", RegexOptions.Singleline);
    static readonly Regex Param = new Regex(@"@(\w+)\s+(\w+(?:\s*\(\s*\w+\s*(?:,\s*\d+\s*)?\))?)");
    static readonly Dictionary<string, string> Types = new Dictionary<string, string>
    {
        ["nvarchar"] = "varchar", ["datetime"] = "timestamp", ["bit"] = "boolean",
    };
    const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;

    readonly NpgsqlConnection pg = new NpgsqlConnection(Program.PgConn);
    string schema;
    bool transaction;

    public Session(string db)
    {
        pg.Open();
        Use(db);
    }

    public void Dispose() => pg.Dispose();

    void Use(string db)
    {
        // Any name made of word characters is accepted and made into a schema if it is missing.
        // SQL Server instead fails with error 911 for a database that does not exist.
        if (!Regex.IsMatch(db, @"^\w+$")) throw new SqlError(911, $"Database '{db}' does not exist.");
        schema = db.ToLowerInvariant();
        Exec($"CREATE SCHEMA IF NOT EXISTS {schema}; SET search_path = {schema}, public");
    }

    NpgsqlCommand Command(string sql, params object[] args)
    {
        var cmd = new NpgsqlCommand(sql, pg);
        foreach (var a in args) cmd.Parameters.Add(new NpgsqlParameter { Value = a });
        return cmd;
    }

    int Exec(string sql, params object[] args)
    {
        using var cmd = Command(sql, args);
        return cmd.ExecuteNonQuery();
    }

    /// <summary>Begins (request 5), commits (7) or rolls back (8) the connection's transaction.</summary>
    public void Transaction(int request)
    {
        Exec(request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK");
        transaction = request == 5;
    }

    static List<string> Tokens(string sql)
    {
        var t = new List<string>();
        foreach (Match m in Tok.Matches(sql))
        {
            string s = m.Value;
            if (s.StartsWith("[")) s = s.Substring(1, s.Length - 2);
            else if (s.StartsWith("N'") || s.StartsWith("n'")) s = s.Substring(1);
            t.Add(s);
        }
        return t;
    }

    public static string Quote(string v) => v == null ? "NULL" : "'" + v.Replace("'", "''") + "'";

    /// <summary>Puts a value in place of each @name that value() knows.</summary>
    static string Bind(string sql, Func<string, string> value)
    {
        var sb = new StringBuilder();
        foreach (var t in Tokens(sql))
            sb.Append(t.StartsWith("@") && !t.StartsWith("@@") ? value(t.Substring(1).ToLowerInvariant()) ?? t : t);
        return sb.ToString();
    }

    /// <summary>Binds declared parameters ("@a int, @b nvarchar(50)") to value expressions, converted to their types.</summary>
    static string BindTyped(string body, string decls, Dictionary<string, string> values)
    {
        var types = new Dictionary<string, string>();
        foreach (Match m in Param.Matches(string.Join("", Tokens(decls)))) types[m.Groups[1].Value.ToLowerInvariant()] = m.Groups[2].Value;
        return Bind(body, n => types.TryGetValue(n, out var type) ? $"CAST(({(values.TryGetValue(n, out var v) ? v : "NULL")}) AS {type})" : null);
    }

    /// <summary>Runs one batch; args are sp_executesql's parameters (name without @, lower case).</summary>
    public List<Result> Run(string sql, Dictionary<string, string> args)
    {
        if (args != null) sql = Bind(sql, n => args.TryGetValue(n, out var v) ? Quote(v) : null);
        sql = Regex.Replace(sql, @"^(\s|--[^\n]*)*", "");
        if (sql == "") return new List<Result>();
        var m = Regex.Match(sql, @"^(USE|CREATE\s+DATABASE)\s+\[?(\w+)\]?\s*;?(.*)$", Opt);
        if (m.Success)
        {
            if (m.Groups[1].Value.ToUpperInvariant() == "USE") Use(m.Groups[2].Value);
            else Exec($"CREATE SCHEMA IF NOT EXISTS {m.Groups[2].Value.ToLowerInvariant()}");
            return m.Groups[3].Value.Trim() == "" ? new List<Result>() : Run(m.Groups[3].Value, null);
        }
        m = Regex.Match(sql, @"^CREATE\s+(FUNCTION|PROC|PROCEDURE)\s+(?:\[?\w+\]?\s*\.\s*)*\[?(\w+)\]?(.*)$", Opt);
        if (m.Success) return Define(m.Groups[1].Value.ToUpperInvariant()[0], m.Groups[2].Value, m.Groups[3].Value, sql);
        m = Regex.Match(sql, @"^EXEC(?:UTE)?\s+(?:\[?\w+\]?\s*\.\s*)*\[?(\w+)\]?(.*)$", Opt);
        if (m.Success)
        {
            var values = new Dictionary<string, string>();
            foreach (Match a in Regex.Matches(m.Groups[2].Value, @"@(\w+)\s*=\s*('(?:[^']|'')*'|[^,\s]+)"))
                values[a.Groups[1].Value.ToLowerInvariant()] = a.Groups[2].Value;
            return Call(m.Groups[1].Value, values);
        }
        return Query(sql);
    }

    /// <summary>Calls a procedure with value expressions for its parameters.</summary>
    public List<Result> Call(string name, Dictionary<string, string> values)
    {
        using var cmd = Command("SELECT params, body FROM public.tsql_objects WHERE schema = $1 AND name = $2 AND kind = 'P'", schema, name.ToLowerInvariant());
        string decls, body;
        using (var r = cmd.ExecuteReader())
        {
            if (!r.Read()) throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
            decls = r.GetString(0);
            body = r.GetString(1);
        }
        return Query(BindTyped(body, decls, values));
    }

    List<Result> Define(char kind, string name, string rest, string sql)
    {
        string decls, body;
        if (kind == 'F')
        {
            var m = Regex.Match(rest, @"^\s*\((.*?)\)\s*RETURNS\s+TABLE\s+AS\s+RETURN\s*\((.*)\)\s*;?\s*$", Opt);
            if (!m.Success) throw new SqlError(102, $"Incorrect syntax near '{name}'.");
            (decls, body) = (m.Groups[1].Value, m.Groups[2].Value);
        }
        else
        {
            var m = Regex.Match(rest, @"^(.*?)\bAS\b(.*)$", Opt);
            if (!m.Success) throw new SqlError(102, $"Incorrect syntax near '{name}'.");
            (decls, body) = (m.Groups[1].Value, m.Groups[2].Value);
        }
        using (var cmd = Command("SELECT 1 FROM public.tsql_objects WHERE schema = $1 AND name = $2 UNION SELECT 1 FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = $1 AND c.relname = $2", schema, name.ToLowerInvariant()))
        {
            if (cmd.ExecuteScalar() != null) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
        }
        Exec("INSERT INTO public.tsql_objects VALUES ($1, $2, $3, $4, $5)", schema, name.ToLowerInvariant(), kind.ToString(), decls, body);
        Spellings(sql);
        return new List<Result>();
    }

    /// <summary>Keeps how a definition spells its names, for columns that a statement does not name itself.</summary>
    void Spellings(string sql)
    {
        Exec("INSERT INTO public.tsql_names SELECT $1, lower(n), n FROM unnest($2::text[]) n ON CONFLICT DO NOTHING", schema, Spelling(sql).Values.ToArray());
    }

    /// <summary>How a statement spells each name: as its alias (after AS) where it has one, else as first written.</summary>
    static Dictionary<string, string> Spelling(string sql)
    {
        var spelling = new Dictionary<string, string>();
        var aliases = new Dictionary<string, string>();
        var t = Tokens(sql);
        string last = "";
        foreach (var s in t)
        {
            if (!Regex.IsMatch(s, @"^[A-Za-z_]\w*$")) { if (!string.IsNullOrWhiteSpace(s)) last = s; continue; }
            (last.ToLowerInvariant() == "as" ? aliases : spelling).TryAdd(s.ToLowerInvariant(), s);
            last = s;
        }
        foreach (var a in aliases) spelling[a.Key] = a.Value;
        return spelling;
    }

    /// <summary>Puts the body of each table-valued function called in sql in place of the call.</summary>
    string Expand(string sql)
    {
        var functions = new Dictionary<string, (string, string)>();
        using (var cmd = Command("SELECT name, params, body FROM public.tsql_objects WHERE schema = $1 AND kind = 'F'", schema))
        {
            using var r = cmd.ExecuteReader();
            while (r.Read()) functions[r.GetString(0)] = (r.GetString(1), r.GetString(2));
        }
        var t = Tokens(sql);
        for (int i = 0; i < t.Count; i++)
        {
            int open = Next(t, i);
            if (open < t.Count && t[open] == "(" && functions.TryGetValue(t[i].ToLowerInvariant(), out var f))
            {
                var args = Args(t, open, out int close);
                var decls = Param.Matches(string.Join("", Tokens(f.Item1)));
                var values = new Dictionary<string, string>();
                for (int k = 0; k < decls.Count && k < args.Count; k++)
                    values[decls[k].Groups[1].Value.ToLowerInvariant()] = string.Join("", t.GetRange(args[k].Item1, args[k].Item2 - args[k].Item1));
                string called = "(" + BindTyped(f.Item2, f.Item1, values) + ")";
                return Expand(string.Join("", t.Take(i)) + called + string.Join("", t.Skip(close + 1)));
            }
        }
        return sql;
    }

    static int Next(List<string> t, int i)
    {
        for (i++; i < t.Count && (string.IsNullOrWhiteSpace(t[i]) || t[i].StartsWith("--") || t[i].StartsWith("/*")); i++) { }
        return i;
    }

    /// <summary>The token ranges of the arguments between t[open] = "(" and its closing parenthesis.</summary>
    static List<(int, int)> Args(List<string> t, int open, out int close)
    {
        var args = new List<(int, int)>();
        int depth = 0, start = open + 1;
        for (close = open; close < t.Count; close++)
        {
            if (t[close] == "(") depth++;
            else if (t[close] == ")" && --depth == 0) break;
            else if (t[close] == "," && depth == 1) { args.Add((start, close)); start = close + 1; }
        }
        args.Add((start, close));
        return args;
    }

    /// <summary>Rewrites the T-SQL tokens t[from..to) as PostgreSQL.</summary>
    static string Translate(List<string> t, int from, int to, bool table, ref string limit)
    {
        var sb = new StringBuilder();
        string ignored = null;
        for (int i = from; i < to; i++)
        {
            string low = t[i].ToLowerInvariant();
            int n = Next(t, i);
            if (low == "dbo" && n < to && t[n] == ".") i = n;
            else if (low == "top")
            {
                int k = n;
                string count = t[k] == "(" ? t[k = Next(t, k)] : t[k];
                if (t[k = Next(t, k)] == ")") k = Next(t, k);
                // TOP n PERCENT is dropped and sets no limit, so every row comes back. SQL Server
                // returns only that share of the rows.
                if (k < to && t[k].ToLowerInvariant() == "percent") i = k;
                else { limit = count; i = k - 1; }
            }
            else if ((low == "convert" || low == "dateadd") && n < to && t[n] == "(")
            {
                var a = Args(t, n, out int close);
                string Arg(int k) => Translate(t, a[k].Item1, a[k].Item2, false, ref ignored);
                string type = Arg(0).Trim();
                if (low == "dateadd") sb.Append($"(({Arg(2)}) + ({Arg(1)}) * interval '1 {type}')");
                else if (Regex.IsMatch(string.Join("", t.GetRange(a[0].Item1, a[0].Item2 - a[0].Item1)), @"^\s*datetime\s*$", RegexOptions.IgnoreCase))
                    sb.Append($"tsql_datetime({Arg(1)}, {(a.Count > 2 ? Arg(2) : "0")})");
                else if (a.Count > 2) sb.Append($"tsql_varchar({Arg(1)}, {Arg(2)})");
                else sb.Append($"CAST({Arg(1)} AS {type})");
                i = close;
            }
            else if (low == "like") sb.Append("ILIKE");
            else if (Types.TryGetValue(low, out var pgType)) sb.Append(pgType);
            else if (table && (low == "clustered" || low == "nonclustered" || low == "asc")) { }
            else if (table && low == "with" && n < to && t[n] == "(") Args(t, n, out i);
            else if (table && low == "on" && n < to && t[n].ToLowerInvariant() == "primary") i = n;
            else sb.Append(t[i]);
        }
        return sb.ToString();
    }

    List<Result> Query(string tsql)
    {
        var t = Tokens(Expand(tsql));
        bool table = Regex.IsMatch(tsql, @"^\s*CREATE\s+TABLE", RegexOptions.IgnoreCase);
        string limit = null;
        string sql = Translate(t, 0, t.Count, table, ref limit);
        // The limit goes at the end of the whole translated batch, whichever SELECT held the TOP.
        // In SQL Server, TOP limits only its own SELECT, including one inside a subquery.
        if (limit != null) sql = sql.TrimEnd().TrimEnd(';') + "\nLIMIT " + limit;
        var spelling = Spelling(tsql);
        var results = new List<Result>();
        bool done = false;
    retry:
        // in a transaction a failed statement undoes only itself, as in SQL Server
        if (transaction) Exec("SAVEPOINT tsql");
        try
        {
            using var cmd = Command(sql);
            using (var r = cmd.ExecuteReader())
            {
                do
                {
                    if (r.FieldCount == 0) continue;
                    var res = new Result { Names = new string[r.FieldCount], Types = new Type[r.FieldCount] };
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        res.Names[i] = r.GetName(i);
                        res.Types[i] = r.GetFieldType(i);
                    }
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        r.GetValues(row);
                        res.Rows.Add(row);
                    }
                    res.Count = res.Rows.Count;
                    results.Add(res);
                } while (r.NextResult());
                if (results.Count == 0) results.Add(new Result { Count = Math.Max(r.RecordsAffected, 0) });
            }
            done = true;
        }
        catch (PostgresException e) when (e.SqlState == "42P07")
        {
            var m = Regex.Match(tsql, @"CREATE\s+\w+\s+(?:\[?\w+\]?\s*\.\s*)*\[?(\w+)\]?", RegexOptions.IgnoreCase);
            throw new SqlError(2714, $"There is already an object named '{m.Groups[1].Value}' in the database.");
        }
        catch (PostgresException e) when ((e.SqlState == "22P02" || e.SqlState == "22007") && e.MessageText.EndsWith(": \"\"") && e.Position > 0
            && sql.IndexOf("''", e.Position - 1, StringComparison.Ordinal) == e.Position - 1)
        {
            // SQL Server converts '' to 0 where a number is expected and to 1900-01-01 where a datetime is
            sql = sql.Remove(e.Position - 1, 2).Insert(e.Position - 1, e.SqlState == "22007" ? "'1900-01-01'" : "'0'");
            results.Clear();
            goto retry;
        }
        finally
        {
            if (transaction) Exec(done ? "RELEASE SAVEPOINT tsql" : "ROLLBACK TO SAVEPOINT tsql");
        }
        if (Regex.IsMatch(tsql, @"^\s*CREATE\s", RegexOptions.IgnoreCase)) Spellings(tsql);
        foreach (var res in results.Where(x => x.Names != null))
            for (int i = 0; i < res.Names.Length; i++)
            {
                if (spelling.TryGetValue(res.Names[i], out var s)) { res.Names[i] = s; continue; }
                using var cmd = Command("SELECT spelling FROM public.tsql_names WHERE schema = $1 AND name = $2", schema, res.Names[i]);
                res.Names[i] = cmd.ExecuteScalar() as string ?? res.Names[i];
            }
        return results;
    }
}

/// <summary>The TDS side: SQL Browser over UDP and one thread for each client connection.</summary>
static class Tds
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public static void Serve()
    {
        new Thread(Browser) { IsBackground = true }.Start();
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Client(client)) { IsBackground = true }.Start();
        }
    }

    static void Browser()
    {
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            var req = udp.Receive(ref from);
            // Any instance name in the request gets an answer pointing at port 1433, as if that
            // instance were installed. SQL Server Browser answers only for instances that exist.
            string instance = req.Length > 1 ? Encoding.ASCII.GetString(req, 1, req.Length - 1).TrimEnd('\0') : "MSSQLSERVER";
            var text = Encoding.ASCII.GetBytes($"ServerName;{Dns.GetHostName()};InstanceName;{instance};IsClustered;No;Version;12.0.2000.8;tcp;1433;;");
            var reply = new byte[3 + text.Length];
            reply[0] = 5;
            BitConverter.GetBytes((ushort)text.Length).CopyTo(reply, 1);
            text.CopyTo(reply, 3);
            udp.Send(reply, reply.Length, from);
        }
    }

    static bool Fill(Stream s, byte[] b)
    {
        for (int n = 0, k; n < b.Length; n += k)
            if ((k = s.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    static byte[] Receive(Stream s, out int type)
    {
        var msg = new MemoryStream();
        var head = new byte[8];
        type = 0;
        while (true)
        {
            if (!Fill(s, head)) return null;
            type = head[0];
            var body = new byte[(head[2] << 8 | head[3]) - 8];
            if (!Fill(s, body)) return null;
            msg.Write(body);
            if ((head[1] & 1) != 0) return msg.ToArray();
        }
    }

    static void Send(Stream s, byte[] data, int size)
    {
        int at = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(size - 8, data.Length - at);
            var head = new byte[] { 4, (byte)(at + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 };
            s.Write(head);
            s.Write(data, at, n);
            at += n;
        } while (at < data.Length);
    }

    static void Client(TcpClient client)
    {
        Session session = null;
        int size = 4096;
        try
        {
            using var _ = client;
            var stream = client.GetStream();
            while (true)
            {
                var msg = Receive(stream, out int type);
                if (msg == null) return;
                var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                if (type == 0x12) PreLogin(w);
                else if (type == 0x10)
                {
                    size = BitConverter.ToInt32(msg, 8);
                    // The login's user name and password are never read, so every login succeeds.
                    // SQL Server checks them and refuses a login that fails.
                    string db = Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, 68), 2 * BitConverter.ToUInt16(msg, 70));
                    session = new Session(db == "" ? "master" : db);
                    Login(w, db, size);
                }
                else if (type == 0x01)
                {
                    int headers = BitConverter.ToInt32(msg, 0);
                    string sql = Encoding.Unicode.GetString(msg, headers, msg.Length - headers);
                    Results(w, () => session.Run(sql, null), false);
                }
                else if (type == 0x03) Rpc(w, session, msg);
                else if (type == 0x0E) Transaction(w, session, msg);
                else Done(w, 0xFD, type == 0x06 ? 0x20 : 0, 0);
                Send(stream, ((MemoryStream)w.BaseStream).ToArray(), size);
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { session?.Dispose(); }
    }

    static void PreLogin(BinaryWriter w)
    {
        // options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then their data
        byte[][] data = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)data[i].Length });
            offset += data[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var d in data) w.Write(d);
    }

    static void BVar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        var t = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        body(t);
        var bytes = ((MemoryStream)t.BaseStream).ToArray();
        w.Write(token);
        w.Write((ushort)bytes.Length);
        w.Write(bytes);
    }

    static void Login(BinaryWriter w, string db, int size)
    {
        Token(w, 0xE3, t => { t.Write((byte)1); BVar(t, db); BVar(t, "master"); });
        Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
        Token(w, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(t, "Microsoft SQL Server"); t.Write(new byte[] { 12, 0, 0x07, 0xD0 }); });
        Token(w, 0xE3, t => { t.Write((byte)4); BVar(t, size.ToString()); BVar(t, "4096"); });
        Done(w, 0xFD, 0, 0);
    }

    /// <summary>A DONE token; SqlClient counts the rows of a statement only where its command is not a SELECT (0xC1).</summary>
    static void Done(BinaryWriter w, byte token, int status, long count, ushort command = 0xC1)
    {
        w.Write(token);
        w.Write((ushort)status);
        w.Write(command);
        w.Write(count);
    }

    /// <summary>A transaction manager request: begin, commit or rollback, answered with the ENVCHANGE that SqlClient waits for.</summary>
    static void Transaction(BinaryWriter w, Session session, byte[] msg)
    {
        int request = BitConverter.ToUInt16(msg, BitConverter.ToInt32(msg, 0));
        session.Transaction(request);
        byte[] id = { 8, 1, 0, 0, 0, 0, 0, 0, 0 }, none = { 0 };
        Token(w, 0xE3, t => { t.Write((byte)(request == 5 ? 8 : request == 7 ? 9 : 10)); t.Write(request == 5 ? id : none); t.Write(request == 5 ? none : id); });
        Done(w, 0xFD, 0, 0);
    }

    static void Rpc(BinaryWriter w, Session session, byte[] msg)
    {
        var r = new BinaryReader(new MemoryStream(msg), Encoding.Unicode);
        r.ReadBytes(r.ReadInt32() - 4);
        int n = r.ReadUInt16();
        string proc = n == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(r.ReadBytes(2 * n));
        r.ReadUInt16();
        var pars = new List<(string, string)>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));
            r.ReadByte();
            pars.Add((name.TrimStart('@').ToLowerInvariant(), Value(r)));
        }
        Results(w, () =>
        {
            if (proc.ToLowerInvariant() != "sp_executesql")
                return session.Call(proc, pars.ToDictionary(p => p.Item1, p => Session.Quote(p.Item2)));
            return session.Run(pars[0].Item2, pars.Skip(2).ToDictionary(p => p.Item1, p => p.Item2));
        }, true);
    }

    static string Value(BinaryReader r)
    {
        byte type = r.ReadByte();
        // Only varchar, char, nvarchar and nchar parameters are read. Any other type fails with
        // error 8016, while SQL Server accepts parameters of every type.
        if (type == 0xE7 || type == 0xA7 || type == 0xEF || type == 0xAF)
        {
            int max = r.ReadUInt16();
            r.ReadBytes(5);
            byte[] data;
            if (max == 0xFFFF)
            {
                if (r.ReadUInt64() == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                for (uint k; (k = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)k));
                data = ms.ToArray();
            }
            else
            {
                int len = r.ReadUInt16();
                if (len == 0xFFFF) return null;
                data = r.ReadBytes(len);
            }
            return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
        }
        throw new SqlError(8016, $"The incoming RPC has a parameter of type 0x{type:X2} that this stand-in does not read.");
    }

    static void Results(BinaryWriter w, Func<List<Result>> run, bool rpc)
    {
        try
        {
            foreach (var res in run())
            {
                if (res.Names != null) Rows(w, res);
                Done(w, rpc ? (byte)0xFF : (byte)0xFD, 0x11, res.Count, res.Names != null ? (ushort)0xC1 : (ushort)0xC5);
            }
            if (rpc)
            {
                w.Write((byte)0x79);
                w.Write(0);
            }
            Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0, 0);
        }
        catch (Exception e) when (e is SqlError || e is PostgresException)
        {
            var message = e is PostgresException p ? p.MessageText : e.Message;
            Token(w, 0xAA, t =>
            {
                // PostgreSQL errors go out as number 50000 with PostgreSQL's own message text. SQL
                // Server would report its own error number and wording for the same fault.
                t.Write(e is SqlError s ? s.Number : 50000);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)message.Length);
                t.Write(Encoding.Unicode.GetBytes(message));
                BVar(t, "SqlServerStandIn");
                BVar(t, "");
                t.Write(1);
            });
            Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0);
        }
    }

    static void Rows(BinaryWriter w, Result res)
    {
        w.Write((byte)0x81);
        w.Write((ushort)res.Names.Length);
        var kinds = new char[res.Names.Length];
        for (int i = 0; i < res.Names.Length; i++)
        {
            var t = res.Types[i];
            w.Write(0);
            w.Write((ushort)1);
            // Decimal columns are sent as 8-byte floats, so SqlClient reads them as double. A SQL
            // Server decimal column would come back as decimal.
            if (t == typeof(int) || t == typeof(short)) { kinds[i] = 'i'; w.Write(new byte[] { 0x26, 4 }); }
            else if (t == typeof(long)) { kinds[i] = 'l'; w.Write(new byte[] { 0x26, 8 }); }
            else if (t == typeof(double) || t == typeof(float) || t == typeof(decimal)) { kinds[i] = 'f'; w.Write(new byte[] { 0x6D, 8 }); }
            else if (t == typeof(bool)) { kinds[i] = 'b'; w.Write(new byte[] { 0x68, 1 }); }
            else if (t == typeof(DateTime)) { kinds[i] = 'd'; w.Write(new byte[] { 0x6F, 8 }); }
            else { kinds[i] = 's'; w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); }
            BVar(w, res.Names[i]);
        }
        foreach (var row in res.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object v = row[i] is DBNull ? null : row[i];
                switch (kinds[i])
                {
                    case 's':
                        if (v == null) { w.Write(ulong.MaxValue); break; }
                        var bytes = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                        w.Write((ulong)bytes.Length);
                        if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                        w.Write(0);
                        break;
                    case 'd':
                        if (v == null) { w.Write((byte)0); break; }
                        var d = (DateTime)v;
                        w.Write((byte)8);
                        w.Write((d.Date - new DateTime(1900, 1, 1)).Days);
                        w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    default:
                        if (v == null) { w.Write((byte)0); break; }
                        if (kinds[i] == 'i') { w.Write((byte)4); w.Write(Convert.ToInt32(v)); }
                        else if (kinds[i] == 'l') { w.Write((byte)8); w.Write(Convert.ToInt64(v)); }
                        else if (kinds[i] == 'f') { w.Write((byte)8); w.Write(Convert.ToDouble(v)); }
                        else { w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0)); }
                        break;
                }
            }
        }
    }
}
