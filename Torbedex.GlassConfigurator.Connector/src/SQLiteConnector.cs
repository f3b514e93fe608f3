/*
 * Keeps one shared SQLite connector per process, created on first request. Setting
 * LocalDatabaseLocation builds the connection, so it must be set before any other method is
 * called, because each method uses the connection field. The query and command methods open the
 * connection when it is not already open, and only commands close it afterwards.
 */
using System;
using System.Data.SQLite;
using System.Data;

namespace Torbedex.GlassConfigurator.Connector
{
    public class SQLiteConnector
    {

        private string localDatabaseLocation;
        private SQLiteConnection connection;
        private static SQLiteConnector instance;

        public string LocalDatabaseLocation
        {
            get { return localDatabaseLocation; }
            // Each assignment closes the old connection and makes a new, unopened one from the
            // path, for example C:\db\glass.db gives "Data Source=C:\db\glass.db;FailIfMissing=True",
            // so that a missing file is not created empty.
            set { if (connection != null) connection.Dispose(); localDatabaseLocation = value; connection = new SQLiteConnection("Data Source=" + localDatabaseLocation + ";FailIfMissing=True"); }
        }

        /// <summary>
        /// Do not allow the instance creation.
        /// </summary>
        private SQLiteConnector()
        {
        }

        /// <summary>
        /// Return the only acceptable instance
        /// </summary>
        /// <returns>The only instance</returns>
        public static SQLiteConnector GetOnlyInstance()
        {
            // Later calls return this same object, so a location set once is seen by every caller.
            if (instance == null)
            {
                instance = new SQLiteConnector();
            }
            return instance;
        }

        /// <summary>
        /// Verify if the LocalDatabaseLocation is a valid SQLite file
        /// </summary>
        public Boolean IsDatabasePropertyCorrect()
        {
            try
            {
                // Opening the file and reading its schema is the actual check, and the connection
                // is closed afterwards whether or not it was already open.
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                using (SQLiteCommand command = new SQLiteCommand("select count(*) from sqlite_master", connection))
                    command.ExecuteScalar();
                connection.Close();
                return true;
            }
            catch (Exception e)
            {
                // Any failure is rethrown with the path and the original exception as its inner
                // exception, including a call made before a location was set.
                throw new Exception("It was not possible to access " + localDatabaseLocation 
                    + " as a SQLite database", e);
            }
        }

        /// <summary>
        /// Execute the query and return its result as a data table.
        /// </summary>
        /// <returns>a data table holding the rows returned by the query</returns>
        public DataTable GetDataTableFromQuery(String query)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            using (SQLiteCommand command = new SQLiteCommand(connection))
            {
                command.CommandText = query;
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    DataTable tbl = new DataTable();
                    // Load reads every row, so the reader can be closed before returning, while the
                    // connection stays open.
                    tbl.Load(reader);
                    return tbl;
                }
            }
        }

        /// <summary>
        /// Execute the query.
        /// </summary>
        /// <returns>the number of rows affected</returns>
        public int ExecuteQuery(String query)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            using (SQLiteCommand command = new SQLiteCommand(connection))
            {
                try
                {
                    command.CommandText = query;
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
