using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MesonCE.Tests
{
    /// <summary>
    /// Runs the program as its start does (Program.Main) on a fresh copy of the sample route data,
    /// acts on the open entry form from a timer, and closes and records every message box.
    /// </summary>
    public static class Harness
    {
        public static string sDir;

        /// <summary>A new working directory holding route.db (schema and sample route) and images/.</summary>
        public static void NewRoute()
        {
            string sHere = AppDomain.CurrentDomain.BaseDirectory;
            sDir = Path.Combine(Path.GetTempPath(), "mesonce-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(sDir, "images"));
            Environment.CurrentDirectory = sDir;
            Sql(File.ReadAllText(Path.Combine(sHere, "schema.sql")) + File.ReadAllText(Path.Combine(sHere, "route.sql")));
            // What a new process starts with.
            Globals.bRtoLReading = false;
            Globals.bGPSOpenDeclined = false;
            Globals.position = null;
            Globals.gps = null;
            Setting("GPSEnabled", "false");
            Setting("GPSBuiltIn", "false");
        }

        /// <summary>
        /// Changes a setting as if App.config said so. Mono rebuilds AppSettings from the cached
        /// configuration on every read and never reloads the file, so the change goes there.
        /// </summary>
        public static void Setting(string sKey, string sValue)
        {
            object oSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Configuration oConfig = (Configuration)oSystem.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oSystem, null);
            oConfig.AppSettings.Settings[sKey].Value = sValue;
        }

        /// <summary>Runs SQL on route.db; gives the first column of the first row, if any.</summary>
        public static object Sql(string sSQL)
        {
            using (SqliteConnection oConnection = new SqliteConnection("Data Source=" + Path.Combine(sDir, "route.db")))
            {
                oConnection.Open();
                using (SqliteCommand oCommand = new SqliteCommand(sSQL, oConnection))
                {
                    return oCommand.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Starts the program for the account, runs act on its entry form, closes the form if act
        /// left it open, and gives the texts of the message boxes shown, in order.
        /// </summary>
        public static List<string> Run(string sAccountID, Action<Form> act)
        {
            List<string> sMessages = new List<string>();
            Exception oFailure = null;
            Type tMessageBox = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
            Timer oCloser = new Timer();
            oCloser.Interval = 50;
            oCloser.Tick += delegate
            {
                foreach (Form oForm in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (oForm.GetType() == tMessageBox)
                    {
                        sMessages.Add((string)tMessageBox.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oForm));
                        oForm.Close();
                    }
                }
            };
            Timer oActor = new Timer();
            oActor.Interval = 100;
            oActor.Tick += delegate
            {
                Form oEntry = Application.OpenForms.Cast<Form>().FirstOrDefault(oForm => oForm is frmEntry);
                if (oEntry == null)
                {
                    // The start is still busy, or showing a message of its own.
                    return;
                }
                oActor.Stop();
                try
                {
                    act(oEntry);
                }
                catch (Exception e)
                {
                    oFailure = e;
                }
                if (!oEntry.IsDisposed)
                {
                    oEntry.Close();
                }
            };
            oCloser.Start();
            oActor.Start();
            try
            {
                typeof(frmEntry).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { sAccountID } });
            }
            finally
            {
                oCloser.Stop();
                oActor.Stop();
            }
            if (oFailure != null)
            {
                throw new Exception("Failed on the form: " + oFailure.Message, oFailure);
            }
            return sMessages;
        }

        public static T Get<T>(Form oForm, string sName) where T : Control
        {
            return (T)oForm.Controls.Find(sName, true)[0];
        }

        public static string Text(Form oForm, string sName)
        {
            return Get<Control>(oForm, sName).Text;
        }

        /// <summary>Opens the button's tab, as the crew must, and clicks it.</summary>
        public static void Click(Form oForm, string sName)
        {
            Button oButton = Get<Button>(oForm, sName);
            TabPage oPage = (TabPage)oButton.Parent;
            ((TabControl)oPage.Parent).SelectedTab = oPage;
            oButton.PerformClick();
        }

        public static void Menu(Form oForm, string sText)
        {
            foreach (MenuItem oItem in oForm.Menu.MenuItems)
            {
                if (oItem.Text == sText)
                {
                    oItem.PerformClick();
                }
            }
        }

        /// <summary>Presses and releases a key on the form, as the keypad delivers it.</summary>
        public static void Key(Form oForm, Keys eKey)
        {
            Raise(oForm, "OnKeyDown", new KeyEventArgs(eKey));
            Raise(oForm, "OnKeyUp", new KeyEventArgs(eKey));
        }

        /// <summary>Types one character into a text box; true when the form handled it itself.</summary>
        public static bool Type(Form oForm, string sName, char c)
        {
            KeyPressEventArgs e = new KeyPressEventArgs(c);
            Raise(Get<Control>(oForm, sName), "OnKeyPress", e);
            return e.Handled;
        }

        private static void Raise(Control oControl, string sMethod, EventArgs e)
        {
            typeof(Control).GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oControl, new object[] { e });
        }

        public static object Field(Form oForm, string sName)
        {
            return typeof(frmEntry).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oForm);
        }
    }
}
