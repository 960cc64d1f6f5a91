// Stand-in for SQL Server used for development/tests: one client connection.
// Logs in against PostgreSQL with the client's user name and password and hands
// each translated statement to PostgreSQL, one pooled connection per request.
using System.Collections.Concurrent;
using System.Net.Sockets;
using Npgsql;

namespace SqlServerStandIn;

public sealed record Settings(int Port, string PgHost, int PgPort);

public sealed class Session(TcpClient client, ushort spid, Settings settings)
{
    static readonly ConcurrentDictionary<string, NpgsqlDataSource> Sources = new();
    NpgsqlDataSource pg;
    TdsStream tds;

    public async Task RunAsync()
    {
        using var _ = client;
        tds = new TdsStream(client.GetStream(), spid);
        try
        {
            while (await tds.ReadAsync() is { } msg)
            {
                bool reset = (msg.Status & (TdsStream.StatusResetConnection | TdsStream.StatusResetSkipTran)) != 0;
                switch (msg.Type)
                {
                    case TdsStream.PreLogin:
                        await tds.WriteAsync(TdsStream.Reply, PreLoginReply());
                        break;
                    case TdsStream.Login7:
                        if (!await LoginAsync(msg.Data)) return;
                        break;
                    case TdsStream.Batch when pg != null:
                        await ExecuteAsync(() => (Requests.ReadBatch(msg.Data), []), rpc: false, reset);
                        break;
                    case TdsStream.Rpc when pg != null:
                        await ExecuteAsync(() => SpExecuteSql(msg.Data), rpc: true, reset);
                        break;
                    // No reply is sent here, whereas SQL Server acknowledges an attention message
                    // with a DONE token that has the attention bit set.
                    case TdsStream.Attention: // requests run to completion (Mono's client closes on timeouts)
                        break;
                    default:
                        var w = new TokenWriter();
                        // Other message types, such as bulk load and transaction manager requests,
                        // get error 50000 here, although SQL Server handles them.
                        w.Error(50000, 16, $"The stand-in does not handle TDS message type 0x{msg.Type:X2}.");
                        w.DoneToken(TokenWriter.Done, TokenWriter.DoneError, 0, 0);
                        await tds.WriteAsync(TdsStream.Reply, w.ToArray());
                        break;
                }
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"connection {spid}: {e}"); }
    }

    /// <summary>VERSION, ENCRYPTION = NOT_SUP (no TLS), INSTOPT, MARS off.</summary>
    static byte[] PreLoginReply()
    {
        (byte Token, byte[] Data)[] options = [(0, [15, 0, 0x07, 0xD0, 0, 0]), (1, [2]), (2, [0]), (4, [0])];
        var header = new List<byte>();
        var data = new List<byte>();
        int offset = options.Length * 5 + 1;
        foreach (var (token, value) in options)
        {
            header.AddRange([token, (byte)((offset + data.Count) >> 8), (byte)(offset + data.Count), 0, (byte)value.Length]);
            data.AddRange(value);
        }
        header.Add(0xFF);
        return [.. header, .. data];
    }

    async Task<bool> LoginAsync(byte[] data)
    {
        var login = Requests.ReadLogin(data);
        var w = new TokenWriter();
        // With no database in the login, the user name is used as the database name, whereas SQL
        // Server uses the login's default database.
        string db = login.Database.Length > 0 ? login.Database : login.User;
        var key = new NpgsqlConnectionStringBuilder
        {
            Host = settings.PgHost, Port = settings.PgPort, Database = db,
            Username = login.User, Password = login.Password, MaxPoolSize = 50,
        }.ConnectionString;
        var source = Sources.GetOrAdd(key, NpgsqlDataSource.Create);
        try
        {
            await using var check = await source.OpenConnectionAsync();
        }
        catch (Exception e)
        {
            Sources.TryRemove(key, out _); // wrong credentials get no pool of their own
            w.Error(18456, 14, $"Login failed for user '{login.User}'. {e.Message}");
            w.DoneToken(TokenWriter.Done, TokenWriter.DoneError, 0, 0);
            await tds.WriteAsync(TdsStream.Reply, w.ToArray());
            return false;
        }
        pg = source;
        int size = login.PacketSize is >= 512 and <= 32767 ? login.PacketSize : 4096;
        w.EnvChange(1, db, "");
        w.EnvChange(7, TokenWriter.Collation);
        w.LoginAck();
        w.EnvChange(4, size.ToString(), tds.PacketSize.ToString());
        w.DoneToken(TokenWriter.Done, 0, 0, 0);
        await tds.WriteAsync(TdsStream.Reply, w.ToArray());
        tds.PacketSize = size;
        return true;
    }

