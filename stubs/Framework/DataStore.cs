// Stand-in for the in-house Framework library, which is not in the project: its data store, on MariaDB
// through MySqlConnector in place of the Oracle database.
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace Framework.DataStore
{
    public enum DataType { Int32, Int64, String, Blob, Timestamp, Cursor }

    public interface IDataStore
    {
        IDataCommand CreateCommand(CommandType commandType, string commandText);
    }

    public interface IDataCommand
    {
        MySqlParameterCollection Parameters { get; }
        IDataReader ExecuteReader();
        int ExecuteNonQuery();
    }

    public interface IDataRecord
    {
        int? GetInt32(string name);
        DateTime? GetDateTime(string name);
        string GetString(string name);
    }

    public interface IDataReader : IDataRecord, IDisposable
    {
        bool Read();
        byte[] GetByteArray(string name);
    }

    public static class DataStoreFactory
    {
        public static IDataStore Construct(ConnectionStringSettings settings)
        {
            return new MySqlDataStore(settings.ConnectionString);
        }
    }

    public static class DataParameters
    {
        private static readonly MySqlDbType[] types = { MySqlDbType.Int32, MySqlDbType.Int64, MySqlDbType.VarChar, MySqlDbType.LongBlob, MySqlDbType.DateTime };

        /// <summary>
        /// A Cursor is not sent: on MariaDB the procedure's SELECT is its rows, which ExecuteReader reads.
        /// </summary>
        public static void Add(this MySqlParameterCollection parameters, DataType type, ParameterDirection direction, string name)
        {
            if (type != DataType.Cursor)
                parameters.Add(new MySqlParameter(name, types[(int)type]) { Direction = direction });
        }
    }

    internal class MySqlDataStore : IDataStore
    {
        private readonly string connectionString;

        public MySqlDataStore(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public IDataCommand CreateCommand(CommandType commandType, string commandText)
        {
            return new DataCommand(new MySqlCommand(commandText, new MySqlConnection(connectionString)) { CommandType = commandType });
        }
    }

    /// <summary>
    /// Opens its own connection for each execution; a reader closes it when disposed.
    /// </summary>
    internal class DataCommand : IDataCommand
    {
        private readonly MySqlCommand command;

        public DataCommand(MySqlCommand command)
        {
            this.command = command;
        }

        public MySqlParameterCollection Parameters
        {
            get { return command.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            using (command.Connection)
            {
                command.Connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        public IDataReader ExecuteReader()
        {
            command.Connection.Open();
            return new DataReader(command.ExecuteReader(CommandBehavior.CloseConnection));
        }
    }

    internal class DataReader : IDataReader
    {
        private readonly MySqlDataReader reader;

        public DataReader(MySqlDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Dispose()
        {
            reader.Dispose();
        }

        private object Get(string name)
        {
            object value = reader[name];
            return value is DBNull ? null : value;
        }

        public int? GetInt32(string name)
        {
            object value = Get(name);
            return value == null ? (int?)null : Convert.ToInt32(value);
        }

        public DateTime? GetDateTime(string name)
        {
            return (DateTime?)Get(name);
        }

        public string GetString(string name)
        {
            return (string)Get(name);
        }

        public byte[] GetByteArray(string name)
        {
            return (byte[])Get(name);
        }
    }
}
