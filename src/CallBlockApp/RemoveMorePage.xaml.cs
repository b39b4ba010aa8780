/*
 * Lets the user mark several block entries and delete them together. The list shows a List copy of
 * MainPage.CallBlockList holding the same CallBlockData objects, so tapping a row flips
 * WANTTODELETE on the shared item. The app-bar Remove button sends the marked records to RIL with
 * OPMODE_DELETEMORE, rewrites the file with the unmarked ones, removes the marked items from the
 * list and goes back. Page state keeps the list when leaving by any way other than Back.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Linq;


namespace CallBlockApp
{
    public partial class RemoveMorePage : PhoneApplicationPage
    {
        /// <summary>
        /// True only between construction and the first OnNavigatedTo, so list setup runs once per
        /// page instance and not on every return to it.
        /// </summary>
        bool bIsNewPageInstance = false;
        public RemoveMorePage()
        {
            InitializeComponent();
            bIsNewPageInstance = true;
            // The app bar is built in code so the button text can come from the localised
            // resources.
            ApplicationBar = new ApplicationBar();
            ApplicationBarIconButton appBarRemove = new ApplicationBarIconButton(new Uri("\\Images\\appbar.delete.rest.png", UriKind.Relative));
            appBarRemove.Text = CallBlockApp.Res.ResContainer.WP7_CALLBLK_BUTTON_REMOVE;
            appBarRemove.Click += new EventHandler(appBarButtonRemove_Click);
            ApplicationBar.Buttons.Add(appBarRemove);

            OrientationChanged += RemoveMorePage_OrientationChanged;

            Effects.GlobalOrientation.lastOrientation = this.Orientation;
        }

        void RemoveMorePage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            Effects.CallBlockerOrientationHelper.EffectOrientationChanged(sender, e);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (bIsNewPageInstance)
            {
                // A non-empty State on a fresh instance means the page is being recreated with
                // saved state; the saved collection replaces the shared list instance.
                if (State.Count > 0)
                {
                    MainPage.CallBlockList.Clear();
                    MainPage.CallBlockList = (ObservableCollection<CallBlockData>)State["CallBlockList"];
                }

                // ToList makes a separate list holding the same item references, so marking rows
                // changes the items in CallBlockList.
                DataContext = MainPage.CallBlockList.ToList();
            }
            bIsNewPageInstance = false;
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Leaving by Back ends the page, so state is saved only when the page may be restored
            // later.
            if (e.NavigationMode != NavigationMode.Back)
            {
                State["CallBlockList"] = MainPage.CallBlockList;
            }
            base.OnNavigatedFrom(e);
            // Records RETURNFROM_REMOVEMOREXAML on every departure, Back included.
            MainPage.m_eReturnFrom = ReturnFrom_t.RETURNFROM_REMOVEMOREXAML;
        }

        void appBarButtonRemove_Click(object sender, EventArgs e)
        {
            string strBlockdUserInfo2Write = null;
            string strDeleteNames = null;
            string strInfo2Update = "";
            string strDeleteInfo2Update = "";
            int nSelectedCount = 0;
            int i = 0;
            // Counts marked items first so an empty selection gets a message instead of a
            // confirmation.
            for (i = 0; i < MainPage.CallBlockList.Count; i++)
            {
                if (MainPage.CallBlockList[i].WANTTODELETE)
                {
                    nSelectedCount++;
                }
            }

            if (nSelectedCount == 0)
            {
                MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_DELETE_SELECT2DELETE);
            }
            else if (MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_DELETE_ASKCONFIRM,
                   CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_DELETE_HEADING, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Splits every entry into two payloads in list order, using the file record
                // layout; with A kept and B marked, strInfo2Update is "A@111@0$",
                // strDeleteInfo2Update is "B@222@1$" and strDeleteNames is "B\n", since
                // concatenating onto the initial null acts like an empty string.
                for (int j = 0; j < MainPage.CallBlockList.Count; j++)
                {
                    if (!MainPage.CallBlockList[j].WANTTODELETE)
                    {
                        strBlockdUserInfo2Write = string.Format("{0}@{1}@{2}$", MainPage.CallBlockList[j].CALLBLOCKNAME,
                            MainPage.CallBlockList[j].CALLBLOCKNUM, MainPage.CallBlockList[j].CALLBLOCKCRITERIA.ToString());

                        strInfo2Update += strBlockdUserInfo2Write;
                    }
                    else
                    {
                        strBlockdUserInfo2Write = string.Format("{0}@{1}@{2}$", MainPage.CallBlockList[j].CALLBLOCKNAME,
                            MainPage.CallBlockList[j].CALLBLOCKNUM, MainPage.CallBlockList[j].CALLBLOCKCRITERIA.ToString());

                        strDeleteInfo2Update += strBlockdUserInfo2Write;
                        strDeleteNames += MainPage.CallBlockList[j].CALLBLOCKNAME + "\n";
                    }
                }

                // If RIL rejects the delete, its message is shown and the page stays open with the
                // marks intact.
                if (MainPage.SendUpdateInfo2RIL(Convert.ToUInt32(OperationMode_t.OPMODE_DELETEMORE), strDeleteInfo2Update))
                {
                    // The file keeps only the unmarked records; on success
                    // MainPage.m_strBlockedUserInfo matches it.
                    if (MainPage.WriteBlockedUserInfo2File(strInfo2Update))
                    {
                        // Walks backward so RemoveAt does not shift items not yet visited.
                        for (int p = MainPage.CallBlockList.Count - 1; p >= 0; p--)
                        {
                            if (MainPage.CallBlockList[p].WANTTODELETE)
                            {
                                MainPage.CallBlockList.RemoveAt(p);
                            }
                        }

                        MessageBox.Show(CallBlockApp.Res.ResContainer.WP7_CALLBLK_MESSAGE_DELETE_DELETED + " : \n" + strDeleteNames);
                    }
                    else
                    {
                        // Not saved: the error is shown; the entries stay, so put them back in the radio layer
                        MainPage.SendUpdateInfo2RIL(Convert.ToUInt32(OperationMode_t.OPMODE_ADD), strDeleteInfo2Update);
                    }
                    //Navigate back to MainPage
                    if (NavigationService.CanGoBack)
                    {
                        try
                        {
                            NavigationService.GoBack();
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("==>RemoveMorePage : Cannot goback - " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each item entering or leaving the selection has its mark flipped; only the first added
        /// and the first removed item are handled.
        /// </summary>
        private void ListBox_BlockedList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (((CallBlockData)e.AddedItems[0]).WANTTODELETE)
                    ((CallBlockData)e.AddedItems[0]).WANTTODELETE = false;
                else
                    ((CallBlockData)e.AddedItems[0]).WANTTODELETE = true;
            }
            if (e.RemovedItems.Count > 0)
            {
                if (((CallBlockData)e.RemovedItems[0]).WANTTODELETE)
                    ((CallBlockData)e.RemovedItems[0]).WANTTODELETE = false;
                else
                    ((CallBlockData)e.RemovedItems[0]).WANTTODELETE = true;
            }
        }
    }
}
