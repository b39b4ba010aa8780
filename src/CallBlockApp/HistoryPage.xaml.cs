/*
 * Shows the blocked-call history stored in a Unicode text file in isolated storage, and lets the
 * user reload or erase it. Records are separated by '$', and each record holds a name, number and
 * date-time separated by '@'. GetHistoryFromFile parses these records into the static observable
 * list bound to the list box, newest first. Navigating to the page and pressing Refresh both clear
 * the list before parsing, so entries are not duplicated. Clear empties both the list and the file
 * after the user confirms.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CallBlockApp.Res;
using CallBlockApp.Effects;

namespace CallBlockApp
{
    public partial class HistoryPage : PhoneApplicationPage
    {
        /// <summary>
        /// Static, so it outlives page instances; the constructor clears it so a new page starts
        /// empty before binding.
        /// </summary>
        public static ObservableCollection<CallBlockHistoryData> BlockedHistoryList = new ObservableCollection<CallBlockHistoryData>();

        /// <summary>
        /// Keeps the raw file text from the last read after it has been parsed.
        /// </summary>
        public string m_strBlockedHistory;

        public HistoryPage()
        {
            InitializeComponent();

            ApplicationBar = new ApplicationBar();

            ApplicationBarIconButton appBarButtonRefresh = new ApplicationBarIconButton(new Uri("\\Images\\appbar.refresh.rest.png", UriKind.Relative));
            appBarButtonRefresh.Text = ResContainer.WP7_CALLBLK_BUTTON_REFRESH;
            appBarButtonRefresh.Click += new EventHandler(appBarButtonRefresh_Click);
            ApplicationBar.Buttons.Add(appBarButtonRefresh);

            ApplicationBarIconButton appBarButtonClear = new ApplicationBarIconButton(new Uri("\\Images\\appbar.delete.rest.png", UriKind.Relative));
            appBarButtonClear.Text = ResContainer.WP7_CALLBLK_BUTTON_CLEAR;
            appBarButtonClear.Click += new EventHandler(appBarButtonClear_Click);
            ApplicationBar.Buttons.Add(appBarButtonClear);

            OrientationChanged += new EventHandler<OrientationChangedEventArgs>(HistoryPage_OrientationChanged);
            GlobalOrientation.lastOrientation = Orientation;

            BlockedHistoryList.Clear();
            ListBox_BlockedHistoryList.ItemsSource = BlockedHistoryList;
        }

        private void HistoryPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            CallBlockerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Cleared first because GetHistoryFromFile only appends to the list.
            BlockedHistoryList.Clear();
            GetHistoryFromFile();
        }

        public void GetHistoryFromFile()
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(MainPage.m_strBlockedHistoryInfoFileName, FileMode.OpenOrCreate, FileAccess.Read, userStore);
                StreamReader reader = new StreamReader(fileStream, Encoding.Unicode);
                // An empty or newly created file reads as an empty string, which splits into one
                // empty element and yields zero records.
                m_strBlockedHistory = reader.ReadToEnd();
                reader.Close();
                fileStream.Close();

                string[] strHistory = null;
                if (m_strBlockedHistory != null)
                {
                    strHistory = m_strBlockedHistory.Split('$');
                    // Each record ends with '$', so the last split element is empty and is
                    // skipped. Example: "A@111@t1$B@222@t2$" splits into three parts, nCount is 2,
                    // and the loop adds B and then A, so the last record in the file shows first.
                    int nCount = strHistory.Length - 1;
                    for (int i = nCount - 1; i >= 0; i--)
                    {
                        string[] strItem = strHistory[i].Split('@');
                        // The details line combines name and date-time, for example "A, t1"; the
                        // number is kept in its own field.
                        string strDetails = strItem[0] + ", " + strItem[2];
                        BlockedHistoryList.Add(new CallBlockHistoryData()
                        {
                            HISTORYCALLBLOCKNAME = strItem[0],
                            HISTORYCALLBLOCKNUM = strItem[1],
                            HISTORYDATETIME = strItem[2],
                            HISTORYDETAILS = strDetails
                        });
                    }
                }
            }
            catch
            {
                // Any read or parse error, such as a record with fewer than three '@' fields,
                // drops the whole list rather than showing part of it.
                BlockedHistoryList.Clear();
            }
        }

        private void appBarButtonRefresh_Click(object sender, EventArgs e)
        {
            // The list box is detached and reattached around the reload so that it rebinds to the
            // refreshed collection.
            ListBox_BlockedHistoryList.ItemsSource = null;
            BlockedHistoryList.Clear();
            GetHistoryFromFile();
            ListBox_BlockedHistoryList.ItemsSource = BlockedHistoryList;
        }

        private void appBarButtonClear_Click(object sender, EventArgs e)
        {
            // With nothing loaded, the user is told there is nothing to delete and the file is
            // left untouched.
            if (BlockedHistoryList.Count <= 0)
            {
                MessageBox.Show(ResContainer.WP7_CALLBLK_MESSAGE_DELETE_NOTHING2DELETE, ResContainer.WP7_CALLBLK_MESSAGE_CLEAR_HEADING, MessageBoxButton.OK);
                return;
            }

            if (MessageBox.Show(ResContainer.WP7_CALLBLK_MESSAGE_CLEAR_ASKCONFIRM, ResContainer.WP7_CALLBLK_MESSAGE_CLEAR_HEADING, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }

            ListBox_BlockedHistoryList.ItemsSource = null;
            BlockedHistoryList.Clear();
            ListBox_BlockedHistoryList.ItemsSource = BlockedHistoryList;

            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // FileMode.Create truncates an existing file, so writing an empty string leaves a
                // zero-length history file. Failures are ignored, and the list stays cleared.
                IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(MainPage.m_strBlockedHistoryInfoFileName, FileMode.Create, FileAccess.Write, userStore);
                StreamWriter writer = new StreamWriter(fileStream, Encoding.Unicode);
                writer.Write("");
                writer.Close();
                fileStream.Close();
            }
            catch
            {
            }
        }
    }
}
