using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace MesonCE
{
    /// <summary>
    /// External GPS receiver on a serial port. The port is opened as a file, and a background
    /// thread reads its NMEA sentences and keeps the latest GGA sentence with a fix.
    /// </summary>
    public class SerialGps
    {
        private StreamReader oPort;
        private object oLock = new object();
        private bool bHaveFix = false;
        private string sLatitude, sLongitude;
        private int iFixQuality, iSatellites;
        private DateTime dtRead;

        public SerialGps(string sPort)
        {
            oPort = new StreamReader(new FileStream(sPort, FileMode.Open, FileAccess.Read));
            Thread oReader = new Thread(ReadPort);
            oReader.IsBackground = true;
            oReader.Start();
        }

        private void ReadPort()
        {
            string sLine;
            try
            {
                while ((sLine = oPort.ReadLine()) != null)
                {
                    ReadSentence(sLine.Trim());
                }
            }
            catch (IOException)
            {
                // The receiver went away; the last fix stays and ages.
            }
        }

        /// <summary>
        /// $xxGGA,time,lat ddmm.mmmm,N/S,long dddmm.mmmm,E/W,fix quality,satellites used,...
        /// A fix quality of 0 means no fix.
        /// </summary>
        private void ReadSentence(string sSentence)
        {
            string[] sFields = sSentence.Split(',');
            if (sFields.Length < 8 || !sFields[0].StartsWith("$") || !sFields[0].EndsWith("GGA"))
            {
                return;
            }
            int iFix, iUsed;
            double dLat, dLong;
            if (!int.TryParse(sFields[6], out iFix) || iFix == 0 || !int.TryParse(sFields[7], out iUsed)
                || !ToDegrees(sFields[2], sFields[3], out dLat) || !ToDegrees(sFields[4], sFields[5], out dLong))
            {
                return;
            }
            lock (oLock)
            {
                sLatitude = dLat.ToString("F6", CultureInfo.InvariantCulture);
                sLongitude = dLong.ToString("F6", CultureInfo.InvariantCulture);
                iFixQuality = iFix;
                iSatellites = iUsed;
                dtRead = DateTime.Now;
                bHaveFix = true;
            }
        }

        private static bool ToDegrees(string sValue, string sHemisphere, out double dDegrees)
        {
            double dRaw;
            dDegrees = 0;
            if (!double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dRaw))
            {
                return false;
            }
            dDegrees = Math.Floor(dRaw / 100) + (dRaw % 100) / 60;
            if (sHemisphere == "S" || sHemisphere == "W")
            {
                dDegrees = -dDegrees;
            }
            return true;
        }

        /// <summary>
        /// False until a GGA sentence with a fix has come; else the latest fix, with
        /// TimeLastUpdated the time since it was read.
        /// </summary>
        public bool GetLatLong(ref string sLat, ref string sLong, ref int iFix, ref int iSats, ref TimeSpan TimeLastUpdated)
        {
            lock (oLock)
            {
                if (!bHaveFix)
                {
                    return false;
                }
                sLat = sLatitude;
                sLong = sLongitude;
                iFix = iFixQuality;
                iSats = iSatellites;
                TimeLastUpdated = DateTime.Now - dtRead;
            }
            return true;
        }
    }
}
