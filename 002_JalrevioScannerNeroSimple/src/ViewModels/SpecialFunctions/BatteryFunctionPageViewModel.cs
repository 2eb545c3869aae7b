/*
 * Plots battery voltage from the ELM327 adapter as a scrolling line chart. The constructor builds
 * the chart, coloured against voltage limits read from application properties, and gets the shared
 * ELM327Controller. Each readVariable call takes one reading, appends it at the next x position,
 * drops the oldest point once the window is full and redraws on the UI thread. The caller repeats
 * the call to animate the chart and can pause through playFlag or stop through the cancellation
 * token.
 */
using OxyPlot;
using OxyPlot.Series;
using static Jalrevio.Scanner.NeroSimple.Abstractions.UIAbstractions;
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.ViewModels.SpecialFunctions
{
    public class BatteryFunctionPageViewModel: SimpleViewModel
    {
        public PlotModel LinePlotModel { get; set; }
        /// <summary>
        /// When false, readVariable returns at once, without reading or waiting.
        /// </summary>
        public bool playFlag;

        /// <summary>
        /// Window size used by readVariable to decide when to drop the oldest point.
        /// </summary>
        private int numberOfPoints = 50;
        LineSeries lineSeries;
        ELM327Controller _elm327Controller;

        /// <summary>
        /// X coordinate of the next point; it grows by one per successful read and never resets, so
        /// the x axis scrolls.
        /// </summary>
        int xValue;

        double UserPrefLimitHigh;
        double UserPrefLimitLow;

        public BatteryFunctionPageViewModel()
        {
            this.playFlag = true;
            initializePlot();
            _elm327Controller = ELM327Controller.GetInstance();
        }

        private void initializePlot()
        {
            // Must run first, because the series built next takes its limits from
            // UserPrefLimitHigh and UserPrefLimitLow.
            fetchUserPreferences();

            LinePlotModel = new PlotModel { Title = Resources.Localization.AppResources.BatteryFunctionPagePlotTitle };
            // Segments above LimitHi are drawn with ColorHi, those below LimitLo with ColorLo, and
            // those in between with Color.
            lineSeries = new ThreeColorLineSeries
            {
                MarkerType = MarkerType.Square,
                MarkerFill = OxyColor.FromRgb(100, 100, 100),
                MarkerSize = 2,
                LimitHi = UserPrefLimitHigh,
                LimitLo = UserPrefLimitLow,
                ColorHi = OxyColor.FromRgb(0, 255, 0),
                ColorLo = OxyColor.FromRgb(225, 65, 105),
                Color = OxyColor.FromRgb(225, 185, 65),
                StrokeThickness = 2
            };
            var rn = new Random(314);

            LinePlotModel.Series.Add(lineSeries);

            var yAxis = new OxyPlot.Axes.LinearAxis()
            {
                Key = "yAxis",
                Position = OxyPlot.Axes.AxisPosition.Left,
                MajorGridlineColor = OxyColor.FromRgb(180, 180, 180),
                MajorGridlineStyle = LineStyle.Dot,
                MinorGridlineColor = OxyColor.FromRgb(230, 230, 230),
                MinorGridlineStyle = LineStyle.LongDash,
                MinorGridlineThickness = 0.5,
                IsPanEnabled = false
            };

            LinePlotModel.Axes.Add(yAxis);

            var xAxis = new OxyPlot.Axes.LinearAxis()
            {
                Key = "xAxis",
                Position = OxyPlot.Axes.AxisPosition.Bottom,
                IsPanEnabled = false,
                IsZoomEnabled = false
            };

            LinePlotModel.Axes.Add(xAxis);
        }

        private void fetchUserPreferences()
        {
            if (Application.Current.Properties.ContainsKey(Constants.MaxBatteryVoltsKeyName))
            {
                this.UserPrefLimitHigh = (double)Application.Current.Properties[Constants.MaxBatteryVoltsKeyName];
            }
            else
            {
                this.UserPrefLimitHigh = (double)Constants.MaxBatteryVoltsValue;
            }

            if (Application.Current.Properties.ContainsKey(Constants.MinBatteryVoltsKeyName))
            {
                this.UserPrefLimitLow = (double)Application.Current.Properties[Constants.MinBatteryVoltsKeyName];
            }
            else
            {
                this.UserPrefLimitLow = (double)Constants.MinBatteryVoltsValue;
            }

            // Inverted stored limits, such as low 14 and high 12, reset both limits to the
            // Constants defaults rather than adjusting just one.
            if (UserPrefLimitLow > UserPrefLimitHigh)
            {
                UserPrefLimitLow = (double)Constants.MinBatteryVoltsValue;
                UserPrefLimitHigh = (double)Constants.MaxBatteryVoltsValue;
            }
        }

        public async Task readVariable(CancellationToken ct)
        {
            try
            {
                ct.ThrowIfCancellationRequested();
                if (!playFlag)
                {
                    return;
                }
                ct.ThrowIfCancellationRequested();

                // Started before the read, so each call lasts about 100 ms or the read time,
                // whichever is longer.
                Task delayTask = Task.Delay(100);
                System.Random randomObj = new System.Random();
                var vr = await _elm327Controller.readVoltage();
                // A failed read adds no point but still waits out the 100 ms, so the loop does not
                // flood the adapter.
                if (!vr.HasValue)
                {
                    await delayTask;
                    return;
                }
                double valor = (double)vr.Value;
                double tempo = xValue;

                lineSeries.Points.Add(new OxyPlot.DataPoint(tempo, valor));
                this.xValue++;
                // Integer division: the count divided by 50 becomes 1 once 50 points exist, so
                // adding the 50th point removes the oldest and the series stays at 49 points.
                if (lineSeries.Points.Count / this.numberOfPoints > 0)
                {
                    lineSeries.Points.RemoveAt(0);
                }

                // The redraw must happen on the main thread; passing true makes the plot re-read
                // the series data, and any exception during the redraw is swallowed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        this.LinePlotModel.InvalidatePlot(true);
                    }
                    catch (Exception )
                    {
                    }
                });
                await delayTask;
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
