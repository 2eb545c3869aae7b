/*
 * Shows a live oxygen sensor voltage test: the page fills a picker with the given variables, binds
 * a line plot to its view model and keeps polling the chosen variable while it is visible. Each
 * appearance makes a new cancellation source and starts a background loop that calls the view
 * model's read method until the page disappears. Read failures are retried, and after the fourth
 * one polling stops and an error alert is shown. Picking another sensor switches the polled
 * variable and restarts the plot.
 */
using Jalrevio.Scanner.NeroSimple.Pages.SpecialFunctions;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.ViewModels.SpecialFunctions;

namespace Jalrevio.Scanner.NeroSimple.Pages.SpecialFunctions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OxygenSensorFunctionPage : ContentPage
    {

        /// <summary>
        /// Token of the current appearance; TriggerVariableRead copies it, and the source is
        /// replaced in OnAppearing and cancelled in OnDisappearing.
        /// </summary>
        private CancellationToken _ct;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private OxygenSensorFunctionPageViewModel viewModel;

        public OxygenSensorFunctionPage(List<Variable> variablesMenu)
        {
            InitializeComponent();

            Title = AppResources.OxygenSensorVoltageTest;

            viewModel = new OxygenSensorFunctionPageViewModel();
            viewModel.VariablesMenu = new ObservableCollection<Variable>(variablesMenu);

            BindingContext = viewModel;
            oxyLinePlotView.BindingContext = viewModel;
            // The binding is by property name, so a renamed view model property leaves the plot
            // empty without any exception.
            oxyLinePlotView.SetBinding(OxyPlot.Xamarin.Forms.PlotView.ModelProperty, "LinePlotModel");
            oxygenSensorPicker.BindingContext = viewModel;
            oxygenSensorPicker.SetBinding(Picker.ItemsSourceProperty, "VariablesMenu");
            oxygenSensorPicker.ItemDisplayBinding = new Binding("Var_Desc");
            if (variablesMenu.Count > 0)
            {
                oxygenSensorPicker.SelectedItem = variablesMenu[0];
            }

            string warningMessage =
                $"{AppResources.OxygenSensorVoltageTestWelcomeMessage_1} {Environment.NewLine} {AppResources.OxygenSensorVoltageTestWelcomeMessage_2}";

            // The alert is not awaited, so the constructor returns while the welcome message is
            // still open.
            DisplayAlert(AppResources.OxygenSensorVoltageTest, warningMessage, AppResources.GOTIT);
        }

        private async System.Threading.Tasks.Task TriggerVariableRead()
        {
            // The sensor chosen in the picker is kept; variable 20 is polled only when none is.
            this.viewModel.VariableToPoll = (Variable)oxygenSensorPicker.SelectedItem ?? await App.Database.fetchVariable(20);
            // This appearance's token: a later appearance replaces the field, not this loop's token.
            var ct = _ct;

            // The polling loop runs on a pool task that is not awaited, so this method returns
            // once the loop is started.
            Task.Run(async () =>
            {
                try
                {
                    // Failures are counted over the whole loop and never reset after a successful
                    // read, so failures one to three are retried and the fourth ends polling.
                    int triesCount = 0;
                    while (!ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                        try
                        {
                            await this.viewModel.readVariable(ct);
                        }
                        catch (OperationCanceledException e)
                        {
                            // Cancellation is rethrown here so it skips the retry count and ends
                            // quietly in the outer handler.
                            throw e;
                        }
                        catch (Exception e)
                        {
                            triesCount++;
                            if (triesCount > 3)
                            {
                                throw e;
                            }
                        }
                    }
                }
                catch (OperationCanceledException ocanceledException)
                {
                    // user canceled, no worries!
                }
                catch (Exception exception)
                {
                    {
                        string message = AppResources.ErrorCommunicatingToDeviceInOxygenSensorTest;
                        // The loop runs off the UI thread, so the alert is posted to the main
                        // thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            //Unknown error
                            await DisplayAlert(AppResources.INFO, message, AppResources.OK);
                        });
                    }
                }
            }, ct);
        }

        protected override async void OnAppearing()
        {
            DeviceDisplay.KeepScreenOn = true;
            base.OnAppearing();
            // A fresh source is needed before the loop starts, because the previous one was
            // cancelled when the page last disappeared.
            _tokenSource = new CancellationTokenSource();
            _ct = _tokenSource.Token;
            TriggerVariableRead();

        }

        protected override void OnDisappearing()
        {
            DeviceDisplay.KeepScreenOn = false;
            // Cancelling stops the running loop at its next token check.
            _tokenSource.Cancel();
            base.OnDisappearing();
        }

        void playPauseButton_Clicked(System.Object sender, System.EventArgs e)
        {
            viewModel.playFlag = !viewModel.playFlag;

        }

        async void oxygenSensorPicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker picker = (Picker)sender;
            // Index -1 means nothing is selected, so there is no variable to poll.
            if (picker.SelectedIndex == -1) return;
            viewModel.VariableToPoll = (Variable)picker.SelectedItem;
            viewModel.restartPlotting();
        }
    }
}