    /// <summary>sp_executesql: @stmt, @params (declarations, not needed), then the values.</summary>
    static (string, Dictionary<string, Var>) SpExecuteSql(byte[] data)
    {
        var (proc, ps) = Requests.ReadRpc(data);
        // Only sp_executesql is run here, whereas SQL Server runs any stored procedure named in an
        // RPC request.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0 || ps[0].Value.Value is not string stmt)
            throw new SqlError($"The stand-in only runs sp_executesql, not {proc}.");
        var vars = new Dictionary<string, Var>();
        foreach (var (name, value) in ps.Skip(2)) vars[name] = value;
        return (stmt, vars);
    }

    async Task ExecuteAsync(Func<(string Sql, Dictionary<string, Var> Vars)> read, bool rpc, bool reset)
    {
        var w = new TokenWriter();
        if (reset) w.EnvChange(18, []); // reset completion acknowledgement
        bool failed = false;
        string sql = null;
        try
        {
            (sql, var vars) = read();
            await using var conn = await pg.OpenConnectionAsync();
            await new BatchRun(conn, vars, w, rpc ? TokenWriter.DoneInProc : TokenWriter.Done).RunAsync(sql);
        }
        catch (Exception e) when (e is not IOException)
        {
            failed = true;
            Console.Error.WriteLine($"connection {spid}: {e.Message}\n  in: {sql}");
            // Every failure is reported as error 50000 with severity 16 and PostgreSQL's message
            // text, instead of SQL Server's own error numbers and severities.
            w.Error(50000, 16, e is PostgresException pe ? pe.MessageText : e.Message);
            if (!rpc) w.DoneToken(TokenWriter.Done, TokenWriter.DoneError, 0, 0);
        }
        if (rpc)
        {
            w.ReturnStatus(0);
            w.DoneToken(TokenWriter.DoneProc, failed ? TokenWriter.DoneError : (ushort)0, 0, 0);
        }
        else if (!w.EndWithLastDone()) w.DoneToken(TokenWriter.Done, 0, 0, 0);
        await tds.WriteAsync(TdsStream.Reply, w.ToArray());
    }
}

/// <summary>Runs one batch statement by statement, keeping DECLAREd variables between them.</summary>
sealed class BatchRun(NpgsqlConnection conn, Dictionary<string, Var> vars, TokenWriter w, byte doneToken)
{
    const ushort MoreCount = TokenWriter.DoneMore | TokenWriter.DoneCount;
    readonly Dictionary<string, string> names = new(); // lower-case name -> as written, for result columns

    public async Task RunAsync(string sql)
    {
        var toks = TSql.Tokenize(sql);
        foreach (var t in toks.Where(t => t.K is 'w' or 'q')) names.TryAdd(t.T.ToLowerInvariant(), t.T);
        var stmts = TSql.Split(toks);
        for (int i = 0; i < stmts.Count;) i = await ExecAsync(stmts, i, true);
    }

    /// <summary>Runs (or, with run false, skips) the statement at i; returns the index after it.</summary>
    async Task<int> ExecAsync(List<List<Tok>> stmts, int i, bool run)
    {
        var st = stmts[i];
        if (st[0].Is("begin"))
        {
            for (i++; i < stmts.Count && !stmts[i][0].Is("end");) i = await ExecAsync(stmts, i, run);
            if (i >= stmts.Count) throw new SqlError("Incorrect syntax: BEGIN without END.");
            return i + 1;
        }
        if (st[0].Is("if"))
        {
            if (i + 1 >= stmts.Count) throw new SqlError("Incorrect syntax near 'IF'.");
            bool go = run && await ConditionAsync(st.Skip(1).ToList());
            return await ExecAsync(stmts, i + 1, go);
        }
        if (run) await StatementAsync(st);
        return i + 1;
    }

