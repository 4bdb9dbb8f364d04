/*
 * Wraps SQL Server access behind a connection string built once in the constructor, from a server
 * and database name and optionally a login. Queries either go to the server or read an in-memory
 * DataSet cache, DataBase, which CreateDataSet fills. GetSQLTable reads that cache only when
 * SavedDataset is true, so CreateDataSet must run first. Stored procedures take their arguments
 * from a Parameters object. GetProcedureOutput writes output values back into that object's Values
 * list. Encode and Decode turn a string into a text of its raw byte values, and back.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SuperPricesDll
{
    public class LSQLAdapter
    {
        /// <summary>
        /// Null until CreateDataSet runs; GetSQLTable reads it when SavedDataset is true.
        /// </summary>
        public DataSet DataBase;
        public void CreateDataSet(System.Collections.ArrayList tables)
        {
            // Each call replaces the cache. Every listed table is loaded whole, with no filter or
            // sort, and merged in under its own name.
            DataBase = new DataSet();
            for (int i = 1; i <= tables.Count; i++)
            {
                DataSet Data = GetSQLTable((string)tables[i - 1], "", "", false);
                DataBase.Merge(Data);
            }
        }

        //Encoding.

        private byte[] GetBytes(string str)
        {
            // Two bytes per char, so "ab" gives 4 bytes in the machine's memory byte order.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        private string GetString(byte[] bytes)
        {
            // Half as many chars as bytes, rebuilt by the same raw memory copy that GetBytes uses.
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        public string Encode(string input)
        {
            byte[] Bytes = GetBytes(input);
            string Encoded = "";
            for (int i = 1; i <= Bytes.Length; i++)
            {
                // For example, "A" on a little-endian machine gives bytes 65 and 0, so the result
                // is "<-65-><-0->".
                Encoded += "<-" + Bytes[i - 1] + "->";
            }
            return Encoded;
        }

        public string Decode(string input)
        {
            StringParser Parser = new StringParser();
            // Each text found between the markers must parse as a number from 0 to 255, or
            // byte.Parse throws.
            System.Collections.ArrayList Bytes = Parser.ReturnBetweenTags("<-", "->", input);
            byte[] BytesArray = new byte[Bytes.Count];
            for (int i = 1; i <= Bytes.Count; i++)
            {
                byte b = byte.Parse((string)Bytes[i - 1]);
                BytesArray[i - 1] = b;
            }
            return GetString(BytesArray);
        }

        //SQL commands.
        public string GetConnectionString(string Server, string Database)
        {
            // The ^ and * placeholders take the server and database. Integrated Security signs in
            // as the Windows account running the process.
            string returner = "Data Source=^;Initial Catalog=*;Integrated Security=True;";
            returner = returner.Replace("^", Server);
            returner = returner.Replace("*", Database);
            return returner;
        }

        public string GetConnectionString(string Server, string Database, string Username, string Password)
        {
            // Same substitution as above, with + and ~ carrying a SQL Server login instead of
            // Windows sign-in.
            string returner = "Server=^;Database=*;User Id=+; Password=~;";
            returner = returner.Replace("^", Server);
            returner = returner.Replace("*", Database);
            returner = returner.Replace("+", Username);
            returner = returner.Replace("~", Password);
            return returner;
        }

        private string ConnectionString = "";

        public LSQLAdapter(string Server, string Database)
        {
            ConnectionString = GetConnectionString(Server, Database);
        }
        public LSQLAdapter(string Server, string Database, string username, string password)
        {
            ConnectionString = GetConnectionString(Server, Database, username, password);
        }

        /// <summary>
        /// On success it returns the affected-row count as text. On any failure it returns the
        /// exception's text instead of throwing, so callers can tell the two apart only by the
        /// content.
        /// </summary>
        public string RunCommand(string Command)
        {
            try
            {
                SqlConnection Connection = new SqlConnection(ConnectionString);
                Connection.Open();
                SqlCommand Cmd = new SqlCommand(Command, Connection);
                int Output;
                // The inner finally closes the connection whether or not execution succeeds, once
                // Open has worked.
                try { Output = Cmd.ExecuteNonQuery(); }
                finally { Connection.Close(); }
                return (Output).ToString();
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Builds "SELECT * FROM Table" and adds WHERE or ORDER BY only for non-empty strings. For
        /// example, ("Items", "Price &gt; 5", "Name", false) gives "SELECT * FROM Items WHERE Price
        /// &gt; 5 ORDER BY Name".
        /// </summary>
        public DataSet GetSQLTable(string Table, string select, string sort, bool SavedDataset)
        {
            try
            {
                SqlConnection Connection;
                DataSet DataSet = new DataSet("DataSet");
                SqlDataAdapter SqlDataAdapter = new SqlDataAdapter();
                string SQLScript = "";
                SQLScript += "SELECT * FROM " + Table;
                SqlCommand Cmd;
                DataRow[] Rows;
                if (select != "") SQLScript += " WHERE " + select;
                if (sort != "") SQLScript += " ORDER BY " + sort;
                if (!SavedDataset)
                {
                    Connection = new SqlConnection(ConnectionString);
                    Cmd = new SqlCommand(SQLScript, Connection);
                    SqlDataAdapter.SelectCommand = Cmd;
                    // Fill opens and closes the connection itself, so no explicit Open or Close is
                    // needed here.
                    SqlDataAdapter.Fill(DataSet);
                    // Renaming the filled table to the source name lets CreateDataSet's Merge, and
                    // the DataBase.Tables[Table] lookup, find it by that name.
                    DataSet.Tables[0].TableName = Table;
                    if (DataSet == null)
                    {
                        return GetSQLTable(Table, select, sort, SavedDataset);
                    }
                }
                else
                {
                    // On the cached path, select and sort use DataTable.Select expression syntax,
                    // not T-SQL. This throws if CreateDataSet has not loaded the table.
                    Rows = DataBase.Tables[Table].Select(select, sort);
                    DataSet.Merge(Rows);
                    return DataSet;
                }
                return DataSet;
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Each name gets an "@" prefix and is paired with the value at the same index; Types and
        /// Output are not read here.
        /// </summary>
        public DataTable GetProcedureSelect(string ProcedureName, Parameters parameters)
        {
            SqlConnection Connection = new SqlConnection(ConnectionString);
            Connection.Open();
            try
            {
                SqlCommand Cmd = new SqlCommand(ProcedureName, Connection);
                Cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 1; i <= parameters.Names.Count; i++)
                {
                    Cmd.Parameters.Add(new SqlParameter("@" + (string)parameters.Names[i - 1], parameters.Values[i - 1]));
                }
                SqlDataReader Reader = Cmd.ExecuteReader();
                DataTable schemaTable = Reader.GetSchemaTable();
                DataTable t = new DataTable();
                for (int i = 1; i <= schemaTable.Rows.Count; i++)
                {
                    // Columns come from the reader's schema rows, in reader order, with their .NET
                    // types. The row loop below can then fill them by position.
                    DataColumn Column = new DataColumn((string)schemaTable.Rows[i - 1]["ColumnName"], (System.Type)schemaTable.Rows[i - 1]["DataType"]);
                    t.Columns.Add(Column);
                }
                while (Reader.Read())
                {
                    System.Data.DataRow RowDR = t.NewRow();
                    for (int i = 1; i <= Reader.FieldCount; i++)
                    {
                        RowDR[i - 1] = Reader.GetValue(i - 1);
                    }
                    t.Rows.Add(RowDR);
                }
                Reader.Close();
                return t;
            }
            finally
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// Input parameters carry their values. Output parameters are declared only by their
        /// SqlDbType. After execution, their results replace the matching entries in
        /// parameters.Values.
        /// </summary>
        public void GetProcedureOutput(string ProcedureName, Parameters parameters) //returns the values
        {
            SqlConnection Connection = new SqlConnection(ConnectionString);
            Connection.Open();
            try
            {
                SqlCommand Cmd = new SqlCommand(ProcedureName, Connection);
                Cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 1; i <= parameters.Names.Count; i++)
                {
                    if (!(bool)parameters.Output[i - 1])
                        Cmd.Parameters.Add(new SqlParameter("@" + (string)parameters.Names[i - 1], parameters.Values[i - 1]));
                    else
                    {
                        Cmd.Parameters.Add(new SqlParameter("@" + (string)parameters.Names[i - 1], (SqlDbType)parameters.Types[i - 1]));
                        Cmd.Parameters[Cmd.Parameters.Count - 1].Direction = ParameterDirection.Output;
                    }
                }
                Cmd.ExecuteNonQuery();
                // Indexes line up because exactly one SqlParameter was added per name, in list
                // order.
                for (int i = 1; i <= Cmd.Parameters.Count; i++)
                {
                    if ((bool)parameters.Output[i - 1])
                        parameters.Values[i - 1] = Cmd.Parameters[i - 1].Value;
                }
            }
            finally
            {
                Connection.Close();
            }
        }

    }
    /// <summary>
    /// Four parallel lists, kept the same length by AddParameter. Index i describes one parameter
    /// across all four lists.
    /// </summary>
    public class Parameters
    {
        public System.Collections.ArrayList Names = new System.Collections.ArrayList();
        public System.Collections.ArrayList Values = new System.Collections.ArrayList();
        public System.Collections.ArrayList Types = new System.Collections.ArrayList();
        public System.Collections.ArrayList Output = new System.Collections.ArrayList();

        public void AddParameter(string name, object value, SqlDbType type, bool output)
        {
            Names.Add(name);
            Values.Add(value);
            Types.Add(type);
            Output.Add(output);
        }
    }
}
