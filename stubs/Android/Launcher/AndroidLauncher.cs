// Stand-in for Android: what Android does to start an app - it creates the activity the manifest
// marks MainLauncher, calls its lifecycle (OnCreate, OnStart, OnResume) on the main thread and
// shows the Xamarin.Forms main page (the part Xamarin.Forms' Android platform does: Appearing).
using System;
using System.Linq;
using System.Reflection;
using Android.App;

namespace AndroidStandIn
{
    /// <summary>
    /// Starts the app as Android does. Usable from tests:
    /// <code>
    /// using var screen = AndroidLauncher.Start(typeof(MainActivity).Assembly, dataDir);
    /// screen.WaitFor("Settings");
    /// screen.Tap(screen.Find("Settings"));
    /// </code>
    /// Start may be called again (a restart): the app started before is stopped first.
    /// </summary>
    public static class AndroidLauncher
    {
        private static readonly object Gate = new object();
        private static AppScreen _current;
        private static AppScreen _starting;

        /// <summary>The app started last (null before the first start).</summary>
        public static AppScreen Current => _current;

        /// <summary>The activity class marked [Activity(MainLauncher = true)] in the assembly.</summary>
        public static Type FindMainLauncher(Assembly appAssembly)
        {
            var found = appAssembly.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract)
                .Where(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                .ToList();
            if (found.Count == 0)
                throw new InvalidOperationException($"No activity in {appAssembly.GetName().Name} is marked [Activity(MainLauncher = true)].");
            if (found.Count > 1)
                throw new InvalidOperationException("More than one activity is marked MainLauncher: " + string.Join(", ", found.Select(t => t.FullName)));
            return found[0];
        }

        /// <summary>Starts the app whose launcher activity is in the assembly, with its data in dataDir (null: the default folder).</summary>
        public static AppScreen Start(Assembly appAssembly, string dataDir = null) =>
            Start(FindMainLauncher(appAssembly), dataDir);

        /// <summary>Starts the given activity as the launcher activity.</summary>
        public static AppScreen Start<TActivity>(string dataDir = null) where TActivity : Activity =>
            Start(typeof(TActivity), dataDir);

        private static AppScreen Start(Type activityType, string dataDir)
        {
            lock (Gate)
            {
                _current?.Stop();
                AndroidEnvironment.Set(dataDir);
                var looper = new MainLooper();
                var screen = new AppScreen(looper, activityType);
                _current = screen;
                _starting = screen;
                try
                {
                    looper.Invoke(() =>
                    {
                        var activity = (Activity)Activator.CreateInstance(activityType);
                        screen.Activity = activity;
                        activity.OnCreate(null);
                        activity.OnStart();
                        activity.OnResume();
                        screen.ShowMainPage();
                    });
                }
                catch
                {
                    screen.Stop();
                    throw;
                }
                finally
                {
                    _starting = null;
                }
                return screen;
            }
        }

        /// <summary>Called by FormsAppCompatActivity.LoadApplication.</summary>
        internal static void OnApplicationLoaded(Activity activity, Xamarin.Forms.Application application)
        {
            var screen = _starting ?? _current;
            screen?.Attach(application);
        }

        /// <summary>Activity.Finish / QuitApplication: the app closes.</summary>
        internal static void RequestFinish(Activity activity)
        {
            var screen = _current;
            if (screen == null) return;
            screen.Looper.Post(() => screen.Finish(stopLooper: true));
        }
    }
}
