// Stand-in for the parts of Xamarin.Essentials the app calls: the served netstandard assembly
// throws for them, so these do the work on this machine.
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Internet when an interface other than loopback is up, Local when only loopback is.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).ToList();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                return up.Any() ? NetworkAccess.Local : NetworkAccess.None;
            }
        }
    }

    public static class Clipboard
    {
        private static string _text;

        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }
    }
}
