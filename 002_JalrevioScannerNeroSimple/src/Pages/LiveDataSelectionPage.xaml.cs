/*
 * Runs the live-data selection screen. Each time it appears, it starts a background loop that
 * lists the supported variables once and then keeps reading their values, plus a blink loop for
 * the gauges and oscilloscope buttons. Cancelling the token source on disappearance stops both.
 * Tapping a row toggles its selection. The gauges button opens LiveDataPage with every selected
 * variable, and the oscilloscope button opens LineChartLiveDataPage with exactly one. Errors and
 * the view model's low-quality warning become alerts marshalled to the main thread.
 */
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveDataSelectionPage : ContentPage
    {
        /// <summary>
        /// Token of the source made in the latest OnAppearing.
        /// </summary>
        private CancellationToken _ct;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private LiveDataSelectionPageViewModel viewModel;
        /// <summary>
        /// Never reset, so the low-quality warning appears at most once for the life of this page
        /// object, across appearances.
        /// </summary>
        private bool lowQualityMessageShown;

        public LiveDataSelectionPage()
        {
            InitializeComponent();
            viewModel = new LiveDataSelectionPageViewModel();
            viewModel.SelectableVariableUpdated += viewModel_SelectableVariableUpdated;
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A cancelled source cannot be reused, so every appearance gets a new one.
            _tokenSource = new CancellationTokenSource();
            _ct = _tokenSource.Token;
            // Neither call is awaited: the read loop runs on the thread pool, and flashButtons
            // runs on the main thread through its awaits until cancelled.
            triggerReadVariables();
            flashButtons();
        }

        protected override void OnDisappearing()
        {
            // Stops the read loop through its while check and the token given to Task.Delay and
            // readVariables. The blink loop ends at its next check.
            _tokenSource.Cancel();
            base.OnDisappearing();
        }

        /// <summary>
        /// Lists the supported variables once, then refreshes their values until the page
        /// disappears.
        /// </summary>
        private void triggerReadVariables()
        {
            // Passing the token means an already cancelled source keeps the task from starting at
            // all.
            _ = Task.Run(async () =>
            {
                // The list is built only once per page, so later appearances go straight to
                // reading.
                if (viewModel.selectableVariableList == null)
                {
                    try
                    {
                        await viewModel.listSupportedVariablesAsync();
                    }
                    catch (Exception)
                    {
                        // The loop runs off the main thread, so the alert is posted there.
                        // Returning here skips the read loop for this appearance.
                        Device.BeginInvokeOnMainThread(async () => await DisplayAlert(AppResources.INFO, AppResources.ErrorBuildingLiveDataList, AppResources.OK));
                        return;
                    }
                }

                try
                {
                    while (!_ct.IsCancellationRequested)
                    {
                        // The list is handed over on the main thread, so the first pass may wait for it.
                        if (viewModel.selectableVariableList == null)
                            await Task.Delay(100, _ct);
                        else
                            await viewModel.readVariables(_ct);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    // Any other error ends reading until the next OnAppearing.
                    Device.BeginInvokeOnMainThread(async () => await DisplayAlert(AppResources.INFO, AppResources.ErrorReadingVariables, AppResources.OK));
                }
            }, _ct);
        }

        /// <summary>
        /// While a variable is selected and the setting is on, the gauges and oscilloscope buttons
        /// blink, as the main page's Bluetooth button does.
        /// </summary>
        private async void flashButtons()
        {
            // A local copy keeps this loop bound to the token of the appearance that started it.
            var ct = _ct;
            // The setting is read once per appearance. If it is off, the loop never runs.
            bool flashing = PreferencesManager.GetKeyValue(Constants.FlashingButtonsLiveDataSelectionKeyName, Constants.FlashingButtonsLiveDataSelectionValue);

            // With nothing selected, this polls every 500 ms. One blink cycle takes about a
            // second, and neither wait takes the token, so stopping can lag by up to one cycle.
            while (flashing && !ct.IsCancellationRequested)
            {
                if (SelectedVariables().Count > 0)
                {
                    await Task.WhenAll(gaugesButton.FadeTo(0.0, 500), oscilloscopeButton.FadeTo(0.0, 500));
                    await Task.WhenAll(gaugesButton.FadeTo(1.0, 500), oscilloscopeButton.FadeTo(1.0, 500));
                }
                else
                {
                    await Task.Delay(500);
                }
            }
        }

        private List<Variable> SelectedVariables()
        {
            // Before the list exists, this returns an empty list instead of throwing.
            return (viewModel.selectableVariableList?.Where(v => v.selected) ?? Enumerable.Empty<SelectableVariable>()).Select(v => v.variable).ToList();
        }

        private void viewModel_SelectableVariableUpdated(object sender, EventArgs e)
        {
            var args = (SelectableVariableUpdatedEventArgs)e;
            // The warning is raised on every bad read past the limit; it is shown once per page.
            if (args.ShowLowQualityMessage && !lowQualityMessageShown)
            {
                lowQualityMessageShown = true;
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert(AppResources.INFO, AppResources.SlowModeLiveDataRecommendation, AppResources.OK));
            }
        }

        private void variablesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selectableVariable = (SelectableVariable)e.Item;
            selectableVariable.selected = !selectableVariable.selected;
            // Clears the ListView highlight. The selection state lives only in the item's selected
            // flag.
            variablesListView.SelectedItem = null;
        }

        private async void gaugesButton_Clicked(object sender, EventArgs e)
        {
            var selectedVariables = SelectedVariables();

            if (selectedVariables.Count == 0)
                await DisplayAlert(AppResources.INFO, AppResources.RadialGaugeNoVariablesMessage, AppResources.OK);
            else
                await Navigation.PushAsync(new LiveDataPage(selectedVariables));
        }

        private async void oscilloscopeButton_Clicked(object sender, EventArgs e)
        {
            var selectedVariables = SelectedVariables();

            // The oscilloscope takes exactly one variable. For example, with 3 selected the
            // message shows the limit 1 and the count 3.
            if (selectedVariables.Count == 0)
                await DisplayAlert(AppResources.INFO, AppResources.OscilloscopeNoVariablesMessage_1 + " " + AppResources.OscilloscopeNoVariablesMessage_2, AppResources.OK);
            else if (selectedVariables.Count > 1)
                await DisplayAlert(AppResources.INFO, AppResources.OscilloscopeTooManyVariablesMessage_1 + " 1 " + AppResources.OscilloscopeTooManyVariablesMessage_2 + " " + selectedVariables.Count + " " + AppResources.OscilloscopeTooManyVariablesMessage_3, AppResources.OK);
            else
                await Navigation.PushAsync(new LineChartLiveDataPage(selectedVariables[0]));
        }

        private void cleanSelectedVariablesButton_Clicked(object sender, EventArgs e)
        {
            // Clears every selection kept by the view model.
            viewModel.clearSelectedVariables();
        }
    }
}
