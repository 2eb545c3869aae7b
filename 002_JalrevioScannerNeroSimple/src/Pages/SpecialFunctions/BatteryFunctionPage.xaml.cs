/*
 * Runs a battery test page that, while visible, keeps the screen awake and calls the view model's
 * readVariable back to back on a background task; the plot shows the view model's LinePlotModel.
 * Each appearance creates a fresh cancellation source, and disappearing cancels it, which ends
 * that loop. Any other exception stops reading and shows an alert on the main thread.
 */
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.ViewModels.SpecialFunctions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Jalrevio.Scanner.NeroSimple.Pages.SpecialFunctions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatteryFunctionPage : ContentPage
    {
        /// <summary>
        /// Replaced on every appearance, and OnDisappearing cancels whichever source is current.
        /// </summary>
        CancellationTokenSource _tokenSource = new CancellationTokenSource();
        CancellationToken _ct;
        private BatteryFunctionPageViewModel viewModel;

        public BatteryFunctionPage()
        {
            InitializeComponent();
            Title = AppResources.BatteryFunctionPageTitle;
            viewModel = new BatteryFunctionPageViewModel();
            this.BindingContext = viewModel;
            this.oxyLinePlotView.BindingContext = viewModel;
            // The plot's Model follows the view model's LinePlotModel property.
            oxyLinePlotView.SetBinding(OxyPlot.Xamarin.Forms.PlotView.ModelProperty, "LinePlotModel");
            var temp = AppResources.BatteryFunctionMessageAlertText_1 + " " + Environment.NewLine + AppResources.BatteryFunctionMessageAlertText_2;
            // The alert task is discarded, so construction does not wait for the user to dismiss
            // it.
            _ = DisplayAlert(AppResources.BatteryTest, temp, AppResources.GOTIT);
        }

        private async Task TriggerVariableRead()
        {
            // This appearance's token: a later appearance replaces the field, not this loop's token.
            var ct = _ct;
            _ = Task.Run(async () => {
                try
                {
                    // The loop ends only on cancellation or on an exception from readVariable.
                    while (!ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                        await viewModel.readVariable(ct);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    {
                        string message = AppResources.BatteryVoltageReadError;
                        // The alert is marshalled to the UI thread because this handler runs on a
                        // pool thread; reading stays stopped until the page appears again.
                        Device.BeginInvokeOnMainThread(async () => { await DisplayAlert(AppResources.INFO, message, AppResources.OK); });
                    }
                }

            }, ct);

        }
        protected override async void OnAppearing()
        {
            DeviceDisplay.KeepScreenOn = true;
            base.OnAppearing();
            // A cancelled source cannot be reused, so each appearance needs a new one.
            _tokenSource = new CancellationTokenSource();
            _ct = _tokenSource.Token;
            TriggerVariableRead();
        }

        protected override void OnDisappearing()
        {
            DeviceDisplay.KeepScreenOn = false;
            _tokenSource.Cancel();
            base.OnDisappearing();
        }

        private void playPauseButton_Clicked(object sender, EventArgs e)
        {
            viewModel.playFlag = !viewModel.playFlag;
        }
    }
}
