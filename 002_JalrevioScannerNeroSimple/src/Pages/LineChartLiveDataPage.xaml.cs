/*
 * Shows a live line chart for one variable, polling it in the background only while the page is
 * visible. The constructor gives a new view model the variable and chart title and binds the plot
 * view's Model to that view model's LinePlotModel. OnAppearing creates a fresh cancellation source
 * and starts the polling loop; OnDisappearing cancels it. Repeated read failures end the loop and
 * show an alert, while cancellation ends it silently.
 */
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Jalrevio.Scanner.NeroSimple.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineChartLiveDataPage : ContentPage
    {
        /// <summary>
        /// Token of the current appearance's source; OnAppearing must set it before
        /// TriggerVariableRead copies it.
        /// </summary>
        private CancellationToken _ct;
        private LineChartLiveDataPageViewModel viewModel;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();

        public LineChartLiveDataPage(Variable variable)
        {
            InitializeComponent();

            Title = NeroSimple.Resources.Localization.AppResources.LineChartLiveDataPageTitle;

            viewModel = new LineChartLiveDataPageViewModel();
            viewModel.VariableToPoll = variable;
            viewModel.SetTitleChart(variable.Var_Desc);
            BindingContext = viewModel;
            oxyLinePlotView.BindingContext = viewModel;
            // The path "LinePlotModel" is resolved against the view model set just above.
            oxyLinePlotView.SetBinding(OxyPlot.Xamarin.Forms.PlotView.ModelProperty, "LinePlotModel");
        }


        private async Task TriggerVariableRead()
        {
            // This appearance's token: a later appearance replaces the field, not this loop's token.
            var ct = _ct;
            // Passing the token also means a loop cancelled before it starts never runs.
            Task.Run(async () =>
            {
                try
                {
                    // Counts failures since this appearance began and is not reset after a
                    // successful read, so three failures are tolerated in total and the fourth
                    // ends polling.
                    int triesCount = 0;
                    while (true && !ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                        try
                        {
                            await viewModel.readVariable(ct);
                        }
                        catch (OperationCanceledException e)
                        {
                            // Rethrown so cancellation reaches the outer handler and ends the loop
                            // silently instead of counting as a failure.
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
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    {
                        string message = NeroSimple.Resources.Localization.AppResources.ErrorCommunicatingToDeviceInLiveDataPage;
                        // The loop runs on a pool thread, so the alert is marshalled to the main
                        // thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(NeroSimple.Resources.Localization.AppResources.INFO, message, NeroSimple.Resources.Localization.AppResources.OK);
                        });
                    }
                }
            }, ct);
        }

        protected async override void OnAppearing()
        {
            //Screen always ON
            DeviceDisplay.KeepScreenOn = true;
            base.OnAppearing();
            // A cancelled source cannot be reused, so each appearance gets a new one and its own
            // token.
            _tokenSource = new CancellationTokenSource();
            _ct = _tokenSource.Token;
            // A full collection, then pending finalizers, then another collection so objects
            // released by those finalizers are reclaimed too.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            TriggerVariableRead();

        }

        protected override void OnDisappearing()
        {
            DeviceDisplay.KeepScreenOn = false;
            // Ends the loop at its next token check or when readVariable observes the token.
            _tokenSource.Cancel();
            base.OnDisappearing();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        private void playPauseButton_Clicked(object sender, EventArgs e)
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            // Only flips the view model's flag; the loop keeps calling readVariable regardless.
            viewModel.playFlag = !viewModel.playFlag;
        }

        ~LineChartLiveDataPage()
        {
            // The views are released on the main thread, not on the finalizer thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Detaches the handler and plot bindings so the page no longer references the view
                // model or the views.
                playPauseButton.Clicked -= playPauseButton_Clicked;
                this.viewModel = null;
                oxyLinePlotView.ClearValue(OxyPlot.Xamarin.Forms.PlotView.ModelProperty);
                oxyLinePlotView.RemoveBinding(OxyPlot.Xamarin.Forms.PlotView.ModelProperty);
                oxyLinePlotView.BindingContext = null;
                this.BindingContext = null;
                this.Content = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            });
        }
    }
}
