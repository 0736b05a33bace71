// Stand-in for SQL Server's client (System.Data.SqlClient), which has no server to talk to on this
// machine. It keeps only the members the jobs call and does the work in a SQLite file, the one the
// connection string's "Data Source" names, through Microsoft.Data.Sqlite. The T-SQL forms that the
// jobs' own SQL uses are rewritten for SQLite (see SqlTranslator), and columns are read by their
// declared SQL Server type as SqlClient reads them.
// A procedure ("exec NAME @a, @b") is a row of the database's table stub_procedures(name, params,
// body): body is one SELECT whose parameters, named in params (comma-separated), take the exec's
// arguments in order.
// Like SqlClient, a connection opened inside a TransactionScope, or given one by EnlistTransaction,
// works in that transaction; closed and opened again in it, it keeps it until the scope ends.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlException : Exception
    {
        /// <summary>
        /// This constructor is public, unlike that of SqlClient's SqlException, which has none and
        /// also carries error numbers that this one lacks.
        /// </summary>
        public SqlException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;
        internal SqlTransaction CurrentTransaction;
        private Transactions.Transaction enlisted;
        private bool open;

        public SqlConnection(string connectionString)
        {
            // Only the Data Source key is read and every other key is ignored, whereas SqlClient
            // rejects keywords it does not know.
            string file = connectionString.Split(';')
                .Select(part => part.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair[1].Trim()).FirstOrDefault();
            Inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadWriteCreate }.ToString());
        }

        public ConnectionState State => open ? ConnectionState.Open : ConnectionState.Closed;

        public void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            open = true;
            if (enlisted != null) return;
            Inner.Open();
            Inner.CreateFunction("GETDATE", () => SqlTranslator.FormatDate(DateTime.Now), false);
            Inner.CreateFunction("NEWID", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            if (Transactions.Transaction.Current != null) EnlistTransaction(Transactions.Transaction.Current);
        }

        public void Close()
        {
            open = false;
            if (enlisted != null) return;
            CurrentTransaction = null;
            Inner.Close();
        }

        public void EnlistTransaction(Transactions.Transaction transaction)
        {
            enlisted = transaction;
            SqlTransaction local = BeginTransaction();
            transaction.TransactionCompleted += (sender, e) =>
            {
                if (e.Transaction.TransactionInformation.Status == Transactions.TransactionStatus.Committed) local.Commit();
                else local.Rollback();
                enlisted = null;
                if (!open) Close();
            };
        }

        public SqlTransaction BeginTransaction()
        {
            CurrentTransaction = new SqlTransaction(this, Inner.BeginTransaction());
            return CurrentTransaction;
        }

        public void Dispose() => Close();
    }

    public sealed class SqlTransaction
    {
        private readonly SqlConnection connection;
        internal readonly SqliteTransaction Inner;

        internal SqlTransaction(SqlConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        public void Commit() => End(Inner.Commit);

        public void Rollback() => End(Inner.Rollback);

        private void End(Action action)
        {
            action();
            if (connection.CurrentTransaction == this) connection.CurrentTransaction = null;
        }
    }

    public sealed class SqlParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; }

        public object Value { get; }
    }

    public sealed class SqlParameterCollection
    {
        internal readonly List<SqlParameter> Items = new List<SqlParameter>();

        public SqlParameter AddWithValue(string parameterName, object value) => Add(new SqlParameter(parameterName, value));

        public SqlParameter Add(SqlParameter parameter)
        {
            Items.Add(parameter);
            return parameter;
        }

        public void AddRange(SqlParameter[] values) => Items.AddRange(values);
    }

    public sealed class SqlCommand : IDisposable
    {
        public SqlCommand() { }

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public SqlConnection Connection { get; set; }

        public SqlTransaction Transaction { get; set; }

        /// <summary>
        /// This value is stored but never read, so statements run without a time limit, unlike
        /// SqlClient, which cancels a command after this many seconds.
        /// </summary>
        public int CommandTimeout { get; set; } = 30;

        /// <summary>
        /// This is ignored as well: CommandText always runs as text, so StoredProcedure does not
        /// turn a bare procedure name into a call as it does in SqlClient, and only an exec
        /// statement reaches a procedure here.
        /// </summary>
        public CommandType CommandType { get; set; } = CommandType.Text;

        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public int ExecuteNonQuery()
        {
            int affected = 0;
            // Negative counts are clamped to 0 and the counts of all statements are summed, so a
            // batch with no INSERT, UPDATE or DELETE returns 0 where SqlClient returns -1.
            Run(command => affected += Math.Max(command.ExecuteNonQuery(), 0));
            return affected;
        }

        public object ExecuteScalar()
        {
            DataTable table = new DataTable();
            Fill(table);
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }

        /// <summary>Fills the table from the first statement that returns columns.</summary>
        internal int Fill(DataTable table)
        {
            int count = 0;
            bool filled = false;
            Run(command =>
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (filled || reader.FieldCount == 0) return;
                    filled = true;
                    count = Load(reader, table);
                }
            });
            return count;
        }

        private void Run(Action<SqliteCommand> each)
        {
            try
            {
                foreach (string statement in SqlTranslator.Statements(CommandText))
                {
                    string sql = SqlTranslator.Translate(statement, Connection.Inner);
                    using (SqliteCommand command = Connection.Inner.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.Transaction = (Transaction ?? Connection.CurrentTransaction)?.Inner;
                        SqlTranslator.Bind(command, sql, Parameters.Items);
                        each(command);
                    }
                }
            }
            catch (SqliteException ex)
            {
                throw new SqlException(ex.Message, ex);
            }
        }

        private static int Load(SqliteDataReader reader, DataTable table)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(values);
            }
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string declared = null;
                try { declared = reader.GetDataTypeName(i); } catch (InvalidOperationException) { }
                string name = reader.GetName(i);
                if (!table.Columns.Contains(name)) table.Columns.Add(name, SqlTranslator.ClrType(declared, rows.Select(r => r[i])));
            }
            foreach (object[] values in rows)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < values.Length; i++)
                {
                    DataColumn column = table.Columns[reader.GetName(i)];
                    row[column] = SqlTranslator.Convert(values[i], column.DataType);
                }
                table.Rows.Add(row);
            }
            return rows.Count;
        }

        public void Dispose() { }
    }

    public sealed class SqlDataAdapter
    {
        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
            : this(new SqlCommand(selectCommandText, selectConnection)) { }

        public SqlCommand SelectCommand { get; }

        /// <summary>Like SqlClient's, it opens a closed connection and closes it again.</summary>
        public int Fill(DataTable dataTable)
        {
            SqlConnection connection = SelectCommand.Connection;
            bool wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed) connection.Open();
            try
            {
                return SelectCommand.Fill(dataTable);
            }
            finally
            {
                if (wasClosed) connection.Close();
            }
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            return Fill(table);
        }
    }
}
