// Stand-in for Microsoft SQL Server that hands the work to PostgreSQL.
// This file: reads T-SQL into tokens, splits a batch into statements, and rewrites the T-SQL forms
// that the project's queries use into PostgreSQL's dialect. The rules are kept small and listed in
// the tables at the top; SQL Server functions that PostgreSQL lacks are defined in setup.sql instead.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    enum K { Ident, Str, Num, Var, Sys, Op, LP, RP, Comma, Dot, Semi, Raw }

    sealed class Tok
    {
        public K K;
        public string T;        // text as it will be written
        public string V;        // identifier name / string content / variable name
        public bool Quoted;     // [name] or "name" in the source
        public Tok(K k, string t, string v = null) { K = k; T = t; V = v ?? t; }
        public bool Is(string kw) => K == K.Ident && !Quoted && string.Equals(V, kw, StringComparison.OrdinalIgnoreCase);
        public bool IsAny(params string[] kws) => K == K.Ident && !Quoted && kws.Any(k => string.Equals(V, k, StringComparison.OrdinalIgnoreCase));
        public string Up => V.ToUpperInvariant();
        public override string ToString() => T;
        public static Tok Raw(string text) => new Tok(K.Raw, text);
        public static Tok Kw(string text) => new Tok(K.Raw, text);
    }

    static class Rewriter
    {
        // ------------------------------------------------------------------ rule tables
        /// <summary>T-SQL type names and what PostgreSQL calls them (CAST, CONVERT, DECLARE).</summary>
        static readonly Dictionary<string, string> TypeMap = new(StringComparer.OrdinalIgnoreCase)
        {
            ["datetime"] = "timestamp", ["smalldatetime"] = "timestamp", ["datetime2"] = "timestamp", ["datetimeoffset"] = "timestamptz",
            ["bit"] = "boolean", ["tinyint"] = "smallint", ["money"] = "numeric(19,4)", ["smallmoney"] = "numeric(10,4)",
            ["uniqueidentifier"] = "uuid", ["varbinary"] = "bytea", ["binary"] = "bytea", ["image"] = "bytea", ["rowversion"] = "bytea",
            ["float"] = "double precision", ["ntext"] = "text", ["text"] = "text", ["sysname"] = "varchar(128)", ["xml"] = "text",
            ["sql_variant"] = "text", ["nvarchar"] = "varchar", ["nchar"] = "char", ["int"] = "integer",
        };

        /// <summary>Table hints that are dropped: WITH (NOLOCK) and the like.</summary>
        static readonly HashSet<string> TableHints = new(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "XLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "READUNCOMMITTED",
            "READCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "NOWAIT", "INDEX", "FORCESEEK", "NOEXPAND", "READCOMMITTEDLOCK",
        };

        /// <summary>Date part names in DATEADD/DATEDIFF/DATEPART/DATENAME, given to setup.sql's functions as text.</summary>
        static readonly Dictionary<string, string> DateParts = new(StringComparer.OrdinalIgnoreCase)
        {
            ["year"] = "year", ["yy"] = "year", ["yyyy"] = "year", ["quarter"] = "quarter", ["qq"] = "quarter", ["q"] = "quarter",
            ["month"] = "month", ["mm"] = "month", ["m"] = "month", ["dayofyear"] = "dayofyear", ["dy"] = "dayofyear", ["y"] = "dayofyear",
            ["day"] = "day", ["dd"] = "day", ["d"] = "day", ["week"] = "week", ["wk"] = "week", ["ww"] = "week",
            ["weekday"] = "weekday", ["dw"] = "weekday", ["w"] = "weekday", ["hour"] = "hour", ["hh"] = "hour",
            ["minute"] = "minute", ["mi"] = "minute", ["n"] = "minute", ["second"] = "second", ["ss"] = "second", ["s"] = "second",
            ["millisecond"] = "millisecond", ["ms"] = "millisecond", ["microsecond"] = "microsecond", ["mcs"] = "microsecond",
        };
        static readonly HashSet<string> DatePartFunctions = new(StringComparer.OrdinalIgnoreCase) { "DATEADD", "DATEDIFF", "DATEPART", "DATENAME", "DATEDIFF_BIG" };

        /// <summary>Global variables written as SQL (the rest are bound by the executor).</summary>
        static readonly Dictionary<string, string> SysVars = new(StringComparer.OrdinalIgnoreCase)
        {
            ["@@IDENTITY"] = "scope_identity()", ["@@SPID"] = "pg_backend_pid()", ["@@ERROR"] = "0", ["@@SERVERNAME"] = "'STANDIN'",
            ["@@LANGUAGE"] = "'us_english'", ["@@DATEFIRST"] = "7", ["@@MAX_PRECISION"] = "38",
        };

        /// <summary>Words that PostgreSQL reserves but T-SQL lets stand as plain names.</summary>
        static readonly HashSet<string> PgOnlyReserved = new(StringComparer.OrdinalIgnoreCase)
        {
            "limit", "analyse", "analyze", "returning", "lateral", "variadic", "symmetric", "placing", "array", "both", "leading", "trailing",
        };

        /// <summary>Names that need quoting in PostgreSQL when they came bracketed from T-SQL.</summary>
        static readonly HashSet<string> PgReserved = new(StringComparer.OrdinalIgnoreCase)
        {
            "all", "analyse", "analyze", "and", "any", "array", "as", "asc", "asymmetric", "both", "case", "cast", "check", "collate", "column",
            "constraint", "create", "current_catalog", "current_date", "current_role", "current_time", "current_timestamp", "current_user",
            "default", "deferrable", "desc", "distinct", "do", "else", "end", "except", "false", "fetch", "for", "foreign", "from", "grant",
            "group", "having", "in", "initially", "intersect", "into", "lateral", "leading", "limit", "localtime", "localtimestamp", "not",
            "null", "offset", "on", "only", "or", "order", "placing", "primary", "references", "returning", "select", "session_user", "some",
            "symmetric", "table", "then", "to", "trailing", "true", "union", "unique", "user", "using", "variadic", "when", "where", "window", "with",
            "authorization", "binary", "collation", "concurrently", "cross", "current_schema", "freeze", "full", "ilike", "inner", "is", "isnull",
            "join", "left", "like", "natural", "notnull", "outer", "overlaps", "right", "similar", "tablesample", "verbose",
        };

        // ------------------------------------------------------------------ lexer
        public static List<Tok> Lex(string sql)
        {
            var r = new List<Tok>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int depth = 0;
                    do
                    {
                        if (i + 1 < n && sql[i] == '/' && sql[i + 1] == '*') { depth++; i += 2; }
                        else if (i + 1 < n && sql[i] == '*' && sql[i + 1] == '/') { depth--; i += 2; }
                        else i++;
                    } while (i < n && depth > 0);
                    continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder();
                    i++;
                    // A string with no closing quote runs to the end of the batch and gives no
                    // error here, whereas SQL Server rejects the batch with an unclosed quotation
                    // mark error.
                    while (i < n)
                    {
                        if (sql[i] == '\'') { if (i + 1 < n && sql[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(sql[i++]);
                    }
                    var v = sb.ToString();
                    r.Add(new Tok(K.Str, QuoteLiteral(v), v));
                    continue;
                }
                if (c == '[' || c == '"')
                {
                    // Text in double quotes always becomes an identifier here, whereas SQL Server
                    // reads it as a string literal when QUOTED_IDENTIFIER is OFF.
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (sql[i] == close) { if (i + 1 < n && sql[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(sql[i++]);
                    }
                    var name = sb.ToString();
                    r.Add(new Tok(K.Ident, PgIdent(name), name) { Quoted = true });
                    continue;
                }
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    int s = i; i += 2;
                    while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    r.Add(new Tok(K.Raw, "'\\x" + sql.Substring(s + 2, i - s - 2) + "'::bytea"));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    int s = i;
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(sql[i])) i++;
                    }
                    r.Add(new Tok(K.Num, sql.Substring(s, i - s)));
                    continue;
                }
                if (c == '@')
                {
                    int s = i; i++;
                    bool sys = i < n && sql[i] == '@';
                    if (sys) i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$' || sql[i] == '@')) i++;
                    var t = sql.Substring(s, i - s);
                    r.Add(new Tok(sys ? K.Sys : K.Var, t, t));
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    int s = i;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
                    var t = sql.Substring(s, i - s);
                    r.Add(new Tok(K.Ident, t, t));
                    continue;
                }
                switch (c)
                {
                    case '(': r.Add(new Tok(K.LP, "(")); i++; continue;
                    case ')': r.Add(new Tok(K.RP, ")")); i++; continue;
                    case ',': r.Add(new Tok(K.Comma, ",")); i++; continue;
                    case '.': r.Add(new Tok(K.Dot, ".")); i++; continue;
                    case ';': r.Add(new Tok(K.Semi, ";")); i++; continue;
                }
                string[] ops = { "<>", "!=", ">=", "<=", "!<", "!>", "+=", "-=", "*=", "/=", "||", "::" };
                var op = ops.FirstOrDefault(o => string.CompareOrdinal(sql, i, o, 0, 2) == 0);
                if (op != null) { r.Add(new Tok(K.Op, op == "!<" ? ">=" : op == "!>" ? "<=" : op)); i += 2; continue; }
                r.Add(new Tok(K.Op, c.ToString()));
                i++;
            }
            return r;
        }

        public static string QuoteLiteral(string v) => "'" + v.Replace("'", "''") + "'";

        /// <summary>A T-SQL name as PostgreSQL should see it: lower case, quoted only when it must be.</summary>
        public static string PgIdent(string name)
        {
            var l = name.ToLowerInvariant();
            bool plain = l.Length > 0 && (char.IsLetter(l[0]) || l[0] == '_') && l.All(ch => (ch >= 'a' && ch <= 'z') || char.IsDigit(ch) || ch == '_' || ch == '$')
                         && !PgReserved.Contains(l);
            return plain ? l : "\"" + l.Replace("\"", "\"\"") + "\"";
        }

        // ------------------------------------------------------------------ splitting a batch
        static readonly string[] AlwaysNew = { "INSERT", "DELETE", "EXEC", "EXECUTE", "DECLARE", "USE", "COMMIT", "ROLLBACK", "PRINT", "RETURN",
                                               "CREATE", "DROP", "ALTER", "TRUNCATE", "MERGE", "IF", "WHILE", "BEGIN", "GRANT", "RAISERROR", "THROW", "SAVE" };

        public static List<List<Tok>> Split(List<Tok> toks)
        {
            var result = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            string verb = null, mainVerb = null;
            bool insertBodySeen = false;
            int block = 0;      // BEGIN … END blocks open in an IF / WHILE: their semicolons stay inside it
            void Flush()
            {
                if (cur.Count > 0) result.Add(cur);
                cur = new List<Tok>(); verb = null; mainVerb = null; insertBodySeen = false; block = 0;
            }
            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                if (t.K == K.Semi && depth == 0 && block == 0) { Flush(); continue; }
                if (depth == 0 && cur.Count > 0 && t.K == K.Ident && !t.Quoted && StartsStatement(t, cur, verb, mainVerb, insertBodySeen, i + 1 < toks.Count ? toks[i + 1] : null))
                    Flush();
                if (cur.Count == 0) verb = t.K == K.Ident ? t.Up : "";
                if (depth == 0 && t.K == K.Ident && !t.Quoted && cur.Count > 0)
                {
                    if (verb == "WITH" && mainVerb == null && t.IsAny("SELECT", "INSERT", "UPDATE", "DELETE", "MERGE")) mainVerb = t.Up;
                    if ((verb == "INSERT" || mainVerb == "INSERT") && t.IsAny("VALUES", "SELECT", "EXEC", "EXECUTE", "DEFAULT")) insertBodySeen = true;
                }
                if (t.K == K.LP) depth++;
                if (t.K == K.RP) depth = Math.Max(0, depth - 1);
                cur.Add(t);
                if ((verb == "IF" || verb == "WHILE") && t.K == K.Ident && !t.Quoted)
                {
                    if (t.Is("CASE") || t.Is("BEGIN") && !(i + 1 < toks.Count && toks[i + 1].IsAny("TRAN", "TRANSACTION"))) block++;
                    else if (t.Is("END")) block = Math.Max(0, block - 1);
                }
            }
            Flush();
            return result;
        }

        static bool StartsStatement(Tok t, List<Tok> cur, string verb, string mainVerb, bool insertBodySeen, Tok next)
        {
            var prev = cur[cur.Count - 1];
            // CREATE TABLE t (…) ends at its closing parenthesis; other CREATEs (procedures, functions) run on
            if (verb == "CREATE") return cur.Count > 2 && cur[1].Is("TABLE") && prev.K == K.RP && (t.IsAny(AlwaysNew) || t.IsAny("SELECT", "UPDATE", "SET"));
            if (verb == "ALTER" && t.IsAny("DROP", "ADD")) return false;
            if (verb == "BEGIN" && cur.Count == 1 && t.IsAny("TRAN", "TRANSACTION")) return false;
            if (verb == "IF" || verb == "WHILE") return false;     // the executor handles the guarded statement itself
            bool withOpen = verb == "WITH" && mainVerb == null;
            if (t.IsAny("INSERT", "UPDATE", "DELETE", "MERGE") && withOpen) return false;
            if (t.Is("DELETE") && prev.Is("ON")) return false;
            if (t.Is("UPDATE") && prev.IsAny("ON", "FOR")) return false;
            if (t.IsAny(AlwaysNew)) return !(t.IsAny("EXEC", "EXECUTE") && verb == "INSERT" && !insertBodySeen);
            if (t.Is("UPDATE")) return true;
            if (t.Is("SET")) return !(verb == "UPDATE" || mainVerb == "UPDATE" || verb == "MERGE" || prev.IsAny("ON", "DELETE", "UPDATE"));
            if (t.Is("SELECT"))
            {
                if (prev.IsAny("UNION", "ALL", "EXCEPT", "INTERSECT", "AS")) return false;
                if (withOpen) return false;
                if ((verb == "INSERT" || mainVerb == "INSERT") && !insertBodySeen) return false;
                return true;
            }
            if (t.Is("WITH"))
            {
                if (next == null || next.K != K.Ident || next.Is("TIES")) return false;
                return true;
            }
            return false;
        }

        // ------------------------------------------------------------------ rewriting one statement
        public static List<Tok> Rewrite(List<Tok> src)
        {
            var t = new List<Tok>(src);
            if (t.Count > 1 && t[0].Is("INSERT") && !t[1].Is("INTO")) t.Insert(1, Tok.Kw("INTO"));   // INSERT T (…) → INSERT INTO T
            if (t.Count > 1 && t[0].Is("DELETE") && !t.Any(x => x.Is("FROM"))) t.Insert(1, Tok.Kw("FROM"));   // DELETE T WHERE … → DELETE FROM T
            Names(t);
            DropHints(t);
            TempTables(t);
            DatePartArgs(t);
            ConcatArgs(t);
            Convert(t);
            CastTypes(t);
            Top(t);
            Apply(t);
            DefaultArgs(t);
            LeadingDefaultArgs(t);
            Globals(t);
            TsqlForms(t);
            XmlPathAgg(t);
            return t;
        }

        /// <summary>db..T, db.dbo.T, [db].[dbo].[T] → db.t; dbo.T → t; db.api.T → db.api_t; PostgreSQL-only reserved words quoted.</summary>
        static void Names(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].K == K.Dot && i + 1 < t.Count && t[i + 1].K == K.Dot) { t.RemoveAt(i + 1); i--; continue; }
            }
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (x.K == K.Ident && x.V.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1].K == K.Dot
                    && i + 2 < t.Count && t[i + 2].K == K.Ident)
                {
                    t.RemoveRange(i, 2); i--; continue;
                }
                // db.api.T (the program's API objects) → db.api_t
                if (x.Is("api") && i >= 2 && t[i - 1].K == K.Dot && t[i - 2].K == K.Ident && i + 2 < t.Count && t[i + 1].K == K.Dot
                    && t[i + 2].K == K.Ident)
                {
                    t[i + 2].V = "api_" + t[i + 2].V; t[i + 2].T = t[i + 2].V.ToLowerInvariant(); t.RemoveRange(i, 2); i--; continue;
                }
                if (x.K == K.Ident && !x.Quoted && PgOnlyReserved.Contains(x.V)) x.T = "\"" + x.V.ToLowerInvariant() + "\"";
            }
        }

        static void DropHints(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                int start = -1;
                if (t[i].Is("WITH") && i + 1 < t.Count && t[i + 1].K == K.LP) start = i + 1;
                else if (t[i].K == K.LP && i > 0 && t[i - 1].K == K.Ident && !t[i - 1].IsAny("VALUES", "IN", "EXISTS", "AS", "OVER") && i + 1 < t.Count && t[i + 1].K == K.Ident && TableHints.Contains(t[i + 1].V) && !t[i + 1].Quoted) start = i;
                if (start < 0 || start + 1 >= t.Count || !(t[start + 1].K == K.Ident && TableHints.Contains(t[start + 1].V))) continue;
                int end = MatchParen(t, start);
                if (end < 0) continue;
                // Table hints are removed rather than translated, so NOLOCK, UPDLOCK, HOLDLOCK and
                // the like change neither locking nor isolation here, as they would in SQL Server.
                t.RemoveRange(start, end - start + 1);
                if (start != i) t.RemoveAt(i);
                i--;
            }
        }

        /// <summary>#t → tmp_t; CREATE TABLE #t → CREATE TEMP TABLE; SELECT … INTO #t → INTO TEMP.</summary>
        static void TempTables(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (x.K != K.Ident || x.Quoted || !x.V.StartsWith("#")) continue;
                // All leading # marks are stripped, so #t and ##t both become tmp_t. SQL Server
                // keeps them apart and lets other sessions see a ##t table.
                x.T = "tmp_" + x.V.TrimStart('#').ToLowerInvariant();
                if (i >= 2 && t[i - 1].Is("TABLE") && t[i - 2].Is("CREATE")) { t.Insert(i - 1, Tok.Kw("TEMP")); i++; }
                else if (i >= 1 && t[i - 1].Is("INTO") && t.Take(i).Any(y => y.Is("SELECT")) && !t.Take(i).Any(y => y.Is("INSERT"))) { t.Insert(i, Tok.Kw("TEMP")); i++; }
            }
        }

        static void DatePartArgs(List<Tok> t)
        {
            for (int i = 0; i + 2 < t.Count; i++)
            {
                if (t[i].K == K.Ident && DatePartFunctions.Contains(t[i].V) && t[i + 1].K == K.LP && t[i + 2].K == K.Ident && DateParts.TryGetValue(t[i + 2].V, out var part))
                    t[i + 2] = new Tok(K.Str, QuoteLiteral(part), part);
            }
        }

        /// <summary>CONCAT(…, @p, …): a parameter standing alone as an argument gets ::varchar (PostgreSQL cannot type it for concat's "any").</summary>
        static void ConcatArgs(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!(t[i].Is("CONCAT") && t[i + 1].K == K.LP)) continue;
                int close = MatchParen(t, i + 1);
                for (int j = i + 2; j < close; j++)
                    if (t[j].K == K.Var && (t[j - 1].K == K.LP || t[j - 1].K == K.Comma) && (t[j + 1].K == K.RP || t[j + 1].K == K.Comma))
                    { t.Insert(j + 1, Tok.Raw("::varchar")); close++; }
            }
        }

        /// <summary>CONVERT(type, expr) → CAST(expr AS type); with a style → setup.sql's tsql_convert_text / tsql_convert_date.</summary>
        static void Convert(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!(t[i].Is("CONVERT") && t[i + 1].K == K.LP)) continue;
                int close = MatchParen(t, i + 1);
                if (close < 0) continue;
                var args = SplitArgs(t, i + 1, close);
                if (args.Count < 2) continue;
                var type = args[0];
                string pgType = MapType(type);
                string typeName = type[0].V.ToLowerInvariant();
                var repl = new List<Tok>();
                if (args.Count >= 3)
                {
                    bool toText = typeName.Contains("char") || typeName == "text" || typeName == "ntext";
                    repl.Add(Tok.Kw("CAST")); repl.Add(new Tok(K.LP, "("));
                    repl.Add(Tok.Raw(toText ? "tsql_convert_text" : "tsql_convert_date")); repl.Add(new Tok(K.LP, "("));
                    repl.AddRange(args[1]); repl.Add(new Tok(K.Comma, ","));
                    repl.AddRange(args[2]); repl.Add(new Tok(K.RP, ")"));
                    repl.Add(Tok.Kw("AS")); repl.Add(Tok.Raw(pgType)); repl.Add(new Tok(K.RP, ")"));
                }
                else
                {
                    repl.Add(Tok.Kw("CAST")); repl.Add(new Tok(K.LP, "("));
                    repl.AddRange(args[1]);
                    repl.Add(Tok.Kw("AS")); repl.Add(Tok.Raw(pgType)); repl.Add(new Tok(K.RP, ")"));
                }
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, repl);
            }
        }

        /// <summary>CAST(x AS datetime) and friends: the type name is mapped.</summary>
        static void CastTypes(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!(t[i].K == K.Ident && !t[i].Quoted && (t[i].Is("CAST") || t[i].Is("TRY_CAST")) && t[i + 1].K == K.LP)) continue;
                int close = MatchParen(t, i + 1);
                if (close < 0) continue;
                int depth = 0, asAt = -1;
                for (int j = i + 2; j < close; j++)
                {
                    if (t[j].K == K.LP) depth++; else if (t[j].K == K.RP) depth--;
                    else if (depth == 0 && t[j].Is("AS")) asAt = j;
                }
                if (asAt < 0 || asAt + 1 >= close) continue;
                var type = t.GetRange(asAt + 1, close - asAt - 1);
                t.RemoveRange(asAt + 1, close - asAt - 1);
                t.Insert(asAt + 1, Tok.Raw(MapType(type)));
                // TRY_CAST becomes a plain CAST, so a value that cannot be converted makes the
                // whole statement fail, where SQL Server's TRY_CAST gives NULL.
                if (t[i].Is("TRY_CAST")) t[i] = Tok.Kw("CAST");
            }
        }

        /// <summary>A T-SQL type (name and optional (n[,m]) or (max)) in PostgreSQL's words.</summary>
        public static string MapType(List<Tok> type)
        {
            if (type.Count == 0) return "text";
            string name = type[0].V.ToLowerInvariant();
            var args = type.Skip(1).Where(x => x.K == K.Num || x.K == K.Ident).Select(x => x.V.ToLowerInvariant()).ToList();
            bool max = args.Contains("max");
            // A varchar or nvarchar with no length becomes unbounded text. SQL Server gives such a
            // type a length of 30 in CAST and CONVERT and 1 in a declaration, and cuts longer
            // values to that length.
            if (name == "nvarchar" || name == "varchar") return max || args.Count == 0 ? "text" : "varchar(" + args[0] + ")";
            if (name == "nchar" || name == "char") return "char(" + (args.Count > 0 ? args[0] : "1") + ")";
            if (name == "decimal" || name == "numeric") return args.Count == 0 ? "numeric(18,0)" : "numeric(" + string.Join(",", args) + ")";
            if (name == "time" || name == "datetime2" || name == "datetimeoffset") return TypeMap.TryGetValue(name, out var m0) ? m0 : name;
            // Any precision argument on float is dropped here. In SQL Server, float(24) and below
            // is a 4-byte real, but here it becomes double precision. Likewise, datetime becomes
            // timestamp, which keeps microseconds, while SQL Server's datetime rounds to steps of
            // 1/300 second.
            if (TypeMap.TryGetValue(name, out var m)) return m;
            return name + (args.Count > 0 ? "(" + string.Join(",", args) + ")" : "");
        }

        /// <summary>SELECT [DISTINCT] TOP n … → SELECT [DISTINCT] … LIMIT n (at the end of that SELECT).</summary>
        static void Top(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT")) continue;
                int j = i + 1;
                if (j < t.Count && t[j].IsAny("DISTINCT", "ALL")) j++;
                if (j >= t.Count || !t[j].Is("TOP")) continue;
                int exprStart = j + 1, exprEnd;
                List<Tok> expr;
                if (exprStart < t.Count && t[exprStart].K == K.LP)
                {
                    exprEnd = MatchParen(t, exprStart);
                    if (exprEnd < 0) continue;
                    expr = t.GetRange(exprStart, exprEnd - exprStart + 1);
                }
                else { exprEnd = exprStart; expr = new List<Tok> { t[exprStart] }; }
                int removeEnd = exprEnd;
                // PERCENT and WITH TIES are only removed. TOP 10 PERCENT therefore limits the
                // result to 10 rows, and tied rows past the limit are left out, unlike in SQL
                // Server.
                if (removeEnd + 1 < t.Count && t[removeEnd + 1].Is("PERCENT")) removeEnd++;
                if (removeEnd + 2 < t.Count && t[removeEnd + 1].Is("WITH") && t[removeEnd + 2].Is("TIES")) removeEnd += 2;
                t.RemoveRange(j, removeEnd - j + 1);
                // find the end of this SELECT
                int depth = 0, k = j;
                for (; k < t.Count; k++)
                {
                    if (t[k].K == K.LP) depth++;
                    else if (t[k].K == K.RP) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && (t[k].IsAny("UNION", "EXCEPT", "INTERSECT") || t[k].K == K.Semi)) break;
                }
                var lim = new List<Tok> { Tok.Kw("LIMIT") };
                lim.AddRange(expr);
                t.InsertRange(k, lim);
            }
        }

        /// <summary>CROSS APPLY → CROSS JOIN LATERAL; OUTER APPLY x alias → LEFT JOIN LATERAL x alias ON TRUE.</summary>
        static void Apply(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!t[i + 1].Is("APPLY")) continue;
                if (t[i].Is("CROSS"))
                {
                    t[i] = Tok.Kw("CROSS"); t[i + 1] = Tok.Kw("JOIN LATERAL");
                }
                else if (t[i].Is("OUTER"))
                {
                    t[i] = Tok.Kw("LEFT"); t[i + 1] = Tok.Kw("JOIN LATERAL");
                    int k = i + 2;
                    if (k < t.Count && t[k].K == K.LP) k = MatchParen(t, k) + 1;
                    else
                    {
                        while (k < t.Count && (t[k].K == K.Ident || t[k].K == K.Dot)) k++;
                        if (k < t.Count && t[k].K == K.LP) k = MatchParen(t, k) + 1;
                    }
                    if (k <= 0) continue;
                    if (k < t.Count && t[k].Is("AS")) k++;
                    if (k < t.Count && t[k].K == K.Ident && !IsClauseWord(t[k])) k++;
                    if (k < t.Count && t[k].K == K.LP) k = MatchParen(t, k) + 1;
                    t.Insert(k, Tok.Kw("ON TRUE"));
                }
            }
        }

        static bool IsClauseWord(Tok x) => x.IsAny("WHERE", "GROUP", "ORDER", "HAVING", "JOIN", "LEFT", "RIGHT", "INNER", "OUTER", "CROSS", "FULL", "UNION", "ON");

        /// <summary>fn(a, default, default) → fn(a): PostgreSQL takes the function's own defaults.</summary>
        static void DefaultArgs(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!(t[i].K == K.Ident && t[i + 1].K == K.LP) || t[i].IsAny("VALUES", "IN", "EXISTS")) continue;
                int close = MatchParen(t, i + 1);
                if (close < 0) continue;
                while (close - 2 >= i + 1 && t[close - 1].Is("DEFAULT") && (t[close - 2].K == K.Comma || t[close - 2].K == K.LP))
                {
                    if (t[close - 2].K == K.Comma) { t.RemoveRange(close - 2, 2); close -= 2; }
                    else { t.RemoveAt(close - 1); close--; }
                }
            }
        }

        /// <summary>fn(default, default, @d) → fn(NULL, NULL, @d): a default before a given argument (after DefaultArgs dropped the
        /// trailing ones) is passed as NULL, which the schema's functions take as "not given".</summary>
        static void LeadingDefaultArgs(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!(t[i].K == K.Ident && t[i + 1].K == K.LP) || t[i].IsAny("VALUES", "IN", "EXISTS")) continue;
                int close = MatchParen(t, i + 1);
                for (int j = i + 2; j + 1 < close; j++)
                    if (t[j].Is("DEFAULT") && (t[j - 1].K == K.Comma || t[j - 1].K == K.LP) && t[j + 1].K == K.Comma) t[j] = Tok.Raw("NULL");
            }
        }

        static void Globals(List<Tok> t)
        {
            // @@ERROR is always 0 here, whereas SQL Server gives the error number of the last
            // statement. @@IDENTITY is mapped to scope_identity(), while in SQL Server @@IDENTITY
            // also counts identity values made in other scopes, such as triggers.
            for (int i = 0; i < t.Count; i++)
                if (t[i].K == K.Sys && SysVars.TryGetValue(t[i].V, out var r)) t[i] = Tok.Raw(r);
        }

        /// <summary>FORMAT(d, f) → setup.sql's tsql_format; AS 'alias' → AS alias; in a condition, x = '' / x &lt;&gt; '' → ''::text, so that
        /// setup.sql's timestamp-text operators read '' as 1900-01-01 the way SQL Server does.</summary>
        static void TsqlForms(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (t[i].Is("FORMAT") && t[i + 1].K == K.LP) t[i] = Tok.Raw("tsql_format");
                if (t[i].Is("AS") && t[i + 1].K == K.Str) t[i + 1] = new Tok(K.Ident, PgIdent(t[i + 1].V), t[i + 1].V) { Quoted = true };
                if (!(t[i + 1].K == K.Str && t[i + 1].V == "" && t[i].K == K.Op && (t[i].T == "=" || t[i].T == "<>" || t[i].T == "!="))) continue;
                int depth = 0, k = i - 1;
                for (; k >= 0; k--)
                {
                    if (t[k].K == K.RP) depth++;
                    else if (t[k].K == K.LP) { if (depth-- == 0) break; }
                    else if (depth == 0 && (t[k].K == K.Comma || t[k].IsAny("WHERE", "ON", "WHEN", "AND", "OR", "HAVING", "NOT", "IF", "SET", "SELECT"))) break;
                }
                if (k >= 0 && t[k].IsAny("WHERE", "ON", "WHEN", "AND", "OR", "HAVING", "NOT", "IF")) t[i + 1] = Tok.Raw("''::text");
            }
        }

        /// <summary>(SELECT expr [AS alias] FROM … FOR XML PATH('')) → (SELECT string_agg(expr, '') FROM …).</summary>
        static void XmlPathAgg(List<Tok> t)
        {
            for (int i = 0; i + 5 < t.Count; i++)
            {
                if (!(t[i].Is("FOR") && t[i + 1].Is("XML") && t[i + 2].Is("PATH") && t[i + 3].K == K.LP && t[i + 4].K == K.Str && t[i + 4].V == "" && t[i + 5].K == K.RP)) continue;
                // string_agg joins the values as plain text, while FOR XML PATH('') in SQL Server
                // writes characters such as & and < as XML entities. Results that contain those
                // characters therefore differ from SQL Server's.
                t.RemoveRange(i, 6);
                int depth = 0, sel = i - 1, from = -1;
                for (; sel >= 0; sel--)
                {
                    if (t[sel].K == K.RP) depth++;
                    else if (t[sel].K == K.LP) depth--;
                    else if (depth == 0 && t[sel].Is("FROM")) from = sel;
                    else if (depth == 0 && t[sel].Is("SELECT")) break;
                }
                if (sel < 0 || from < 0) continue;
                int end = from;
                if (t[from - 2].Is("AS")) end = from - 2;
                else if (t[from - 1].K == K.Ident && t[from - 1].Quoted) end = from - 1;
                t.RemoveRange(end, from - end);
                t.Insert(end, new Tok(K.RP, ")"));
                t.Insert(end, Tok.Raw("''"));
                t.Insert(end, new Tok(K.Comma, ","));
                t.Insert(sel + 1, new Tok(K.LP, "("));
                t.Insert(sel + 1, Tok.Raw("string_agg"));
            }
        }

        // ------------------------------------------------------------------ helpers
        public static int MatchParen(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].K == K.LP) depth++;
                else if (t[i].K == K.RP && --depth == 0) return i;
            }
            return -1;
        }

        /// <summary>The comma-separated arguments between the parentheses at open..close.</summary>
        public static List<List<Tok>> SplitArgs(List<Tok> t, int open, int close)
        {
            var r = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (t[i].K == K.LP) depth++;
                if (t[i].K == K.RP) depth--;
                if (t[i].K == K.Comma && depth == 0) { r.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(t[i]);
            }
            if (cur.Count > 0 || r.Count > 0) r.Add(cur);
            return r;
        }

        /// <summary>Writes tokens as SQL; variables are handed to bind, which returns their placeholder.</summary>
        public static string ToSql(IEnumerable<Tok> toks, Func<Tok, string> bind = null)
        {
            var sb = new StringBuilder();
            Tok prev = null;
            foreach (var x in toks)
            {
                string text = (x.K == K.Var || (x.K == K.Sys)) && bind != null ? bind(x) : x.T;
                bool noSpace = prev == null || x.K == K.Dot || prev.K == K.Dot || x.K == K.Comma || x.K == K.RP || prev.K == K.LP
                               || (x.K == K.LP && prev.K == K.Ident);
                if (!noSpace) sb.Append(' ');
                sb.Append(text);
                prev = x;
            }
            return sb.ToString();
        }

        /// <summary>The names in the statement as written, by lower-case name, so result columns keep the case of the query.</summary>
        public static void CollectNames(IEnumerable<Tok> toks, Dictionary<string, string> names)
        {
            Tok prev = null;
            foreach (var x in toks)
            {
                if (x.K == K.Ident)
                {
                    var key = x.V.ToLowerInvariant();
                    bool afterAs = prev != null && prev.Is("AS");
                    if (afterAs || !names.ContainsKey(key)) names[key] = x.V;
                }
                prev = x;
            }
        }
    }
}
