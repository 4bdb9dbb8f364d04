// SQL Server's stand-in for SuperPricesDll: the members of System.Data.SqlClient that LSQLAdapter calls,
// handing the work to a MariaDB server (stubs/SqlServer/sqlserver.sh) through MySqlConnector.
// SuperPricesDll.csproj compiles this file in unless built with -p:SqlServerStandIn=false.
using System.Collections.Generic;
using MySqlConnector;

namespace System.Data.SqlClient
{
    internal sealed class SqlConnection
    {
        internal readonly MySqlConnection Inner;

        // reads "Data Source=..;Initial Catalog=..;Integrated Security=True;" and "Server=..;Database=..;User Id=..;Password=..;"
        public SqlConnection(string connectionString)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                // Unknown keywords are silently ignored here, whereas SqlConnection throws
                // ArgumentException for an unsupported keyword.
                if (eq > 0) keys[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            string value;
            MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
            string server = keys.TryGetValue("Data Source", out value) || keys.TryGetValue("Server", out value) ? value : "127.0.0.1";
            string[] hostPort = server.Split(',');
            b.Server = hostPort[0];
            if (hostPort.Length > 1) b.Port = uint.Parse(hostPort[1]);
            if (keys.TryGetValue("Initial Catalog", out value) || keys.TryGetValue("Database", out value)) b.Database = value;
            // Integrated security logs into MariaDB as the current OS user name with no password,
            // rather than using Windows authentication as SQL Server does.
            if (keys.TryGetValue("Integrated Security", out value) && (value.Equals("True", StringComparison.OrdinalIgnoreCase) || value.Equals("SSPI", StringComparison.OrdinalIgnoreCase)))
                b.UserID = Environment.UserName;
            else
            {
                if (keys.TryGetValue("User Id", out value)) b.UserID = value;
                if (keys.TryGetValue("Password", out value)) b.Password = value;
            }
            b.SslMode = MySqlSslMode.None;
            Inner = new MySqlConnection(b.ConnectionString);
        }

        public void Open() { Inner.Open(); }
        public void Close() { Inner.Close(); }
    }

    internal sealed class SqlCommand
    {
        internal readonly MySqlCommand Inner;
        private readonly SqlParameterCollection parameters;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            Inner = new MySqlCommand(cmdText, connection.Inner);
            parameters = new SqlParameterCollection(Inner.Parameters);
        }

        public CommandType CommandType
        {
            get { return Inner.CommandType; }
            set { Inner.CommandType = value; }
        }

        public SqlParameterCollection Parameters { get { return parameters; } }

        public int ExecuteNonQuery() { return Inner.ExecuteNonQuery(); }

        public SqlDataReader ExecuteReader() { return new SqlDataReader(Inner.ExecuteReader()); }
    }

    internal sealed class SqlParameterCollection
    {
        private readonly MySqlParameterCollection inner;
        private readonly List<SqlParameter> list = new List<SqlParameter>();

        internal SqlParameterCollection(MySqlParameterCollection inner) { this.inner = inner; }

        public SqlParameter Add(SqlParameter value)
        {
            // No check that the parameter already belongs to another collection, which
            // SqlParameterCollection rejects with ArgumentException.
            inner.Add(value.Inner);
            list.Add(value);
            return value;
        }

        public int Count { get { return list.Count; } }

        public SqlParameter this[int index] { get { return list[index]; } }
    }

    internal sealed class SqlParameter
    {
        internal readonly MySqlParameter Inner;

        public SqlParameter(string parameterName, object value) { Inner = new MySqlParameter(parameterName, value); }

        // MariaDB gives an output parameter the type of the procedure's own declaration
        public SqlParameter(string parameterName, SqlDbType dbType) { Inner = new MySqlParameter { ParameterName = parameterName }; }

        public ParameterDirection Direction
        {
            get { return Inner.Direction; }
            set { Inner.Direction = value; }
        }

        public object Value
        {
            get { return Inner.Value; }
            set { Inner.Value = value; }
        }
    }

    internal sealed class SqlDataAdapter
    {
        public SqlCommand SelectCommand;

        public int Fill(DataSet dataSet)
        {
            return new MySqlDataAdapter(SelectCommand.Inner).Fill(dataSet);
        }
    }

    internal sealed class SqlDataReader
    {
        private readonly MySqlDataReader inner;

        internal SqlDataReader(MySqlDataReader inner) { this.inner = inner; }

        public DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
        public bool Read() { return inner.Read(); }
        public int FieldCount { get { return inner.FieldCount; } }
        public object GetValue(int i) { return inner.GetValue(i); }
        public void Close() { inner.Close(); }
    }
}
