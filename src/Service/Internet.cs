/*
 * Reports Internet connectivity through the Windows wininet InternetGetConnectedState call;
 * IsConnectedToInternet is static, so callers need no instance.
 */
using System.Runtime.InteropServices;

namespace Perfect.Service
{
    public class Internet
    {
        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        private static extern bool InternetGetConnectedState(ref ConnectionInternetState lpdwFlags, int dwReserved);

        public Internet()
        {

        }
        /// <summary>
        /// Determines whether or not the user is connected to the Internet.  
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            ConnectionInternetState _ConnectionInternetState = new ConnectionInternetState();
            // Only the call's boolean result is returned; the state flags it writes back are
            // discarded.
            bool _EnumConnectionState = InternetGetConnectedState(ref _ConnectionInternetState, 0);
            return _EnumConnectionState;
        }
        
    }
}
