/*
 * Drives the whole app as a user would. Each Run launches it afresh, feeds scripted actions such
 * as tap, type, pick, show, ok, cancel, put, rotate, back and deactivate/activate, and returns the
 * printed transcript. Assertions check the transcript lines for pages, messages and RIL calls, and
 * Saved checks the block list and history files left in isolated storage. Storage is cleared only
 * once per test, so later Run calls in a test see the files and settings left by earlier ones.
 * That is how persistence from one launch to the next is checked.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MemoryDiagnostic;
using Xunit;

namespace CallBlockApp.Tests
{
    // The jobs, run on the stand-in phone as a person would type them.
    public class JobTests : PhoneTest
    {
        /// <summary>
        /// Two records in the saved format name@number@criteria$: Ann uses criteria 0 (Exactly the
        /// same as) and Bob uses criteria 1 (Starts with).
        /// </summary>
        private const string AnnAndBob = "Ann@0101111@0$Bob@0102222@1$";

        [Fact]
        public void LaunchShowsTheSavedEntriesAndSetting()
        {
            MainPage.WriteBlockedUserInfo2File(AnnAndBob);
            // The switch state is stored as a uint under the key MainPage reads, and 1 shows as
            // ON.
            SettingsHelper.Set(MainPage.ANONYMOUS_CALLBLOCK_KEY, 1u);

            // "show" prints the current page and each control's state, with list rows as index:
            // name | number | criteria text.
            string output = Run("show");

            Assert.StartsWith("page: /MainPage.xaml\n", output);
            Assert.Contains("  0: Ann | 0101111 | Exactly the same as\n  1: Bob | 0102222 | Starts with\n", output);
            Assert.Contains("ToggleSwitch_BlockAnonymous: Block all calls from Private or Unknown numbers: ON\n", output);
        }

        [Fact]
        public void AddByKeypad()
        {
            // Dashes typed into the number are dropped, so 010-1234-5678 is saved as 01012345678.
            string output = Run("tap New number or name", "type TextBox_CallNum 010-1234-5678", "type TextBox_CallName Bob",
                                "pick listpicker_CallBlockCriteria 1", "tap Save", "show");

            // Adding sends only the new record to the radio layer, followed by 0; the confirmation
            // names the entry and the app returns to MainPage.
            Assert.Contains("RIL: CallBlockerUpdateInfo Bob@01012345678@1$ 0\nmessage: 'Bob' New blocked entry is added.\npage: /MainPage.xaml\n", output);
            Assert.Contains("  0: Bob | 01012345678 | Starts with\n", output);
            Assert.Equal("Bob@01012345678@1$", Saved("BlockedUserInfo.txt"));
        }

        [Fact]
        public void AddFromContacts()
        {
            MainPage.WriteBlockedUserInfo2File("Ann@0101111@0$");

            // The line after "tap From contacts" answers the contact chooser as name;number.
            string output = Run("tap From contacts", "Cy Lee;010-3333-4444", "show", "tap Save");

            // The chooser prints "contacts:" before AddNewEntryPage opens with the picked name and
            // number filled in. The criteria stays at 0 unless changed, and the new record is
            // appended after Ann.
            Assert.Contains("contacts:\npage: /AddNewEntryPage.xaml\n", output);
            Assert.Contains("TextBox_CallNum: 010-3333-4444\n", output);
            Assert.Contains("TextBox_CallName: Cy Lee\n", output);
            Assert.Contains("RIL: CallBlockerUpdateInfo Cy Lee@01033334444@0$ 0\n", output);
            Assert.Equal("Ann@0101111@0$Cy Lee@01033334444@0$", Saved("BlockedUserInfo.txt"));
        }

        [Fact]
        public void ContactChooserCancelledStaysOnTheMainPage()
        {
            string output = Run("tap From contacts", "cancel");

            // Cancelling the chooser opens no page, so only the launch page line appears.
            Assert.Equal(new[] { "page: /MainPage.xaml" }, Lines(output, "page:"));
        }

        [Fact]
        public void EditAnEntry()
        {
            MainPage.WriteBlockedUserInfo2File(AnnAndBob);

            // Picking row 1 opens Bob for editing; the number typed with a space, 010 9999, is
            // saved as 0109999.
            string output = Run("pick ListBox_BlockedList 1", "show", "type TextBox_CallName Bobby", "type TextBox_CallNum 010 9999",
                                "pick listpicker_CallBlockCriteria 2", "tap Save", "show");

            Assert.Contains("page: /EditDetailsPage.xaml\n", output);
            Assert.Contains("TextBox_CallName: Bob\n", output);
            Assert.Contains("listpicker_CallBlockCriteria: Starts with\n", output);
            // Editing sends the old record then the new one, followed by 1, and the edited record
            // replaces Bob at his index in the saved file.
            Assert.Contains("RIL: CallBlockerUpdateInfo Bob@0102222@1$Bobby@0109999@2$ 1\nmessage: 'Bobby' Edited blocked entry is added.\npage: /MainPage.xaml\n", output);
            Assert.Contains("  0: Ann | 0101111 | Exactly the same as\n  1: Bobby | 0109999 | Include\n", output);
            Assert.Equal("Ann@0101111@0$Bobby@0109999@2$", Saved("BlockedUserInfo.txt"));
        }

        [Fact]
        public void RemoveSeveralEntries()
        {
            MainPage.WriteBlockedUserInfo2File(AnnAndBob + "Cy@0103333@2$");

            // Picking a row in remove mode toggles it, so picking row 1 twice leaves only Ann and
            // Cy selected; "ok" confirms the removal dialog.
            string output = Run("tap Remove blocked numbers", "pick ListBox_BlockedList 0", "pick ListBox_BlockedList 1",
                                "pick ListBox_BlockedList 2", "pick ListBox_BlockedList 1", "tap Remove", "ok", "show");

            // Removing sends just the removed records, followed by 3, and the message lists each
            // removed name on its own line.
            Assert.Contains("RIL: CallBlockerUpdateInfo Ann@0101111@0$Cy@0103333@2$ 3\nmessage: Blocked entries deleted. : \nAnn\nCy\n", output);
            Assert.Contains("ListBox_BlockedList:\n  0: Bob | 0102222 | Starts with\n", output);
            Assert.Equal("Bob@0102222@1$", Saved("BlockedUserInfo.txt"));
        }

        [Fact]
        public void BlockedHistoryNewestFirstRefreshAndClear()
        {
            // History records are name@number@time$, "put" writes the file between steps and
            // Refresh rereads it. The first Clear on empty history only shows a message, the first
            // confirmation is cancelled and the second is accepted.
            string output = Run("tap View blocked history", "tap Clear", "put BlockedHistoryInfo.txt Ann@0101111@12/01 10:00$",
                                "tap Refresh", "put BlockedHistoryInfo.txt Ann@0101111@12/01 10:00$Bob@0102222@12/02 11:00$",
                                "tap Refresh", "show", "tap Clear", "cancel", "tap Clear", "ok", "show");

            Assert.Contains("message: Clear: There are no blocked entries.\n", output);
            // Rows show as number | name, time, with the last record in the file listed first.
            Assert.Contains("ListBox_BlockedHistoryList:\n  0: 0102222 | Bob, 12/02 11:00\n  1: 0101111 | Ann, 12/01 10:00\nappbar", output);
            // Two confirmations appear because the cancelled Clear left the history in place.
            Assert.Equal(2, Lines(output, "message: Clear: Do you want to clear all call logs?").Length);
            Assert.EndsWith("ListBox_BlockedHistoryList:\nappbar: Refresh, Clear\n", output);
            // Clearing leaves the history file present but empty.
            Assert.Equal("", Saved("BlockedHistoryInfo.txt"));
        }

        [Fact]
        public void PrivateNumberSwitchIsKeptAcrossLaunches()
        {
            // Each Run is a new launch, so the second Run shows the switch as read back from
            // settings; the third tap turns it off again.
            Assert.Contains("Unknown numbers: ON\n", Run("tap ToggleSwitch_BlockAnonymous", "show"));
            Assert.Contains("Unknown numbers: ON\n", Run("show"));
            Run("tap ToggleSwitch_BlockAnonymous");
            Assert.Contains("Unknown numbers: OFF\n", Run("show"));
        }

        [Fact]
        public void SwitchingAwayAndBackKeepsThePageContext()
        {
            MainPage.WriteBlockedUserInfo2File(AnnAndBob);

            // The typed name keeps its "$" while the page is deactivated and activated again.
            string edit = Run("pick ListBox_BlockedList 1", "type TextBox_CallName Rob$ert", "pick listpicker_CallBlockCriteria 2",
                              "deactivate", "activate", "show");
            // Activation returns to EditDetailsPage rather than to the main page.
            Assert.Equal(new[] { "page: /MainPage.xaml", "page: /EditDetailsPage.xaml", "page: /EditDetailsPage.xaml" }, Lines(edit, "page:"));
            Assert.Contains("TextBox_CallNum: 0102222\n", edit);
            Assert.Contains("TextBox_CallName: Rob$ert\n", edit);
            // The picker shows criteria 2 as "Includes", unlike the "Include" used in list rows.
            Assert.Contains("listpicker_CallBlockCriteria: Includes\n", edit);

            // The row picked before deactivation is still selected when Remove is tapped after
            // activation.
            string remove = Run("tap Remove blocked numbers", "pick ListBox_BlockedList 1", "deactivate", "activate", "tap Remove", "ok");
            Assert.Contains("RIL: CallBlockerUpdateInfo Bob@0102222@1$ 3\n", remove);
            Assert.Equal("Ann@0101111@0$", Saved("BlockedUserInfo.txt"));
        }

        [Fact]
        public void TurningThePhonePlaysTheFittingTransitionOnEveryPage()
        {
            MainPage.WriteBlockedUserInfo2File(AnnAndBob);

            // Every rotate prints one transition, on the main page and on each opened page; "back"
            // returns to the main page before the next page is opened.
            string output = Run("rotate LandscapeLeft", "rotate PortraitUp", "rotate LandscapeRight", "rotate LandscapeLeft",
                                "tap New number or name", "rotate Portrait", "back", "pick ListBox_BlockedList 0", "rotate Landscape", "back",
                                "tap Remove blocked numbers", "rotate LandscapeLeft", "back", "tap View blocked history", "rotate PortraitUp");

            // The transition depends on the turn: going from LandscapeRight straight to
            // LandscapeLeft is a half turn and gives In180Counterclockwise. Substring(12) strips
            // the "transition: " prefix.
            Assert.Equal(new[] { "In90Clockwise", "In90Counterclockwise", "In90Counterclockwise", "In180Counterclockwise",
                                 "In90Clockwise", "In180Clockwise", "In90Clockwise", "In90Clockwise" },
                         Lines(output, "transition: ").Select(l => l.Substring(12)).ToArray());
        }

        [Fact]
        public void PressingAnEntryDimsAndShrinksItUntilReleased()
        {
            MainPage.WriteBlockedUserInfo2File(AnnAndBob);
            // Launching directly instead of through Run keeps the phone and its page alive, so a
            // row can be pressed and inspected.
            PhoneHost.Phone phone = new PhoneHost.Phone();
            phone.Launch();
            // ItemElements[1] is Bob's row.
            FrameworkElement entry = ((ListBox)phone.Page.FindName("ListBox_BlockedList")).ItemElements[1];

            phone.Press(entry);
            // Pressing sets opacity to 0.3 and both scales to 0.97, and releasing brings all three
            // back to 1.
            Assert.Equal(new[] { 0.3, 0.97, 0.97 }, Look(entry), new RoundedComparer());
            phone.Release(entry);
            Assert.Equal(new[] { 1.0, 1.0, 1.0 }, Look(entry), new RoundedComparer());
        }

        /// <summary>
        /// Reads opacity, ScaleX and ScaleY in the order the expected arrays use; the cast expects
        /// the row's RenderTransform to be a CompositeTransform.
        /// </summary>
        private static double[] Look(FrameworkElement entry)
        {
            CompositeTransform transform = (CompositeTransform)entry.RenderTransform;
            return new[] { entry.Opacity, transform.ScaleX, transform.ScaleY };
        }

        private class RoundedComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            /// <summary>
            /// Values within 1e-6 count as equal, so small rounding in opacity or scale does not
            /// fail the comparison.
            /// </summary>
            public bool Equals(double x, double y) => System.Math.Abs(x - y) < 1e-6;

            /// <summary>
            /// The hash is 0 for every value, so close but unequal values are never split by hash
            /// and equality is always decided by Equals.
            /// </summary>
            public int GetHashCode(double value) => 0;
        }
    }
}
