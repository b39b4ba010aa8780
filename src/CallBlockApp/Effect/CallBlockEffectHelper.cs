/*
 * Plays press and release feedback for a list item. Pressing fades the element to 0.3 opacity and
 * shrinks it to 97% in both directions over 0.1 seconds, and releasing animates it back to full
 * opacity and scale. Each call builds and starts its own storyboard of three animations. The
 * sender must be a FrameworkElement whose RenderTransform is a CompositeTransform.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Media;

namespace CallBlockApp.Effect
{
    public class CallBlockEffectHelper
    {
        public static void EffectListBoxReleased(object sender)
        {
            DoubleAnimation daOpacity = new DoubleAnimation();
            DoubleAnimation daScaleX = new DoubleAnimation();
            DoubleAnimation daScaleY = new DoubleAnimation();

            // Release starts from the current values, so letting go partway through a press
            // continues smoothly from wherever the press animation had reached.
            daOpacity.From = ((FrameworkElement)sender).Opacity;
            daOpacity.To = 1f;
            daOpacity.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(daOpacity, sender as FrameworkElement);
            Storyboard.SetTargetProperty(daOpacity, new PropertyPath(UIElement.OpacityProperty));

            // If RenderTransform is not a CompositeTransform, the as-cast yields null and reading
            // ScaleX throws.
            daScaleX.From = (((FrameworkElement)sender).RenderTransform as CompositeTransform).ScaleX;
            daScaleX.To = 1f;
            daScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(daScaleX, ((FrameworkElement)sender).RenderTransform as CompositeTransform);
            Storyboard.SetTargetProperty(daScaleX, new PropertyPath(CompositeTransform.ScaleXProperty));

            daScaleY.From = (((FrameworkElement)sender).RenderTransform as CompositeTransform).ScaleY;
            daScaleY.To = 1f;
            daScaleY.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(daScaleY, ((FrameworkElement)sender).RenderTransform as CompositeTransform);
            Storyboard.SetTargetProperty(daScaleY, new PropertyPath(CompositeTransform.ScaleYProperty));

            // The three animations run together in one storyboard, so opacity and both scales
            // change in step.
            Storyboard sb = new Storyboard();
            sb.Children.Add(daOpacity);
            sb.Children.Add(daScaleX);
            sb.Children.Add(daScaleY);
            sb.Begin();
        }

        public static void EffectListBoxPressed(object sender)
        {
            DoubleAnimation daOpacity = new DoubleAnimation();
            DoubleAnimation daScaleX = new DoubleAnimation();
            DoubleAnimation daScaleY = new DoubleAnimation();

            // A press always starts from full opacity and full scale, whatever the element's
            // current state.
            daOpacity.From = 1f;
            daOpacity.To = 0.3;
            daOpacity.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(daOpacity, sender as FrameworkElement);
            Storyboard.SetTargetProperty(daOpacity, new PropertyPath(UIElement.OpacityProperty));

            daScaleX.From = 1f;
            daScaleX.To = 0.97f;
            daScaleX.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(daScaleX, ((FrameworkElement)sender).RenderTransform as CompositeTransform);
            Storyboard.SetTargetProperty(daScaleX, new PropertyPath(CompositeTransform.ScaleXProperty));

            daScaleY.From = 1f;
            daScaleY.To = 0.97f;
            daScaleY.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(daScaleY, ((FrameworkElement)sender).RenderTransform as CompositeTransform);
            Storyboard.SetTargetProperty(daScaleY, new PropertyPath(CompositeTransform.ScaleYProperty));

            Storyboard sb = new Storyboard();
            sb.Children.Add(daOpacity);
            sb.Children.Add(daScaleX);
            sb.Children.Add(daScaleY);
            sb.Begin();
        }
    }
}
