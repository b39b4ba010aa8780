/*
 * Holds the call-blocking pages' shared state in static fields and saves and restores it across
 * deactivation. On deactivation, the selected list index, name, number and criteria value are
 * packed into one '$'-delimited string and stored in the phone application service state. On
 * activation, that string is split back into the static fields, and the main page's data is
 * reloaded before its selection index is restored. The constructor hooks the unhandled-exception
 * handler and builds the root frame, which becomes the visual root only after its first
 * navigation.
 */
using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.InteropServices;
using CallBlockApp.Res;

namespace CallBlockApp
{
    public partial class App : Application
    {
        /// <summary>
        /// These fields are static so that pages can read and write them directly; they are the
        /// values packed into the saved context string.
        /// </summary>
        public static string strName = "";
        public static string strNum = "";
        public static int nCriteria = 0;
        /// <summary>
        /// Holds the packed context string in the form index$name$number$criteria$. Null or empty
        /// means there is nothing to restore.
        /// </summary>
        public static string _myContextData = null;

        private bool phoneApplicationInitialized = false;

        public string MyContextData
        {
            get { return _myContextData; }
            set { _myContextData = value; }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Any exception during startup, including one from InitializeComponent, is swallowed by
        /// the empty catch below.
        /// </summary>
        public App()
        {
            try
            {
                UnhandledException += Application_UnhandledException;

                if (Debugger.IsAttached)
                {
                    Application.Current.Host.Settings.EnableFrameRateCounter = true;
                }

                InitializeComponent();
                InitializePhoneApplication();
            }
            catch
            {
            }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            // 5242880 bytes is 5 × 1024 × 1024, so this branch runs when less than 5 MB of
            // isolated storage is free.
            if (userStore.AvailableFreeSpace < 5242880L)
            {
                Microsoft.Xna.Framework.Game game = new Microsoft.Xna.Framework.Game();
                game.Exit();
                MessageBox.Show(ResContainer.WP7_COMMON_STORAGEERROR);
            }
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            if (PhoneApplicationService.Current.State.ContainsKey("MyContextData"))
            {
                MyContextData = PhoneApplicationService.Current.State["MyContextData"] as string;
            }

            // With no saved context, such as after a fresh launch, the statics are reset to their
            // defaults instead of being parsed.
            if (string.IsNullOrEmpty(MyContextData))
            {
                strName = "";
                strNum = "";
                nCriteria = 0;
                MainPage.m_dwAnonymousCallBlockStatus = 0u;
                return;
            }

            // The trailing '$' written on deactivation produces a fifth, empty element, so only
            // indexes 0 to 3 are read. Name and number were escaped when saved, so a '$' typed
            // inside them does not break this split.
            string[] strContext = MyContextData.Split('$');
            strName = Uri.UnescapeDataString(strContext[1]);
            strNum = Uri.UnescapeDataString(strContext[2]);
            nCriteria = Convert.ToInt32(strContext[3]);
            // InitializeData runs before the index is assigned, so the range check below compares
            // against the reloaded list. An out-of-range index, such as 5 for a list of 3, falls
            // back to 0.
            MainPage.m_eReturnFrom = ReturnFrom_t.RETURNFROM_APPXAML;
            MainPage.InitializeData();
            MainPage.m_nSelectedIndex = Convert.ToInt16(strContext[0]);
            if (MainPage.m_nSelectedIndex < 0 || MainPage.m_nSelectedIndex >= MainPage.CallBlockList.Count)
            {
                MainPage.m_nSelectedIndex = 0;
            }
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Example: index 2, name "Ann", number "555 1" and criteria 1 give "2$Ann$555%201$1$".
            MyContextData = string.Format("{0}${1}${2}${3}$", MainPage.m_nSelectedIndex, Uri.EscapeDataString(strName), Uri.EscapeDataString(strNum), nCriteria.ToString());
            PhoneApplicationService.Current.State["MyContextData"] = MyContextData;
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        #region Phone application initialization

        private void InitializePhoneApplication()
        {
            // The flag turns a second call into a no-op, so the frame and its handlers are created
            // only once.
            if (phoneApplicationInitialized)
                return;

            Devices.Initialize();

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // The frame becomes the visual root only after a page has been navigated to; the
            // handler then detaches itself so this runs once.
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
