/*
 * Measures the entry form's layout at three screen sizes by running the test assembly again in a
 * child process on a virtual screen of each size. LayoutProbe opens account 1 there and prints one
 * line per control, depth first, after the form's own line. LayoutTests.Probe reads those lines
 * into rectangles keyed by name, and the test compares chosen sizes and positions at each size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using static MesonCE.Tests.Harness;

namespace MesonCE.Tests
{
    /// <summary>
    /// Run as the test exe's Main in a child process on an Xvfb screen of the size under test:
    /// starts the program for account 1 and prints the bounds of the form and its controls.
    /// </summary>
    public static class LayoutProbe
    {
        public static void Main()
        {
            NewRoute();
            Run("1", delegate (Form f)
            {
                // The form's line starts with 'Form' so Probe can key it like a control.
                Console.WriteLine("Form {0} {1} {2} {3}", f.Left, f.Top, f.Width, f.Height);
                Print(f);
            });
        }

        private static void Print(Control oParent)
        {
            foreach (Control c in oParent.Controls)
            {
                Console.WriteLine("{0} {1} {2} {3} {4}", c.Name, c.Left, c.Top, c.Width, c.Height);
                // Recursion reaches controls inside tab pages; in Probe's dictionary a later
                // control with the same name replaces an earlier one.
                Print(c);
            }
        }
    }

    public class LayoutTests
    {
        private static Dictionary<string, Rectangle> Probe(int iWidth, int iHeight)
        {
            // '-a' picks a free display number, the screen is iWidth by iHeight at 24 bits, and
            // mono runs this assembly, whose Main is LayoutProbe.Main.
            ProcessStartInfo oStart = new ProcessStartInfo("xvfb-run",
                string.Format("-a -s \"-screen 0 {0}x{1}x24\" mono \"{2}\"", iWidth, iHeight, new Uri(typeof(LayoutProbe).Assembly.CodeBase).LocalPath));
            oStart.UseShellExecute = false;
            oStart.RedirectStandardOutput = true;
            Dictionary<string, Rectangle> dBounds = new Dictionary<string, Rectangle>();
            using (Process oProbe = Process.Start(oStart))
            {
                string sLine;
                while ((sLine = oProbe.StandardOutput.ReadLine()) != null)
                {
                    string[] s = sLine.Split(' ');
                    // Only lines with exactly five space-separated fields are kept, so any other
                    // output is skipped.
                    if (s.Length == 5)
                    {
                        dBounds[s[0]] = new Rectangle(int.Parse(s[1]), int.Parse(s[2]), int.Parse(s[3]), int.Parse(s[4]));
                    }
                }
                oProbe.WaitForExit();
            }
            return dBounds;
        }

        [Fact]
        public void FormFitsEachScreenWidth()
        {
            Dictionary<string, Rectangle> d = Probe(320, 240);
            // On the 320 by 240 screen the tab control takes the full width, 320 by 190.
            Assert.Equal(new Size(320, 190), d["tabXtra"].Size);
            Assert.Equal(230, d["txtAcctSrv"].Width);

            d = Probe(240, 320);
            Assert.Equal(new Size(240, 300), d["Form"].Size);
            Assert.Equal(new Size(240, 265), d["tabXtra"].Size);
            foreach (string sName in new[] { "txtName", "txtAddress1", "txtAddress2", "txtAcctSrv" })
            {
                Assert.Equal(150, d[sName].Width);
            }
            // On the 240 by 320 screen the four account text boxes are each 150 wide and
            // lstResolution sits at 5, 84, 213 by 160.
            Assert.Equal(new Rectangle(5, 84, 213, 160), d["lstResolution"]);

            d = Probe(480, 640);
            Assert.Equal(new Size(480, 600), d["Form"].Size);
            Assert.Equal(new Size(480, 520), d["tabXtra"].Size);
            Assert.Equal(100, d["txtAcctSrv"].Width);
            Assert.Equal(new Point(-90, 114), d["lstResolution"].Location);
            Assert.Equal(new Point(137, 234), d["btnSnap"].Location);
        }
    }
}
