// Stand-in for Android: the Android API types (Android.App, Android.Content, Android.OS,
// Android.Runtime, Android.Util, Android.Manifest) that 001's MainActivity and Resource partials call.
using System;
using System.IO;
using AndroidStandIn;

namespace Android
{
    /// <summary>Stand-in for Android.Manifest: the permission names MainActivity requests.</summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
        }
    }
}

namespace Android.Content
{
    /// <summary>Stand-in for Android.Content.Context.</summary>
    public abstract class Context
    {
    }
}

namespace Android.Content.PM
{
    /// <summary>Stand-in for Android.Content.PM.Permission (the result of a permission check).</summary>
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    /// <summary>Stand-in for Android.Content.PM.ConfigChanges (values as Android's).</summary>
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.OS
{
    /// <summary>Stand-in for Android.OS.Bundle: the saved instance state (always null at a cold start).</summary>
    public sealed class Bundle
    {
    }
}

namespace Android.Runtime
{
    /// <summary>Stand-in for Android.Runtime.GeneratedEnumAttribute.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Stand-in for Android.Runtime.ResourceIdManager: resource ids are constants here.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// Stand-in for Android.Util.Log: lines go to the logcat file in the app's data folder
    /// (logcat.txt), not to the screen, as on a phone.
    /// </summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Debug(string tag, string format, params object[] args) =>
            Write("D", tag, args == null || args.Length == 0 ? format : format + " " + string.Join(" ", args));

        internal static int Write(string level, string tag, string msg)
        {
            Logcat.WriteLine($"{level}/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.App
{
    /// <summary>Stand-in for Android.App.ActivityAttribute (the manifest entry of an activity).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>
    /// Stand-in for Android.App.Activity: the lifecycle callbacks the launcher calls in Android's
    /// order (OnCreate, OnStart, OnResume; OnPause, OnStop, OnDestroy).
    /// </summary>
    public class Activity : Android.Content.Context
    {
        protected internal virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>Closes the activity, as Android's Finish: the launcher stops the app.</summary>
        public void Finish() => AndroidLauncher.RequestFinish(this);
    }
}
