// Stand-in for Xamarin.Forms' Android platform: FormsAppCompatActivity, the activity base that
// hosts a Xamarin.Forms Application. Lifecycle as Android's: Start after OnCreate+OnStart, Sleep on
// OnStop (which saves Application.Properties), Resume on a restart; LoadApplication hands the
// application to the screen (the stand-in for the platform's renderers).
using Android.Content.PM;
using Android.OS;
using AndroidStandIn;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        private Application _application;
        private bool _started;
        private bool _stopped;

        /// <summary>Layout resource of the tab bar (Android inflates it; kept here).</summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>Layout resource of the toolbar (Android inflates it; kept here).</summary>
        public static int ToolbarResource { get; set; }

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            if (application == null) throw new System.ArgumentNullException(nameof(application));
            _application = application;
            Application.SetCurrentApplication(application);
            AndroidLauncher.OnApplicationLoaded(this, application);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
            else if (_stopped)
            {
                _stopped = false;
                _application?.SendResume();
            }
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [global::Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
