using System;
using System.Configuration;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Samples.Location;

namespace MesonCE
{
    static class Program
    {
        private static Gps oBuiltInGps;

        /// <summary>
        /// MesonCE.exe &lt;account UniqueID&gt;: reads the settings, opens the database and the GPS,
        /// and shows the entry form for that account.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Globals.sImageFolder = ConfigurationManager.AppSettings["ImageFolder"];
            Globals.bGPSEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["GPSEnabled"]);
            Globals.bGPSBuiltIn = Convert.ToBoolean(ConfigurationManager.AppSettings["GPSBuiltIn"]);
            GlobalVars.dbi = new DBInterface(ConfigurationManager.AppSettings["DatabaseFile"]);

            // Setting 1029 holds the reading direction: "1" is R to L.
            string sCode = "";
            string sErrMessage = "";
            int iHR = 0;
            if (GlobalVars.dbi.SelectReturnStringCol("Setting", "SettingID = 1029", "Code", ref sCode, ref sErrMessage, ref iHR))
            {
                Globals.bRtoLReading = (sCode == "1");
            }

            if (Globals.bGPSEnabled)
            {
                OpenGps(ConfigurationManager.AppSettings["GPSPort"]);
            }

            GlobalVars.iCurrentAccountID = Convert.ToInt32(args[0]);
            Application.Run(new frmEntry());

            if (oBuiltInGps != null)
            {
                oBuiltInGps.Close();
            }
        }

        /// <summary>
        /// Opens the receiver that Globals.bGPSBuiltIn names. When it can't be opened the crew is
        /// told, and bGPSOpenDeclined keeps the GPS button off.
        /// </summary>
        private static void OpenGps(string sPort)
        {
            try
            {
                if (Globals.bGPSBuiltIn)
                {
                    oBuiltInGps = new Gps();
                    oBuiltInGps.LocationChanged += new LocationChangedEventHandler(Gps_LocationChanged);
                    oBuiltInGps.Open();
                }
                else
                {
                    Globals.gps = new SerialGps(sPort);
                }
            }
            catch (Exception e)
            {
                oBuiltInGps = null;
                Globals.bGPSOpenDeclined = true;
                MessageBox.Show("The GPS could not be opened: " + e.Message, "GPS",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private static void Gps_LocationChanged(object sender, LocationChangedEventArgs args)
        {
            Globals.position = args.Position;
        }
    }
}
