/*
 * Shows a live reading of one temperature variable and colours its frame by cooling state, both
 * bound to a view model. Each time the page appears it creates a fresh cancellation source,
 * switches the view model to read mode and starts a background loop of reads. Disappearing cancels
 * that source, which ends the loop. A welcome alert and a beep run when the page is constructed.
 */
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.CustomViews;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels.SpecialFunctions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.Pages.SpecialFunctions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoolingFunctionPage : ContentPage
    {
        private CoolingFunctionPageViewModel viewModel;
        private Variable variable;

        /// <summary>
        /// Token of the current appearance's source, copied by each new read loop.
        /// </summary>
        private CancellationToken _ct;

        /// <summary>
        /// Replaced on every appearance, because a source that has been cancelled cannot be reused.
        /// </summary>
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();

        public CoolingFunctionPage(Variable temperatureVariable)
        {
            InitializeComponent();
            Title = AppResources.CoolingSystemMonitoring;

            variable = temperatureVariable;
            this.viewModel = new CoolingFunctionPageViewModel();
            this.viewModel.Variable = temperatureVariable;

            ViewInitialization();

            // The threshold comes from the view model, so the alert shows whatever value it holds
            // at construction.
            string message = $"{AppResources.CoolingSystemMonitoringWelcomeMessage_1} {viewModel.highThreshold}°C {AppResources.CoolingSystemMonitoringWelcomeMessage_2}" +
                $" {Environment.NewLine}{AppResources.CoolingSystemMonitoringWelcomeMessage_3}";

            // Not awaited, so the beep plays while the alert is still open.
            DisplayAlert(AppResources.CoolantTemperatureMonitoring,message,AppResources.OKLetsGo);
            PlayBeepSound();
        } 

        /// <summary>
        /// Any failure to play the sound becomes an info alert instead of an unhandled exception in
        /// this async void method.
        /// </summary>
        private async void PlayBeepSound()
        {
            
            try
            {
                SoundBartender bartender = new SoundBartender();
                await bartender.MakeBeep();
            }
            catch (Exception)
            {
                string message = AppResources.ErrorPlayingSound;

                await DisplayAlert(AppResources.INFO, message, AppResources.OK);
            }
        }
        
        private void ViewInitialization()
        {
            Grid mainAppGrid = new Grid();
            mainAppGrid.Padding = 3;
            mainAppGrid.BackgroundColor = Color.White;

            mainAppGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            mainAppGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            CustomLiveDataDashboardView customLiveData = new CustomLiveDataDashboardView(variable);
            customLiveData.BindingContext = viewModel;
            // Bindings use property names as strings, so renaming the view model properties breaks
            // them without a compile error.
            customLiveData.SetBinding(CustomLiveDataDashboardView.VariableReadingProperty, "VariableReading");
            customLiveData.SetBinding(CustomLiveDataDashboardView.FrameBackgroundColorProperty, "CoolingStateBackground");
            mainAppGrid.Children.Add(customLiveData,0,0);

            this.Content = mainAppGrid;
        }

        

        private void TriggerVariableRead()
        {
            // This appearance's token: a later appearance replaces the field, not this loop's token.
            var ct = _ct;
            Task.Run(async () =>
            {
                try
                {
                    // Reads repeat back to back, each awaiting the previous one, until the token
                    // is cancelled.
                    while (!ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();

                        await this.viewModel.readVariable(ct);
                    }
                }
                catch (OperationCanceledException)
                {
                    //canceled
                }
                catch (Exception)
                {
                    string message = AppResources.ErrorReadingCoolantTemperature;

                    // The loop runs on a pool thread, so the alert is marshalled to the UI thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(AppResources.INFO, message, AppResources.OK);
                    });
                }
            }, ct);
        }

        protected override async void OnAppearing()
        {
            DeviceDisplay.KeepScreenOn = true;

            base.OnAppearing();

            _tokenSource = new CancellationTokenSource();
            _ct = _tokenSource.Token;

            // Read mode is set before the loop starts, so the first read runs in that mode.
            viewModel.setOBDReadVariableMode();
            TriggerVariableRead();
        }

        protected override void OnDisappearing()
        {
            DeviceDisplay.KeepScreenOn = false;
            // Stops the loop started by the matching OnAppearing.
            _tokenSource.Cancel();
            base.OnDisappearing();
        }

    }
}
