/*
 * Drives the entry form through the Harness: each test starts the program for one account ID of
 * the sample route, acts on the open form from the harness timer, then checks control texts, rows
 * in route.db and the message boxes Run collected. Because the constructor builds a fresh database
 * per test, SQL run before Run changes what the form loads, and SQL run after Run sees what Save
 * wrote. The tests cover loading every tab, the resolution list and its built-in fallback, Save's
 * validation and status rules, Back, the copy buttons, and the stored reading direction with
 * right-to-left digit entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static MesonCE.Tests.Harness;

namespace MesonCE.Tests
{
    public class EntryTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so NewRoute runs before every test and resets
        /// route.db and the static Globals it touches.
        /// </summary>
        public EntryTests()
        {
            NewRoute();
        }

        [Fact]
        public void StartReadsStoredDirectionAndOpensTheAccount()
        {
            // Setting row 1029 with Code '1' makes the form start in right-to-left mode; it has to
            // be written before Run because the program reads it while starting.
            Sql("insert into Setting (SettingID, Code) values (1029, '1')");
            Run("1", delegate (Form f)
            {
                Assert.Equal(1, GlobalVars.iCurrentAccountID);
                Assert.Equal("Ada Lovelace", Text(f, "txtName"));
                Assert.Equal("R to L", Text(f, "btnReadDirection"));
                // The image folder is expected as the relative 'images/', the directory NewRoute
                // creates under the working directory.
                Assert.Equal("images/", Globals.sImageFolder);
            });
        }

        [Fact]
        public void OpenFillsEveryTabFromTheRow()
        {
            // The coordinates are written as strings so the test can see them reach the text boxes
            // unchanged.
            Sql("update Account set Latitude = '47.1', Longitude = '-122.2' where UniqueID = 2");
            Run("2", delegate (Form f)
            {
                Assert.Equal(new[] { "Alan Turing", "4 Oak Avenue", "Springfield", "100871-02" },
                    new[] { Text(f, "txtName"), Text(f, "txtAddress1"), Text(f, "txtAddress2"), Text(f, "txtAcctSrv") });
                Assert.Equal(new[] { "M5510001", "N7730002", "30055511", "1100098765" },
                    new[] { Text(f, "txtOldSN"), Text(f, "txtNewSN"), Text(f, "txtOldAMR"), Text(f, "txtNewAMR") });
                // The old reading is expected to be empty while the bill reading shows 1022, so
                // the form fills these two boxes from different values.
                Assert.Equal(new[] { "1022", "", "15" },
                    new[] { Text(f, "txtOldBillReading"), Text(f, "txtOldReading"), Text(f, "txtNewReading") });
                Assert.Equal(new[] { "R07", "R08", "47.1", "-122.2" },
                    new[] { Text(f, "txtOldRouteID"), Text(f, "txtNewRouteID"), Text(f, "txtLatitude"), Text(f, "txtLongitude") });
                Assert.True(Get<CheckBox>(f, "chkMarkComplete").Checked);
                // The pattern true, false, false, true, false, false comes from the account's
                // stored extra-services string, one box per position.
                Assert.Equal(new[] { true, false, false, true, false, false }, Extras(f));
                // Resolution items are 'label|value|id' strings; the item selected is the one
                // whose id matches the account's resolution ID, here 102.
                Assert.Equal("10 Gallons|10|102", Get<ListBox>(f, "lstResolution").SelectedItem);
                Assert.Equal(4, Get<ListBox>(f, "lstDeviceType").SelectedIndex);
            });
            // Extra services shorter than the six boxes leave the rest unchecked.
            Sql("update Account set ExtraServices = 'T', DeviceTypeID = 2 where UniqueID = 3");
            Run("3", delegate (Form f)
            {
                // Only the first position holds 'T', so only box 01 is ticked.
                Assert.Equal(new[] { true, false, false, false, false, false }, Extras(f));
                // DeviceTypeID 2 selects index 2, and Save of index 1 writes DeviceTypeID 1, so
                // list index and stored ID line up in this data.
                Assert.Equal(2, Get<ListBox>(f, "lstDeviceType").SelectedIndex);
            });
        }

        /// <summary>
        /// Gathers the Checked state of checkBoxExtra01 to checkBoxExtra06 into one array, index 0
        /// for box 01, so a single assertion compares all six.
        /// </summary>
        private static bool[] Extras(Form f)
        {
            bool[] bExtra = new bool[6];
            for (int i = 0; i < 6; i++)
            {
                // The '0' in the name is fixed and i + 1 adds the last digit, so i = 5 gives
                // "checkBoxExtra06".
                bExtra[i] = Get<CheckBox>(f, "checkBoxExtra0" + (i + 1)).Checked;
            }
            return bExtra;
        }

        [Fact]
        public void OpenUnknownAccountSaysNoMatch()
        {
            // An ID with no row still opens the form, but empty, and the only message box shown is
            // the no-match text.
            List<string> sShown = Run("99", delegate (Form f)
            {
                Assert.Equal("", Text(f, "txtName"));
            });
            Assert.Equal(new[] { "No Accounts match." }, sShown);
        }

        [Fact]
        public void ResolutionListTakesLiveConfigRowsAndFindsTheCode()
        {
            Run("2", delegate (Form f)
            {
                ListBox lstResolution = Get<ListBox>(f, "lstResolution");
                // The list holds the live Config rows, here three with ids 101 to 103, in that
                // order.
                Assert.Equal(new object[] { "1 Gallon|1|101", "10 Gallons|10|102", "100 Gallons|100|103" },
                    lstResolution.Items.Cast<object>().ToArray());
                // FindIndexofMeterModelList gives the selected index, 1 for '10 Gallons|10|102',
                // and -1 once nothing is selected.
                Assert.Equal(1, ((frmEntry)f).FindIndexofMeterModelList());
                lstResolution.SelectedIndex = -1;
                Assert.Equal(-1, ((frmEntry)f).FindIndexofMeterModelList());
            });
        }

        [Fact]
        public void ResolutionListFallsBackToBuiltInModels()
        {
            // Marking every Config row deleted leaves no live rows, so the form falls back to its
            // four built-in models with ids 0 to 3.
            Sql("update Config set Deleted = 1");
            // Resolution ID 2 then matches '100 Gallons|100|2' by its id field, giving index 2.
            Sql("update Account set NewMeterResolutionID = 2 where UniqueID = 2");
            Run("2", delegate (Form f)
            {
                ListBox lstResolution = Get<ListBox>(f, "lstResolution");
                Assert.Equal(new object[] { "1 Gallon|1|0", "10 Gallons|10|1", "100 Gallons|100|2", "1000 Gallons|1000|3" },
                    lstResolution.Items.Cast<object>().ToArray());
                Assert.Equal(2, lstResolution.SelectedIndex);
                Assert.Equal(2, ((frmEntry)f).FindIndexofMeterModelList());
            });
        }

        /// <summary>
        /// Fills every field Save requires with well-formed values so a test can vary one thing;
        /// index 2 of lstResolution is the third live row, saved as id 103, and index 1 of
        /// lstDeviceType is saved as DeviceTypeID 1.
        /// </summary>
        private static void FillValidForm(Form f)
        {
            Get<TextBox>(f, "txtOldReading").Text = "48300";
            Get<TextBox>(f, "txtNewReading").Text = "7";
            Get<TextBox>(f, "txtNewSN").Text = "N7730009";
            Get<TextBox>(f, "txtNewAMR").Text = "80012399";
            Get<TextBox>(f, "txtNewRouteID").Text = "R09";
            Get<ListBox>(f, "lstResolution").SelectedIndex = 2;
            Get<ListBox>(f, "lstDeviceType").SelectedIndex = 1;
            Get<TextBox>(f, "txtLatitude").Text = "47.5";
            Get<TextBox>(f, "txtLongitude").Text = "-122.5";
        }

        [Fact]
        public void SaveWritesEveryFieldAndCloses()
        {
            List<string> sShown = Run("1", delegate (Form f)
            {
                FillValidForm(f);
                Get<TextBox>(f, "txtOldAMR").Text = "70012346";
                Get<CheckBox>(f, "chkMarkComplete").Checked = true;
                Get<CheckBox>(f, "checkBoxExtra02").Checked = true;
                Get<CheckBox>(f, "checkBoxExtra06").Checked = true;
                // Saved from the Camera tab, the camera is stopped after the decoder is released.
                Get<TabControl>(f, "tabXtra").SelectedIndex = 3;
                Menu(f, "Save");
                // A successful save disposes the form, so Run finds it disposed and does not close
                // it again.
                Assert.True(f.IsDisposed);
            });
            Assert.Empty(sShown);
            // The columns are joined with '|': Status 1 follows from Mark Complete, and
            // ExtraServices is twelve characters, the six boxes as T or F with boxes 2 and 6
            // ticked, then six more F.
            Assert.Equal("48300|7|N7730009|80012399|70012346|R09|103|1|47.5|-122.5|1|FTFFFTFFFFFF",
                Sql("select OldReading || '|' || NewReading || '|' || NewMeterSN || '|' || NewAMRSN || '|' || AMRSN"
                    + " || '|' || NewRouteID || '|' || NewMeterResolutionID || '|' || DeviceTypeID || '|' || Latitude"
                    + " || '|' || Longitude || '|' || Status || '|' || ExtraServices from Account where UniqueID = 1"));
            // StampStatusChange is read back as text; lying within one minute of now shows it was
            // stamped at save time.
            DateTime dtStamp = DateTime.Parse((string)Sql("select StampStatusChange from Account where UniqueID = 1"));
            Assert.True((DateTime.Now - dtStamp).TotalMinutes < 1);
        }

        [Fact]
        public void SaveStatusFollowsMarkCompleteUnlessStoredStatusWas2()
        {
            Run("2", delegate (Form f)
            {
                FillValidForm(f);
                Get<CheckBox>(f, "chkMarkComplete").Checked = false;
                Menu(f, "Save");
            });
            // With Mark Complete unticked, account 2 is saved with Status 0.
            Assert.Equal(0L, Sql("select Status from Account where UniqueID = 2"));
            Run("3", delegate (Form f)
            {
                FillValidForm(f);
                Get<CheckBox>(f, "chkMarkComplete").Checked = true;
                Menu(f, "Save");
            });
            // Account 3 keeps Status 2 although Mark Complete is ticked, because its stored status
            // was already 2.
            Assert.Equal(2L, Sql("select Status from Account where UniqueID = 3"));
        }

        [Fact]
        public void SaveListsEveryProblemAndWritesNothing()
        {
            List<string> sShown = Run("1", delegate (Form f)
            {
                // Only the new reading is changed; every other required field stays as loaded from
                // account 1.
                Get<TextBox>(f, "txtNewReading").Text = "12x";
                Menu(f, "Save");
                Assert.False(f.IsDisposed);
            });
            // Validation gathers every problem into one message box, one per line in a fixed
            // order, and the form stays open.
            Assert.Equal(new[] { "New Reading is invalid.\nOld Reading required.\nNew AMR required.\nNew Serial# required."
                + "\nNew RouteID required.\nResolution required." }, sShown);
            // StampStatusChange still NULL shows that no update ran.
            Assert.Equal(DBNull.Value, Sql("select StampStatusChange from Account where UniqueID = 1"));
        }

        [Fact]
        public void SaveOfAVanishedRowSaysSoAndCloses()
        {
            List<string> sShown = Run("1", delegate (Form f)
            {
                FillValidForm(f);
                // Deleting the row while the form is open makes the update match nothing; Save
                // then shows one failure message and still closes.
                Sql("delete from Account where UniqueID = 1");
                Menu(f, "Save");
                Assert.True(f.IsDisposed);
            });
            Assert.Single(sShown);
            Assert.StartsWith("Unable to Update Account with new values:", sShown[0]);
        }

        [Fact]
        public void BackClosesWithoutWriting()
        {
            Run("1", delegate (Form f)
            {
                FillValidForm(f);
                Get<TabControl>(f, "tabXtra").SelectedIndex = 3;
                Menu(f, "Back");
                Assert.True(f.IsDisposed);
            });
            // NewMeterSN is still NULL, so Back wrote none of the filled values, even when left
            // from the Camera tab.
            Assert.Equal(DBNull.Value, Sql("select NewMeterSN from Account where UniqueID = 1"));
        }

        [Fact]
        public void CopyButtonsCopyOldSerialAndRoute()
        {
            Run("1", delegate (Form f)
            {
                Click(f, "btnCopySN");
                Click(f, "buttonCopyRoute");
                // These are account 1's old serial and old route as loaded.
                Assert.Equal("M5512093", Text(f, "txtNewSN"));
                Assert.Equal("R07", Text(f, "txtNewRouteID"));
            });
        }

        [Fact]
        public void ReadingDirectionTogglesAndIsStored()
        {
            Run("1", delegate (Form f)
            {
                // NewRoute leaves the direction left-to-right, so the first click flips it to 'R
                // to L' and stores Code '1' at once.
                Click(f, "btnReadDirection");
                Assert.Equal("R to L", Text(f, "btnReadDirection"));
                Assert.Equal("1", Sql("select Code from Setting where SettingID = 1029"));
                Click(f, "btnReadDirection");
                Assert.Equal("L to R", Text(f, "btnReadDirection"));
                Assert.Equal("0", Sql("select Code from Setting where SettingID = 1029"));
                // After two clicks Setting still holds a single row, so each click changes the
                // stored value without adding a row.
                Assert.Equal(1L, Sql("select count(*) from Setting"));
            });
        }

        [Fact]
        public void RightToLeftEntryPutsDigitsInFromTheRight()
        {
            Sql("insert into Setting (SettingID, Code) values (1029, '1')");
            Run("1", delegate (Form f)
            {
                // In right-to-left mode the form handles each digit itself and puts it in front of
                // the text, so typing 1, 2, 3 gives "321".
                foreach (char c in "123")
                {
                    Assert.True(Type(f, "txtOldReading", c));
                }
                Assert.Equal("321", Text(f, "txtOldReading"));
                // Backspace removes the first character, the 3, leaving "21".
                Assert.True(Type(f, "txtOldReading", '\b'));
                Assert.Equal("21", Text(f, "txtOldReading"));
                // A letter is also swallowed by the form but adds nothing; only the 4 lands.
                Assert.True(Type(f, "txtNewReading", 'a'));
                Assert.True(Type(f, "txtNewReading", '4'));
                Assert.Equal("4", Text(f, "txtNewReading"));
            });
        }
    }
}
