// Stand-in for Android: the AndroidX types (AppCompatActivity, ContextCompat, ActivityCompat) that
// 001's MainActivity calls.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidStandIn;

namespace AndroidX.AppCompat.App
{
    /// <summary>Stand-in for AndroidX.AppCompat.App.AppCompatActivity.</summary>
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Stand-in for AndroidX.Core.Content.ContextCompat.</summary>
    public static class ContextCompat
    {
        /// <summary>
        /// The permissions MainActivity asks for (Bluetooth, Bluetooth admin, network state) are
        /// Android "normal" permissions, granted at install: the check reports Granted.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

namespace AndroidX.Core.App
{
    /// <summary>Stand-in for AndroidX.Core.App.ActivityCompat.</summary>
    public static class ActivityCompat
    {
        /// <summary>
        /// Android shows the permission prompt and later calls the activity's
        /// OnRequestPermissionsResult; here every permission is granted and the answer is posted
        /// to the main thread.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(_ => Permission.Granted).ToArray();
            MainLooper.Current.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}
