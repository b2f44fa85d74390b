using System;

namespace MesonCE
{
    /// <summary>
    /// The Account fields that the entry form saves. AccountUpdateEditedFields writes each one to
    /// the column of its name less the prefix.
    /// </summary>
    public class AccountItemClass
    {
        public enum AcctStatus
        {
            Incomplete = 0,
            Completed = 1
        }

        public int iUniqueID = 0;
        public int iNewMeterResolutionID = 0;
        public int iDeviceTypeID = -1;
        public int iNewReading = 0;
        public int iOldReading = 0;
        public string sNewAMRSN = "";
        public string sAMRSN = "";
        public string sNewMeterSN = "";
        public string sNewRouteID = "";
        public string sLatitude = "";
        public string sLongitude = "";
        public string sStampStatusChange = "";
        public string sExtraServices = "";
        // -1 while not set: the stored status is then left as it is.
        public int iStatus = -1;
    }
}
