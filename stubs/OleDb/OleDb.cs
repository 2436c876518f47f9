using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

// Stand-in for System.Data.OleDb over the Access engine (Provider=Microsoft.ACE.OLEDB.12.0), which
// can't be had here: only the members DatabaseExtension calls, handing the work on to SQLite
// (Mono.Data.Sqlite). The Data Source file is an SQLite database; a missing one is refused.
namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        private readonly string file;
        private SqliteConnection connection;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            file = (string)builder["Data Source"];
        }

        public void Open()
        {
            connection = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
            connection.Open();
        }

        public void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(connection.CreateCommand());
        }
    }

    public class OleDbCommand : IDisposable
    {
        private readonly SqliteCommand command;

        internal OleDbCommand(SqliteCommand command)
        {
            this.command = command;
        }

        public string CommandText
        {
            get { return command.CommandText; }
            set { command.CommandText = value; }
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(command.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }

    /// <summary>
    /// Values come back as the type asked for: SQLite gives COUNT as a long and SUM as a double.
    /// </summary>
    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }

        public bool IsDBNull(int i)
        {
            return reader.IsDBNull(i);
        }

        public int GetInt32(int i)
        {
            return Convert.ToInt32(reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public string GetString(int i)
        {
            return Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public decimal GetDecimal(int i)
        {
            return Convert.ToDecimal(reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public DateTime GetDateTime(int i)
        {
            return Convert.ToDateTime(reader.GetValue(i), CultureInfo.InvariantCulture);
        }
    }
}
