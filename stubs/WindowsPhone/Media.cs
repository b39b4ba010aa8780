/*
 * Stand-in for the phone platform: System.Windows.Media, .Media.Animation, .Input and .Navigation
 * of Silverlight for Windows Phone 7. A storyboard sets each animated property to its To value at
 * once.
 */
using System.Collections.Generic;

namespace System.Windows.Media
{
    public class Transform : DependencyObject
    {
    }

    public class CompositeTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = new DependencyProperty("ScaleX");
        public static readonly DependencyProperty ScaleYProperty = new DependencyProperty("ScaleY");

        public double ScaleX { get; set; } = 1.0;

        public double ScaleY { get; set; } = 1.0;
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal PropertyPath TargetProperty;

        public Duration Duration { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }
    }

    public class Storyboard : Timeline
    {
        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline element, DependencyObject value)
        {
            element.Target = value;
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.TargetProperty = path;
        }

        public void Begin()
        {
            foreach (Timeline child in Children)
            {
                DoubleAnimation animation = child as DoubleAnimation;
                // Only DoubleAnimation children with a target and a To value act, From and
                // Duration are ignored, and nested storyboards do nothing, whereas Silverlight's
                // Storyboard animates over time and raises Completed.
                if (animation != null && animation.Target != null && animation.To.HasValue)
                    animation.Target.GetType().GetProperty(animation.TargetProperty.Path.Name).SetValue(animation.Target, animation.To.Value);
            }
        }
    }
}

namespace System.Windows.Input
{
    /// <summary>
    /// Silverlight's Key enumeration has many keys, but here Enter is the only one, so parsing any
    /// other key name throws.
    /// </summary>
    public enum Key { Enter }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
    }

    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
        }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigatingCancelEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public void GoBack()
        {
            frame.GoBack();
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }
}