    async Task<bool> ConditionAsync(List<Tok> cond)
    {
        await using var cmd = Command([new Tok('w', "select"), .. TSql.Translate(cond)]);
        return await cmd.ExecuteScalarAsync() is true;
    }

    async Task StatementAsync(List<Tok> st)
    {
        if (st[0].Is("declare"))
        {
            foreach (var item in TSql.Items(st, 1, st.Count))
                if (item.Count >= 2 && item[0].K == 'v') vars[item[0].T] = Var.Declared(item[1].T);
            return;
        }
        List<string> targets = null;
        if (st.Count > 2 && st[0].Is("select") && st[1].K == 'v' && st[2].Is("=")) (st, targets) = StripAssignments(st);
        await using var cmd = Command(TSql.Translate(st));
        await using var r = await cmd.ExecuteReaderAsync();
        long rows = 0;
        if (targets != null) // SELECT @v = col ...: the last row's values stay, none leaves them unchanged
        {
            for (; await r.ReadAsync(); rows++)
                for (int c = 0; c < targets.Count; c++)
                    if (targets[c] != null) vars[targets[c]].Assign(r.GetValue(c));
            w.DoneToken(doneToken, MoreCount, TokenWriter.CmdSelect, rows);
            return;
        }
        if (r.FieldCount == 0)
        {
            await r.CloseAsync();
            ushort cmdType = st[0].Is("insert") ? TokenWriter.CmdInsert : st[0].Is("delete") ? TokenWriter.CmdDelete : TokenWriter.CmdUpdate;
            w.DoneToken(doneToken, MoreCount, cmdType, Math.Max(0, r.RecordsAffected));
            return;
        }
        var cols = Enumerable.Range(0, r.FieldCount)
            .Select(c => (names.GetValueOrDefault(r.GetName(c), r.GetName(c)), TokenWriter.ColFor(r.GetFieldType(c)))).ToList();
        var types = cols.Select(c => c.Item2).ToList();
        w.ColMetadata(cols);
        var values = new object[cols.Count];
        for (; await r.ReadAsync(); rows++)
        {
            r.GetValues(values);
            w.Row(types, values);
        }
        w.DoneToken(doneToken, MoreCount, TokenWriter.CmdSelect, rows);
    }

    /// <summary>SELECT @a = x, @b = y FROM ... becomes SELECT x, y FROM ... plus the target names.</summary>
    static (List<Tok>, List<string>) StripAssignments(List<Tok> st)
    {
        int from = TSql.Find(st, 1, st.Count, "from");
        var result = new List<Tok> { st[0] };
        var targets = new List<string>();
        foreach (var item in TSql.Items(st, 1, from))
        {
            bool assigns = item.Count > 2 && item[0].K == 'v' && item[1].Is("=");
            targets.Add(assigns ? item[0].T : null);
            if (result.Count > 1) result.Add(new Tok('o', ","));
            result.AddRange(assigns ? item.Skip(2) : item);
        }
        result.AddRange(st.Skip(from));
        return (result, targets);
    }

    /// <summary>The PostgreSQL command; every @variable becomes a bound $n parameter.</summary>
    NpgsqlCommand Command(List<Tok> toks)
    {
        var cmd = new NpgsqlCommand { Connection = conn };
        var index = new Dictionary<string, int>();
        cmd.CommandText = TSql.Render(toks, name =>
        {
            if (index.TryGetValue(name, out int k)) return k;
            if (!vars.TryGetValue(name, out var v)) throw new SqlError($"Must declare the scalar variable \"@{name}\".");
            cmd.Parameters.Add(new NpgsqlParameter { Value = v.Value ?? DBNull.Value, NpgsqlDbType = v.Type });
            return index[name] = cmd.Parameters.Count;
        });
        return cmd;
    }
}
