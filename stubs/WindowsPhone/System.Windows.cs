/*
 * Stand-in for the phone platform: System.Windows of Silverlight for Windows Phone 7, headless (no
 * drawing, no layout). Properties hold their values; events are raised when the host acts.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
            // A new application is a new launch: its settings come from its isolated storage.
            IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Load();
        }

        internal void RaiseUnhandledException(Exception exception)
        {
            // The exception passed in is dropped: this stub's event args carry nothing, unlike
            // Silverlight's, which give the exception as ExceptionObject and let a handler set
            // Handled.
            UnhandledException?.Invoke(this, new ApplicationUnhandledExceptionEventArgs());
        }

        // resourceLocator: "/<assembly>;component/<path>.xaml"
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            XamlLoader.Load(component, ReadXaml(Assembly.Load(parts[0]), parts[1]));
        }

        internal static XElement ReadXaml(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                return XElement.Load(stream);
            }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { OK, Cancel }

    // The host is the user: a message is printed, and an OK/Cancel box reads "ok" or "cancel".
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("message: " + (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + messageBoxText);
            if (button == MessageBoxButton.OK)
                return MessageBoxResult.OK;
            // End of input gives null, and so Cancel, as does any reply other than ok.
            return Console.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class DependencyObject
    {
    }

    // Names the CLR property that an animation sets.
    public class DependencyProperty
    {
        internal DependencyProperty(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    public class PropertyPath
    {
        public PropertyPath(object parameter)
        {
            Path = (DependencyProperty)parameter;
        }

        internal DependencyProperty Path { get; private set; }
    }

    public struct Duration
    {
        /// <summary>
        /// The time span is ignored, so this Duration keeps no length, unlike Silverlight's, whose
        /// TimeSpan property returns it.
        /// </summary>
        public Duration(TimeSpan timeSpan)
        {
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = new DependencyProperty("Opacity");

        public double Opacity { get; set; } = 1.0;

        public Transform RenderTransform { get; set; }

        public event EventHandler<RoutedEventArgs> GotFocus;
        public event EventHandler<RoutedEventArgs> LostFocus;
        public event EventHandler<Input.KeyEventArgs> KeyUp;
        public event EventHandler<Input.MouseButtonEventArgs> MouseLeftButtonDown;
        public event EventHandler<Input.MouseButtonEventArgs> MouseLeftButtonUp;
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();
        internal readonly List<Binding> bindings = new List<Binding>();
        internal FrameworkElement parent;

        public string Name { get; set; }

        // Inherited from the parent unless set here; setting it updates the bindings below.
        public object DataContext
        {
            get { return hasDataContext ? dataContext : parent?.DataContext; }
            set
            {
                dataContext = value;
                hasDataContext = true;
                UpdateBindings();
            }
        }

        public object FindName(string name)
        {
            object element;
            return names.TryGetValue(name, out element) ? element : null;
        }

        internal void RegisterName(string name, object element)
        {
            names[name] = element;
        }

        // A child takes this element as its parent, and so its inherited DataContext.
        internal void Adopt(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element != null)
            {
                element.parent = this;
                element.UpdateBindings();
            }
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { yield break; }
        }

        internal void UpdateBindings()
        {
            foreach (Binding binding in bindings)
                binding.Update(this);
            foreach (FrameworkElement child in LogicalChildren)
                child.UpdateBindings();
        }
    }

    // {Binding}, {Binding Path} and {Binding Path=..., Source=...}: the target property follows
    // the source's value, and a source that notifies its changes is followed.
    internal class Binding
    {
        internal string Path;
        internal object Source;
        internal PropertyInfo Target;
        private INotifyPropertyChanged followed;
        private FrameworkElement element;

        internal void Update(FrameworkElement target)
        {
            element = target;
            object source = Source ?? target.DataContext;
            if (followed != source)
            {
                if (followed != null)
                    followed.PropertyChanged -= Source_PropertyChanged;
                followed = source as INotifyPropertyChanged;
                if (followed != null)
                    followed.PropertyChanged += Source_PropertyChanged;
            }
            object value = source;
            if (!string.IsNullOrEmpty(Path))
            {
                // A path part that names no property makes GetProperty return null, so this line
                // throws, where a Silverlight binding fails without throwing.
                foreach (string part in Path.Split('.'))
                    value = value?.GetType().GetProperty(part).GetValue(value);
            }
            if (Target.PropertyType == typeof(string) && value != null)
                value = value.ToString();
            Target.SetValue(target, value);
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update(element);
        }
    }

    public class DataTemplate : DependencyObject
    {
        internal XElement Content;
        internal object Component;

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlLoader.Create(Content, Component);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}
