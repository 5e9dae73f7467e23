// Stand-in for the OneSignal push package (not served here): a push service is not rebuilt.
// Nothing registers this device with a push server, so no ids ever arrive.
using System;

namespace Com.OneSignal.Abstractions
{
    public delegate void IdsAvailableCallback(string PlayerID, string PushToken);
}

namespace Com.OneSignal
{
    using Com.OneSignal.Abstractions;

    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public OneSignal StartInit(string AppID)
        {
            return this;
        }

        public void EndInit()
        {
        }

        public void IdsAvailable(IdsAvailableCallback Callback)
        {
        }
    }
}
