// Replacement for SQL Server Compact (System.Data.SqlServerCe), which is Windows-native and can't
// run here. Only the members that MesonCE calls; each hands on to SQLite through Mono.Data.Sqlite,
// so the database file is an SQLite file.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : Exception
    {
        private int iNativeError;

        public SqlCeException(string sMessage, int iNativeError, Exception inner)
            : base(sMessage, inner)
        {
            this.iNativeError = iNativeError;
        }

        public int NativeError
        {
            get { return iNativeError; }
        }

        /// <summary>
        /// NativeError here carries SQLite's result code, not a SQL Server Compact native error
        /// number.
        /// </summary>
        internal static SqlCeException From(SqliteException e)
        {
            return new SqlCeException(e.Message, (int)e.ErrorCode, e);
        }
    }

    public sealed class SqlCeConnection : IDisposable
    {
        internal SqliteConnection oConnection;

        // SQL CE opens only an existing database file; it never makes one on Open.
        public SqlCeConnection(string sConnectionString)
        {
            oConnection = new SqliteConnection(sConnectionString + ";FailIfMissing=True");
        }

        public void Open()
        {
            try
            {
                oConnection.Open();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public void Close()
        {
            oConnection.Close();
        }

        public void Dispose()
        {
            oConnection.Dispose();
        }
    }

    public sealed class SqlCeParameterCollection
    {
        private SqliteCommand oCommand;

        internal SqlCeParameterCollection(SqliteCommand oCommand)
        {
            this.oCommand = oCommand;
        }

        /// <summary>
        /// The real SqlCeParameterCollection.AddWithValue returns the added SqlCeParameter; this
        /// one returns nothing.
        /// </summary>
        public void AddWithValue(string sName, object oValue)
        {
            oCommand.Parameters.AddWithValue(sName, oValue);
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private SqliteCommand oCommand;
        private SqlCeParameterCollection oParameters;

        public SqlCeCommand(string sSQL, SqlCeConnection oConnection)
        {
            oCommand = new SqliteCommand(sSQL, oConnection.oConnection);
            oParameters = new SqlCeParameterCollection(oCommand);
        }

        public SqlCeParameterCollection Parameters
        {
            get { return oParameters; }
        }

        public int ExecuteNonQuery()
        {
            try
            {
                return oCommand.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public SqlCeDataReader ExecuteReader()
        {
            try
            {
                return new SqlCeDataReader(oCommand.ExecuteReader());
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public void Dispose()
        {
            oCommand.Dispose();
        }
    }

    public sealed class SqlCeDataReader : IDisposable
    {
        private SqliteDataReader oReader;
        // Column names are matched without regard to case, as SQL CE does.
        private Dictionary<string, int> dOrdinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        internal SqlCeDataReader(SqliteDataReader oReader)
        {
            this.oReader = oReader;
            for (int i = oReader.FieldCount - 1; i >= 0; i--)
            {
                dOrdinals[oReader.GetName(i)] = i;
            }
        }

        public bool HasRows
        {
            get { return oReader.HasRows; }
        }

        /// <summary>
        /// An unknown column name here throws KeyNotFoundException from the dictionary, where SQL
        /// Server Compact's reader throws IndexOutOfRangeException.
        /// </summary>
        public object this[string sColumn]
        {
            get { return oReader.GetValue(dOrdinals[sColumn]); }
        }

        public bool Read()
        {
            return oReader.Read();
        }

        public void Close()
        {
            oReader.Close();
        }

        public void Dispose()
        {
            oReader.Dispose();
        }
    }
}
