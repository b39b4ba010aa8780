/*
 * Animates a page rotation when the device orientation changes. It picks a rotate transition mode
 * from the new orientation and the last one stored in GlobalOrientation, plays it on the page
 * currently shown in the application frame, and then stores the new orientation. The stored value
 * has to be seeded before the first change, as the add page does in its constructor.
 */
using System.Linq;
using Microsoft.Phone.Controls;
using System.Windows;

namespace CallBlockApp.Effects
{
    public class CallBlockerOrientationHelper
    {
        //Don't allow user to create instance from this class. Use it as static.
        private CallBlockerOrientationHelper() { }

        public static void EffectOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            PageOrientation currOrientation = PageOrientation.Portrait;
            // A missing event argument is treated as a change to Portrait.
            if (e != null)
            {
                currOrientation = e.Orientation;
            }
            RotateTransition rotateTransition  = new RotateTransition();
            
            // Example: moving to LandscapeRight after LandscapeLeft gives In180Clockwise, while
            // moving there from PortraitUp gives In90Counterclockwise.
            switch (currOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:
                    if (GlobalOrientation.lastOrientation == PageOrientation.PortraitUp)
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Counterclockwise;
                    }
                    else
                    {
                        rotateTransition.Mode = RotateTransitionMode.In180Clockwise;
                    }
                    break;
                case PageOrientation.LandscapeLeft:
                    if (GlobalOrientation.lastOrientation == PageOrientation.LandscapeRight)
                    {
                        rotateTransition.Mode = RotateTransitionMode.In180Counterclockwise;
                    }
                    else
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Clockwise;
                    }
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                    if (GlobalOrientation.lastOrientation == PageOrientation.LandscapeLeft)
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Counterclockwise;
                    }
                    else
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Clockwise;
                    }
            	    break;
            }

            // The transition is applied to the frame's current page rather than to the sender, so
            // the root visual must be a PhoneApplicationFrame showing a PhoneApplicationPage.
            PhoneApplicationPage from = (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
            
            // Obtain the visual tree for the page.
            ITransition transition = rotateTransition.GetTransition(from);

            // Stop the transition when complete.
            transition.Completed += delegate { transition.Stop(); };

            // Begin the transition.
            transition.Begin();

            // Stored after the transition starts, so the next change is compared against this
            // orientation.
            GlobalOrientation.lastOrientation = currOrientation;
        }
    }
}
