// Stand-in for Android: the Android-only entry points of two plugins that MainActivity calls -
// Xamarin.Essentials' Platform (Android part) and OxyPlot.Xamarin.Forms' Android renderer.
namespace Xamarin.Essentials
{
    /// <summary>Stand-in for Xamarin.Essentials.Platform (Android): nothing to hook up here.</summary>
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions,
            global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace OxyPlot.Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Stand-in for OxyPlot's Android PlotView renderer: the text screen prints plots itself.
    /// </summary>
    public static class PlotViewRenderer
    {
        public static void Init()
        {
        }
    }
}
