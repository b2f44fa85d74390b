/*
 * Checks the Set Lat/Long button against both GPS sources, switched through App.config settings
 * that Harness.Setting changes in memory. With GPSBuiltIn, the program reads the file named by
 * MESONCE_GPS_FILE, whose line holds two coordinates and two satellite counts. Otherwise GPSPort
 * names a plain file of NMEA sentences that the program opens as the receiver's port. A fix is
 * taken only with three satellites or more, and for the external receiver only while it is fresh;
 * a rejected fix shows one message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static MesonCE.Tests.Harness;

namespace MesonCE.Tests
{
    public class GpsTests
    {
        public GpsTests()
        {
            NewRoute();
        }

        /// <summary>
        /// Polls up to 50 times at 100 ms, about five seconds at most, and returns quietly on
        /// timeout so the assertions that follow report the failure.
        /// </summary>
        private static void WaitFor(Func<bool> bDone)
        {
            for (int i = 0; i < 50 && !bDone(); i++)
            {
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void BuiltInReceiverFillsPositionWithThreeSatellitesOrMore()
        {
            string sFile = Path.Combine(sDir, "position.txt");
            File.WriteAllText(sFile, "47.60620951234 -122.33207081234 5 9\n");
            Environment.SetEnvironmentVariable("MESONCE_GPS_FILE", sFile);
            Setting("GPSEnabled", "true");
            Setting("GPSBuiltIn", "true");
            List<string> sShown = Run("1", delegate (Form f)
            {
                // Globals.position is filled in the background once the file is read, so the click
                // waits for it.
                WaitFor(() => Globals.position != null);
                Click(f, "btnSetLatLong");
                // Satellites show as used/seen, and both coordinates are cut to twelve characters:
                // 47.60620951234 becomes 47.606209512.
                Assert.Equal(new[] { "5/9", "47.606209512", "-122.3320708" },
                    new[] { Text(f, "txtSatellites"), Text(f, "txtLatitude"), Text(f, "txtLongitude") });
                File.WriteAllText(sFile, "10.5 20.5 2 7\n");
                // With only two satellites in the solution, the next click keeps the previous
                // latitude and shows one message.
                WaitFor(() => Globals.position.GetSatellitesInSolution().Length == 2);
                Click(f, "btnSetLatLong");
                Assert.Equal("47.606209512", Text(f, "txtLatitude"));
            });
            Assert.Equal(new[] { "3 GPS satellites must be used in the calculation." }, sShown);
        }

        [Fact]
        public void ExternalReceiverTakesOnlyAFreshFixWithThreeSatellitesOrMore()
        {
            Setting("GPSEnabled", "true");
            // last GGA line in the port, seconds to wait, message shown, latitude, longitude, satellites
            string[][] sCases =
            {
                new[] { "$GPGGA,123519,4807.038,N,01131.000,W,1,08,0.9,545.4,M,46.9,M,,*47", "0", "", "48.117300", "-11.516667", "8" },
                new[] { "$GPGGA,123519,3345.000,S,15112.000,E,1,02,0.9,545.4,M,46.9,M,,*47", "0", "Insufficient Number of Satellites", "", "", "" },
                new[] { "$GPGGA,123519,4807.038,N,01131.000,E,0,00,,,M,,M,,*47", "0", "Failed to determine Lat/Long values.", "", "", "" },
                new[] { "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47", "5.5", "Failed to determine Lat/Long values.", "", "", "" },
            };
            foreach (string[] sCase in sCases)
            {
                // Each case writes its own port file, named by its index in the table.
                string sPort = Path.Combine(sDir, "port" + Array.IndexOf(sCases, sCase));
                Setting("GPSPort", sPort);
                // An RMC sentence comes first, then the case's GGA line; in the first case
                // 4807.038 N gives 48 + 7.038/60 = 48.117300 and 01131.000 W gives -(11 + 31/60) =
                // -11.516667.
                File.WriteAllText(sPort, "$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A\n" + sCase[0] + "\n");
                List<string> sShown = Run("1", delegate (Form f)
                {
                    // The 'old' text is replaced on every case, even failing ones, which leave the
                    // box empty.
                    Get<TextBox>(f, "txtLatitude").Text = "old";
                    // The sleep is 200 ms plus the case's seconds, so the 5.5-second case lets the
                    // fix age until the click rejects it.
                    Thread.Sleep(200 + (int)(double.Parse(sCase[1]) * 1000));
                    Click(f, "btnSetLatLong");
                    Assert.Equal(new[] { sCase[3], sCase[4], sCase[5] },
                        new[] { Text(f, "txtLatitude"), Text(f, "txtLongitude"), Text(f, "txtSatellites") });
                });
                Assert.Equal(sCase[2] == "" ? new string[0] : new[] { sCase[2] }, sShown);
            }
        }

        [Fact]
        public void GpsButtonIsOffWhenDisabledOrNotOpened()
        {
            Run("1", delegate (Form f)
            {
                // GPSEnabled is false after NewRoute, so the button starts disabled.
                Assert.False(Get<Button>(f, "btnSetLatLong").Enabled);
            });
            Setting("GPSEnabled", "true");
            // A port path that does not exist makes opening fail: bGPSOpenDeclined is set, the
            // button stays off and one message reports the error.
            Setting("GPSPort", Path.Combine(sDir, "no-such-port"));
            List<string> sShown = Run("1", delegate (Form f)
            {
                Assert.True(Globals.bGPSOpenDeclined);
                Assert.False(Get<Button>(f, "btnSetLatLong").Enabled);
            });
            Assert.Single(sShown);
            Assert.StartsWith("The GPS could not be opened: ", sShown[0]);
        }
    }
}
