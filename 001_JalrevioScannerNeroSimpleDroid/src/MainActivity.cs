/*
 * Starts the Android app: sets up Xamarin.Forms, Xamarin.Essentials and the OxyPlot renderer, then
 * registers BluetoothHelper as the IBluetoothHelper implementation. It asks for missing Bluetooth
 * and network permissions and then loads the shared App.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Jalrevio.Scanner.NeroSimple.Core;
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Jalrevio.Scanner.NeroSimple.Droid
{
    [Activity(Label = "Nero OBDII Scanner", MainLauncher = true, Icon = "@mipmap/PlanaIcon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The tab and toolbar layouts are set before base.OnCreate, which reads them while
            // building the activity.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer.Init();

            // Registered before LoadApplication so that code in App can resolve IBluetoothHelper
            // through DependencyService.
            DependencyService.Register<IBluetoothHelper, BluetoothHelper>();

            // The request does not wait for the user's answer, so App loads while the permission
            // dialog may still be open.
            CheckPermissions();
            LoadApplication(new App());
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passing the result to Essentials lets its pending permission requests complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        readonly string[] Permissions =
        {
            Manifest.Permission.Bluetooth,
            Manifest.Permission.BluetoothAdmin,
            Manifest.Permission.AccessNetworkState
        };


        private void CheckPermissions()
        {
            var CP_OK = true;

            foreach (var tPer in Permissions)
            {
                if (ContextCompat.CheckSelfPermission(this, tPer) != Android.Content.PM.Permission.Granted)
                {
                    CP_OK = false;
                }
            }

            // If any one permission is missing, the whole list is requested again with request
            // code 0.
            if (!CP_OK)
            {
                ActivityCompat.RequestPermissions(this, Permissions, 0);
            }
        }
    }
}
