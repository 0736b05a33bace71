// Part of the SQL Server stand-in (see SqlClient.cs): rewrites the T-SQL forms that the jobs use for
// SQLite, binds parameters as SQL Server does (names without regard to case, unused ones ignored)
// and reads values by their declared SQL Server type.
// String literals are set aside before any rewrite and put back afterwards, so no rewrite reaches
// into them.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    internal static class SqlTranslator
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex Literal = new Regex(@"'(?:[^']|'')*'", Options);
        private static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0002");
        private static readonly Regex Top = new Regex(@"\bselect\s+(distinct\s+)?top\s*\(?\s*(\d+)\s*\)?\s+", Options);
        private static readonly Regex Exec = new Regex(@"^\s*exec(?:ute)?\s+([\w\.\[\]]+)\s*(.*?)\s*$", Options);
        private static readonly Regex Update = new Regex(@"^\s*update\s+([\w\.\[\]]+)\s+set\s", Options);
        private static readonly Regex FromTable = new Regex(@"^\s*([\w\.\[\]]+)(?:\s+(?:as\s+)?(?!(?:left|right|inner|outer|full|cross|join|where|on)\b)(\w+))?", Options);

        public static string FormatDate(DateTime value) => value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        /// <summary>The statements of a command text, split at semicolons outside literals and at GO lines.</summary>
        public static IEnumerable<string> Statements(string text)
        {
            List<string> literals = new List<string>();
            string masked = Mask(text, literals);
            // GO lines split statements here, whereas SqlClient sends GO to the server unchanged;
            // only client tools such as sqlcmd treat it as a batch separator, and it is not T-SQL.
            return Regex.Split(masked, @";|^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline).Where(s => s.Trim().Length > 0).Select(s => Unmask(s, literals)).ToList();
        }

        public static string Translate(string statement, SqliteConnection connection)
        {
            List<string> literals = new List<string>();
            string sql = Mask(statement, literals);
            Match exec = Exec.Match(sql);
            if (exec.Success)
            {
                return Translate(Procedure(exec, literals, connection), connection);
            }
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", Options);
            sql = Regex.Replace(sql, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)(\s+not\s+null)?(\s+primary\s+key)?", "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
            sql = Regex.Replace(sql, @"^\s*insert\s+(?!into\b)", "insert into ", Options);
            sql = Regex.Replace(sql, "\u0002\\s*\\+", "\u0002 ||");
            sql = Regex.Replace(sql, "\\+\\s*\u0001", "|| \u0001");
            sql = RewriteTop(sql);
            sql = RewriteUpdateFrom(sql);
            return Unmask(sql, literals);
        }

        /// <summary>Binds each parameter the statement names, matched by name without regard to case.</summary>
        public static void Bind(SqliteCommand command, string sql, List<SqlParameter> parameters)
        {
            string masked = Mask(sql, new List<string>());
            foreach (string name in Regex.Matches(masked, @"@\w+").Cast<Match>().Select(m => m.Value).Distinct())
            {
                SqlParameter parameter = parameters.LastOrDefault(p => string.Equals(Name(p.ParameterName), name, StringComparison.OrdinalIgnoreCase));
                if (parameter == null || parameter.Value == null)
                {
                    throw new SqlException("The parameterized query expects the parameter '" + name + "', which was not supplied.", null);
                }
                command.Parameters.AddWithValue(name, Store(parameter.Value));
            }
        }

        private static string Name(string name) => name.StartsWith("@") ? name : "@" + name;

        private static object Store(object value)
        {
            switch (value)
            {
                case DateTime date: return FormatDate(date);
                case bool flag: return flag ? 1L : 0L;
                // Decimals are bound as double, so values beyond about 15 significant digits lose
                // precision, unlike SQL Server's exact decimal.
                case decimal number: return (double)number;
                case Guid guid: return guid.ToString().ToUpperInvariant();
                case char letter: return letter.ToString();
                default: return value;
            }
        }

        /// <summary>The .NET type SqlClient gives a column of this declared type (or, for an expression, of this first value).</summary>
        public static Type ClrType(string declared, IEnumerable<object> values)
        {
            string type = Regex.Replace(declared ?? "", @"\(.*\)", "").Trim().ToLowerInvariant();
            switch (type)
            {
                case "bit": return typeof(bool);
                case "int": return typeof(int);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bigint": return typeof(long);
                case "decimal": case "numeric": case "money": case "smallmoney": return typeof(decimal);
                case "float": return typeof(double);
                case "datetime": case "datetime2": case "date": case "smalldatetime": return typeof(DateTime);
                case "uniqueidentifier": return typeof(Guid);
                case "char": case "nchar": case "varchar": case "nvarchar": case "ntext": return typeof(string);
            }
            List<object> present = values.Where(v => v != DBNull.Value).ToList();
            if (present.Count == 0 || present.Any(v => v is string)) return typeof(string);
            if (present.Any(v => v is byte[])) return typeof(byte[]);
            if (present.Any(v => v is double)) return typeof(decimal);
            return present.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? typeof(int) : typeof(long);
        }

        /// <summary>The value as SqlClient reads it; '' reads as 1900-01-01 from a datetime column, as SQL Server stores it.</summary>
        public static object Convert(object value, Type type)
        {
            if (value == null || value == DBNull.Value) return DBNull.Value;
            if (type == typeof(DateTime) && "".Equals(value)) return new DateTime(1900, 1, 1);
            if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(bool) && value is string text) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime) && value is string date) return DateTime.Parse(date, CultureInfo.InvariantCulture);
            if (type == typeof(Guid)) return Guid.Parse(value.ToString());
            if (type == typeof(byte[])) return value;
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static string Mask(string sql, List<string> literals)
        {
            return Literal.Replace(sql, m =>
            {
                literals.Add(m.Value);
                return "\u0001" + (literals.Count - 1) + "\u0002";
            });
        }

        private static string Unmask(string sql, List<string> literals)
        {
            return Placeholder.Replace(sql, m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>"exec NAME a, b": the procedure's SELECT with its parameters replaced by the arguments in order.</summary>
        private static string Procedure(Match exec, List<string> literals, SqliteConnection connection)
        {
            string name = exec.Groups[1].Value.Trim('[', ']');
            // Arguments match the procedure's parameters only by position and are pasted into the
            // body as text. SQL Server also accepts named arguments such as @a = 1 and binds them
            // as typed values.
            string[] arguments = exec.Groups[2].Value.Length == 0 ? new string[0] : exec.Groups[2].Value.Split(',').Select(a => Unmask(a.Trim(), literals)).ToArray();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "select params, body from stub_procedures where name = @name";
                command.Parameters.AddWithValue("@name", name);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read()) throw new SqlException("Could not find stored procedure '" + name + "'.", null);
                    string[] names = reader.GetString(0).Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToArray();
                    string body = reader.GetString(1);
                    for (int i = 0; i < names.Length; i++)
                    {
                        // A missing argument becomes NULL here, where SQL Server raises an error
                        // for a parameter that has no default.
                        string argument = i < arguments.Length ? arguments[i] : "NULL";
                        body = Regex.Replace(body, Regex.Escape(Name(names[i])) + @"\b", _ => argument, RegexOptions.IgnoreCase);
                    }
                    return body;
                }
            }
        }

        /// <summary>TOP n becomes LIMIT n at the end of its own SELECT: the statement, a bracketed subquery or a UNION's first member.</summary>
        private static string RewriteTop(string sql)
        {
            foreach (Match match in Top.Matches(sql).Cast<Match>().Reverse())
            {
                string head = "select " + match.Groups[1].Value;
                string limit = " LIMIT " + match.Groups[2].Value;
                sql = sql.Substring(0, match.Index) + head + sql.Substring(match.Index + match.Length);
                int from = match.Index + head.Length;
                int end = ScopeEnd(sql, from);
                int union = FindTopLevel(sql, from, end, "union");
                if (union >= 0)
                {
                    sql = sql.Substring(0, union) + limit + ") " + sql.Substring(union);
                    sql = sql.Substring(0, match.Index) + "select * from (" + sql.Substring(match.Index);
                }
                else
                {
                    sql = sql.Substring(0, end) + limit + sql.Substring(end);
                }
            }
            return sql;
        }

        /// <summary>
        /// "UPDATE t SET ... FROM t alias JOIN ... WHERE ..." updates the rows of t that the alias
        /// matches: UPDATE t SET ... WHERE rowid IN (SELECT alias.rowid FROM ... WHERE ...).
        /// </summary>
        private static string RewriteUpdateFrom(string sql)
        {
            Match update = Update.Match(sql);
            if (!update.Success) return sql;
            int setStart = update.Index + update.Length;
            int from = FindTopLevel(sql, setStart, sql.Length, "from");
            if (from < 0) return sql;
            string table = update.Groups[1].Value;
            string rest = sql.Substring(from + 4);
            int where = FindTopLevel(rest, 0, rest.Length, "where");
            string fromClause = where < 0 ? rest : rest.Substring(0, where);
            Match first = FromTable.Match(fromClause);
            string alias = first.Success && first.Groups[2].Success && first.Groups[1].Value.Equals(table, StringComparison.OrdinalIgnoreCase)
                ? first.Groups[2].Value : table;
            StringBuilder result = new StringBuilder();
            result.Append("update ").Append(table).Append(" set ").Append(sql.Substring(setStart, from - setStart));
            result.Append(" where rowid in (select ").Append(alias).Append(".rowid from ").Append(rest).Append(")");
            return result.ToString();
        }

        private static int ScopeEnd(string sql, int from)
        {
            int depth = 0;
            for (int i = from; i < sql.Length; i++)
            {
                if (sql[i] == '(') depth++;
                else if (sql[i] == ')' && --depth < 0) return i;
            }
            return sql.Length;
        }

        private static int FindTopLevel(string sql, int from, int end, string keyword)
        {
            Regex word = new Regex(@"\G\b" + keyword + @"\b", Options);
            int depth = 0;
            for (int i = from; i < end; i++)
            {
                if (sql[i] == '(') depth++;
                else if (sql[i] == ')') depth--;
                else if (depth == 0 && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]) && sql[i - 1] != '_') && word.IsMatch(sql, i)) return i;
            }
            return -1;
        }
    }
}
