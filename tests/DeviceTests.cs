/*
 * Tests the entry form's barcode scanning, its handover of the camera between tabs and the
 * decoder, its numbered JPEG snapshots and its illumination toggling, all against the device
 * stubs. Scans writes a file of barcodes and points MESONCE_SCAN_FILE at it; the decoder stub then
 * feeds one line to each scan in order. Keys.Print starts a scan, and selecting tab 3 of tabXtra
 * brings up the camera. Each test checks the form's fields and files, and compares the list that
 * Run gives back with the texts it expects to have been shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HandHeldProducts.Embedded.Camera;
using Xunit;
using static MesonCE.Tests.Harness;

namespace MesonCE.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// xUnit makes a new DeviceTests for every test, so NewRoute runs before each one.
        /// </summary>
        public DeviceTests()
        {
            NewRoute();
        }

        /// <summary>
        /// The decoder stub reads this file again at every scan but keeps its own line counter, so
        /// a test must write all its scans before the run. The variable is process-wide and stays
        /// set for later tests.
        /// </summary>
        private static void Scans(params string[] sLines)
        {
            File.WriteAllLines(Path.Combine(sDir, "scans.txt"), sLines);
            Environment.SetEnvironmentVariable("MESONCE_SCAN_FILE", Path.Combine(sDir, "scans.txt"));
        }

        [Fact]
        public void ScanFillsSerialThenPicksDeviceTypeByTheRules()
        {
            // scan, device type index before, New AMR before, device type index after, New AMR after
            object[][] oCases =
            {
                new object[] { "70012345,XYZ", -1, "", 1, "70012345" },
                new object[] { "30012345", -1, "", 2, "30012345" },
                new object[] { "50012345", 3, "", 3, "50012345" },
                new object[] { "0100012345", -1, "", 10, "0100012345" },
                new object[] { "1100012345", -1, "", 4, "00012345" },
                new object[] { "1200012345", -1, "", 5, "00012345" },
                new object[] { "9900012345", -1, "old", -1, "old" },
                new object[] { "280000123456", -1, "", 10, "0000123456" },
                new object[] { "990000123456", 3, "", 3, "0000123456" },
                new object[] { "ABCDEFGHIJKLMNOP0123456789", -1, "", 0, "0123456789" },
                new object[] { "12345", 3, "", 3, "12345" },
                new object[] { "12345", -1, "old", -1, "old" },
                new object[] { "7", -1, "", -1, "" },
            };
            // The first line only fills txtNewSN. Each case uses one line after that, and the
            // final Print finds no line left.
            List<string> sScans = new List<string> { "N7730009" };
            foreach (object[] oCase in oCases)
            {
                sScans.Add((string)oCase[0]);
            }
            Scans(sScans.ToArray());
            List<string> sShown = Run("1", delegate (Form f)
            {
                ListBox lstDeviceType = Get<ListBox>(f, "lstDeviceType");
                TextBox txtNewAMR = Get<TextBox>(f, "txtNewAMR");
                Key(f, Keys.Print);
                Assert.Equal("N7730009", Text(f, "txtNewSN"));
                foreach (object[] oCase in oCases)
                {
                    // The outcome depends on what was there before the scan. For example,
                    // "50012345" keeps index 3 when 3 was set, and "12345" with index -1 leaves
                    // "old" in place, while "1100012345" from -1 gives index 4 and "00012345".
                    lstDeviceType.SelectedIndex = (int)oCase[1];
                    txtNewAMR.Text = (string)oCase[2];
                    Key(f, Keys.Print);
                    // Both sides start with the scanned text, so a failing case names itself in
                    // the assertion message.
                    Assert.Equal(oCase[0] + " " + oCase[3] + " " + oCase[4],
                        oCase[0] + " " + lstDeviceType.SelectedIndex + " " + txtNewAMR.Text);
                }
                Key(f, Keys.Print);
            });
            // The timeout that the stub gives for the exhausted file is the only text shown, so
            // none of the cases raised a message.
            Assert.Equal(new[] { "Scan Timeout Exceeded" }, sShown);
        }

        [Fact]
        public void CameraTabTakesTheCameraFromTheDecoderAndGivesItBack()
        {
            Scans("N7730009");
            List<string> sShown = Run("1", delegate (Form f)
            {
                TabControl tabXtra = Get<TabControl>(f, "tabXtra");
                CameraAssembly camera = (CameraAssembly)Field(f, "camera");
                long lCameraID;
                // The camera answers GetCameraID only while it is connected. The Print scan then
                // meets a disconnected decoder, which throws before it reads a line, so txtNewSN
                // stays empty and N7730009 is still the next line.
                tabXtra.SelectedIndex = 3;
                camera.GetCameraID(out lCameraID);
                Key(f, Keys.Print);
                Assert.Equal("", Text(f, "txtNewSN"));
                // Leaving the camera tab disconnects the camera and lets the decoder scan again.
                tabXtra.SelectedIndex = 4;
                Assert.Throws<CameraException>(() => camera.GetCameraID(out lCameraID));
                Key(f, Keys.Print);
                Assert.Equal("N7730009", Text(f, "txtNewSN"));
                // Where the decoder could not be created, the camera still comes and goes.
                typeof(frmEntry).GetField("oDecodeAssembly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, null);
                tabXtra.SelectedIndex = 3;
                camera.GetCameraID(out lCameraID);
                tabXtra.SelectedIndex = 4;
                Assert.Throws<CameraException>(() => camera.GetCameraID(out lCameraID));
            });
            // The scan on the camera tab is the only one that shows a text. Switching tabs with no
            // decoder shows nothing.
            Assert.Equal(new[] { "The decoder is not connected." }, sShown);
        }

        [Fact]
        public void SnapSavesTheNextNumberedJpegForTheAccount()
        {
            string sImages = Path.Combine(sDir, "images");
            // Account 1 already has sequence numbers 03 and 07. The 09 file carries prefix
            // 00000002, so it belongs to another account.
            File.WriteAllText(Path.Combine(sImages, "0000000103101010.jpg"), "");
            File.WriteAllText(Path.Combine(sImages, "0000000107101010.jpg"), "");
            File.WriteAllText(Path.Combine(sImages, "0000000209101010.jpg"), "");
            List<string> sShown = Run("1", delegate (Form f)
            {
                Get<TabControl>(f, "tabXtra").SelectedIndex = 3;
                Key(f, Keys.Enter);
                Click(f, "btnSnap");
            });
            Assert.Empty(sShown);
            string[] sNew = Directory.GetFiles(sImages, "00000001??????????.jpg");
            Array.Sort(sNew);
            Assert.Equal(4, sNew.Length);
            // The two snaps continue from the account's highest number, 07, giving 08 and 09. The
            // 09 of account 2 is not counted. Sorting puts the seeded 03 and 07 first.
            Assert.Matches(@"/0000000108\d{6}\.jpg$", sNew[2]);
            Assert.Matches(@"/0000000109\d{6}\.jpg$", sNew[3]);
            byte[] bImage = File.ReadAllBytes(sNew[3]);
            // FF D8 is the JPEG start-of-image marker, showing that the stub's blank JPEG was
            // saved.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { bImage[0], bImage[1] });
        }

        [Fact]
        public void SnapRefusesPast99AndAMissingFolder()
        {
            // Number 99 is the last one allowed, so the first snap is refused.
            File.WriteAllText(Path.Combine(sDir, "images", "0000000199101010.jpg"), "");
            List<string> sShown = Run("1", delegate (Form f)
            {
                Get<TabControl>(f, "tabXtra").SelectedIndex = 3;
                Key(f, Keys.Enter);
                // After the refusal the folder is changed during the run, so the second snap fails
                // on the directory instead. Neither snap writes a file.
                Globals.sImageFolder = "nowhere/";
                Key(f, Keys.Enter);
            });
            Assert.Equal(new[] { "Only 99 images per install permitted.  Image not saved.", "Invalid Directory: nowhere/" }, sShown);
            Assert.Single(Directory.GetFiles(Path.Combine(sDir, "images")));
        }

        [Fact]
        public void LightTogglesIllumination()
        {
            Run("1", delegate (Form f)
            {
                CameraAssembly camera = (CameraAssembly)Field(f, "camera");
                int iLight, iMode;
                Get<TabControl>(f, "tabXtra").SelectedIndex = 3;
                // Tab comes as the keyboard brings it: the focused control must not take it
                // for the focus, so that it reaches the form's KeyDown.
                Control oFocused = f.ActiveControl;
                Message m = Message.Create(oFocused.Handle, 0x100, (IntPtr)Keys.Tab, IntPtr.Zero);
                Assert.False(oFocused.PreProcessMessage(ref m));
                Key(f, Keys.Tab);
                // The stub reports 0 for a property that was never set, so the first Tab must have
                // set illumination to 1.
                camera.GetProperty(CameraProperty.Illumination, out iLight, out iMode);
                Assert.Equal(1, iLight);
                Key(f, Keys.Tab);
                camera.GetProperty(CameraProperty.Illumination, out iLight, out iMode);
                Assert.Equal(0, iLight);
                Click(f, "btnLight");
                camera.GetProperty(CameraProperty.Illumination, out iLight, out iMode);
                Assert.Equal(1, iLight);
            });
        }
    }
}
