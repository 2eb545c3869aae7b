/*
 * Keeps the screen awake while this page is visible and starts the view model's reading work with
 * a cancellation token created on each appearance. Leaving the page cancels that token, lets the
 * screen sleep and forces a garbage collection. Exceptions from starting or awaiting the reading
 * are shown in an alert.
 */
using System;
using System.Threading;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalrevioSensorReadingPage : ContentPage
    {
        private readonly JalrevioSensorReadingPageViewModel ptsrvm;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private CancellationToken _ct;

        public JalrevioSensorReadingPage()
        {
            ptsrvm = new JalrevioSensorReadingPageViewModel();
            BindingContext = ptsrvm;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            try
            {
                DeviceDisplay.KeepScreenOn = true;
                base.OnAppearing();
                // A cancelled source cannot be reset, so each appearance needs a new one.
                _tokenSource = new CancellationTokenSource();
                _ct = _tokenSource.Token;
                ptsrvm.StartReading(_ct);
                // A reader that cannot start fails this task; its message is shown.
                await ptsrvm.ReadingTask;
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppResources.Error, ex.Message, AppResources.OK);
            }
        }


        protected override void OnDisappearing()
        {
            try
            {
                DeviceDisplay.KeepScreenOn = false;
                // Cancels the token the view model received, stopping its reading.
                _tokenSource.Cancel();
                base.OnDisappearing();
                // The second collection reclaims objects whose finalizers ran after the first.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            catch (Exception)
            {
            }
        }

    }
}
