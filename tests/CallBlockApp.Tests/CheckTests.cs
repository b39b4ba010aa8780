/*
 * Drives the call-blocking app through scripted actions and checks what it prints, along with the
 * list file it saves. The actions are taps, typed text, list picks and ok/cancel answers to
 * message boxes, and the printed lines cover messages, page changes, list contents and RIL calls.
 * Each test first writes the blocked list with MainPage.WriteBlockedUserInfo2File, as
 * name@number@field entries each ending in $, and then runs the actions. The add and edit tests
 * share one script, Checks, whose failing saves must yield checkMessages in order before a last
 * save succeeds. The save-failure test uses its own input reader, which turns the list file into a
 * folder before the first action is read.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Xunit;

namespace CallBlockApp.Tests
{
    // The rules and error paths that the jobs rest on.
    public class CheckTests : PhoneTest
    {
        /// <summary>
        /// One message for each failing save in Checks, in the same order.
        /// </summary>
        private static readonly string[] checkMessages =
        {
            "message: Block name cannot be empty.",
            "message: Block name must be 30 characters or less.",
            "message: Block number cannot be empty.",
            "message: Block number must be 3 numbers or more.",
            "message: Block number must be 40 digits or less.",
            "message: Block name cannot have the following characters: \\ %n",
            "message: Block name cannot be all spaces.",
            "message: Block number is already present",
            "message: Block name is already present.",
        };

        // Each check once, then a save that passes them all; maxDigits is the page's longest number.
        private static string[] Checks(int maxDigits, string lastName, string lastNumber)
        {
            // Each tap Save but the last must fail exactly one check. The script relies on each
            // field keeping its text between saves, so only the field typed next changes. For
            // example, the eighth save keeps the valid name Dan but types 0101111, the number of
            // the existing entry Ann, so it must report the duplicate number. The ninth uses Ann's
            // name with a new number.
            return new[]
            {
                "type TextBox_CallName ", "tap Save",
                "type TextBox_CallName " + new string('a', 26), "tap Save",
                "type TextBox_CallName Dan", "type TextBox_CallNum -", "tap Save",
                "type TextBox_CallNum 12", "tap Save",
                "type TextBox_CallNum " + new string('1', maxDigits + 1), "tap Save",
                "type TextBox_CallNum " + new string('1', maxDigits), "type TextBox_CallName Dan!", "tap Save",
                "type TextBox_CallName   ", "tap Save",
                "type TextBox_CallName Dan", "type TextBox_CallNum 0101111", "tap Save",
                "type TextBox_CallName Ann", "type TextBox_CallNum 0104444", "tap Save",
                "type TextBox_CallName " + lastName, "type TextBox_CallNum " + lastNumber, "tap Save",
            };
        }

        [Fact]
        public void AddNewEntryChecksEachField()
        {
            MainPage.WriteBlockedUserInfo2File("Ann@0101111@0$");

            // The add page is checked with 30 as its longest number, and the last save appends Dan
            // after Ann in the file.
            string output = Run(new[] { "tap New number or name" }.Concat(Checks(30, "Dan", "0104444")).ToArray());

            Assert.Equal(checkMessages.Concat(new[] { "message: 'Dan' New blocked entry is added." }), Lines(output, "message:"));
            Assert.Equal("Ann@0101111@0$Dan@0104444@0$", Saved("BlockedUserInfo.txt"));
        }

        [Fact]
        public void EditDetailsChecksEachFieldAgainstTheOtherEntriesOnly()
        {
            MainPage.WriteBlockedUserInfo2File("Ann@0101111@0$Bob@0102222@1$");

            // Bob, entry 1, is edited. The last save reuses Bob's own name and number and must
            // pass, so the duplicate checks must skip the entry being edited. Here 20 is the edit
            // page's longest number.
            string output = Run(new[] { "pick ListBox_BlockedList 1" }.Concat(Checks(20, "Bob", "0102222")).ToArray());

            Assert.Equal(checkMessages.Concat(new[] { "message: 'Bob' Edited blocked entry is added." }), Lines(output, "message:"));
            // The RIL call gets the entry before and after the edit, identical here, with Bob's
            // third field kept.
            Assert.Contains("RIL: CallBlockerUpdateInfo Bob@0102222@1$Bob@0102222@1$ 1\n", output);
        }

        [Fact]
        public void CancelAsksBeforeLeavingAddOrEdit()
        {
            MainPage.WriteBlockedUserInfo2File("Ann@0101111@0$");

            // Each Cancel is first answered with cancel, which must keep the page, and then with
            // ok, which must return to MainPage. So each page shows once in the page lines and the
            // file stays as written.
            string output = Run("tap New number or name", "tap Cancel", "cancel", "tap Cancel", "ok",
                                "pick ListBox_BlockedList 0", "tap Cancel", "cancel", "tap Cancel", "ok");

            Assert.Equal(new[] { "message: Cancel: Do you want to exit Add mode?", "message: Cancel: Do you want to exit Add mode?",
                                 "message: Cancel: Do you want to exit Edit mode?", "message: Cancel: Do you want to exit Edit mode?" },
                         Lines(output, "message:"));
            Assert.Equal(new[] { "/MainPage.xaml", "/AddNewEntryPage.xaml", "/MainPage.xaml", "/EditDetailsPage.xaml", "/MainPage.xaml" },
                         Lines(output, "page: ").Select(l => l.Substring(6)));
            Assert.Equal("Ann@0101111@0$", Saved("BlockedUserInfo.txt"));
        }

        [Fact]
        public void AddingStopsAtTwoHundredEntries()
        {
            // Writes 199 entries, N0 to N198, with numbers 1000 to 1198, so one more reaches the
            // limit.
            MainPage.WriteBlockedUserInfo2File(string.Concat(Enumerable.Range(0, 199).Select(i => "N" + i + "@" + (1000 + i) + "@0$")));

            // The line Ann;0101111 is read as the picked contact. After that save the list holds
            // 200 entries, so both later taps must give the limit message, the contacts picker
            // must open only once and the app must end on MainPage.
            string output = Run("tap From contacts", "Ann;0101111", "tap Save", "tap New number or name", "tap From contacts");

            Assert.Equal(new[] { "message: 'Ann' New blocked entry is added.", "message: You can create up to 200 blocked entries.",
                                 "message: You can create up to 200 blocked entries." }, Lines(output, "message:"));
            Assert.Single(Lines(output, "contacts:"));
            Assert.Equal("/MainPage.xaml", Lines(output, "page: ").Last().Substring(6));
        }

        // Standard input of a launched app whose list file then can't be written: a folder takes its place.
        private class UnwritableListInput : StringReader
        {
            private bool isListUnwritable;

            public UnwritableListInput(params string[] actions) : base(string.Join("\n", actions) + "\n") { }

            public override string ReadLine()
            {
                // The swap is done only once, on the first read. The file written before Run is
                // still there until the app asks for its first action, and every later write to
                // that name then fails.
                if (!isListUnwritable)
                {
                    IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                    store.DeleteFile("BlockedUserInfo.txt");
                    store.CreateDirectory("BlockedUserInfo.txt");
                    isListUnwritable = true;
                }
                return base.ReadLine();
            }
        }

        [Fact]
        public void ASaveThatFailsKeepsTheInputAndTakesTheRadioLayerBack()
        {
            MainPage.WriteBlockedUserInfo2File("Ann@0101111@0$");

            string output = Run(new UnwritableListInput("tap New number or name", "type TextBox_CallName Dan", "type TextBox_CallNum 0104444",
                                                        "tap Save", "show", "tap Cancel", "ok",
                                                        "pick ListBox_BlockedList 0", "type TextBox_CallName Annie", "tap Save", "show", "back",
                                                        "tap Remove blocked numbers", "pick ListBox_BlockedList 0", "tap Remove", "ok", "show"));

            // Each failed save must be followed by a second RIL call that undoes the first: for
            // the add and the removal the same entry is sent again, and for the edit the old and
            // new entries swap places.
            Assert.Contains("RIL: CallBlockerUpdateInfo Dan@0104444@0$ 0\nmessage: Save blocked entry data has failed.\nRIL: CallBlockerUpdateInfo Dan@0104444@0$ 3\n", output);
            // The show after the failed add must still list the typed name, as it does for the
            // edit below.
            Assert.Contains("TextBox_CallName: Dan\n", output);
            Assert.Contains("RIL: CallBlockerUpdateInfo Ann@0101111@0$Annie@0101111@0$ 1\nmessage: Save blocked entry data has failed.\n" +
                            "RIL: CallBlockerUpdateInfo Annie@0101111@0$Ann@0101111@0$ 1\n", output);
            Assert.Contains("TextBox_CallName: Annie\n", output);
            Assert.Contains("RIL: CallBlockerUpdateInfo Ann@0101111@0$ 3\nmessage: Save blocked entry data has failed.\nRIL: CallBlockerUpdateInfo Ann@0101111@0$ 0\n", output);
            // After all three failures, the list shown still holds only Ann, unchanged.
            Assert.EndsWith("ListBox_BlockedList:\n  0: Ann | 0101111 | Exactly the same as\n", output);
        }

        [Fact]
        public void RemovingAsksAndNeedsAChoice()
        {
            // With no entries written, Remove blocked numbers must stop at the empty-list message.
            string output = Run("tap Remove blocked numbers");
            Assert.Equal(new[] { "message: There are no blocked entries." }, Lines(output, "message:"));

            MainPage.WriteBlockedUserInfo2File("Ann@0101111@0$");
            // Remove with nothing picked must ask for a choice. Answering cancel to the
            // confirmation must make no RIL call, keep Ann checked in the list and leave the file
            // as written.
            output = Run("tap Remove blocked numbers", "tap Remove", "pick ListBox_BlockedList 0", "tap Remove", "cancel", "show");

            Assert.Equal(new[] { "message: Select blocked entries you want to remove.", "message: Remove: Do you want to remove all call logs?" },
                         Lines(output, "message:"));
            Assert.DoesNotContain("RIL:", output);
            Assert.Contains("  0: [x] Ann | 0101111 | Exactly the same as\n", output);
            Assert.Equal("Ann@0101111@0$", Saved("BlockedUserInfo.txt"));
        }
    }
}
