/*
 * Stand-in for the phone platform: Microsoft.Phone (pages, frame, orientation, application bar,
 * lifecycle, the contact chooser, ComBridge), the toolkit's controls and transitions, XNA's Game and
 * IsolatedStorageSettings, headless. The frame navigates by the page's XAML path and keeps a back
 * stack; the contact chooser and a transition go through the host on standard input and output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { Portrait, Landscape, PortraitUp, LandscapeLeft, LandscapeRight }

    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : UserControl
    {
        internal Uri Uri;

        public PageOrientation Orientation { get; set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public IApplicationBar ApplicationBar { get; set; }

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public NavigationService NavigationService { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        /// <summary>
        /// Navigation runs at once and always returns true, whereas the phone navigates
        /// asynchronously and calls OnNavigatedTo later. The NavigatingCancelEventArgs here also
        /// has no Cancel property, whereas the phone's can stop the navigation.
        /// </summary>
        public bool Navigate(Uri source)
        {
            PhoneApplicationPage from = Content as PhoneApplicationPage;
            from?.OnNavigatingFrom(new NavigatingCancelEventArgs());
            PhoneApplicationPage to = CreatePage(source);
            if (from != null)
                backStack.Push(from);
            Show(to, from, NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            PhoneApplicationPage from = (PhoneApplicationPage)Content;
            from.OnNavigatingFrom(new NavigatingCancelEventArgs());
            Show(backStack.Pop(), from, NavigationMode.Back);
        }

        // The page whose XAML lies at the path, as its x:Class names it.
        internal PhoneApplicationPage CreatePage(Uri source)
        {
            Assembly assembly = Application.Current.GetType().Assembly;
            XElement root = Application.ReadXaml(assembly, source.OriginalString.TrimStart('/'));
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType((string)root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"))));
            page.Uri = source;
            return page;
        }

        internal void Show(PhoneApplicationPage to, PhoneApplicationPage from, NavigationMode mode)
        {
            to.NavigationService = new NavigationService(this);
            Content = to;
            from?.OnNavigatedFrom(new NavigationEventArgs(to.Uri, mode));
            to.OnNavigatedTo(new NavigationEventArgs(to.Uri, mode));
            Navigated?.Invoke(this, new NavigationEventArgs(to.Uri, mode));
        }
    }

    public class ListPicker : Selector
    {
        // The toolkit's ListPicker always has an item selected once it has items.
        internal override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && ItemList.Count > 0)
                SelectedIndex = 0;
        }
    }

    public class ListPickerItem : ContentControl
    {
    }

    public class ToggleSwitch : ContentControl
    {
        private bool? isChecked = false;

        public object Header { get; set; }

        public event EventHandler<RoutedEventArgs> Checked;

        public event EventHandler<RoutedEventArgs> Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                // A null value raises Unchecked here, whereas the toolkit's ToggleSwitch raises
                // Indeterminate for null.
                if (value == isChecked)
                    return;
                isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }
    }

    public enum RotateTransitionMode { In90Clockwise, In90Counterclockwise, In180Clockwise, In180Counterclockwise }

    public interface ITransition
    {
        event EventHandler Completed;
        void Begin();
        void Stop();
    }

    public class RotateTransition
    {
        public RotateTransitionMode Mode { get; set; }

        public ITransition GetTransition(UIElement element)
        {
            // The element is ignored here, whereas the toolkit's transition rotates it.
            return new Transition(Mode);
        }

        // Headless: prints its mode when it begins and completes at once.
        private class Transition : ITransition
        {
            private readonly RotateTransitionMode mode;

            internal Transition(RotateTransitionMode mode)
            {
                this.mode = mode;
            }

            public event EventHandler Completed;

            public void Begin()
            {
                Console.WriteLine("transition: " + mode);
                Completed?.Invoke(this, EventArgs.Empty);
            }

            public void Stop()
            {
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        System.Collections.IList Buttons { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public System.Collections.IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        /// <summary>
        /// The icon is ignored in this stub, whereas the real button keeps it in IconUri.
        /// </summary>
        public ApplicationBarIconButton(Uri iconUri)
        {
        }

        public string Text { get; set; }

        public event EventHandler Click;
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhoneNumberResult : TaskEventArgs
    {
        public string DisplayName { get; internal set; }

        public string PhoneNumber { get; internal set; }
    }

    // The host is the user: prints "contacts:" and reads "<name>;<number>" or "cancel".
    public class PhoneNumberChooserTask
    {
        public event EventHandler<PhoneNumberResult> Completed;

        public void Show()
        {
            Console.WriteLine("contacts:");
            string[] contact = (Console.ReadLine() ?? "cancel").Split(';');
            PhoneNumberResult result = new PhoneNumberResult { TaskResult = TaskResult.Cancel };
            if (contact.Length == 2)
            {
                result.TaskResult = TaskResult.OK;
                result.DisplayName = contact[0].Trim();
                result.PhoneNumber = contact[1].Trim();
            }
            Completed?.Invoke(this, result);
        }
    }
}

namespace Microsoft.Phone.InteropServices
{
    // There is no COM here: the radio layer's stand-in is a plain class, so there is nothing to register.
    public static class ComBridge
    {
        public static void RegisterComDll(string componentName, Guid classId)
        {
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        internal static bool ExitRequested;

        /// <summary>
        /// Exit only sets a flag that the host reads between actions, whereas XNA's Game.Exit ends
        /// the game loop.
        /// </summary>
        public void Exit()
        {
            ExitRequested = true;
        }
    }
}

namespace System.IO.IsolatedStorage
{
    // Kept in a file of the app's isolated storage: a line of the values' types, then the values
    // as DataContractSerializer writes them.
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        public void Save()
        {
            Type[] types = values.Values.Select(v => v.GetType()).Distinct().ToArray();
            using (IsolatedStorageFileStream stream = IsolatedStorageFile.GetUserStoreForApplication().CreateFile(FileName))
            {
                StreamWriter writer = new StreamWriter(stream);
                writer.WriteLine(string.Join("\t", types.Select(t => t.AssemblyQualifiedName)));
                writer.Flush();
                new DataContractSerializer(typeof(Dictionary<string, object>), types).WriteObject(stream, values);
            }
        }

        /// <summary>
        /// The ApplicationSettings getter does not call Load, so saved values appear only after
        /// Load runs, whereas the platform's ApplicationSettings reads its saved file on first
        /// access.
        /// </summary>
        internal void Load()
        {
            values.Clear();
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists(FileName))
                return;
            using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
            {
                Type[] types = reader.ReadLine().Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(n => Type.GetType(n)).ToArray();
                Dictionary<string, object> saved = (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>), types)
                    .ReadObject(new MemoryStream(Text.Encoding.UTF8.GetBytes(reader.ReadToEnd())));
                foreach (KeyValuePair<string, object> pair in saved)
                    values.Add(pair.Key, pair.Value);
            }
        }
    }
}
