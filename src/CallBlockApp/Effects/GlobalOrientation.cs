/*
 * Holds the last recorded page orientation, shared by pages and the rotation helper.
 */
using Microsoft.Phone.Controls;

namespace CallBlockApp.Effects
{
    public static class GlobalOrientation
    {
        public static PageOrientation lastOrientation { set; get; }
    }
}
