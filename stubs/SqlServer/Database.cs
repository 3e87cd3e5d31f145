// Stand-in for Microsoft SQL Server, used to run the project here: the U8 database kept in one SQLite
// file, the few T-SQL rules SQLite lacks, and the two U8 stored procedures the jobs EXEC.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    /// <summary>A statement's outcome: a result set (Names != null), or rows affected (-1: not counted).</summary>
    internal sealed class StatementResult
    {
        public string[] Names, DeclTypes;
        public List<object[]> Rows;
        public long RowsAffected = -1;
    }

    /// <summary>An error answered to the client as a TDS ERROR token.</summary>
    internal sealed class SqlError : Exception
    {
        public int Number { get; }
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    internal sealed class Database : IDisposable
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(25);

        private readonly SqliteConnection conn;
        private readonly object sync = new object();
        private object txnOwner;   // the session whose transaction is open, if any

        public Database(string file)
        {
            conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
            conn.Open();
            lock (sync)
            {
                if (Convert.ToInt64(Run("SELECT count(*) FROM sqlite_master WHERE type = 'table'", null)[0].Rows[0][0]) == 0)
                {
                    RunScript("u8.sql");
                    RunScript("schema.sql");
                }
            }
        }

        public void Dispose() { lock (sync) conn.Dispose(); }

        private sqlite3 Db => conn.Handle;

        private void RunScript(string name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name);
            if (!File.Exists(path)) throw new FileNotFoundException("SQL script not found beside the stand-in", path);
            // Rule 1: a GO line ends a batch.
            foreach (string batch in Regex.Split(File.ReadAllText(path), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                try { Run(Translate(batch), null); }
                catch (SqlError e) { throw new InvalidOperationException($"{name}: {e.Message} in: {batch.Trim()}", e); }
            }
        }

        private const string SysColumns = @"(SELECT m.name AS object_id, p.name AS name, p.cid + 1 AS column_id,
  CASE WHEN upper(p.type) = 'INTEGER' THEN 'int' ELSE lower(trim(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END)) END AS user_type_id,
  CASE WHEN p.pk = 1 AND upper(p.type) = 'INTEGER' AND (SELECT count(*) FROM pragma_table_info(m.name) k WHERE k.pk > 0) = 1 THEN 1 ELSE 0 END AS is_identity,
  1 - p.""notnull"" AS is_nullable
 FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%')";

        /// <summary>T-SQL that SQLite lacks, rewritten.</summary>
        public static string Translate(string sql)
        {
            // Rule 2: an IDENTITY column becomes SQLite's auto-numbered INTEGER PRIMARY KEY (it must be declared PRIMARY KEY);
            // sys.columns tells it by that type: is_identity = 1.
            sql = Regex.Replace(sql, @"\b(BIG)?INT(EGER)?\s+IDENTITY(\s*\(\s*\d+\s*,\s*\d+\s*\))?", "INTEGER", RegexOptions.IgnoreCase);
            // Rule 3: the catalogue view sys.columns, over sqlite_master and pragma_table_info; object_id is the
            // table name and user_type_id the type name, so OBJECT_NAME() and TYPE_NAME() (rule 4) give them back as they are.
            sql = Regex.Replace(sql, @"\bsys\.columns\b", SysColumns, RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\b(OBJECT_NAME|TYPE_NAME)\s*\(", "(", RegexOptions.IgnoreCase);
        }

        // ---- requests, serialized; a session's open transaction keeps the others waiting ----

        private T Locked<T>(object session, Func<T> work)
        {
            lock (sync)
            {
                // Unlike SQL Server, which locks rows or pages and by default waits without limit,
                // an open transaction here blocks every statement from all other sessions, reads
                // included. A wait longer than 25 seconds fails with error 1222.
                DateTime until = DateTime.UtcNow + LockTimeout;
                while (txnOwner != null && txnOwner != session)
                {
                    TimeSpan left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(sync, left))
                        throw new SqlError(1222, "Lock request time out period exceeded.");
                }
                return work();
            }
        }

        public void Begin(object session) => Locked(session, () =>
        {
            // SQL Server nests a second BEGIN TRANSACTION by raising @@TRANCOUNT; here it is an
            // error, so the session must end its open transaction first.
            if (txnOwner == session) throw new SqlError(50000, "A transaction is already open on this connection.");
            Run("BEGIN", null);
            txnOwner = session;
            return 0;
        });

        /// <summary>Commits or rolls back the session's transaction; false when it has none.</summary>
        public bool End(object session, bool commit)
        {
            lock (sync)
            {
                if (txnOwner != session) return false;
                try
                {
                    if (raw.sqlite3_get_autocommit(Db) == 0) Run(commit ? "COMMIT" : "ROLLBACK", null);
                }
                finally
                {
                    if (raw.sqlite3_get_autocommit(Db) != 0) { txnOwner = null; Monitor.PulseAll(sync); }
                }
                return true;
            }
        }

        /// <summary>Runs a batch or sp_executesql statement: EXEC of a U8 procedure, else translated SQL on SQLite.</summary>
        public List<StatementResult> Execute(object session, string sql, IDictionary<string, object> prms)
            => Locked(session, () =>
            {
                var m = Regex.Match(sql, @"^\s*EXEC(?:UTE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?)[\s;]*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                return m.Success ? CallProcedure(m.Groups[1].Value, ParseArgs(m.Groups[2].Value, prms)) : Run(Translate(sql), prms);
            });

        // ---- SQLite ----

        private SqlError Error() => new SqlError(50000, raw.sqlite3_errmsg(Db).utf8_to_string());

        private List<StatementResult> Run(string sql, IDictionary<string, object> prms)
        {
            var results = new List<StatementResult>();
            string rest = sql;
            while (!string.IsNullOrWhiteSpace(rest))
            {
                if (raw.sqlite3_prepare_v2(Db, rest, out sqlite3_stmt stmt, out string tail) != raw.SQLITE_OK) throw Error();
                rest = tail;
                using (stmt)
                {
                    if (stmt.IsInvalid) continue;   // only blanks or comments
                    results.Add(Step(stmt, prms));
                }
            }
            return results;
        }

        private StatementResult Step(sqlite3_stmt stmt, IDictionary<string, object> prms)
        {
            for (int i = 1; i <= raw.sqlite3_bind_parameter_count(stmt); i++)
            {
                string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
                object value = null;
                if (name == null || prms == null || !prms.TryGetValue(name, out value))
                    throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
                Bind(stmt, i, value);
            }
            int cols = raw.sqlite3_column_count(stmt);
            var result = new StatementResult();
            if (cols > 0)
            {
                result.Names = new string[cols];
                result.DeclTypes = new string[cols];
                result.Rows = new List<object[]>();
                for (int c = 0; c < cols; c++)
                {
                    result.Names[c] = raw.sqlite3_column_name(stmt, c).utf8_to_string();
                    result.DeclTypes[c] = raw.sqlite3_column_decltype(stmt, c).utf8_to_string();
                }
            }
            int rc;
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
            {
                if (cols == 0) continue;
                var row = new object[cols];
                for (int c = 0; c < cols; c++)
                {
                    row[c] = raw.sqlite3_column_type(stmt, c) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, c),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, c),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, c).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, c).ToArray(),
                        _ => null,
                    };
                }
                result.Rows.Add(row);
            }
            if (rc != raw.SQLITE_DONE) throw Error();
            if (cols == 0 && Regex.IsMatch(raw.sqlite3_sql(stmt).utf8_to_string(), @"^(\s|--[^\n]*\n|/\*.*?\*/)*(INSERT|UPDATE|DELETE|REPLACE)\b",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline))
                result.RowsAffected = raw.sqlite3_changes(Db);
            return result;
        }

        private static void Bind(sqlite3_stmt stmt, int i, object v)
        {
            switch (v)
            {
                case null: case DBNull: raw.sqlite3_bind_null(stmt, i); break;
                case string s: raw.sqlite3_bind_text(stmt, i, s); break;
                case bool b: raw.sqlite3_bind_int64(stmt, i, b ? 1 : 0); break;
                // Unlike SQL Server's datetime, which keeps fractions of a second, a DateTime
                // parameter is stored as text to whole seconds, so 10:00:00.750 is saved as
                // 10:00:00.
                case DateTime d: raw.sqlite3_bind_text(stmt, i, d.ToString(DateFormat, CultureInfo.InvariantCulture)); break;
                // Decimal parameters are stored as double, so a value with more than about 15
                // significant digits is rounded, whereas SQL Server keeps decimals exact.
                case double or float or decimal: raw.sqlite3_bind_double(stmt, i, Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
                default: raw.sqlite3_bind_int64(stmt, i, Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
            }
        }

        private object Scalar(string sql, IDictionary<string, object> prms)
        {
            var rows = Run(sql, prms)[0].Rows;
            return rows.Count == 0 ? null : rows[0][0];
        }

        // ---- the U8 stored procedures ----

        private static List<object> ParseArgs(string text, IDictionary<string, object> prms)
        {
            var args = new List<object>();
            foreach (Match a in Regex.Matches(text, @"N?'(?:[^']|'')*'|[^,\s]+"))
            {
                string s = a.Value;
                if (s.EndsWith("'")) args.Add(s.Substring(s.IndexOf('\'') + 1, s.Length - s.IndexOf('\'') - 2).Replace("''", "'"));
                else if (s.StartsWith("@"))
                {
                    if (prms == null || !prms.TryGetValue(s, out object v)) throw new SqlError(137, $"Must declare the scalar variable \"{s}\".");
                    args.Add(v);
                }
                else if (s.Equals("NULL", StringComparison.OrdinalIgnoreCase)) args.Add(null);
                else args.Add(decimal.Parse(s, CultureInfo.InvariantCulture));
            }
            return args;
        }

        private static string Text(object v) => v is DateTime d ? d.ToString(DateFormat, CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);

        private List<StatementResult> CallProcedure(string name, List<object> args)
        {
            // Any other name EXECed in a batch fails with error 2812, system procedures such as
            // sp_executesql included, although SQL Server would run them.
            int count = name.ToUpperInvariant() switch { "U_PROC_CHECK_U8_INVENTORY" => 2, "U_PROC_CREATE_U8_SALES_OUT_STOCK" => 4, _ => -1 };
            if (count < 0) throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
            if (args.Count != count) throw new SqlError(8144, $"Procedure or function {name} expects {count} arguments, {args.Count} given.");
            var p = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["@start"] = Text(args[0]), ["@end"] = Text(args[1]) };
            const string Goods = @"
SELECT bn, name, nums AS qty FROM V_SM_MID_INOUTSTOCK_DETAIL
WHERE iostock_date >= @start AND iostock_date <= @end AND (@branch IS NULL OR branch_bn = @branch)
UNION ALL
SELECT bn, name, -nums FROM V_SM_MID_SALEAFTER_ITEMS
WHERE aftersale_date >= @start AND aftersale_date <= @end AND aftersale_type = '退货' AND (@branch IS NULL OR branch_bn = @branch)";
            if (count == 2)
            {
                p["@branch"] = null;
                return Run($@"SELECT DISTINCT g.bn AS shopex_bn, g.name AS shopex_name FROM ({Goods}) g
WHERE NOT EXISTS (SELECT 1 FROM MID_BASIC_DATA_REF r WHERE r.DocType = '存货' AND r.ShopExCode = g.bn)
ORDER BY g.bn", p);
            }

            string branch = Text(args[3]);
            p["@branch"] = branch;
            DateTime bizDate = args[2] is DateTime d ? d.Date : DateTime.Parse(Text(args[2]), CultureInfo.InvariantCulture).Date;
            List<StatementResult> Answer(int result, string message) => Run("SELECT @r AS iResult, @m AS cMessage",
                new Dictionary<string, object> { ["@r"] = result, ["@m"] = message });

            object wh = Scalar("SELECT U8Code FROM MID_BASIC_DATA_REF WHERE DocType = '仓库' AND ShopExCode = @branch", p);
            if (wh == null) return Answer(1, $"商派仓库[{branch}]没有对应的U8仓库（MID_BASIC_DATA_REF 仓库）");
            var lines = Run($@"SELECT r.U8Code, SUM(g.qty) FROM ({Goods}) g
JOIN MID_BASIC_DATA_REF r ON r.DocType = '存货' AND r.ShopExCode = g.bn
GROUP BY r.U8Code ORDER BY r.U8Code", p)[0].Rows;
            if (lines.Count == 0) return Answer(1, $"商派仓库[{branch}]在[{p["@start"]}]至[{p["@end"]}]没有可生成销售出库单的存货");

            Run("SAVEPOINT u8_proc", null);
            try
            {
                long id = Convert.ToInt64(Scalar("SELECT COALESCE(MAX(ID), 0) + 1 FROM RdRecord32", null));
                long autoId = Convert.ToInt64(Scalar("SELECT COALESCE(MAX(AutoID), 0) FROM rdrecords32", null));
                string code = id.ToString("D10");
                Run("INSERT INTO RdRecord32 (ID, cCode, cWhCode, dDate, cMemo) VALUES (@id, @code, @wh, @date, @memo)",
                    new Dictionary<string, object>
                    {
                        ["@id"] = id, ["@code"] = code, ["@wh"] = wh, ["@date"] = bizDate,
                        ["@memo"] = $"商派仓库{branch} {p["@start"]}~{p["@end"]}",
                    });
                foreach (object[] line in lines)
                    Run("INSERT INTO rdrecords32 (AutoID, ID, cInvCode, iQuantity) VALUES (@a, @id, @inv, @q)",
                        new Dictionary<string, object> { ["@a"] = ++autoId, ["@id"] = id, ["@inv"] = line[0], ["@q"] = line[1] });
                Run("RELEASE u8_proc", null);
                return Answer(0, $"生成U8销售出库单[{code}]成功：仓库{wh}，{lines.Count}行");
            }
            catch
            {
                Run("ROLLBACK TO u8_proc; RELEASE u8_proc", null);
                throw;
            }
        }
    }
}
