// Stand-in for Microsoft SQL Server that hands the work to PostgreSQL.
// This file: one client connection's state on the PostgreSQL side, and the running of T-SQL
// batches, RPC calls and transaction requests there. Results are read whole from PostgreSQL and then
// written as TDS tokens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>A T-SQL error to be sent as an ERROR token.</summary>
    sealed class TsqlException : Exception
    {
        public int Number; public byte Class;
        public TsqlException(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
    }

    /// <summary>A batch variable or a parameter of the request.</summary>
    sealed class Variable
    {
        public string Name;
        public string PgType;        // declared type (DECLARE), null for the client's parameters
        public object Value = DBNull.Value;
        public TdsType ClientType;   // the TDS type the client declared (RPC parameters)
        public bool Output;
        public int Ordinal;
    }

    sealed class RpcParam
    {
        public string Name; public TdsType Type; public object Value; public bool Output; public int Ordinal;
    }

    sealed class Backend : IDisposable
    {
        public static string PgConnectionString;
        public static string ServerName = "STANDIN";
        static readonly ConcurrentDictionary<uint, TableInfo> TableCache = new();
        static readonly ConcurrentDictionary<string, ProcInfo> ProcCache = new();
        static long nextTranId = 0;

        readonly NpgsqlConnection pg;
        public string Database;
        ulong tranId;
        bool inTran;
        bool noCount, fmtOnly, noBrowseTable;
        long lastRowCount;

        public Backend(string database)
        {
            pg = new NpgsqlConnection(PgConnectionString);
            pg.Open();
            Database = database;
            SetSearchPath(database);
        }

        public void Dispose() { try { pg.Dispose(); } catch { } }

        public bool InTransaction => inTran;
        public ulong TransactionId => tranId;

        void SetSearchPath(string db)
        {
            using var cmd = new NpgsqlCommand("SELECT set_config('search_path', $1, false)", pg);
            cmd.Parameters.Add(new NpgsqlParameter { Value = Rewriter.PgIdent(db) + ", public, pg_catalog" });
            cmd.ExecuteNonQuery();
        }

        /// <summary>sp_reset_connection: what a pooled connection gets when it is handed out again.</summary>
        public void Reset(TdsWriter w, string loginDatabase)
        {
            if (inTran) { Exec("ROLLBACK"); inTran = false; }
            noCount = fmtOnly = noBrowseTable = false;
            Exec("DISCARD TEMP");
            if (!string.Equals(Database, loginDatabase, StringComparison.OrdinalIgnoreCase)) UseDatabase(loginDatabase, w);
        }

        void Exec(string sql)
        {
            using var cmd = new NpgsqlCommand(sql, pg);
            cmd.ExecuteNonQuery();
        }

        void UseDatabase(string db, TdsWriter w)
        {
            SetSearchPath(db);
            var old = Database;
            Database = db;
            w?.EnvChangeString(1, db, old);
        }

        // =================================================================== entry points
        public void RunBatch(string sql, TdsWriter w) => RunTop(w, false, vars => RunStatements(Rewriter.Split(Rewriter.Lex(sql)), vars, w, TdsConst.Done));

        public void RunRpc(string procName, ushort procId, List<RpcParam> ps, TdsWriter w)
        {
            string name = procName?.ToLowerInvariant() ?? "";
            // Procedure id 10 is the TDS id for sp_executesql. Other RPCs sent by id only, such as
            // sp_prepare (11) or sp_execute (12), are not run: an id with no name gives error 2812
            // below.
            if (procId == 10) name = "sp_executesql";
            if (name == "sp_executesql" || name.EndsWith(".sp_executesql"))
            {
                var vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
                string sql = ps.Count > 0 ? Convert.ToString(ps[0].Value is DBNull ? "" : ps[0].Value) : "";
                foreach (var p in ps.Skip(2))
                    vars[p.Name] = new Variable { Name = p.Name, Value = p.Value, ClientType = p.Type, Output = p.Output, Ordinal = p.Ordinal };
                RunTop(w, true, _ =>
                {
                    RunStatements(Rewriter.Split(Rewriter.Lex(sql)), vars, w, TdsConst.DoneInProc);
                }, () =>
                {
                    w.ReturnStatus(0);
                    foreach (var v in vars.Values.Where(v => v.Output).OrderBy(v => v.Ordinal))
                        w.ReturnValue(v.Ordinal, v.Name, NullableForm(v.ClientType), Coerce(v.Value, v.ClientType));
                });
                return;
            }
            if (procId != 0 && string.IsNullOrEmpty(procName))
                throw new TsqlException(2812, $"Could not find stored procedure with id {procId} (the stand-in runs sp_executesql only).");

            // a stored procedure by name: a PostgreSQL function in the database's schema
            var args = ps.Select(p => new ProcArg
            {
                Name = p.Name?.TrimStart('@'),
                Value = p.Value,
                Output = p.Output,
                Param = p,
            }).ToList();
            RunTop(w, true, vars => CallProc(Rewriter.Lex(procName), args, vars, w, TdsConst.DoneInProc), () =>
            {
                w.ReturnStatus(lastReturnStatus);
                foreach (var a in args.Where(a => a.Output))
                    w.ReturnValue(a.Param.Ordinal, a.Param.Name, NullableForm(a.Param.Type), Coerce(a.Value, a.Param.Type));
            });
        }

        int lastReturnStatus;

        /// <summary>Runs the work, turns errors into ERROR tokens, and closes the reply with DONE / DONEPROC.</summary>
        void RunTop(TdsWriter w, bool rpc, Action<Dictionary<string, Variable>> work, Action afterRpc = null)
        {
            var vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
            bool failed = false;
            lastReturnStatus = 0;
            // SET options made inside a procedure or sp_executesql last only for that call, as in SQL Server
            var saved = (noCount, fmtOnly, noBrowseTable);
            try
            {
                work(vars);
            }
            catch (ReturnSignal) { }
            catch (Exception e)
            {
                failed = true;
                WriteError(w, e);
            }
            // an error ends the batch; SQL Server compiles a batch before it runs, so a batch that fails on a missing
            // column or table never ran its SETs either (FillSchema's SET FMTONLY ON … OFF)
            if (rpc || failed) (noCount, fmtOnly, noBrowseTable) = saved;
            if (rpc)
            {
                if (!failed) afterRpc?.Invoke();
                w.Done(TdsConst.DoneProc, (ushort)(failed ? TdsConst.DoneError : 0), 0, 0);
            }
            else w.Done(TdsConst.Done, (ushort)(failed ? TdsConst.DoneError : 0), 0, 0);
        }

        public void WriteError(TdsWriter w, Exception e)
        {
            int number = 50000; byte cls = 16; string msg = e.Message;
            switch (e)
            {
                case TsqlException t: number = t.Number; cls = t.Class; break;
                case PostgresException p:
                    (number, msg) = MapPgError(p);
                    break;
                case NpgsqlException n: number = 50000; break;
                default:
                    Log.Write("internal error: " + e);
                    break;
            }
            Log.Write($"error {number}: {msg}");
            w.Message(true, number, 1, cls, msg, ServerName, "", 1);
        }

        /// <summary>
        /// The error numbers follow SQL Server's, but several texts carry PostgreSQL's own message
        /// and so differ from what SQL Server sends. For example, 208 reads "Invalid object name: "
        /// followed by the PostgreSQL text, where SQL Server names only the object.
        /// </summary>
        static (int, string) MapPgError(PostgresException p)
        {
            string detail = string.IsNullOrEmpty(p.Detail) ? "" : " " + p.Detail;
            switch (p.SqlState)
            {
                case "23505": return (2627, $"Violation of PRIMARY KEY or UNIQUE KEY constraint '{p.ConstraintName}'. Cannot insert duplicate key in object '{p.SchemaName}.{p.TableName}'.{detail}");
                case "23502": return (515, $"Cannot insert the value NULL into column '{p.ColumnName}', table '{p.SchemaName}.{p.TableName}'; column does not allow nulls. INSERT fails.");
                case "23503": return (547, $"The statement conflicted with the FOREIGN KEY constraint \"{p.ConstraintName}\".{detail}");
                case "23514": return (547, $"The statement conflicted with the CHECK constraint \"{p.ConstraintName}\".");
                case "42P01": return (208, "Invalid object name: " + p.MessageText);
                case "42703": return (207, "Invalid column name: " + p.MessageText);
                case "42883": return (195, p.MessageText + (p.Hint != null ? " (" + p.Hint + ")" : ""));
                case "42601": return (102, "Incorrect syntax: " + p.MessageText + (p.Position > 0 ? " at position " + p.Position : ""));
                case "22001": return (8152, "String or binary data would be truncated. " + p.MessageText);
                case "22012": return (8134, "Divide by zero error encountered.");
                case "22P02": case "22007": case "22008": return (245, "Conversion failed: " + p.MessageText);
                case "22003": return (8115, "Arithmetic overflow error: " + p.MessageText);
                case "40P01": return (1205, "Transaction was deadlocked: " + p.MessageText);
                case "25P02": return (3930, "The current transaction cannot be committed and cannot support operations that write to the log file. " + p.MessageText);
                case "P0001": return (50000, p.MessageText);
                default: return (50000, p.MessageText + " (" + p.SqlState + ")");
            }
        }

        // =================================================================== transactions
        public void BeginTran(TdsWriter w, string isolation = null)
        {
            // Nested BEGIN TRANSACTION is refused here with error 3902. SQL Server accepts it,
            // raises @@TRANCOUNT by one, and commits only at the outermost COMMIT.
            if (inTran) throw new TsqlException(3902, "The stand-in does not nest transactions.");
            Exec("BEGIN" + (isolation != null ? " ISOLATION LEVEL " + isolation : ""));
            inTran = true;
            tranId = (ulong)System.Threading.Interlocked.Increment(ref nextTranId);
            w.EnvChangeBinary(8, BitConverter.GetBytes(tranId), Array.Empty<byte>());
        }

        public void EndTran(TdsWriter w, bool commit, string savepoint = null)
        {
            // Any name given with a rollback is taken as a savepoint in this stub. In SQL Server,
            // ROLLBACK TRANSACTION with the name of the outer transaction rolls back the whole
            // transaction, and only a savepoint name rolls back part of it; here that outer name
            // would reach PostgreSQL as a savepoint that was never made.
            if (!string.IsNullOrEmpty(savepoint) && !commit)
            {
                Exec("ROLLBACK TO SAVEPOINT " + Rewriter.PgIdent(savepoint));
                return;
            }
            if (!inTran)
            {
                if (commit) throw new TsqlException(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                throw new TsqlException(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            }
            Exec(commit ? "COMMIT" : "ROLLBACK");
            inTran = false;
            w.EnvChangeBinary((byte)(commit ? 9 : 10), Array.Empty<byte>(), BitConverter.GetBytes(tranId));
        }

        public void SaveTran(string name) => Exec("SAVEPOINT " + Rewriter.PgIdent(name));

        /// <summary>A transaction name in a transaction manager request: its length byte counts bytes, not characters.</summary>
        static string TmName(TdsReader r) => r.Ucs2(r.U8() / 2);

        /// <summary>A transaction manager request (packet type 0x0E).</summary>
        public void TransactionManager(TdsReader r, TdsWriter w)
        {
            ushort type = r.U16();
            bool failed = false;
            try
            {
                switch (type)
                {
                    case 5:   // TM_BEGIN_XACT
                        {
                            byte iso = r.U8();
                            // The transaction name in the request is read and dropped, so the
                            // transaction is opened without a name.
                            string name = r.Remaining > 0 ? TmName(r) : "";
                            BeginTran(w, IsolationName(iso));
                            break;
                        }
                    case 7:   // TM_COMMIT_XACT
                    case 8:   // TM_ROLLBACK_XACT
                        {
                            string name = r.Remaining > 0 ? TmName(r) : "";
                            byte flags = r.Remaining > 0 ? r.U8() : (byte)0;
                            EndTran(w, type == 7, type == 8 ? name : null);
                            if ((flags & 1) != 0)
                            {
                                byte iso = r.Remaining > 0 ? r.U8() : (byte)0;
                                if (r.Remaining > 0) TmName(r);
                                BeginTran(w, IsolationName(iso));
                            }
                            break;
                        }
                    case 9:   // TM_SAVE_XACT
                        SaveTran(TmName(r));
                        break;
                    default:
                        // Only begin, commit, rollback and save are handled. The other transaction
                        // manager requests, including the distributed-transaction ones that SQL
                        // Server answers, give error 8510 here.
                        throw new TsqlException(8510, "Distributed transactions are not supported by the stand-in.");
                }
            }
            catch (Exception e) { failed = true; WriteError(w, e); }
            w.Done(TdsConst.Done, (ushort)(failed ? TdsConst.DoneError : 0), 0, 0);
        }

        /// <summary>
        /// TDS isolation level 5, snapshot, runs as PostgreSQL REPEATABLE READ. Level 0 and unknown
        /// values give null, so BEGIN keeps the session's default level.
        /// </summary>
        static string IsolationName(byte iso) => iso switch
        {
            1 => "READ UNCOMMITTED", 2 => "READ COMMITTED", 3 => "REPEATABLE READ", 4 => "SERIALIZABLE", 5 => "REPEATABLE READ", _ => null,
        };

        // =================================================================== statements
        void RunStatements(List<List<Tok>> stmts, Dictionary<string, Variable> vars, TdsWriter w, byte doneToken)
        {
            foreach (var s in stmts)
            {
                if (s.Count == 0) continue;
                RunStatement(s, vars, w, doneToken);
            }
        }

        static readonly string[] StatementStarts = { "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "EXEC", "EXECUTE", "BEGIN", "RETURN", "PRINT",
                                                     "DECLARE", "IF", "WITH", "COMMIT", "ROLLBACK", "RAISERROR", "THROW", "TRUNCATE", "CREATE", "DROP" };

        void RunStatement(List<Tok> s, Dictionary<string, Variable> vars, TdsWriter w, byte doneToken)
        {
            var first = s[0];
            string verb = first.K == K.Ident && !first.Quoted ? first.Up : "";
            switch (verb)
            {
                case "SET": RunSet(s, vars); return;
                case "DECLARE": RunDeclare(s, vars); return;
                case "USE":
                    if (s.Count < 2) throw new TsqlException(102, "Incorrect syntax near 'USE'.");
                    UseDatabase(s[1].V, w);
                    return;
                case "BEGIN":
                    if (s.Count >= 2 && s[1].IsAny("TRAN", "TRANSACTION")) { BeginTran(w); return; }
                    if (s.Count == 1) return;
                    if (s.Count >= 2 && s[s.Count - 1].Is("END")) { RunStatements(Rewriter.Split(s.GetRange(1, s.Count - 2)), vars, w, doneToken); return; }
                    // A statement that starts with BEGIN but does not end with END is refused, for
                    // example a TRY … CATCH block whose last token is CATCH. SQL Server runs TRY …
                    // CATCH blocks.
                    throw new TsqlException(102, "BEGIN … END blocks are not supported by the stand-in here.");
                case "END": return;
                case "COMMIT": EndTran(w, true); return;
                case "ROLLBACK":
                    EndTran(w, false, s.Count >= 3 && s[1].IsAny("TRAN", "TRANSACTION") ? s[2].V : null);
                    return;
                case "SAVE": SaveTran(s.Count >= 3 ? s[2].V : "sp"); return;
                case "PRINT":
                    {
                        var v = Eval(s.Skip(1).ToList(), vars);
                        w.Message(false, 0, 1, 0, TdsWriter.ToText(v), ServerName, "", 1);
                        return;
                    }
                case "RAISERROR":
                    {
                        var args = s.Count > 1 && s[1].K == K.LP ? Rewriter.SplitArgs(s, 1, Rewriter.MatchParen(s, 1)) : new List<List<Tok>> { s.Skip(1).ToList() };
                        var msg = TdsWriter.ToText(Eval(args[0], vars));
                        int sev = args.Count > 1 ? Convert.ToInt32(Eval(args[1], vars), CultureInfo.InvariantCulture) : 16;
                        if (sev <= 10) { w.Message(false, 50000, 1, (byte)sev, msg, ServerName, "", 1); return; }
                        // Severities above 16 are sent with class 16 here, while SQL Server keeps
                        // the severity it was given. The state argument and any message arguments
                        // are ignored, so printf-style placeholders such as %d stay in the text;
                        // SQL Server would fill them in.
                        throw new TsqlException(50000, msg, (byte)Math.Min(sev, 16));
                    }
                case "THROW":
                    {
                        var args = Rewriter.SplitArgs(new List<Tok> { new Tok(K.LP, "(") }.Concat(s.Skip(1)).Append(new Tok(K.RP, ")")).ToList(), 0, s.Count);
                        // THROW with no arguments gives error 50000 with the text THROW here. In
                        // SQL Server, inside a CATCH block, it rethrows the error being handled.
                        // The state argument is ignored.
                        if (args.Count < 2) throw new TsqlException(50000, "THROW");
                        throw new TsqlException(Convert.ToInt32(Eval(args[0], vars)), TdsWriter.ToText(Eval(args[1], vars)));
                    }
                // RETURN stops the batch or call at once, but any value after it is dropped. The
                // return status stays 0, or whatever a called function set, whereas SQL Server
                // reports RETURN n as the status.
                case "RETURN": throw new ReturnSignal();
                case "EXEC": case "EXECUTE": RunExec(s, vars, w, doneToken); return;
                case "IF": RunIf(s, vars, w, doneToken); return;
            }
            RunSql(s, vars, w, doneToken);
        }

        sealed class ReturnSignal : Exception { }

        /// <summary>IF cond stmt [ELSE stmt] [more statements].</summary>
        void RunIf(List<Tok> s, Dictionary<string, Variable> vars, TdsWriter w, byte doneToken)
        {
            int depth = 0, condEnd = -1;
            for (int i = 1; i < s.Count; i++)
            {
                if (s[i].K == K.LP) depth++; else if (s[i].K == K.RP) depth--;
                else if (depth == 0 && s[i].K == K.Ident && !s[i].Quoted && s[i].IsAny(StatementStarts)) { condEnd = i; break; }
            }
            if (condEnd < 0) throw new TsqlException(102, "Incorrect syntax near 'IF'.");
            var cond = s.GetRange(1, condEnd - 1);
            var rest = s.GetRange(condEnd, s.Count - condEnd);
            var (thenPart, afterThen) = TakeOne(rest);
            List<Tok> elsePart = null, after = afterThen;
            if (afterThen.Count > 0 && afterThen[0].Is("ELSE"))
                (elsePart, after) = TakeOne(afterThen.Skip(1).ToList());
            var condSql = new List<Tok> { Tok.Kw("CASE WHEN") };
            condSql.AddRange(cond);
            condSql.Add(Tok.Kw("THEN 1 ELSE 0 END"));
            bool yes = Convert.ToInt32(Eval(condSql, vars)) == 1;
            var chosen = yes ? thenPart : elsePart;
            if (chosen != null) RunStatements(Rewriter.Split(chosen), vars, w, doneToken);
            if (after.Count > 0) RunStatements(Rewriter.Split(after), vars, w, doneToken);
        }

        /// <summary>The first statement (or BEGIN … END block) of the tokens, and what follows it.</summary>
        static (List<Tok>, List<Tok>) TakeOne(List<Tok> t)
        {
            if (t.Count == 0) return (t, t);
            if (t[0].Is("BEGIN") && !(t.Count > 1 && t[1].IsAny("TRAN", "TRANSACTION")))
            {
                int nest = 0;
                for (int i = 0; i < t.Count; i++)
                {
                    if (t[i].IsAny("BEGIN", "CASE")) nest++;
                    else if (t[i].Is("END") && --nest == 0)
                        return (t.GetRange(1, i - 1), t.Skip(i + 1).ToList());
                }
                throw new TsqlException(102, "BEGIN without END.");
            }
            // the first statement ends where the splitter would start the next one (or at ELSE)
            int depth = 0;
            for (int i = 1; i < t.Count; i++)
            {
                if (t[i].K == K.LP) depth++; else if (t[i].K == K.RP) depth--;
                else if (depth == 0 && t[i].Is("ELSE")) return (t.GetRange(0, i), t.Skip(i).ToList());
            }
            var parts = Rewriter.Split(t);
            var firstPart = parts[0];
            return (firstPart, t.Skip(firstPart.Count).ToList());
        }

        // ------------------------------------------------------------------- SET
        void RunSet(List<Tok> s, Dictionary<string, Variable> vars)
        {
            if (s.Count >= 2 && s[1].K == K.Var)
            {
                var v = GetVar(vars, s[1].V);
                int eq = s.FindIndex(2, x => x.K == K.Op);
                if (eq < 0) throw new TsqlException(102, "Incorrect syntax near SET.");
                var expr = s.Skip(eq + 1).ToList();
                string op = s[eq].T;
                if (op.Length == 2 && op[1] == '=')
                {
                    expr.Insert(0, new Tok(K.LP, "("));
                    expr.Insert(0, new Tok(K.Op, op.Substring(0, 1)));
                    expr.Insert(0, s[1]);
                    expr.Add(new Tok(K.RP, ")"));
                }
                v.Value = Eval(expr, vars, v.PgType);
                return;
            }
            string opt = s.Count >= 2 ? s[1].Up : "";
            bool on = s.Count >= 3 && s[s.Count - 1].Is("ON");
            switch (opt)
            {
                case "NOCOUNT": noCount = on; break;
                case "FMTONLY": fmtOnly = on; break;
                case "NO_BROWSETABLE": noBrowseTable = on; break;
                case "DATEFORMAT":
                    {
                        // Only the first letter of the DATEFORMAT value counts. dmy and dym both
                        // become PostgreSQL DMY, ydm becomes YMD, and mdy and myd become MDY; SQL
                        // Server treats all six orders differently.
                        string f = s.Count >= 3 ? s[2].V.ToLowerInvariant() : "mdy";
                        Exec("SET DateStyle = 'ISO, " + (f.StartsWith("d") ? "DMY" : f.StartsWith("y") ? "YMD" : "MDY") + "'");
                        break;
                    }
                // These options are accepted and have no effect. With XACT_ABORT ON an error does
                // not roll back the transaction, and SET TRANSACTION ISOLATION LEVEL leaves the
                // level as it was, unlike in SQL Server.
                default: break;   // ARITHABORT, ANSI_*, QUOTED_IDENTIFIER, XACT_ABORT, TRANSACTION ISOLATION LEVEL, IDENTITY_INSERT …: nothing to do
            }
        }

        // ------------------------------------------------------------------- DECLARE
        void RunDeclare(List<Tok> s, Dictionary<string, Variable> vars)
        {
            var items = Rewriter.SplitArgs(new List<Tok> { new Tok(K.LP, "(") }.Concat(s.Skip(1)).Append(new Tok(K.RP, ")")).ToList(), 0, s.Count);
            foreach (var item in items)
            {
                if (item.Count < 2 || item[0].K != K.Var) throw new TsqlException(102, "Incorrect syntax near DECLARE.");
                int k = 1;
                if (item[k].Is("AS")) k++;
                // DECLARE @t TABLE is refused here; SQL Server supports table variables.
                if (item[k].Is("TABLE")) throw new TsqlException(102, "Table variables are not supported by the stand-in.");
                int eq = item.FindIndex(k, x => x.K == K.Op && x.T == "=");
                var typeToks = item.GetRange(k, (eq < 0 ? item.Count : eq) - k);
                var v = new Variable { Name = item[0].V, PgType = Rewriter.MapType(typeToks) };
                vars[v.Name] = v;
                if (eq >= 0) v.Value = Eval(item.Skip(eq + 1).ToList(), vars, v.PgType);
            }
        }

        static Variable GetVar(Dictionary<string, Variable> vars, string name)
        {
            if (vars.TryGetValue(name, out var v)) return v;
            throw new TsqlException(137, $"Must declare the scalar variable \"{name}\".", 15);
        }

        // ------------------------------------------------------------------- expressions
        /// <summary>Evaluates a T-SQL expression by selecting it on PostgreSQL.</summary>
        object Eval(List<Tok> expr, Dictionary<string, Variable> vars, string pgType = null)
        {
            var t = new List<Tok> { Tok.Kw("SELECT") };
            t.AddRange(expr);
            var rw = Rewriter.Rewrite(t);
            var (sql, ps) = Bind(rw, vars);
            if (pgType != null) sql = "SELECT CAST((" + sql.Substring("SELECT".Length) + ") AS " + pgType + ")";
            using var cmd = new NpgsqlCommand(sql, pg);
            cmd.Parameters.AddRange(ps.ToArray());
            var r = RunGuarded(() => cmd.ExecuteScalar());
            return r ?? DBNull.Value;
        }

        /// <summary>Writes the statement's SQL with $n placeholders and the parameter values.</summary>
        (string, List<NpgsqlParameter>) Bind(List<Tok> toks, Dictionary<string, Variable> vars)
        {
            var ps = new List<NpgsqlParameter>();
            var index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            string sql = Rewriter.ToSql(toks, x =>
            {
                if (x.K == K.Sys)
                {
                    switch (x.Up)
                    {
                        case "@@ROWCOUNT": return lastRowCount.ToString(CultureInfo.InvariantCulture);
                        // @@TRANCOUNT is only ever 0 or 1 here because transactions do not nest.
                        // In SQL Server it counts the open nesting levels.
                        case "@@TRANCOUNT": return inTran ? "1" : "0";
                        // @@VERSION gives fixed text. Any @@ name other than these three is error
                        // 137, while SQL Server supports others such as @@IDENTITY, @@ERROR and
                        // @@SPID.
                        case "@@VERSION": return "'Microsoft SQL Server 2016 (stand-in over PostgreSQL)'";
                        default: throw new TsqlException(137, $"The global variable {x.V} is not supported by the stand-in.");
                    }
                }
                var v = GetVar(vars, x.V);
                if (!index.TryGetValue(v.Name, out int n))
                {
                    ps.Add(ToNpgsql(v));
                    n = ps.Count;
                    index[v.Name] = n;
                }
                return v.PgType != null ? $"CAST(${n} AS {v.PgType})" : "$" + n;
            });
            return (sql, ps);
        }

        /// <summary>PostgreSQL text can't hold NUL, which SQL Server's strings can (files kept as text): it is kept as this private-use character and given back as NUL.</summary>
        const char Nul = '\uE000';

        /// <summary>Client values go as untyped text where T-SQL would convert them implicitly, so PostgreSQL infers the type.</summary>
        static NpgsqlParameter ToNpgsql(Variable v)
        {
            object val = v.Value ?? DBNull.Value;
            switch (val)
            {
                case DBNull _: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = DBNull.Value };
                case DateTime d: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Timestamp, Value = DateTime.SpecifyKind(d, DateTimeKind.Unspecified) };
                case DateTimeOffset o: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.TimestampTz, Value = o.UtcDateTime };
                case byte[] b: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Bytea, Value = b };
                case TimeSpan ts: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Time, Value = ts };
                case bool bo: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = bo ? "1" : "0" };
                case string s: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = s.Replace('\0', Nul) };
                default: return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = TdsWriter.ToText(val) };
            }
        }

        /// <summary>Inside a transaction each statement runs under a savepoint, so that an error leaves the transaction usable, as in SQL Server.</summary>
        T RunGuarded<T>(Func<T> f)
        {
            if (!inTran) return f();
            Exec("SAVEPOINT tsql_stmt");
            try
            {
                var r = f();
                Exec("RELEASE SAVEPOINT tsql_stmt");
                return r;
            }
            catch (PostgresException)
            {
                try { Exec("ROLLBACK TO SAVEPOINT tsql_stmt"); } catch { }
                throw;
            }
        }

        // ------------------------------------------------------------------- plain SQL statements
        sealed class ResultSet
        {
            public List<TdsWriter.Col> Cols = new();
            public List<object[]> Rows = new();
            public List<string[]> Tables = new();
            public int RecordsAffected = -1;
        }

        void RunSql(List<Tok> s, Dictionary<string, Variable> vars, TdsWriter w, byte doneToken)
        {
            var rw = Rewriter.Rewrite(s);
            string verb = s[0].Up;
            if (verb == "WITH") verb = s.FirstOrDefault(x => x.IsAny("SELECT", "INSERT", "UPDATE", "DELETE"))?.Up ?? "SELECT";
            bool isDdl = verb == "CREATE" || verb == "ALTER" || verb == "DROP" || verb == "TRUNCATE";

            // SELECT @v = expr, … FROM …: assignment, no result set (@v += expr and @v = @v + expr append every row's value)
            List<Variable> targets = null;
            var appends = new List<bool>();
            if (verb == "SELECT" && rw.Count > 2 && rw[1].K == K.Var && rw[2].K == K.Op && (rw[2].T == "=" || rw[2].T == "+="))
            {
                targets = new List<Variable>();
                int depth = 0;
                for (int i = 1; i < rw.Count; i++)
                {
                    if (rw[i].K == K.LP) depth++; else if (rw[i].K == K.RP) depth--;
                    if (depth != 0) continue;
                    if (rw[i].IsAny("FROM", "WHERE", "GROUP", "ORDER", "HAVING", "LIMIT", "UNION")) break;
                    bool itemStart = rw[i - 1].Is("SELECT") || rw[i - 1].K == K.Comma;
                    if (itemStart && rw[i].K == K.Var && i + 1 < rw.Count && rw[i + 1].K == K.Op && (rw[i + 1].T == "=" || rw[i + 1].T == "+="))
                    {
                        var v = GetVar(vars, rw[i].V);
                        // @s = @s + expr on a string variable appends too (SQL Server assigns once per row)
                        bool self = rw[i + 1].T == "=" && i + 3 < rw.Count && rw[i + 2].K == K.Var && string.Equals(rw[i + 2].V, rw[i].V, StringComparison.OrdinalIgnoreCase)
                            && rw[i + 3].K == K.Op && rw[i + 3].T == "+" && (v.PgType == "text" || (v.PgType ?? "").Contains("char"));
                        targets.Add(v);
                        appends.Add(rw[i + 1].T == "+=" || self);
                        rw.RemoveRange(i, self ? 4 : 2);
                    }
                }
            }

            if (fmtOnly && verb != "SELECT") { return; }

            var names = new Dictionary<string, string>();
            Rewriter.CollectNames(s, names);
            var (sql, ps) = Bind(rw, vars);
            Log.Sql(sql);
            var rs = RunGuarded(() => Query(sql, ps, fmtOnly && targets == null, names));
            if (isDdl) { TableCache.Clear(); ProcCache.Clear(); }

            if (targets != null)
            {
                var before = targets.Select(v => v.Value).ToList();
                if (rs.Rows.Count > 0)
                {
                    var last = rs.Rows[rs.Rows.Count - 1];
                    for (int i = 0; i < targets.Count && i < last.Length; i++) targets[i].Value = last[i] ?? DBNull.Value;
                }
                for (int i = 0; i < targets.Count; i++)
                    if (appends[i]) targets[i].Value = Convert.ToString(before[i]) + string.Concat(rs.Rows.Select(r => Convert.ToString(r[i])));
                lastRowCount = rs.Rows.Count;
                return;
            }

            if (rs.Cols.Count > 0)
            {
                WriteResult(w, rs);
                lastRowCount = rs.Rows.Count;
                w.Done(doneToken, (ushort)(TdsConst.DoneMore | (noCount || fmtOnly ? 0 : TdsConst.DoneCount)), TdsConst.CmdSelect, rs.Rows.Count);
            }
            else
            {
                ushort cmd = verb switch { "INSERT" => TdsConst.CmdInsert, "UPDATE" => TdsConst.CmdUpdate, "DELETE" => TdsConst.CmdDelete, _ => (ushort)0 };
                long n = Math.Max(0, rs.RecordsAffected);
                lastRowCount = n;
                bool counted = !noCount && (cmd != 0 || (verb == "SELECT" && rs.RecordsAffected >= 0));
                w.Done(doneToken, (ushort)(TdsConst.DoneMore | (counted ? TdsConst.DoneCount : 0)), cmd == 0 ? TdsConst.CmdSelect : cmd, n);
            }
        }

        void WriteResult(TdsWriter w, ResultSet rs)
        {
            w.ColMetadata(rs.Cols);
            if (noBrowseTable) w.TabNameColInfo(rs.Tables, rs.Cols);
            foreach (var row in rs.Rows) w.Row(rs.Cols, row);
        }

        ResultSet Query(string sql, List<NpgsqlParameter> ps, bool schemaOnly, Dictionary<string, string> names)
        {
            var rs = new ResultSet();
            var oids = new List<uint>(); var attnums = new List<short>(); var pgTypes = new List<string>();
            var sizes = new List<int?>(); var precs = new List<int?>(); var scales = new List<int?>();
            using (var cmd = new NpgsqlCommand(sql, pg))
            {
                cmd.Parameters.AddRange(ps.ToArray());
                using var r = cmd.ExecuteReader(schemaOnly ? System.Data.CommandBehavior.SchemaOnly : System.Data.CommandBehavior.Default);
                if (r.FieldCount > 0)
                {
                    var schema = r.GetColumnSchema();
                    foreach (var c in schema)
                    {
                        string name = c.ColumnName ?? "";
                        if (name == "?column?") name = "";
                        if (names.TryGetValue(name, out var orig)) name = orig;
                        rs.Cols.Add(new TdsWriter.Col { Name = name });
                        oids.Add(c.TableOID); attnums.Add(c.ColumnAttributeNumber ?? 0);
                        pgTypes.Add(c.DataTypeName); sizes.Add(c.ColumnSize); precs.Add(c.NumericPrecision); scales.Add(c.NumericScale);
                    }
                    if (!schemaOnly)
                    {
                        while (r.Read())
                        {
                            var row = new object[r.FieldCount];
                            for (int i = 0; i < row.Length; i++)
                            {
                                if (r.IsDBNull(i)) { row[i] = null; continue; }
                                try { row[i] = r.GetValue(i); }
                                catch (Exception) { row[i] = r.GetFieldValue<string>(i); }
                                if (row[i] is string text && text.IndexOf(Nul) >= 0) row[i] = text.Replace(Nul, '\0');
                            }
                            rs.Rows.Add(row);
                        }
                    }
                }
                while (r.NextResult()) { }
                rs.RecordsAffected = r.RecordsAffected;
            }
            // column types and the table facts (nullability, identity, keys)
            for (int i = 0; i < rs.Cols.Count; i++)
            {
                var col = rs.Cols[i];
                col.Type = MapPgType(pgTypes[i], sizes[i], precs[i], scales[i], rs.Rows, i);
                if (oids[i] != 0 && attnums[i] > 0)
                {
                    var ti = GetTable(oids[i]);
                    if (ti != null && ti.Columns.TryGetValue(attnums[i], out var ci))
                    {
                        // NOT NULL as the table says, unless a NULL came anyway (outer joins)
                        col.Nullable = !ci.NotNull || rs.Rows.Any(row => row[i] == null);
                        col.Identity = ci.Identity;
                        col.Updatable = !ci.Identity;
                        col.IsKey = ci.Key;
                        if (ci.Type == "tbit") col.Type = TdsType.Bit();
                        if (!col.Nullable) col.Type = col.Type.FixedForm();
                        int ti1 = rs.Tables.FindIndex(p => p[0] == ti.Schema && p[2] == ti.Name);
                        if (ti1 < 0) { rs.Tables.Add(new[] { ti.Schema, "dbo", ti.Name }); ti1 = rs.Tables.Count - 1; }
                        col.TableIndex = ti1 + 1;
                        if (!string.Equals(col.Name, ci.Name, StringComparison.Ordinal)) col.BaseColumn = ci.Name;
                        continue;
                    }
                }
                col.IsExpression = true;
            }
            return rs;
        }

        static TdsType MapPgType(string pgType, int? size, int? prec, int? scale, List<object[]> rows, int i)
        {
            pgType = (pgType ?? "text").ToLowerInvariant();
            if (pgType.EndsWith("[]")) return TdsType.NVarChar(0);
            int paren = pgType.IndexOf('(');
            string baseType = paren > 0 ? pgType.Substring(0, paren).Trim() : pgType;
            switch (baseType)
            {
                case "smallint": return TdsType.Int(2);
                case "integer": return TdsType.Int(4);
                case "bigint": case "oid": case "xid": return TdsType.Int(8);
                case "boolean": return TdsType.Bit();
                case "real": return TdsType.Float(4);
                case "double precision": return TdsType.Float(8);
                case "money": return TdsType.Decimal(19, 4);
                case "numeric":
                    {
                        if (prec.HasValue && prec > 0 && prec <= 38) return TdsType.Decimal((byte)prec.Value, (byte)(scale ?? 0));
                        int maxScale = 0, maxInt = 1;
                        foreach (var row in rows)
                        {
                            if (row[i] is decimal d)
                            {
                                int sc = (decimal.GetBits(d)[3] >> 16) & 0xFF;
                                maxScale = Math.Max(maxScale, sc);
                                var intPart = decimal.Truncate(Math.Abs(d)).ToString(CultureInfo.InvariantCulture);
                                maxInt = Math.Max(maxInt, intPart.Length);
                            }
                        }
                        maxScale = Math.Min(maxScale, 38 - Math.Min(maxInt, 38));
                        return TdsType.Decimal(38, (byte)maxScale);
                    }
                case "timestamp without time zone": case "timestamp with time zone": case "timestamp": case "timestamptz": return TdsType.DateTime2();
                case "date": return TdsType.Date();
                case "time without time zone": case "time": return TdsType.Time();
                case "uuid": return TdsType.Guid();
                case "bytea": return TdsType.VarBinary(0);
                case "character varying": case "character": case "varchar": case "bpchar": case "char":
                    return TdsType.NVarChar(size ?? 0);
                default: return TdsType.NVarChar(0);
            }
        }

        /// <summary>A value from PostgreSQL in the TDS type that the client declared for an OUTPUT parameter.</summary>
        static object Coerce(object v, TdsType t)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            try
            {
                switch (t.Type)
                {
                    case TdsConst.INTN: case TdsConst.INT1: case TdsConst.INT2: case TdsConst.INT4: case TdsConst.INT8: return Convert.ToInt64(v is bool b ? (b ? 1 : 0) : v, CultureInfo.InvariantCulture);
                    case TdsConst.BITN: case TdsConst.BIT: return TdsWriter.ToBool(v);
                    case TdsConst.FLTN: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    case TdsConst.DECIMALN: case TdsConst.NUMERICN: case TdsConst.MONEYN: return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                    case TdsConst.DATETIMN: case TdsConst.DATETIME2N: case TdsConst.DATEN: return TdsWriter.ToDateTime(v);
                    default: return v;
                }
            }
            catch { return v; }
        }

        /// <summary>The fixed-length parameter types have no *N form in a RETURNVALUE; they are sent as their nullable form.</summary>
        public static TdsType NullableForm(TdsType t)
        {
            switch (t.Type)
            {
                case TdsConst.INT1: return TdsType.Int(1);
                case TdsConst.INT2: return TdsType.Int(2);
                case TdsConst.INT4: return TdsType.Int(4);
                case TdsConst.INT8: return TdsType.Int(8);
                case TdsConst.BIT: return TdsType.Bit();
                case TdsConst.FLT4: return TdsType.Float(4);
                case TdsConst.FLT8: return TdsType.Float(8);
                case TdsConst.DATETIME: return new TdsType { Type = TdsConst.DATETIMN, MaxLen = 8 };
                case TdsConst.DATETIM4: return new TdsType { Type = TdsConst.DATETIMN, MaxLen = 4 };
                case TdsConst.MONEY: return new TdsType { Type = TdsConst.MONEYN, MaxLen = 8 };
                case TdsConst.MONEY4: return new TdsType { Type = TdsConst.MONEYN, MaxLen = 4 };
                case TdsConst.DECIMAL: case TdsConst.NUMERIC: return TdsType.Decimal(t.Precision, t.Scale);
                case TdsConst.TEXT: case TdsConst.NTEXT: case TdsConst.XML: return TdsType.NVarChar(0);
                case TdsConst.IMAGE: return TdsType.VarBinary(0);
                case TdsConst.NULLTYPE: return TdsType.NVarChar(0);
                default: return t;
            }
        }

        // =================================================================== catalog facts
        sealed class ColumnInfo { public string Name, Type; public bool NotNull, Identity, Key; }
        sealed class TableInfo { public string Schema, Name; public Dictionary<short, ColumnInfo> Columns = new(); }

        TableInfo GetTable(uint oid)
        {
            if (TableCache.TryGetValue(oid, out var ti)) return ti;
            const string q = @"SELECT n.nspname, c.relname, a.attnum, a.attname, a.attnotnull,
                (a.attidentity <> '' OR coalesce(pg_get_expr(d.adbin, d.adrelid), '') LIKE 'nextval(%') AS ident,
                EXISTS (SELECT 1 FROM pg_index i WHERE i.indrelid = c.oid AND i.indisprimary AND a.attnum = ANY (i.indkey)) AS iskey,
                format_type(a.atttypid, NULL) AS typ
                FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
                JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
                LEFT JOIN pg_attrdef d ON d.adrelid = c.oid AND d.adnum = a.attnum
                WHERE c.oid = $1";
            using var cmd = new NpgsqlCommand(q, pg);
            cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Oid, Value = oid });
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                ti ??= new TableInfo { Schema = r.GetString(0), Name = r.GetString(1) };
                ti.Columns[r.GetInt16(2)] = new ColumnInfo { Name = r.GetString(3), NotNull = r.GetBoolean(4), Identity = r.GetBoolean(5), Key = r.GetBoolean(6), Type = r.GetString(7) };
            }
            if (ti != null) TableCache[oid] = ti;
            return ti;
        }

        sealed class ProcInfo
        {
            public string Schema, Name;
            public List<string> ArgNames = new();     // all arguments, in order
            public List<char> ArgModes = new();       // i, o, b, v, t
            public bool ReturnsSet; public string ReturnType;
        }

        ProcInfo GetProc(string schema, string name)
        {
            string key = (schema ?? Database) + "." + name;
            if (ProcCache.TryGetValue(key, out var pi)) return pi;
            const string q = @"SELECT n.nspname, p.proname, coalesce(p.proargnames, '{}'), coalesce(p.proargmodes::text[], '{}'), p.proretset,
                format_type(p.prorettype, NULL), p.pronargs
                FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
                WHERE p.proname = $2 AND (n.nspname = $1 OR ($3 AND n.nspname = 'public'))
                ORDER BY (n.nspname = $1) DESC, p.pronargs DESC LIMIT 1";
            using var cmd = new NpgsqlCommand(q, pg);
            cmd.Parameters.Add(new NpgsqlParameter { Value = (schema ?? Database).ToLowerInvariant() });
            cmd.Parameters.Add(new NpgsqlParameter { Value = name.ToLowerInvariant() });
            cmd.Parameters.Add(new NpgsqlParameter { Value = schema == null });
            using var r = cmd.ExecuteReader();
            if (!r.Read()) return null;
            pi = new ProcInfo { Schema = r.GetString(0), Name = r.GetString(1), ReturnsSet = r.GetBoolean(4), ReturnType = r.GetString(5) };
            var argNames = r.GetFieldValue<string[]>(2);
            var modes = r.GetFieldValue<string[]>(3);
            int nargs = r.GetInt16(6);
            int total = Math.Max(argNames.Length, modes.Length == 0 ? nargs : modes.Length);
            for (int i = 0; i < total; i++)
            {
                pi.ArgNames.Add(i < argNames.Length ? argNames[i] : "");
                pi.ArgModes.Add(modes.Length == 0 ? 'i' : modes[i][0]);
            }
            ProcCache[key] = pi;
            return pi;
        }

        // =================================================================== procedures
        sealed class ProcArg
        {
            public string Name;          // T-SQL parameter name without @, or null for positional
            public object Value;
            public bool Output;
            public Variable Target;      // EXEC … @v OUTPUT
            public RpcParam Param;       // RPC call
            public List<Tok> Expr;       // EXEC argument to evaluate
        }

        /// <summary>EXEC [@ret =] proc arg, @x = arg, @y OUTPUT …</summary>
        void RunExec(List<Tok> s, Dictionary<string, Variable> vars, TdsWriter w, byte doneToken)
        {
            int k = 1;
            Variable retTarget = null;
            if (k + 1 < s.Count && s[k].K == K.Var && s[k + 1].T == "=") { retTarget = GetVar(vars, s[k].V); k += 2; }
            if (k < s.Count && s[k].K == K.LP)
            {
                // EXEC ('sql') / EXEC (@sql)
                int close = Rewriter.MatchParen(s, k);
                var text = TdsWriter.ToText(Eval(s.GetRange(k + 1, close - k - 1), vars));
                RunStatements(Rewriter.Split(Rewriter.Lex(text)), new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase), w, doneToken);
                return;
            }
            int nameStart = k;
            while (k < s.Count && (s[k].K == K.Ident || s[k].K == K.Dot)) k++;
            var nameToks = s.GetRange(nameStart, k - nameStart);
            var rest = s.Skip(k).ToList();
            var args = new List<ProcArg>();
            if (rest.Count > 0)
            {
                foreach (var a in Rewriter.SplitArgs(new List<Tok> { new Tok(K.LP, "(") }.Concat(rest).Append(new Tok(K.RP, ")")).ToList(), 0, rest.Count + 1))
                {
                    var pa = new ProcArg();
                    var e = a;
                    if (e.Count >= 2 && e[0].K == K.Var && e[1].T == "=") { pa.Name = e[0].V.TrimStart('@'); e = e.Skip(2).ToList(); }
                    if (e.Count >= 2 && e[e.Count - 1].IsAny("OUTPUT", "OUT")) { pa.Output = true; e = e.Take(e.Count - 1).ToList(); }
                    if (e.Count == 1 && e[0].Is("DEFAULT")) continue;
                    if (pa.Output && e.Count == 1 && e[0].K == K.Var) pa.Target = GetVar(vars, e[0].V);
                    pa.Expr = e;
                    args.Add(pa);
                }
            }
            string procName = string.Join("", nameToks.Select(x => x.V)).ToLowerInvariant();
            if (procName == "sp_executesql")
            {
                RunDynamic(args, vars, w, doneToken);
                return;
            }
            foreach (var a in args) a.Value = a.Target != null ? a.Target.Value : Eval(a.Expr, vars);
            CallProc(nameToks, args, vars, w, doneToken);
            foreach (var a in args) if (a.Target != null) a.Target.Value = a.Value;
            if (retTarget != null) retTarget.Value = lastReturnStatus;
        }

        /// <summary>EXEC sp_executesql @sql, N'@a int, @b varchar(10) OUTPUT', @a = 1, @b = @x OUTPUT</summary>
        void RunDynamic(List<ProcArg> args, Dictionary<string, Variable> vars, TdsWriter w, byte doneToken)
        {
            if (args.Count == 0) return;
            string sql = TdsWriter.ToText(Eval(args[0].Expr, vars));
            var inner = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
            var outer = new List<(Variable inner, Variable outer)>();
            if (args.Count > 1)
            {
                var decl = Rewriter.Lex(TdsWriter.ToText(Eval(args[1].Expr, vars)));
                var items = Rewriter.SplitArgs(new List<Tok> { new Tok(K.LP, "(") }.Concat(decl).Append(new Tok(K.RP, ")")).ToList(), 0, decl.Count + 1);
                for (int i = 0; i < items.Count; i++)
                {
                    var it = items[i];
                    if (it.Count == 0 || it[0].K != K.Var) continue;
                    var typeToks = it.Skip(1).Where(x => !x.IsAny("OUTPUT", "OUT")).ToList();
                    var v = new Variable { Name = it[0].V, PgType = Rewriter.MapType(typeToks) };
                    inner[v.Name] = v;
                    var a = args.Skip(2).FirstOrDefault(x => x.Name != null && ("@" + x.Name).Equals(v.Name, StringComparison.OrdinalIgnoreCase))
                            ?? (args.Count > i + 2 && args[i + 2].Name == null ? args[i + 2] : null);
                    if (a != null)
                    {
                        v.Value = a.Target != null ? a.Target.Value : Eval(a.Expr, vars);
                        if (a.Target != null) outer.Add((v, a.Target));
                    }
                }
            }
            RunStatements(Rewriter.Split(Rewriter.Lex(sql)), inner, w, doneToken);
            foreach (var (i, o) in outer) o.Value = i.Value;
        }

        /// <summary>
        /// Calls a procedure, which PostgreSQL holds as a function of the same name in the database's
        /// schema. A set-returning function gives a result set; OUT/INOUT parameters give the OUTPUT
        /// values (an OUT parameter named rows_affected is reported as the row count, one named
        /// return_value as the return status).
        /// </summary>
        void CallProc(List<Tok> nameToks, List<ProcArg> args, Dictionary<string, Variable> vars, TdsWriter w, byte doneToken)
        {
            var rw = Rewriter.Rewrite(nameToks).Where(x => x.K == K.Ident).ToList();
            string name = rw.Count > 0 ? rw[rw.Count - 1].V.ToLowerInvariant() : "";
            string schema = rw.Count > 1 ? rw[rw.Count - 2].V.ToLowerInvariant() : null;
            var pi = GetProc(schema, name);
            if (pi == null) throw new TsqlException(2812, $"Could not find stored procedure '{string.Join(".", rw.Select(x => x.V))}'.");

            var ps = new List<NpgsqlParameter>();
            var parts = new List<string>();
            var inArgs = pi.ArgNames.Select((n, i) => (n, m: pi.ArgModes[i])).Where(x => x.m == 'i' || x.m == 'b' || x.m == 'v').ToList();
            int positional = 0;
            var more = new Dictionary<string, string>();
            foreach (var a in args)
            {
                string pgName = a.Name?.ToLowerInvariant();
                if (pgName != null)
                {
                    int idx = pi.ArgNames.FindIndex(n => n == pgName);
                    // a T-SQL procedure takes up to 2100 parameters, a PostgreSQL function 100: the named arguments a
                    // function does not list go to its jsonb parameter "moreargs" as one object, when it has one
                    if (idx < 0 && pi.ArgNames.Contains("moreargs")) { more[pgName] = a.Value is DBNull || a.Value == null ? null : TdsWriter.ToText(a.Value); continue; }
                    if (idx < 0) throw new TsqlException(8145, $"{a.Name} is not a parameter for procedure {pi.Name}.");
                    if (pi.ArgModes[idx] == 'o') continue;
                }
                else
                {
                    if (positional >= inArgs.Count) throw new TsqlException(8144, $"Procedure or function {pi.Name} has too many arguments specified.");
                    pgName = inArgs[positional++].n;
                    a.Name = pgName;
                }
                ps.Add(ToNpgsql(new Variable { Value = a.Value }));
                parts.Add(Rewriter.PgIdent(pgName) + " => $" + ps.Count);
            }
            if (more.Count > 0)
            {
                ps.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Jsonb, Value = System.Text.Json.JsonSerializer.Serialize(more) });
                parts.Add("moreargs => $" + ps.Count);
            }
            string sql = $"SELECT * FROM {Rewriter.PgIdent(pi.Schema)}.{Rewriter.PgIdent(pi.Name)}({string.Join(", ", parts)})";
            Log.Sql(sql);
            bool outRow = !pi.ReturnsSet && pi.ArgModes.Any(m => m == 'o' || m == 'b');
            var rs = RunGuarded(() => Query(sql, ps, false, new Dictionary<string, string>()));
            // A call returns at most one result set here, the function's rows, whereas a SQL
            // Server procedure can return several. Any further results PostgreSQL sends are read
            // and dropped in Query.
            if (pi.ReturnsSet || (!outRow && pi.ReturnType != "void" && pi.ReturnType != "integer" && rs.Cols.Count > 0))
            {
                WriteResult(w, rs);
                w.Done(doneToken, (ushort)(TdsConst.DoneMore | (noCount ? 0 : TdsConst.DoneCount)), TdsConst.CmdSelect, rs.Rows.Count);
                lastRowCount = rs.Rows.Count;
                return;
            }
            if (!outRow)
            {
                if (pi.ReturnType == "integer" && rs.Rows.Count > 0 && rs.Rows[0][0] != null) lastReturnStatus = Convert.ToInt32(rs.Rows[0][0]);
                return;
            }
            if (rs.Rows.Count == 0) return;
            var row = rs.Rows[0];
            for (int i = 0; i < rs.Cols.Count; i++)
            {
                string col = rs.Cols[i].Name.ToLowerInvariant();
                if (col == "rows_affected")
                {
                    long n = row[i] == null ? 0 : Convert.ToInt64(row[i]);
                    lastRowCount = n;
                    if (!noCount) w.Done(doneToken, (ushort)(TdsConst.DoneMore | TdsConst.DoneCount), TdsConst.CmdUpdate, n);
                    continue;
                }
                if (col == "return_value") { lastReturnStatus = row[i] == null ? 0 : Convert.ToInt32(row[i]); continue; }
                var a = args.FirstOrDefault(x => x.Output && string.Equals(x.Name, col, StringComparison.OrdinalIgnoreCase));
                if (a != null) a.Value = row[i] ?? DBNull.Value;
            }
        }
    }

    static class Log
    {
        public static bool Verbose;
        static readonly object gate = new();
        public static void Write(string s) { lock (gate) Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + s); }
        public static void Sql(string s) { if (Verbose) Write("pg: " + s); }
    }
}
