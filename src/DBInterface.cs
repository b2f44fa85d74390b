using System;
using System.Data.SqlServerCe;

namespace MesonCE
{
    /// <summary>
    /// The program's database: one connection, open for the program's life. Every call reports
    /// failure by its return value, with the error's text and code in its ref arguments.
    /// </summary>
    public class DBInterface
    {
        private SqlCeConnection oConnection;

        public DBInterface(string sDatabaseFile)
        {
            oConnection = new SqlCeConnection("Data Source=" + sDatabaseFile);
            oConnection.Open();
        }

        /// <summary>
        /// Runs "select sColumns from sTable where sCriteria". True with an open reader, not yet
        /// read, when a row matches; false when none does or the query fails.
        /// </summary>
        public bool SelectReturnReader(string sTable, string sCriteria, string sColumns, ref SqlCeDataReader oReader, ref string sSQL, ref int hr)
        {
            sSQL = "select " + sColumns + " from " + sTable + " where " + sCriteria;
            try
            {
                using (SqlCeCommand oCommand = new SqlCeCommand(sSQL, oConnection))
                {
                    oReader = oCommand.ExecuteReader();
                }
            }
            catch (SqlCeException e)
            {
                hr = e.NativeError;
                return false;
            }
            if (!oReader.HasRows)
            {
                oReader.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// True with the first matching row's sColumn as text; false when no row matches or the
        /// query fails.
        /// </summary>
        public bool SelectReturnStringCol(string sTable, string sCriteria, string sColumn, ref string sValue, ref string sError, ref int hr)
        {
            SqlCeDataReader oReader = null;
            string sSQL = "";
            if (!SelectReturnReader(sTable, sCriteria, sColumn, ref oReader, ref sSQL, ref hr))
            {
                sError = "No rows: " + sSQL;
                return false;
            }
            oReader.Read();
            sValue = oReader[sColumn].ToString();
            oReader.Close();
            return true;
        }

        public bool ExecuteNonQuery(string sSQL, ref string sError, ref int hr)
        {
            try
            {
                using (SqlCeCommand oCommand = new SqlCeCommand(sSQL, oConnection))
                {
                    oCommand.ExecuteNonQuery();
                }
            }
            catch (SqlCeException e)
            {
                sError = e.Message;
                hr = e.NativeError;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the fields that the entry form saves into the Account row oAccount.iUniqueID.
        /// Status is written only when it was set.
        /// </summary>
        public bool AccountUpdateEditedFields(AccountItemClass oAccount, ref string sError, ref int hr)
        {
            string sSQL = "update Account set NewMeterResolutionID = @NewMeterResolutionID, DeviceTypeID = @DeviceTypeID,"
                + " NewReading = @NewReading, OldReading = @OldReading, NewAMRSN = @NewAMRSN, AMRSN = @AMRSN,"
                + " NewMeterSN = @NewMeterSN, NewRouteID = @NewRouteID, Latitude = @Latitude, Longitude = @Longitude,"
                + " StampStatusChange = @StampStatusChange, ExtraServices = @ExtraServices"
                + (oAccount.iStatus >= 0 ? ", Status = @Status" : "")
                + " where UniqueID = @UniqueID";
            try
            {
                using (SqlCeCommand oCommand = new SqlCeCommand(sSQL, oConnection))
                {
                    oCommand.Parameters.AddWithValue("@NewMeterResolutionID", oAccount.iNewMeterResolutionID);
                    oCommand.Parameters.AddWithValue("@DeviceTypeID", oAccount.iDeviceTypeID);
                    oCommand.Parameters.AddWithValue("@NewReading", oAccount.iNewReading);
                    oCommand.Parameters.AddWithValue("@OldReading", oAccount.iOldReading);
                    oCommand.Parameters.AddWithValue("@NewAMRSN", oAccount.sNewAMRSN);
                    oCommand.Parameters.AddWithValue("@AMRSN", oAccount.sAMRSN);
                    oCommand.Parameters.AddWithValue("@NewMeterSN", oAccount.sNewMeterSN);
                    oCommand.Parameters.AddWithValue("@NewRouteID", oAccount.sNewRouteID);
                    oCommand.Parameters.AddWithValue("@Latitude", oAccount.sLatitude);
                    oCommand.Parameters.AddWithValue("@Longitude", oAccount.sLongitude);
                    oCommand.Parameters.AddWithValue("@StampStatusChange", oAccount.sStampStatusChange);
                    oCommand.Parameters.AddWithValue("@ExtraServices", oAccount.sExtraServices);
                    if (oAccount.iStatus >= 0)
                    {
                        oCommand.Parameters.AddWithValue("@Status", oAccount.iStatus);
                    }
                    oCommand.Parameters.AddWithValue("@UniqueID", oAccount.iUniqueID);
                    if (oCommand.ExecuteNonQuery() == 0)
                    {
                        sError = "No Account row with UniqueID " + oAccount.iUniqueID;
                        return false;
                    }
                }
            }
            catch (SqlCeException e)
            {
                sError = e.Message;
                hr = e.NativeError;
                return false;
            }
            return true;
        }
    }
}
