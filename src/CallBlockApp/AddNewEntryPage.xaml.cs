/*
 * Runs the page for adding one blocked caller: it proposes a default name, takes a name, a number
 * and a blocking criteria, checks them, and saves the entry. On save, the input is validated in a
 * fixed order and checked against the '$'-separated record string held in MainPage. It is then
 * sent to the radio layer, written to the file, and only after that added to MainPage's in-memory
 * list before the page navigates back. MainPage's static fields carry state both ways: contact
 * data and the return source come in, and on success the return source is set to the add page.
 * Orientation changes are passed to the shared rotation helper.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.InteropServices;
using Microsoft.Phone.Shell;
using CallBlockApp;
using CallBlockApp.Effects;
using System.Resources;

namespace CallBlockApp
{
    public partial class AddNewEntryPage : PhoneApplicationPage
    {
        public const int CALLNAME_MAX_LENGTH = 25;
        /// <summary>
        /// Both limits are checked against the number after non-digits are stripped, so "1-2"
        /// becomes "12" and fails the minimum of 3.
        /// </summary>
        public const int CALLNUM_MIN_LENGTH = 3;
        public const int CALLNUM_MAX_LENGTH = 30;
        /// <summary>
        /// Stays true until the name box is first focused or filled from a contact; while it is
        /// true, the next focus clears the generated default name.
        /// </summary>
        public bool bIsNameFocusFirstTime = true;
        /// <summary>
        /// Blocks re-entry when Save is tapped again while a save is still running; every exit path
        /// of the save handler sets it back to false.
        /// </summary>
        private bool isSaveRunning = false;
        // Constructor
        public AddNewEntryPage()
        {
            InitializeComponent();
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(AddNewEntryPage_OrientationChanged);

            // Records the starting orientation so the first rotation has a previous orientation to
            // compare against.
            CallBlockApp.Effects.GlobalOrientation.lastOrientation = this.Orientation;
            // The default name is the prefix plus the next entry number, e.g. the prefix followed
            // by "3" when two entries already exist.
            TextBox_CallName.Text = CallBlockApp.Res.ResContainer.WP7_CALLBLK_ADDPAGE_DEFAULTNAME_PREFIX + (MainPage.CallBlockList.Count + 1).ToString();
        }

        #region Orientation sensitive

        private void AddNewEntryPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            CallBlockerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        #endregion

        #region page navigation
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Contact data is applied only once, because the flag is cleared at the end; the
            // default-clearing focus logic is also turned off so the filled-in name is not wiped.
            if (((MainPage.m_eReturnFrom == ReturnFrom_t.RETURNFROM_MAINPAGE) && (MainPage.m_bIsAddFromContacts == true)))
            {
                TextBox_CallName.Opacity = 1;
                this.bIsNameFocusFirstTime = false;
                TextBox_CallName.Text = MainPage.m_strContactName;
                TextBox_CallNum.Text = MainPage.m_strContactNum;
                MainPage.m_bIsAddFromContacts = false;
            }
        }

        /// <summary>
        /// Runs on every navigation away, including after a save or a cancel, and copies the
        /// current inputs and the criteria index into App's static fields.
        /// </summary>
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            App.strName = TextBox_CallName.Text; // 현재 입력된 텍스트 정보를 저장
            App.strNum = TextBox_CallNum.Text;   // 현재 입력된 텍스트 정보를 저장
            App.nCriteria = listpicker_CallBlockCriteria.SelectedIndex;
        }
        #endregion

        // 저장 버튼을 누르면..
        private void button_Save_Click(object sender, RoutedEventArgs e)
        {
            string strName = TextBox_CallName.Text;
            string[] strParseInfo = null;
            int nCount = 0;
            int i = 0;

            // 최종 저장 송신 데이터
            string strFinalUserInfo = null;
            string strRildUserInfo = null;

            if (isSaveRunning)
            {
                return;
            }
            isSaveRunning = true;
            if (String.IsNullOrEmpty(TextBox_CallName.Text) == true)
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
            // The number is reduced to digits before any length check, so the limits and the
            // duplicate check apply to the form that is stored.
            if (String.IsNullOrEmpty(TextBox_CallNum.Text) == false)
            {
                TextBox_CallNum.Text = TrimPhoneNumber(TextBox_CallNum.Text);
            }

            if (String.IsNullOrEmpty(TextBox_CallNum.Text) == true)
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NUMBER_EMPTY);
                TextBox_CallNum.Focus();
                TextBox_CallNum.SelectAll();
                isSaveRunning = false;
                return;
            }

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

            int nSpaceCount = 0;
            char[] cTempName = strName.ToCharArray();
            // Only letters, digits and spaces are accepted, which also keeps the '@' and '$'
            // separators of the record format out of the name.
            for (int j = 0 ; j < cTempName.Length ; j++)
            {
                if (!Char.IsLetterOrDigit(cTempName[j]))
                {
                    if (cTempName[j] == ' ')
                    {
                        nSpaceCount++;
                    }
                    else
                    {
                        MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NAME_CHARACTER_RESTRICT);
                        TextBox_CallName.Focus();
                        TextBox_CallName.SelectAll();
                        isSaveRunning = false;
                        return;
                    }
                }
            }
            // The name is already known to be non-empty here, so equal counts mean it is made up
            // entirely of spaces.
            if (nSpaceCount == strName.Length)
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_NAME_ALLSPACES);
                TextBox_CallName.Focus();
                TextBox_CallName.SelectAll();
                isSaveRunning = false;
                return;
            }

            // 최종 저장할 데이터 만들기
            string strUserInfoForWrite = string.Format("{0}@{1}@{2}",
                         TextBox_CallName.Text, TextBox_CallNum.Text, listpicker_CallBlockCriteria.SelectedIndex.ToString());

            {
                // Records are stored as "name@number@criteria", each followed by '$';
                // "A@123@0$B@456@1$" splits into three parts with an empty last one, so nCount is
                // 2 and only the real records are checked.
                if (MainPage.m_strBlockedUserInfo != null)
                {
                    strParseInfo = MainPage.m_strBlockedUserInfo.Split('$');
                    nCount = strParseInfo.Length - 1;

                    string strNum = TextBox_CallNum.Text;
                    // 기존 데이터에도 같은 이름/번호가 있다면
                    for (i = 0; i < nCount; i++)
                    {
                        // Every stored record must contain at least one '@', since field 1 is read
                        // without a check; within one record, a matching number is reported before
                        // a matching name.
                        string[] strInfo = strParseInfo[i].Split('@');
                        string strDBNum = strInfo[1];             // 기존 리스트 중의 수신차단 번호
                        if (strDBNum.CompareTo(strNum) == 0)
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
                            // The flag is cleared before Focus so the GotFocus handler does not
                            // wipe the name the user is being asked to change.
                            if (TextBox_CallName.Opacity != 1.0f)
                            {
                                TextBox_CallName.Opacity = 1;
                                this.bIsNameFocusFirstTime = false;
                                TextBox_CallName.Focus();
                                TextBox_CallName.SelectAll();
                            }
                            else
                            {
                                TextBox_CallName.Focus();
                                TextBox_CallName.SelectAll();
                            }
                            isSaveRunning = false;
                            return;
                        }
                    }
                }
                nCount++;
                // 마지막에 보낼 데이터에.. 이름, 번호 붙여줌
                strFinalUserInfo = MainPage.m_strBlockedUserInfo + strUserInfoForWrite + '$';
                strRildUserInfo = strUserInfoForWrite + '$';
                UInt32 uiOperModeForRild = Convert.ToUInt32(OperationMode_t.OPMODE_ADD);
                // The radio layer is updated first; the list entry and the success message follow
                // only when both the radio update and the file write succeed.
                bool bIsRilUpdated = MainPage.SendUpdateInfo2RIL(uiOperModeForRild, strRildUserInfo);
                if (bIsRilUpdated &&
                    MainPage.WriteBlockedUserInfo2File(strFinalUserInfo)) 
                {
                    MainPage.CallBlockList.Add(new CallBlockData() 
                                { 
                                CALLBLOCKNAME = TextBox_CallName.Text, 
                                CALLBLOCKNUM = TextBox_CallNum.Text, 
                                CALLBLOCKCRITERIA = listpicker_CallBlockCriteria.SelectedIndex, 
                                WANTTODELETE = false 
                                });
                    MessageBox.Show("'" + TextBox_CallName.Text + "' " + CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_ADD_SUCCESS);
                }
                else
                {
                    // Not saved: the error is shown; take the entry back out of the radio layer and stay with the input
                    if (bIsRilUpdated)
                        MainPage.SendUpdateInfo2RIL(Convert.ToUInt32(OperationMode_t.OPMODE_DELETEMORE), strRildUserInfo);
                    isSaveRunning = false;
                    return;
                }
                // Tells the previous page it is returning from an add; the re-entry flag is
                // released before navigating back.
                MainPage.m_eReturnFrom = ReturnFrom_t.RETURNFROM_ADD;
                isSaveRunning = false;
                if (NavigationService.CanGoBack)
                {
                    try
                    {
                        NavigationService.GoBack();
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        // 취소 버튼 동작
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without saving only after the user confirms, so nothing is written and the
            // shared list stays unchanged.
            if (MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_ADD_ASKCANCEL,
                                CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_CANCEL_HEADING,
                                MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                if (NavigationService.CanGoBack)
                {
                    try
                    {
                        NavigationService.GoBack();
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        #region textbox event
        /// <summary>
        /// On first focus, clears the generated default name and makes the box fully opaque, so the
        /// user starts typing a fresh name.
        /// </summary>
        private void TextBox_CallName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.bIsNameFocusFirstTime == true)
            {
                TextBox_CallName.Text = "";
                TextBox_CallName.Opacity = 1;
                this.bIsNameFocusFirstTime = false;
            }
        }

        /// <summary>
        /// Shows the digits-only form as soon as the user leaves the number box.
        /// </summary>
        private void TextBox_CallNum_LostFocus(object sender, RoutedEventArgs e) 
        {
            if (String.IsNullOrEmpty(this.TextBox_CallNum.Text) == false)
            {
                this.TextBox_CallNum.Text = TrimPhoneNumber(this.TextBox_CallNum.Text);       
            }
        }

        #endregion

        // 핸드폰 번호에서 숫자가 아닌 문자를 모두 제거한다.
        public static string TrimPhoneNumber(string strInputStr)
        {
            // Keeps only the characters for which Char.IsDigit is true, so "+1 (555) 010-9999"
            // gives "15550109999"; null or empty input gives an empty string.
            string strNum = "";
            string strResult = "";
            if (String.IsNullOrEmpty(strInputStr) == false)
            {
                strNum = strInputStr;
            }

            for (int i = 0; i < strNum.Length; i++)
            {
                if (Char.IsDigit(strNum[i]) == true)
                {
                    strResult = strResult + strNum[i];
                }
            }

            return strResult;
        }
    }
}
