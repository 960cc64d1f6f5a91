// Stand-in for SQL Server used for development/tests: translates the T-SQL that the
// program sends into PostgreSQL, which the stand-in hands every statement to.
// Only the constructs the program uses are translated:
// N'' literals, [names], TOP n, GETDATE(), DATEADD, LEN, LIKE, + on strings,
// STUFF(... FOR XML PATH('')), INSERT/DELETE without INTO/FROM, DECLARE/SELECT @v =/IF.
using System.Text;

namespace SqlServerStandIn;

/// <summary>A T-SQL token. Kind: w word, q quoted name, s string literal, n number, v @variable, o operator.</summary>
public sealed record Tok(char K, string T)
{
    public bool Is(string word) => (K == 'w' || K == 'o') && string.Equals(T, word, StringComparison.OrdinalIgnoreCase);
    public override string ToString() => T;
}

public sealed class SqlError(string message) : Exception(message);

public static class TSql
{
    public static List<Tok> Tokenize(string s)
    {
        var toks = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(s, i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && At(s, i + 1) == '*')
            {
                int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = e < 0 ? s.Length : e + 2; continue;
            }
            if ((c == 'N' || c == 'n') && At(s, i + 1) == '\'') { i++; c = '\''; }
            if (c == '\'')
            {
                int j = i + 1;
                while (j < s.Length && !(s[j] == '\'' && At(s, j + 1) != '\'')) j += s[j] == '\'' ? 2 : 1;
                if (j >= s.Length) throw new SqlError("Unclosed quotation mark after the character string.");
                toks.Add(new Tok('s', s[i..(j + 1)])); i = j + 1; continue;
            }
            if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                var sb = new StringBuilder(); int j = i + 1;
                for (; j < s.Length; j++)
                {
                    if (s[j] == close) { if (At(s, j + 1) == close) { sb.Append(close); j++; } else break; }
                    else sb.Append(s[j]);
                }
                toks.Add(new Tok('q', sb.ToString())); i = j + 1; continue;
            }
            if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
            {
                int j = i + 1;
                while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '#' or '$' or '@')) j++;
                toks.Add(c == '@' ? new Tok('v', s[(i + 1)..j].ToLowerInvariant()) : new Tok('w', s[i..j]));
                i = j; continue;
            }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(s, i + 1))))
            {
                int j = i;
                while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                if (j < s.Length && (s[j] == 'e' || s[j] == 'E')) { j++; if (At(s, j) is '+' or '-') j++; while (j < s.Length && char.IsDigit(s[j])) j++; }
                toks.Add(new Tok('n', s[i..j])); i = j; continue;
            }
            string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=" or "||") { toks.Add(new Tok('o', two)); i += 2; continue; }
            toks.Add(new Tok('o', c.ToString())); i++;
        }
        return toks;
    }

    static char At(string s, int i) => i < s.Length ? s[i] : '\0';

    static readonly HashSet<string> Starters = ["declare", "select", "update", "insert", "delete", "if", "begin", "end"];

    /// <summary>Splits a batch into statements (T-SQL needs no semicolons between them).
    /// BEGIN and END come out as statements of their own; an IF statement holds only its condition.</summary>
    public static List<List<Tok>> Split(List<Tok> toks)
    {
        var result = new List<List<Tok>>();
        var cur = new List<Tok>();
        int depth = 0, caseDepth = 0;
        void Flush() { if (cur.Count > 0) result.Add(cur); cur = new List<Tok>(); }
        for (int i = 0; i < toks.Count; i++)
        {
            var t = toks[i];
            if (t.Is("(")) depth++;
            else if (t.Is(")")) depth--;
            if (depth == 0 && t.K == 'w')
            {
                string w = t.T.ToLowerInvariant();
                bool starter = Starters.Contains(w);
                if (w == "case") caseDepth++;
                if (w == "end" && caseDepth > 0) { caseDepth--; starter = false; }
                if (w == "select" && i > 0 && (toks[i - 1].Is("union") || toks[i - 1].Is("all") || toks[i - 1].Is("except")
                    || toks[i - 1].Is("intersect") || (cur.Count > 0 && cur[0].Is("insert")))) starter = false;
                if (starter) Flush();
                cur.Add(t);
                if (starter && w is "begin" or "end") Flush();
                continue;
            }
            if (depth == 0 && t.Is(";")) { Flush(); continue; }
            cur.Add(t);
        }
        Flush();
        return result;
    }

    /// <summary>Index of the ')' matching the '(' at open.</summary>
    public static int Close(List<Tok> t, int open)
    {
        for (int i = open, d = 0; i < t.Count; i++)
        {
            if (t[i].Is("(")) d++;
            else if (t[i].Is(")") && --d == 0) return i;
        }
        throw new SqlError("Incorrect syntax: missing ')'.");
    }

    /// <summary>Index of the first word in [from, to) outside parentheses; to when there is none.</summary>
    public static int Find(List<Tok> t, int from, int to, string word)
    {
        for (int d = 0; from < to; from++)
        {
            if (t[from].Is("(")) d++;
            else if (t[from].Is(")")) d--;
            else if (d == 0 && t[from].Is(word)) break;
        }
        return from;
    }

    /// <summary>Splits tokens [from, to) at commas outside parentheses.</summary>
    public static List<List<Tok>> Items(List<Tok> t, int from, int to)
    {
        var items = new List<List<Tok>> { new() };
        for (int i = from, d = 0; i < to; i++)
        {
            if (t[i].Is("(")) d++;
            else if (t[i].Is(")")) d--;
            if (d == 0 && t[i].Is(",")) { items.Add(new()); continue; }
            items[^1].Add(t[i]);
        }
        return items;
    }

    static List<Tok> W(string text) => Tokenize(text);

    /// <summary>Rewrites one statement's tokens from T-SQL into PostgreSQL (still tokens).</summary>
    public static List<Tok> Translate(List<Tok> src)
    {
        var t = new List<Tok>(src);
        if (t.Count > 1 && t[0].Is("insert") && !t[1].Is("into")) t.Insert(1, new Tok('w', "into"));
        if (t.Count > 1 && t[0].Is("delete") && !t[1].Is("from")) t.Insert(1, new Tok('w', "from"));
        // Only a + next to a string literal becomes ||. A + between two string columns or
        // variables stays +, which PostgreSQL does not accept for text, whereas SQL Server
        // concatenates any string operands with +.
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].Is("like")) t[i] = new Tok('w', "ilike"); // SQL Server's default collation ignores case
            else if (t[i].Is("+") && ((i > 0 && t[i - 1].K == 's') || (i + 1 < t.Count && t[i + 1].K == 's')))
                t[i] = new Tok('o', "||");
        }
        ForXmlPath(t);
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].K != 'w' || i + 1 >= t.Count || !t[i + 1].Is("(")) continue;
            string name = t[i].T.ToLowerInvariant();
            if (name is not ("getdate" or "dateadd" or "len" or "stuff")) continue;
            int close = Close(t, i + 1);
            var a = Items(t, i + 2, close);
            var repl = new List<Tok>();
            switch (name)
            {
                case "getdate":
                    // PostgreSQL's localtimestamp keeps the start time of the current transaction,
                    // so every statement in one transaction sees the same time. SQL Server's
                    // GETDATE is read anew for each statement.
                    repl.AddRange(W("localtimestamp")); break;
                case "dateadd" when a.Count == 3 && a[0].Count == 1 && a[0][0].K == 'w':
                    repl.AddRange(W("(")); repl.AddRange(a[2]); repl.AddRange(W("+ (")); repl.AddRange(a[1]);
                    // The number multiplies the interval as it is, so DATEADD(day, 1.5, d) adds a
                    // day and a half here, while SQL Server drops the fraction and adds one day.
                    // The datepart word is copied unchanged as the PostgreSQL unit.
                    repl.AddRange(W($") * interval '1 {a[0][0].T.ToLowerInvariant()}' )")); break;
                case "len" when a.Count == 1:
                    repl.AddRange(W("length(rtrim(")); repl.AddRange(a[0]); repl.AddRange(W("))")); break;
                case "stuff" when a.Count == 4:
                    // SQL Server's STUFF returns NULL when the start lies past the end of the
                    // string. overlay gives no NULL in that case.
                    repl.AddRange(W("overlay(")); repl.AddRange(a[0]); repl.AddRange(W("placing")); repl.AddRange(a[3]);
                    repl.AddRange(W("from")); repl.AddRange(a[1]); repl.AddRange(W("for")); repl.AddRange(a[2]); repl.AddRange(W(")")); break;
                default: throw new SqlError($"Wrong arguments for {t[i].T}.");
            }
            t.RemoveRange(i, close - i + 1);
            t.InsertRange(i, repl);
        }
        Top(t);
        return t;
    }

    /// <summary>(SELECT expr FROM ... FOR XML PATH('')) concatenates expr over the rows: string_agg.</summary>
    static void ForXmlPath(List<Tok> t)
    {
        for (int i = 0; i + 5 < t.Count; i++)
        {
            if (!(t[i].Is("for") && t[i + 1].Is("xml") && t[i + 2].Is("path"))) continue;
            if (!(t[i + 3].Is("(") && t[i + 4].T == "''" && t[i + 5].Is(")"))) throw new SqlError("Only FOR XML PATH('') is supported.");
            t.RemoveRange(i, 6);
            int sel = i - 1;
            for (int d = 0; sel >= 0; sel--)
            {
                if (t[sel].Is(")")) d++;
                else if (t[sel].Is("(") && --d < 0) break;
                else if (d == 0 && t[sel].Is("select")) break;
            }
            if (sel < 0 || !t[sel].Is("select")) throw new SqlError("FOR XML without SELECT.");
            // string_agg joins the values as they are, whereas FOR XML PATH('') writes &, < and >
            // as XML entities. Text that holds those characters therefore comes out different
            // here.
            t.InsertRange(Find(t, sel + 1, i, "from"), W(", '')"));
            t.InsertRange(sel + 1, W("string_agg("));
        }
    }

    /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n at the end of that (sub)query.</summary>
    static void Top(List<Tok> t)
    {
        for (int i = 0; i + 2 < t.Count; i++)
        {
            // Only TOP followed by a plain number is rewritten. SQL Server's TOP (expression) and
            // TOP n PERCENT are left as they are and reach PostgreSQL untranslated.
            if (!(t[i].Is("select") && t[i + 1].Is("top") && t[i + 2].K == 'n')) continue;
            var n = t[i + 2];
            t.RemoveRange(i + 1, 2);
            int end = i + 1;
            for (int d = 0; end < t.Count; end++)
            {
                if (t[end].Is("(")) d++;
                else if (t[end].Is(")") && d-- == 0) break;
                else if (d == 0 && t[end].Is(";")) break;
            }
            t.InsertRange(end, [new Tok('w', "limit"), n]);
        }
    }

    /// <summary>Writes PostgreSQL text: names lower-cased (T-SQL ignores their case; schema.sql
    /// uses lower case), variables as $n placeholders numbered through varIndex.</summary>
    public static string Render(List<Tok> t, Func<string, int> varIndex)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            string text = k.K switch
            {
                'w' => k.T.ToLowerInvariant(),
                'q' => "\"" + k.T.ToLowerInvariant().Replace("\"", "\"\"") + "\"",
                'v' => "$" + varIndex(k.T),
                _ => k.T,
            };
            bool tight = i == 0 || k.Is(".") || k.Is(",") || k.Is(")") || t[i - 1].Is(".") || t[i - 1].Is("(")
                || (k.Is("(") && t[i - 1].K == 'w');
            if (!tight) sb.Append(' ');
            sb.Append(text);
        }
        return sb.ToString();
    }
}
