/*
 * Lets the user change one existing block entry, the one at MainPage.m_nSelectedIndex, and saves
 * it in three steps in order: the RIL update, then the blocked-user file, then the shared
 * CallBlockList item. OnNavigatedTo fills the name box, number box and criteria picker from the
 * list when coming from the main page. When coming back through RETURNFROM_APPXAML it fills them
 * from the App statics that OnNavigatingFrom stored. button_Save_Click validates the inputs and
 * rebuilds the whole '$'-separated record text with the selected record replaced. If the file
 * write fails after RIL accepted the edit, it sends the reverse edit; on success it sets
 * MainPage.m_eReturnFrom and navigates back.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone.Tasks;

namespace CallBlockApp
{
    public partial class EditDetailsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Upper bound on the name length in characters, checked in button_Save_Click right after
        /// the empty check.
        /// </summary>
        public const int CALLNAME_MAX_LENGTH = 25;
        /// <summary>
        /// Bounds on the number length, applied after TrimPhoneNumber has removed non-digits, so
        /// "12-3" counts as 3 characters.
        /// </summary>
        public const int CALLNUM_MIN_LENGTH = 3;
        public const int CALLNUM_MAX_LENGTH = 20;
        PhoneNumberChooserTask objPhoneNumberChoserTask1 = new PhoneNumberChooserTask();

        /// <summary>
        /// Set at the start of button_Save_Click and cleared on every exit path, so a second tap
        /// while a save is running returns at once instead of sending a second RIL update.
        /// </summary>
        bool isSaveRunning = false;
        public EditDetailsPage()
        {
            InitializeComponent();
            OrientationChanged += EditDetailsPage_OrientationChanged;

            // Stores this page's starting orientation in Effects.GlobalOrientation.lastOrientation
            // before any OrientationChanged event arrives.
            Effects.GlobalOrientation.lastOrientation = this.Orientation;
        }

        void EditDetailsPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            Effects.CallBlockerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // m_eReturnFrom tells which page navigated here; any other value leaves the controls
            // as they are.
            if (MainPage.m_eReturnFrom == ReturnFrom_t.RETURNFROM_MAINPAGE)
            {
                // Guards the list index; an out-of-range index leaves the boxes with whatever they
                // already held.
                if (MainPage.m_nSelectedIndex >= 0 && MainPage.m_nSelectedIndex < MainPage.CallBlockList.Count)
                {
                    TextBox_CallName.Text = MainPage.CallBlockList[MainPage.m_nSelectedIndex].CALLBLOCKNAME;
                    TextBox_CallNum.Text = MainPage.CallBlockList[MainPage.m_nSelectedIndex].CALLBLOCKNUM;
                    listpicker_CallBlockCriteria.SelectedIndex = MainPage.CallBlockList[MainPage.m_nSelectedIndex].CALLBLOCKCRITERIA;
                }
            }
            else if (MainPage.m_eReturnFrom == ReturnFrom_t.RETURNFROM_APPXAML)
            {
                // Restores the values typed before leaving, saved by OnNavigatingFrom, rather than
                // the stored entry, so unsaved edits survive; it still requires a valid selected
                // index.
                if (MainPage.m_nSelectedIndex >= 0 && MainPage.m_nSelectedIndex < MainPage.CallBlockList.Count)
                {
                    TextBox_CallName.Text = App.strName;
                    TextBox_CallNum.Text = App.strNum;
                    listpicker_CallBlockCriteria.SelectedIndex = App.nCriteria;
                }
            }
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            // Runs on every departure, including Cancel and a successful save, so the App statics
            // always hold the last values shown on this page.
            App.strName = TextBox_CallName.Text;
            App.strNum = TextBox_CallNum.Text;
            App.nCriteria = listpicker_CallBlockCriteria.SelectedIndex;
        }
               
        private void button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Will hold the new record "name@number@criteria", e.g. "Tom@0101234@1".
            string strBlockInfo2Ril = null;
            // Will hold the selected entry's old record text, used to describe the edit to RIL and
            // to undo it.
            string strBlockValue = null;
            // Captured before validation; the checks never change the name box, so this stays
            // equal to TextBox_CallName.Text below.
            string callName = TextBox_CallName.Text;

            if (isSaveRunning)
                return;
            isSaveRunning = true;

            if (string.IsNullOrEmpty(TextBox_CallName.Text))
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NAME_EMPTY);
                TextBox_CallName.Focus();
                TextBox_CallName.SelectAll();
                isSaveRunning = false;
                return;
            }
            if (TextBox_CallName.Text.Length > CALLNAME_MAX_LENGTH)
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NAME_TOOLONG);
                TextBox_CallName.Focus();
                TextBox_CallName.SelectAll();
                isSaveRunning = false;
                return;
            }

            // Normalises the number to digits only before the length checks and writes it back to
            // the box, so the user sees what will be saved.
            if (!string.IsNullOrEmpty(TextBox_CallNum.Text))
            {
                TextBox_CallNum.Text = TrimPhoneNumber(TextBox_CallNum.Text);
            }
            if (string.IsNullOrEmpty(TextBox_CallNum.Text))
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NUMBER_EMPTY);
                TextBox_CallNum.Focus();
                TextBox_CallNum.SelectAll();
                isSaveRunning = false;
                return;
            }
            // Example: "(12)" trims to "12", length 2, which is below CALLNUM_MIN_LENGTH of 3, so
            // the save stops here.
            if (TextBox_CallNum.Text.Length < CALLNUM_MIN_LENGTH)
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NUMBER_LESSTHAN_MIN);
                TextBox_CallNum.Focus();
                TextBox_CallNum.SelectAll();
                isSaveRunning = false;
                return;
            }
            if (TextBox_CallNum.Text.Length > CALLNUM_MAX_LENGTH)
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NUMBER_TOOLONG);
                TextBox_CallNum.Focus();
                TextBox_CallNum.SelectAll();
                isSaveRunning = false;
                return;
            }
            
            // Counts spaces so a name made only of spaces can be rejected; any other character
            // that is not a letter or digit stops the save at once, e.g. "Bob-2" fails on '-'
            // while "Bob 2" passes.
            int countspace = 0;
            foreach (char t in callName.ToCharArray())
            {
                if (!char.IsLetterOrDigit(t))
                {
                    if (t != ' ')
                    {
                        MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NAME_CHARACTER_RESTRICT);
                        TextBox_CallName.Focus();
                        TextBox_CallName.SelectAll();
                        isSaveRunning = false;
                        return;
                    }
                    else
                        countspace++;
                }
            }
            // Example: "   " has three spaces and length 3, so it is rejected; the empty name was
            // already caught above, so callName.Length is at least 1 here.
            if (countspace == callName.Length)
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NAME_ALLSPACES);
                TextBox_CallName.Focus();
                TextBox_CallName.SelectAll();
                isSaveRunning = false;
                return;
            }

            // Same "name@number@criteria" layout that InitializeData parses; the criteria is the
            // picker index written as text.
            strBlockInfo2Ril = string.Format("{0}@{1}@{2}", TextBox_CallName.Text, TextBox_CallNum.Text, listpicker_CallBlockCriteria.SelectedIndex.ToString());
            // The stored text ends every record with '$', so Split yields one trailing empty
            // element, which nLengthOld leaves out; "A@111@0$B@222@1$" gives 2 records.
            string[] strArr = MainPage.m_strBlockedUserInfo.Split('$');
            int nLengthOld = strArr.Length - 1;
            string strContent2Write = "";
            string strNum = TextBox_CallNum.Text;

            // Rebuilds the full file content in the original order, with only the selected record
            // replaced by the new one.
            for (int i = 0; i < nLengthOld; i++)
            {
                if (i == MainPage.m_nSelectedIndex)
                {
                    strContent2Write += strBlockInfo2Ril + "$";
                    strBlockValue = strArr[i];
                }
                else
                {
                    // Only the other records are checked for duplicates, so keeping this entry's
                    // own name or number is allowed.
                    strContent2Write += strArr[i] + "$";
                    string[] strInfo = strArr[i].Split('@');

                    // For each record the number is compared before the name, so the first
                    // conflicting record in order decides which message is shown.
                    if (strInfo[1].CompareTo(strNum) == 0)
                    {
                        MessageBox.Show(string.Format(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NUMBER_ALREADYPRESENT));
                        TextBox_CallNum.Focus();
                        TextBox_CallNum.SelectAll();
                        isSaveRunning = false;
                        return;
                    }
                    if (strInfo[0].CompareTo(TextBox_CallName.Text) == 0)
                    {
                        MessageBox.Show(string.Format(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NAME_ALREADYPRESENT));
                        TextBox_CallName.Focus();
                        TextBox_CallName.SelectAll();
                        isSaveRunning = false;
                        return;
                    }
                }
            }
            // Edit payload for RIL: the old record followed by the new one, each ending in '$'.
            string strEditContent2Ril = strBlockValue + "$" + strBlockInfo2Ril + "$";

            // The && below short-circuits, so the file is written only after RIL accepted the
            // edit; both helpers show their own error message when they return false.
            bool bIsRilUpdated = MainPage.SendUpdateInfo2RIL(Convert.ToUInt32(OperationMode_t.OPMODE_EDIT), strEditContent2Ril);
            if (bIsRilUpdated &&
                MainPage.WriteBlockedUserInfo2File(strContent2Write))
            {
                // Setting the shared item through its setters raises PropertyChanged, so the main
                // page list shows the new values without reloading the file.
                MainPage.CallBlockList[MainPage.m_nSelectedIndex].CALLBLOCKNAME = TextBox_CallName.Text;
                MainPage.CallBlockList[MainPage.m_nSelectedIndex].CALLBLOCKNUM = TextBox_CallNum.Text;
                MainPage.CallBlockList[MainPage.m_nSelectedIndex].CALLBLOCKCRITERIA = listpicker_CallBlockCriteria.SelectedIndex;
                MainPage.CallBlockList[MainPage.m_nSelectedIndex].WANTTODELETE = false;

                MessageBox.Show("'" + TextBox_CallName.Text + "' " + CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_EDIT_SUCCESS);
            }
            else
            {
                // Not saved: the error is shown; put the old entry back in the radio layer and stay with the edit
                if (bIsRilUpdated)
                    MainPage.SendUpdateInfo2RIL(Convert.ToUInt32(OperationMode_t.OPMODE_EDIT), strBlockInfo2Ril + "$" + strBlockValue + "$");
                // Staying on the page keeps the typed values so the user can try again.
                isSaveRunning = false;
                return;
            }
            // Marks that an edit just finished before leaving the page.
            MainPage.m_eReturnFrom = ReturnFrom_t.RETURNFROM_EDIT;
            isSaveRunning = false;
            //Navigate back to MainPage
            if (NavigationService.CanGoBack)
            {
                // A navigation exception is only written to the debug output; the page then stays
                // open.
                try
                {
                    NavigationService.GoBack();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("==>EditPage : Cannot goback - " + ex.Message);
                }
            }
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Any answer but OK keeps the user on the page; on OK nothing is saved and the shared
            // list is unchanged.
            if (MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_EDIT_ASKCANCEL, CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_CANCEL_HEADING,
                MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                return;
            //Navigate back to MainPage
            if (NavigationService.CanGoBack)
            {
                try
                {
                    NavigationService.GoBack();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("==>EditPage : Cannot goback - " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Trims as soon as the number box loses focus, so the digits-only form is visible before
        /// Save.
        /// </summary>
        private void TextBox_CallNum_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(TextBox_CallNum.Text))
            {
                TextBox_CallNum.Text = TrimPhoneNumber(TextBox_CallNum.Text);
            }
        }
        /// <summary>
        /// Keeps only characters for which char.IsDigit is true, in their order; "+1 (555) 010"
        /// gives "1555010" and input with no digits gives "". char.IsDigit also accepts non-ASCII
        /// decimal digits.
        /// </summary>
        private string TrimPhoneNumber(string strInputStr)
        {
            string strTrimmedNumber = "";

            for (int i = 0; i < strInputStr.Length; i++)
            {
                if (char.IsDigit(strInputStr[i]))
                {
                    strTrimmedNumber = strTrimmedNumber + strInputStr[i];
                }
            }
            return strTrimmedNumber;
        }

        private void TextBox_CallName_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the name box moves focus on to the number box.
            if (e.Key == Key.Enter)
            {
                TextBox_CallNum.Focus();
            }
        }

    }
}
