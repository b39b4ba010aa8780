/*
 * Brings up the devices that the app talks to when it starts: the phone's radio layer (RIL).
 */
using Quavilor.Phone.Native;

namespace CallBlockApp
{
    public static class Devices
    {
        public static void Initialize()
        {
            RIL.GetInstance();
        }
    }
}
