/*
 * Holds the shared state of the call-block app and its main screen. Blocked entries exist in three
 * forms that must agree: the Unicode file in isolated storage, its text copy m_strBlockedUserInfo,
 * and CallBlockList; each record is "name@number@criteria" followed by '$'. InitializeData loads
 * the file into both copies, and the editing pages change entries by calling SendUpdateInfo2RIL,
 * then WriteBlockedUserInfo2File, then updating the list. MainPage opens the add, remove, edit and
 * history pages, passing context through static fields such as m_eReturnFrom and m_nSelectedIndex,
 * and keeps the anonymous-call switch in settings.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CallBlockApp.Res;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.InteropServices;
using CallBlockApp.Effect;
using CallBlockApp.Effects;
using MemoryDiagnostic;
using Quavilor.Phone.Native;

namespace CallBlockApp
{
    /// <summary>
    /// Bindable block entry; each setter raises PropertyChanged, so list rows update when another
    /// page changes an item in place.
    /// </summary>
    [DataContract]
    public class CallBlockData : INotifyPropertyChanged
    {
        private string m_CallBlockName;
        private string m_CallBlockNum;
        private int m_CallBlockCriteria;
        /// <summary>
        /// Display text for the criteria, filled by the CALLBLOCKCRITERIA setter.
        /// </summary>
        private string m_strCallBlockCriteria;
        /// <summary>
        /// Marks the entry for removal on RemoveMorePage; MainPage clears it on every item before
        /// that page opens.
        /// </summary>
        private bool m_bWant2delete;

        [DataMember]
        public string CALLBLOCKNAME
        {
            get { return m_CallBlockName; }
            set
            {
                m_CallBlockName = value;
                NotifyPropertyChanged("CALLBLOCKNAME");
            }
        }

        [DataMember]
        public string CALLBLOCKNUM
        {
            get { return m_CallBlockNum; }
            set
            {
                m_CallBlockNum = value;
                NotifyPropertyChanged("CALLBLOCKNUM");
            }
        }

        [DataMember]
        public int CALLBLOCKCRITERIA
        {
            get { return m_CallBlockCriteria; }
            set
            {
                m_CallBlockCriteria = value;
                // Maps the stored criteria number to its localised label; a value matching none of
                // the three leaves the previous label in place but still notifies.
                if (m_CallBlockCriteria == (int)CallBlockCriteria_t.EXACTLYSAME)
                {
                    CALLBLOCKCRITERIASTRING = ResContainer.WP7_CALLBLK_CRITERIA_EXACTLYSAME;
                }
                else if (m_CallBlockCriteria == (int)CallBlockCriteria_t.STARTWITH)
                {
                    CALLBLOCKCRITERIASTRING = ResContainer.WP7_CALLBLK_CRITERIA_STARTWITH;
                }
                else if (m_CallBlockCriteria == (int)CallBlockCriteria_t.INCLUDE)
                {
                    CALLBLOCKCRITERIASTRING = ResContainer.WP7_CALLBLK_CRITERIA_INCLUDES;
                }
                NotifyPropertyChanged("CALLBLOCKCRITERIA");
            }
        }

        [DataMember]
        public string CALLBLOCKCRITERIASTRING
        {
            get { return m_strCallBlockCriteria; }
            set
            {
                m_strCallBlockCriteria = value;
                NotifyPropertyChanged("CALLBLOCKCRITERIASTRING");
            }
        }

        [DataMember]
        public bool WANTTODELETE
        {
            get { return m_bWant2delete; }
            set
            {
                m_bWant2delete = value;
                NotifyPropertyChanged("WANTTODELETE");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Data for one blocked-call history row; its setters store values without raising
    /// PropertyChanged, so bound views see later changes only when rebound.
    /// </summary>
    [DataContract]
    public class CallBlockHistoryData : INotifyPropertyChanged
    {
        private string m_CallBlockName;
        private string m_CallBlockNum;
        private string m_DateTime;
        private string m_Details;

        [DataMember]
        public string HISTORYCALLBLOCKNAME
        {
            get { return m_CallBlockName; }
            set { m_CallBlockName = value; }
        }
        [DataMember]
        public string HISTORYCALLBLOCKNUM
        {
            get { return m_CallBlockNum; }
            set { m_CallBlockNum = value; }
        }
        [DataMember]
        public string HISTORYDATETIME
        {
            get { return m_DateTime; }
            set { m_DateTime = value; }
        }
        [DataMember]
        public string HISTORYDETAILS
        {
            get { return m_Details; }
            set { m_Details = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// The add buttons refuse to open the add flow once CallBlockList holds this many entries.
        /// </summary>
        public const int MAX_BLOCKED_USERS = 200;
        /// <summary>
        /// Settings key under which the anonymous-call switch is stored as a uint.
        /// </summary>
        public const string ANONYMOUS_CALLBLOCK_KEY = "AnonymousCallBlockStatus";

        /// <summary>
        /// Shared by all pages; RemoveMorePage may replace the instance when it restores page
        /// state, which is why OnNavigatedTo rebinds it.
        /// </summary>
        public static ObservableCollection<CallBlockData> CallBlockList = new ObservableCollection<CallBlockData>();
        /// <summary>
        /// Text copy of the file, one "name@number@criteria$" per record; EditDetailsPage rebuilds
        /// the file from it, and WriteBlockedUserInfo2File changes it only after a successful
        /// write.
        /// </summary>
        public static string m_strBlockedUserInfo = "";
        public static string m_strBlockedUserInfoFileName = "BlockedUserInfo.txt";
        public static string m_strBlockedHistoryInfoFileName = "BlockedHistoryInfo.txt";
        /// <summary>
        /// Tells pages which page a navigation came from; EditDetailsPage uses it to choose where
        /// to load its fields from.
        /// </summary>
        public static ReturnFrom_t m_eReturnFrom = ReturnFrom_t.RETURNFROM_NONE;
        /// <summary>
        /// Index into CallBlockList of the entry opened for editing, set from the list box
        /// selection.
        /// </summary>
        public static int m_nSelectedIndex = 0;
        /// <summary>
        /// Set before navigating to AddNewEntryPage.xaml: true together with the chosen contact's
        /// name and number, false for keypad entry.
        /// </summary>
        public static bool m_bIsAddFromContacts = false;
        public static string m_strContactName = "";
        public static string m_strContactNum = "";
        /// <summary>
        /// 1 when anonymous calls are blocked, 0 otherwise.
        /// </summary>
        public static uint m_dwAnonymousCallBlockStatus = 0u;

        PhoneNumberChooserTask objPhoneNumberChooserTask = new PhoneNumberChooserTask();

        public MainPage()
        {
            InitializeComponent();
            OrientationChanged += MainPage_OrientationChanged;
            GlobalOrientation.lastOrientation = this.Orientation;
            objPhoneNumberChooserTask.Completed += objPhoneNumberChooserTask_Completed;

            // Loads saved data first so the switch below starts from the stored setting.
            InitializeData();
            // The following SetAnonymousCallBlock call sets the label and saves the value even
            // when setting IsChecked raises no Checked or Unchecked event.
            ToggleSwitch_BlockAnonymous.IsChecked = (m_dwAnonymousCallBlockStatus == 1u);
            SetAnonymousCallBlock(m_dwAnonymousCallBlockStatus);
        }

        void MainPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            CallBlockerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Rebinds on every arrival so the list box follows the current CallBlockList instance.
            ListBox_BlockedList.ItemsSource = CallBlockList;
        }

        // 저장된 수신차단 목록 파일과 설정을 읽는다.
        public static void InitializeData()
        {
            // Both copies are reset first, so a repeated call does not append to old entries.
            CallBlockList.Clear();
            m_strBlockedUserInfo = "";
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // OpenOrCreate means a first run reads an empty file; "" splits into one empty
                // element, so no entries are added.
                IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(m_strBlockedUserInfoFileName, FileMode.OpenOrCreate, FileAccess.Read, userStore);
                StreamReader reader = new StreamReader(fileStream, Encoding.Unicode);
                m_strBlockedUserInfo = reader.ReadToEnd();
                reader.Close();
                fileStream.Close();

                // Example: "Tom@0101234@1$" splits into "Tom@0101234@1" and "", giving one entry
                // with criteria 1; the last element, the tail after the final '$', is always
                // skipped.
                string[] strParseInfo = m_strBlockedUserInfo.Split('$');
                for (int i = 0; i < strParseInfo.Length - 1; i++)
                {
                    string[] strInfo = strParseInfo[i].Split('@');
                    CallBlockList.Add(new CallBlockData()
                    {
                        CALLBLOCKNAME = strInfo[0],
                        CALLBLOCKNUM = strInfo[1],
                        CALLBLOCKCRITERIA = Convert.ToInt32(strInfo[2]),
                        WANTTODELETE = false
                    });
                }
            }
            catch
            {
                // Any failure, such as a record with fewer than three fields or a non-numeric
                // criteria, empties the list so no partial list remains; m_strBlockedUserInfo
                // keeps whatever text was already read.
                CallBlockList.Clear();
            }
            // A missing setting reads as 0, anonymous calls not blocked.
            m_dwAnonymousCallBlockStatus = SettingsHelper.Get<uint>(ANONYMOUS_CALLBLOCK_KEY, 0u);
        }

        /// <summary>
        /// Passes the payload and operation mode to RIL.CallBlockerUpdateInfo; a non-zero result
        /// shows the internal-error message here and returns false, so callers only decide whether
        /// to go on.
        /// </summary>
        public static bool SendUpdateInfo2RIL(uint dwOpMode, string strUpdatedUserInfo)
        {
            uint dwResult;
            RIL.CallBlockerUpdateInfo(strUpdatedUserInfo, dwOpMode, out dwResult);
            if (dwResult != 0u)
            {
                MessageBox.Show(ResContainer.WP7_CALLBLK_MESSAGE_INTERNALERROR);
                return false;
            }
            return true;
        }

        public static bool WriteBlockedUserInfo2File(string strBlockedUserInfo)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // FileMode.Create truncates the file, so the argument must be the complete record
                // list, not just a change.
                IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(m_strBlockedUserInfoFileName, FileMode.Create, FileAccess.Write, userStore);
                StreamWriter writer = new StreamWriter(fileStream, Encoding.Unicode);
                writer.Write(strBlockedUserInfo);
                writer.Close();
                fileStream.Close();
            }
            catch
            {
                // On any write error the save-failed message is shown here and the in-memory text
                // stays as it was.
                MessageBox.Show(ResContainer.WP7_CALLBLK_MESSAGE_INTERNALERROR_SAVEFAIL);
                return false;
            }
            // Set only after the write succeeded, keeping the text copy equal to the file.
            m_strBlockedUserInfo = strBlockedUserInfo;
            return true;
        }

        private void button_AddByKeypad_Click(object sender, RoutedEventArgs e)
        {
            // Checked before navigation so the add page is never opened at the limit; the contacts
            // button makes the same check before launching the chooser.
            if (CallBlockList.Count >= MAX_BLOCKED_USERS)
            {
                MessageBox.Show(ResContainer.WP7_CALLBLK_MAINPAGE_MAXUSERS_ALERT);
                return;
            }
            m_bIsAddFromContacts = false;
            m_eReturnFrom = ReturnFrom_t.RETURNFROM_MAINPAGE;
            NavigationService.Navigate(new Uri("/AddNewEntryPage.xaml", UriKind.Relative));
        }

        private void button_AddFromContacts_Click(object sender, RoutedEventArgs e)
        {
            if (CallBlockList.Count >= MAX_BLOCKED_USERS)
            {
                MessageBox.Show(ResContainer.WP7_CALLBLK_MAINPAGE_MAXUSERS_ALERT);
                return;
            }
            // The chooser result arrives in objPhoneNumberChooserTask_Completed, subscribed in the
            // constructor.
            objPhoneNumberChooserTask.Show();
        }

        void objPhoneNumberChooserTask_Completed(object sender, PhoneNumberResult e)
        {
            // A cancelled or failed choice returns without opening the add page.
            if (e.TaskResult != TaskResult.OK)
                return;
            m_strContactName = e.DisplayName;
            m_strContactNum = e.PhoneNumber;
            m_bIsAddFromContacts = true;
            m_eReturnFrom = ReturnFrom_t.RETURNFROM_MAINPAGE;
            NavigationService.Navigate(new Uri("/AddNewEntryPage.xaml", UriKind.Relative));
        }

        private void button_RemoveBlockedNumbers_Click(object sender, RoutedEventArgs e)
        {
            if (CallBlockList.Count == 0)
            {
                MessageBox.Show(ResContainer.WP7_CALLBLK_MESSAGE_DELETE_NOTHING2DELETE);
                return;
            }
            // Clears marks left from an earlier visit so the remove page starts with nothing
            // selected.
            foreach (CallBlockData data in CallBlockList)
            {
                data.WANTTODELETE = false;
            }
            NavigationService.Navigate(new Uri("/RemoveMorePage.xaml", UriKind.Relative));
        }

        private void button_ViewBlockedHistory_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/HistoryPage.xaml", UriKind.Relative));
        }

        private void ToggleSwitch_BlockAnonymous_Checked(object sender, RoutedEventArgs e)
        {
            SetAnonymousCallBlock(1u);
        }

        private void ToggleSwitch_BlockAnonymous_Unchecked(object sender, RoutedEventArgs e)
        {
            SetAnonymousCallBlock(0u);
        }

        // 발신번호 표시제한 수신차단 설정을 저장한다.
        private void SetAnonymousCallBlock(uint dwStatus)
        {
            m_dwAnonymousCallBlockStatus = dwStatus;
            // The label follows the status, then the value is persisted so InitializeData reads it
            // on the next start.
            ToggleSwitch_BlockAnonymous.Content = (dwStatus == 1u) ? ResContainer.WP7_CALLBLK_TEXBLOCK_ON : ResContainer.WP7_CALLBLK_TEXBLOCK_OFF;
            SettingsHelper.Set(ANONYMOUS_CALLBLOCK_KEY, dwStatus);
        }

        private void ListBox_BlockedList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 below raises this handler again; this guard ends that
            // second call.
            if (ListBox_BlockedList.SelectedIndex < 0)
                return;
            m_nSelectedIndex = ListBox_BlockedList.SelectedIndex;
            m_eReturnFrom = ReturnFrom_t.RETURNFROM_MAINPAGE;
            // Clearing the selection lets the same row be tapped again later.
            ListBox_BlockedList.SelectedIndex = -1;
            NavigationService.Navigate(new Uri("/EditDetailsPage.xaml", UriKind.Relative));
        }

        private void BlockedItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CallBlockEffectHelper.EffectListBoxPressed(sender);
        }

        private void BlockedItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CallBlockEffectHelper.EffectListBoxReleased(sender);
        }
    }
}
