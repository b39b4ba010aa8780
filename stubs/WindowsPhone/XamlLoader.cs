/*
 * Stand-in for the phone platform: the XAML reader behind Application.LoadComponent. It creates the
 * elements, sets the attributes whose properties exist (others, such as styles, margins and fonts,
 * are passed over, as are the property elements of properties that don't exist), registers x:Name,
 * hooks event attributes to the component's methods, adds children, and supports {StaticResource}
 * and the bindings that the XAML uses.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] presentationNamespaces =
            { "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Media.Animation" };

        internal static void Load(object component, XElement root)
        {
            Fill(component, root, component);
        }

        internal static object Create(XElement element, object component)
        {
            object instance = Activator.CreateInstance(ResolveType(element.Name));
            Fill(instance, element, component);
            return instance;
        }

        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            // The assembly= part of a clr-namespace is dropped, and only assemblies already loaded
            // are searched. A type found in none makes First throw InvalidOperationException,
            // where Silverlight's parser loads the named assembly and reports a
            // XamlParseException.
            string[] candidates = ns.StartsWith("clr-namespace:")
                ? new[] { ns.Substring(14).Split(';')[0] + "." + name.LocalName }
                : presentationNamespaces.Select(n => n + "." + name.LocalName).ToArray();
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => candidates.Select(a.GetType)).First(t => t != null);
        }

        private static void Fill(object instance, XElement element, object component)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                // Attributes in other namespaces are passed over, and so are attached properties
                // written Owner.Property, such as Grid.Row, which Silverlight's parser sets on the
                // element.
                if (attribute.Name == x + "Name")
                {
                    ((FrameworkElement)instance).Name = attribute.Value;
                    ((FrameworkElement)component).RegisterName(attribute.Value, instance);
                }
                else if (attribute.Name.Namespace == XNamespace.None && !attribute.Name.LocalName.Contains("."))
                {
                    SetMember(instance, attribute.Name.LocalName, attribute.Value, component);
                }
            }
            DataTemplate template = instance as DataTemplate;
            if (template != null)
            {
                template.Content = element.Elements().First();
                template.Component = component;
                return;
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot >= 0)
                    SetPropertyElement(instance, child.Name.LocalName.Substring(dot + 1), child, component);
                else
                    AddChild(instance, Create(child, component));
            }
        }

        private static void SetMember(object instance, string name, string value, object component)
        {
            EventInfo eventInfo = instance.GetType().GetEvent(name);
            if (eventInfo != null)
            {
                eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, value));
                return;
            }
            PropertyInfo property = instance.GetType().GetProperty(name);
            if (property == null || !property.CanWrite)
                return;
            if (!value.StartsWith("{"))
            {
                property.SetValue(instance, Convert(value, property.PropertyType));
                return;
            }
            object markup = ParseMarkup(value);
            Binding binding = markup as Binding;
            if (binding != null)
            {
                binding.Target = property;
                ((FrameworkElement)instance).bindings.Add(binding);
                binding.Update((FrameworkElement)instance);
            }
            else if (markup != null)
            {
                property.SetValue(instance, markup);
            }
        }

        private static object Convert(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, value);
            return System.Convert.ChangeType(value, type == typeof(object) ? typeof(string) : type, Globalization.CultureInfo.InvariantCulture);
        }

        // {StaticResource key}, {Binding}, {Binding Path}, {Binding Path=..., Source={StaticResource key}}
        private static object ParseMarkup(string text)
        {
            string body = text.Substring(1, text.Length - 2).Trim();
            int space = body.IndexOf(' ');
            string kind = space < 0 ? body : body.Substring(0, space);
            string arguments = space < 0 ? "" : body.Substring(space + 1);
            if (kind == "StaticResource")
            {
                object resource;
                // Only the application's resources are searched, not those of enclosing elements.
                // A missing key gives null, and SetMember then leaves the property unset, while
                // Silverlight's parser throws.
                Application.Current.Resources.TryGetValue(arguments.Trim(), out resource);
                return resource;
            }
            Binding binding = new Binding();
            foreach (string argument in arguments.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = argument.IndexOf('=');
                string key = equals < 0 ? "Path" : argument.Substring(0, equals).Trim();
                string value = argument.Substring(equals + 1).Trim();
                if (key == "Path")
                    binding.Path = value;
                else if (key == "Source")
                    binding.Source = value.StartsWith("{") ? ParseMarkup(value) : value;
            }
            return binding;
        }

        private static void SetPropertyElement(object instance, string name, XElement element, object component)
        {
            PropertyInfo property = instance.GetType().GetProperty(name);
            if (property == null)
                return;
            object current = property.GetValue(instance);
            foreach (XElement child in element.Elements())
            {
                object value = Create(child, component);
                if (current is IDictionary)
                    ((IDictionary)current)[(string)child.Attribute(x + "Key")] = value;
                else if (current is IList && !property.CanWrite)
                    ((IList)current).Add(value);
                else
                    property.SetValue(instance, value);
            }
        }

        private static void AddChild(object parent, object child)
        {
            if (parent is Panel)
                ((Panel)parent).Children.Add((UIElement)child);
            else if (parent is ItemsControl)
                ((ItemsControl)parent).Items.Add(child);
            else if (parent is ContentControl)
                ((ContentControl)parent).Content = child;
            else if (parent is UserControl)
                ((UserControl)parent).Content = (UIElement)child;
        }
    }
}
