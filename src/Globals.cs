using System;
using System.Collections.Generic;
using Microsoft.WindowsMobile.Samples.Location;

namespace MesonCE
{
    /// <summary>
    /// Program-wide settings and device state, filled by Program.Main.
    /// </summary>
    public class Globals
    {
        public static bool bRtoLReading = false;
        public static bool bGPSEnabled = false;
        public static bool bGPSBuiltIn = false;
        public static bool bGPSOpenDeclined = false;
        // Last position handed on by the built-in receiver; null until it has one.
        public static GpsPosition position = null;
        // The external receiver.
        public static SerialGps gps = null;
        // Ends with a path separator.
        public static string sImageFolder = "";
        // ConfigID of the meter resolution rows in Config.
        public static int iConfigIDMeterResolution = 10;
        // Built-in meter resolutions, code to description, used when Config has none.
        public static Dictionary<string, string> dMeterModel = new Dictionary<string, string>()
        {
            { "1", "1 Gallon" },
            { "10", "10 Gallons" },
            { "100", "100 Gallons" },
            { "1000", "1000 Gallons" }
        };
    }

    public class GlobalVars
    {
        public static int iCurrentAccountID = 0;
        public static DBInterface dbi = null;
    }
}
