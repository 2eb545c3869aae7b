/*
 * Builds a grid with one dashboard view per variable, each bound to its own indexed reading on a
 * shared view model, and polls that view model on a background task while the page is visible.
 * OnAppearing makes a fresh cancellation source, calls setOBDReadVariableMode and starts the
 * polling loop. OnDisappearing calls setOBDDefaultMode and cancels that source, which ends the
 * loop. The loop gives up after more than three failed reads and shows an alert on the main
 * thread.
 */
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.CustomViews;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Jalrevio.Scanner.NeroSimple.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveDataPage : ContentPage
    {
        /// <summary>
        /// Set from _tokenSource in OnAppearing; each polling loop copies it, so it keeps its own
        /// appearance's token.
        /// </summary>
        private CancellationToken _ct;
        /// <summary>
        /// Replaced on every appearance because a cancelled source cannot be reused; OnDisappearing
        /// cancels whichever one is current.
        /// </summary>
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private LiveDataPageViewModel viewModel;

        public LiveDataPage(List<Variable> variablesToPlot)
        {
            // Created before the charts because each dashboard view takes the view model as its
            // binding context.
            viewModel = new LiveDataPageViewModel(variablesToPlot);
            chartsInitialization(variablesToPlot);
            InitializeComponent();
            Title = AppResources.LiveData;
        }

        private void triggerReadVariables()
        {
            // This appearance's token: a later appearance replaces the field, not this loop's token.
            var ct = _ct;
            _ = Task.Run(async () =>
            {
                try
                {
                    // Never reset after a successful read, so it counts failures over the whole
                    // loop rather than consecutive ones.
                    var triesCount = 0;
                    while (!ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                        try
                        {
                            await viewModel.readVariables();
                        }
                        catch(OperationCanceledException cancelEx)
                        {
                            // Rethrown so that cancellation reaches the silent outer handler
                            // instead of counting as a failed read.
                            throw cancelEx;
                        }
                        catch (Exception ex)
                        {
                            //if there is more than 3 tries, throw exception to close thread
                            triesCount++;
                            // The fourth failure makes triesCount 4, which ends the loop through
                            // the outer handler.
                            if (triesCount > 3) {
                                throw ex;
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    // The loop runs on a pool thread, so the alert is marshalled to the main
                    // thread.
                    var message = AppResources.ErrorCommunicatingToDeviceInLiveDataPage;
                    Device.BeginInvokeOnMainThread(async () => {
                        await DisplayAlert(AppResources.INFO, message, AppResources.OK);
                    });
                }
            }, ct);
        }

        private void chartsInitialization(List<Variable> variablesToPlot)
        {
            try
            {

                var grid = new Grid
                {
                    Padding = 3,
                    BackgroundColor = Color.White
                };

                var qtdVariables = variablesToPlot.Count;
                // Two variables stack in one column over two rows; otherwise rows are half the
                // count rounded up, e.g. 5 gives 3.
                var qtdRows = qtdVariables == 2 ? 2 : (int)Math.Ceiling(qtdVariables / 2.0d);
                var qtdColumns = qtdVariables < 3 ? 1 : 2;

                // One-based position in fill order, which goes down column 0 and then down column
                // 1.
                var i = 1;
                for (var j = 0; j < qtdColumns; j++)
                {
                    if (j == 0)
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    for (var k = 0; k < qtdRows; k++)
                    {

                        // Rows are only defined during the first column pass, giving qtdRows rows
                        // in total.
                        if (j == 0)
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        // Cells beyond the variable count stay empty.
                        if (i <= qtdVariables)
                        {
                            var variableDashboardView = new CustomLiveDataDashboardView(variablesToPlot[i - 1]);
                            variableDashboardView.BindingContext = viewModel;
                            // The index ties this view to the reading at the same position as its
                            // variable.
                            variableDashboardView.SetBinding(CustomLiveDataDashboardView.VariableReadingProperty, $"variableReadings[{i - 1}]");

                            grid.Children.Add(variableDashboardView, j, k);
                            // With an odd count above one, the last view in column 0 spans both
                            // columns to cover the empty cell, e.g. 3 variables puts variable 2
                            // full width on row 1.
                            if (qtdVariables % 2 == 1 && qtdVariables != 1 && i == (int)Math.Ceiling(qtdVariables / 2.0d))
                                Grid.SetColumnSpan(variableDashboardView, 2);
                        }
                        i++;
                    }
                }
                Content = grid;
            }
            catch (Exception)
            {
                // On failure Content is not set to the grid.
                var message = AppResources.ErrorAddingPlots;
                DisplayAlert(AppResources.INFO, message, AppResources.OK);
            }
        }

        protected override void OnAppearing()
        {
            // Keeps the screen on only while the page is visible.
            DeviceDisplay.KeepScreenOn = true;
            base.OnAppearing();
            _tokenSource = new CancellationTokenSource();
            _ct = _tokenSource.Token;
            viewModel.setOBDReadVariableMode();
            triggerReadVariables();
        }

        protected override void OnDisappearing()
        {
            viewModel.setOBDDefaultMode();
            DeviceDisplay.KeepScreenOn = false;
            // The loop stops at its next check; a read already in progress runs to completion or
            // throws first.
            _tokenSource.Cancel();
            base.OnDisappearing();
        }

        ~LiveDataPage()
        {
            // The views are released on the main thread, not on the finalizer thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Every grid child is a dashboard view, since only those are added; the content is
                // no grid when building the charts failed.
                if (Content is Grid gridView)
                {
                    var grid = gridView.Children;
                    for (int i = 0; i < grid.Count; i++)
                    {
                        var dashboardView = (CustomLiveDataDashboardView)grid.ElementAt(i);
                        dashboardView.RemoveBinding(CustomLiveDataDashboardView.VariableReadingProperty);
                    }
                }

                viewModel = null;
                BindingContext = null;
                Content = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            });
        }
    }
}
