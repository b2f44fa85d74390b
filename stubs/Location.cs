// Stand-in for Windows Mobile's built-in GPS receiver (Microsoft.WindowsMobile.Samples.Location,
// the wrapper of the GPS intermediate driver), a device this machine lacks. Only the members that
// MesonCE calls. While open it reads, once a second, the text file named by the environment
// variable MESONCE_GPS_FILE, "latitude longitude satellites-used satellites-in-view", and hands on
// a position built from it through LocationChanged.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class Satellite
    {
    }

    public class GpsPosition
    {
        private double dLatitude;
        private double dLongitude;
        private Satellite[] oInSolution;
        private Satellite[] oInView;

        public GpsPosition(double dLatitude, double dLongitude, int iInSolution, int iInView)
        {
            this.dLatitude = dLatitude;
            this.dLongitude = dLongitude;
            oInSolution = new Satellite[iInSolution];
            oInView = new Satellite[iInView];
        }

        public bool LatitudeValid { get { return true; } }
        public bool LongitudeValid { get { return true; } }
        public bool SatellitesInSolutionValid { get { return true; } }
        public bool SatellitesInViewValid { get { return true; } }
        public bool SatelliteCountValid { get { return true; } }
        public double Latitude { get { return dLatitude; } }
        public double Longitude { get { return dLongitude; } }

        public Satellite[] GetSatellitesInSolution()
        {
            return oInSolution;
        }

        public Satellite[] GetSatellitesInView()
        {
            return oInView;
        }
    }

    public class LocationChangedEventArgs : EventArgs
    {
        private GpsPosition oPosition;

        public LocationChangedEventArgs(GpsPosition oPosition)
        {
            this.oPosition = oPosition;
        }

        public GpsPosition Position
        {
            get { return oPosition; }
        }
    }

    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);

    public class Gps
    {
        public event LocationChangedEventHandler LocationChanged;

        private string sFile;
        private Timer oTimer;

        public void Open()
        {
            sFile = Environment.GetEnvironmentVariable("MESONCE_GPS_FILE");
            if (sFile == null)
            {
                throw new InvalidOperationException("No GPS device: MESONCE_GPS_FILE is not set.");
            }
            oTimer = new Timer(Poll, null, 0, 1000);
        }

        public void Close()
        {
            if (oTimer != null)
            {
                oTimer.Dispose();
                oTimer = null;
            }
        }

        private void Poll(object state)
        {
            GpsPosition oPosition;
            try
            {
                string[] sParts = File.ReadAllText(sFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                oPosition = new GpsPosition(double.Parse(sParts[0], CultureInfo.InvariantCulture),
                    double.Parse(sParts[1], CultureInfo.InvariantCulture), int.Parse(sParts[2]), int.Parse(sParts[3]));
            }
            catch (Exception)
            {
                // No file yet, or a line that is not whole: no position this second.
                return;
            }
            if (LocationChanged != null)
            {
                LocationChanged(this, new LocationChangedEventArgs(oPosition));
            }
        }
    }
}
