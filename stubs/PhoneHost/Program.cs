/*
 * Stand-in for the phone: it launches the app as the phone does (App, Launching, the start page that
 * the app's manifest names), then plays the user's actions, one a line, from standard input, and
 * raises Closing when input ends or the app exits. The actions are listed in the README.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml.Linq;
using CallBlockApp;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;

namespace PhoneHost
{
    public class Phone
    {
        private App app;
        private PhoneApplicationService service;
        private PhoneApplicationPage deactivatedPage;
        private IDictionary<string, object> savedState;
        private IDictionary<string, object> savedPageState;

        public static void Main()
        {
            new Phone().Run();
        }

        public PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)app.RootFrame.Content; }
        }

        public void Run()
        {
            Launch();
            string line;
            while (!Game.ExitRequested && (line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Do(line.TrimEnd('\r')))
                        break;
                }
                catch (Exception ex)
                {
                    Exception error = ex is TargetInvocationException ? ex.InnerException : ex;
                    Console.WriteLine("error: " + error.Message);
                    app.RaiseUnhandledException(error);
                    break;
                }
            }
            Raise(service, "Closing", new ClosingEventArgs());
        }

        public void Launch()
        {
            Game.ExitRequested = false;
            app = new App();
            service = PhoneApplicationService.Current;
            app.RootFrame.Navigated += (sender, e) => Console.WriteLine("page: " + e.Uri);
            Raise(service, "Launching", new LaunchingEventArgs());
            if (Game.ExitRequested)
                return;
            XElement manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("CallBlockApp.Properties.WMAppManifest.xml"));
            string startPage = (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
            app.RootFrame.Navigate(new Uri("/" + startPage, UriKind.Relative));
        }

        // One action; false when it closes the app.
        public bool Do(string line)
        {
            string[] words = line.TrimStart().Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1] : "";
            string[] pair = argument.Split(new[] { ' ' }, 2);
            string value = pair.Length > 1 ? pair[1] : "";
            FrameworkElement element = Elements(Page).FirstOrDefault(e => e.Name == pair[0]);
            if (element == null && (words[0] == "type" || words[0] == "key" || words[0] == "pick"))
            {
                Console.WriteLine("not found: " + pair[0]);
                return true;
            }
            switch (words[0])
            {
                case "":
                    break;
                case "show":
                    Show();
                    break;
                case "tap":
                    Tap(argument.Trim());
                    break;
                case "type":
                    // The whole text is set in one step between GotFocus and LostFocus, whereas
                    // typing on the phone changes it one character at a time.
                    Raise(element, "GotFocus", new RoutedEventArgs());
                    ((TextBox)element).Text = value;
                    Raise(element, "LostFocus", new RoutedEventArgs());
                    break;
                case "key":
                    // Only KeyUp is raised here, whereas a key press on the phone raises KeyDown
                    // before KeyUp.
                    Raise(element, "KeyUp", new KeyEventArgs((Key)Enum.Parse(typeof(Key), value.Trim())));
                    break;
                case "pick":
                    Pick(element, int.Parse(value.Trim()));
                    break;
                case "back":
                    if (!app.RootFrame.CanGoBack)
                        return false;
                    app.RootFrame.GoBack();
                    break;
                case "rotate":
                    PageOrientation orientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), argument.Trim());
                    Page.Orientation = orientation;
                    Raise(Page, "OrientationChanged", new OrientationChangedEventArgs(orientation));
                    break;
                case "deactivate":
                    Deactivate();
                    break;
                case "activate":
                    Activate();
                    break;
                case "put":
                    using (StreamWriter writer = new StreamWriter(IsolatedStorageFile.GetUserStoreForApplication().CreateFile(pair[0]), Encoding.Unicode))
                    {
                        writer.Write(value);
                    }
                    break;
                default:
                    Console.WriteLine("unknown action: " + words[0]);
                    break;
            }
            return true;
        }

        // The user leaves the app: the page is navigated from, the app is deactivated and tombstoned;
        // the states are kept as copies made with DataContractSerializer, as the phone keeps them.
        private void Deactivate()
        {
            Uri external = new Uri("app://external/");
            deactivatedPage = Page;
            deactivatedPage.OnNavigatingFrom(new NavigatingCancelEventArgs());
            deactivatedPage.OnNavigatedFrom(new NavigationEventArgs(external, NavigationMode.New));
            Raise(service, "Deactivated", new DeactivatedEventArgs());
            savedState = Copy(service.State);
            savedPageState = Copy(deactivatedPage.State);
        }

        // The user comes back: the app is activated and its page is built anew and navigated to.
        private void Activate()
        {
            if (deactivatedPage == null)
                return;
            // The App object, its frame and its back stack stay alive from deactivate to activate
            // here, whereas on the phone a tombstoned app comes back in a new process, where a new
            // App is constructed before Activated is raised.
            Restore(service.State, savedState);
            Raise(service, "Activated", new ActivatedEventArgs());
            PhoneApplicationPage page = app.RootFrame.CreatePage(deactivatedPage.Uri);
            Restore(page.State, savedPageState);
            deactivatedPage = null;
            app.RootFrame.Show(page, null, NavigationMode.Back);
        }

        private static IDictionary<string, object> Copy(IDictionary<string, object> state)
        {
            Dictionary<string, object> copy = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in state)
            {
                DataContractSerializer serializer = new DataContractSerializer(pair.Value.GetType());
                MemoryStream stream = new MemoryStream();
                serializer.WriteObject(stream, pair.Value);
                stream.Position = 0;
                copy[pair.Key] = serializer.ReadObject(stream);
            }
            return copy;
        }

        private static void Restore(IDictionary<string, object> state, IDictionary<string, object> saved)
        {
            state.Clear();
            foreach (KeyValuePair<string, object> pair in saved)
                state[pair.Key] = pair.Value;
        }

        private void Tap(string target)
        {
            FrameworkElement element = Elements(Page).FirstOrDefault(e => (e is Button || e is ToggleSwitch) && (e.Name == target || Shown(e) == target));
            ApplicationBarIconButton appBarButton = AppBarButtons().FirstOrDefault(b => b.Text == target);
            if (element is ToggleSwitch)
                ((ToggleSwitch)element).IsChecked = ((ToggleSwitch)element).IsChecked != true;
            else if (element != null)
                Raise(element, "Click", new RoutedEventArgs());
            else if (appBarButton != null)
                Raise(appBarButton, "Click", EventArgs.Empty);
            else
                Console.WriteLine("not found: " + target);
        }

        // A ListPicker's item is chosen; a ListBox's item is pressed, released and selected.
        private void Pick(FrameworkElement element, int index)
        {
            ListBox listBox = element as ListBox;
            if (listBox == null)
            {
                ((ListPicker)element).SelectedIndex = index;
                return;
            }
            Press(listBox.ItemElements[index]);
            Release(listBox.ItemElements[index]);
            listBox.Choose(index);
        }

        public void Press(FrameworkElement item)
        {
            Raise(item, "MouseLeftButtonDown", new MouseButtonEventArgs());
        }

        public void Release(FrameworkElement item)
        {
            Raise(item, "MouseLeftButtonUp", new MouseButtonEventArgs());
        }

        private void Show()
        {
            foreach (FrameworkElement element in Elements(Page).Where(e => !string.IsNullOrEmpty(e.Name)))
            {
                ListBox listBox = element as ListBox;
                if (listBox != null)
                {
                    Console.WriteLine(element.Name + ":");
                    List<object> items = listBox.ItemList;
                    for (int i = 0; i < items.Count; i++)
                    {
                        string chosen = listBox.SelectionMode == SelectionMode.Single ? "" : listBox.selectedItems.Contains(items[i]) ? "[x] " : "[ ] ";
                        Console.WriteLine("  " + i + ": " + chosen + string.Join(" | ", Elements(listBox.ItemElements[i]).OfType<TextBlock>().Select(t => t.Text)));
                    }
                }
                else if (Shown(element) != null)
                {
                    Console.WriteLine(element.Name + ": " + Shown(element));
                }
            }
            if (Page.ApplicationBar != null)
                Console.WriteLine("appbar: " + string.Join(", ", AppBarButtons().Select(b => b.Text)));
        }

        private static string Shown(object element)
        {
            if (element is TextBlock)
                return ((TextBlock)element).Text;
            if (element is TextBox)
                return ((TextBox)element).Text;
            if (element is ToggleSwitch)
                return ((ToggleSwitch)element).Header + ": " + ((ToggleSwitch)element).Content;
            if (element is ListPicker)
                return Shown(((ListPicker)element).SelectedItem);
            if (element is ContentControl)
                return Shown(((ContentControl)element).Content);
            return element as string;
        }

        private IEnumerable<ApplicationBarIconButton> AppBarButtons()
        {
            return Page.ApplicationBar == null ? Enumerable.Empty<ApplicationBarIconButton>() : Page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>();
        }

        private static IEnumerable<FrameworkElement> Elements(FrameworkElement root)
        {
            return new[] { root }.Concat(root.LogicalChildren.SelectMany(Elements));
        }

        // An event raised as the phone raises it when the user acts.
        private static void Raise(object target, string eventName, EventArgs e)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    ((Delegate)field.GetValue(target))?.DynamicInvoke(target, e);
                    return;
                }
            }
        }
    }
}
