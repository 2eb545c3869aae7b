/*
 * Drives a scrolling live chart of one OBD variable. The constructor builds an OxyPlot model with
 * one series and two axes, loads low and high limits from saved app properties, and resolves the
 * shared diagnostic module. Each readVariable call takes one sample of VariableToPoll: it appends
 * a point, drops the oldest once the window is full, and queues a redraw on the UI thread.
 * restartPlotting swaps in a three-colour series tinted by the saved limits and restarts the x
 * count, while playFlag makes readVariable skip sampling entirely.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using Jalrevio.Scanner.NeroSimple.ViewModels.SubViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.ViewModels
{
    public class LineChartLiveDataPageViewModel : SimpleViewModel
    {
        private Variable _VariableToPoll;
        /// <summary>
        /// When false, readVariable returns immediately, skipping both the read and the 100 ms
        /// wait.
        /// </summary>
        public bool playFlag;
        public PlotModel LinePlotModel { get; set; }
        private LineSeries lineSeries;
        readonly IModuleDiag _obdii;
        /// <summary>
        /// X coordinate of the next point. It counts successful samples, not elapsed time, and
        /// restartPlotting resets it to 0.
        /// </summary>
        private int xValue;
        /// <summary>
        /// Trim threshold: once the series reaches this count the oldest point is dropped, so it
        /// holds at most 49 points between calls.
        /// </summary>
        private int numberOfPoints = 50;
        public Variable VariableToPoll
        {
            get { return _VariableToPoll; }
            set
            {
                if (_VariableToPoll != value)
                {
                    _VariableToPoll = value;
                    RaisePropertyChanged("VariableToPoll");
                }
            }
        }

        /// <summary>
        /// Upper and lower limits handed to the three-colour series in restartPlotting; they are
        /// read once, when the view model is built.
        /// </summary>
        private double UserPrefLimitHigh;
        private double UserPrefLimitLow;

        public LineChartLiveDataPageViewModel()
        {
            playFlag = true;
            initializePlot();
            _obdii = DryIoc.Resolver.Resolve<IModuleDiag>(App._container);
        }

        private void initializePlot()
        {
            // Limits are loaded first, but the plain series created below does not use them; only
            // restartPlotting's series does.
            fetchUserPreferences();

            // Create the plot model
            LinePlotModel = new PlotModel { Title = "" };
            
            // Create the Line series 
            lineSeries = new LineSeries
            {
                MarkerType = MarkerType.Square,
                MarkerFill = OxyColor.FromRgb(100, 100, 100),
                MarkerSize = 2,
                Color = OxyColor.FromRgb(225, 185, 65),
                StrokeThickness = 2
            };

            LinePlotModel.Series.Add(lineSeries);

            // Neither axis sets a minimum or maximum, so both autoscale to the current points; as
            // old points are trimmed, the x range slides forward.
            LinePlotModel.Axes.Add(new LinearAxis
            {
                Key = "yAxis",
                Position = AxisPosition.Left,
                MajorGridlineColor = OxyColor.FromRgb(180, 180, 180),
                MajorGridlineStyle = LineStyle.Dot,
                MinorGridlineColor = OxyColor.FromRgb(230,230,230),
                MinorGridlineStyle = LineStyle.LongDash,
                MinorGridlineThickness = 0.5,
                IsPanEnabled = false,
            }
            );

            LinePlotModel.Axes.Add(new LinearAxis
            {
                Key = "xAxis",
                Position = AxisPosition.Bottom,
                IsPanEnabled = false,
#pragma warning disable CS0618 // Type or member is obsolete
                IsZoomEnabled = false, //OxyPlot says this is obsolete,
#pragma warning restore CS0618 // Type or member is obsolete
            }
            );
        }

        public void SetTitleChart(string title)
        {
            LinePlotModel.Title = title;
            // Passing false redraws without re-reading the series data, which is enough for a
            // title change.
            LinePlotModel.InvalidatePlot(false);
        }

        private void fetchUserPreferences()
        {
            if (Application.Current.Properties.ContainsKey("SpecFunc_MaxBatteryVolts"))
            {
                // The unboxing cast needs the stored value to be a boxed double; any other stored
                // type throws InvalidCastException.
                UserPrefLimitHigh = (double)Application.Current.Properties["SpecFunc_MaxBatteryVolts"];
            }
            else
            {
                UserPrefLimitHigh = 12;
            }

            if (Application.Current.Properties.ContainsKey("SpecFunc_MinBatteryVolts"))
            {
                UserPrefLimitLow = (double)Application.Current.Properties["SpecFunc_MinBatteryVolts"];
            }
            else
            {
                UserPrefLimitLow = 9;
            }

            // Equal limits are kept, and only a low above the high is replaced. For example, a
            // saved minimum of 14 and maximum of 11 become 0.1 and 0.9.
            if (UserPrefLimitLow > UserPrefLimitHigh)
            {
                //If the saved user preferences are out of bounds, set them to a set value
                UserPrefLimitLow = 0.1;
                UserPrefLimitHigh = 0.9;
            }
        }



        public async Task readVariable(CancellationToken ct)
        {
            try
            {
                ct.ThrowIfCancellationRequested();
                if (!playFlag)
                    return;

                ct.ThrowIfCancellationRequested();

                // The delay starts before the read, so read time counts toward the 100 ms: an 80
                // ms read leaves about 20 ms to wait, and a read longer than 100 ms adds no wait.
                var delayTask = Task.Delay(100);

                VariableReading readingAttempt;
                try{
                    // Only InvalidOperationException is treated as a missed reading; any other
                    // exception from the module escapes the method.
                    readingAttempt = await _obdii.readVariableValue(VariableToPoll, "01");
                }catch(InvalidOperationException){
                    readingAttempt = null;
                }

                // A failed or empty reading adds no point but still waits out the 100 ms.
                if(readingAttempt == null)
                {
                    await delayTask;
                    return;
                }
                
                if (!readingAttempt.value.HasValue)
                {
                    await delayTask;
                    return;
                }

                var yPoint = (double)readingAttempt.value.Value;

                //Make sure to have the the cast to be a double. Otherwise, the y value will always have 
                //45 ticks, and the plot won't scroll like you think you should
                var newPoint = new DataPoint((double)xValue, yPoint);

                lineSeries.Points.Add(newPoint);
                xValue++;

                ct.ThrowIfCancellationRequested();

                //The max time axis exceeds 1 million seconds, which can look bad
                if (lineSeries.Points.Count / numberOfPoints > 0)
                {
                    lineSeries.Points.RemoveAt(0);
                }

                ct.ThrowIfCancellationRequested();

                // The series is changed on the calling thread but the redraw is queued on the UI
                // thread; true makes OxyPlot re-read the series data.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        LinePlotModel.InvalidatePlot(true);
                    }
                    catch(Exception)
                    {
                        //Not sure why this would throw an exception, and it's frequent. It goes undetected
                        //in the Debugger.
                    }
                });
                // The redraw is only queued, not awaited, before the rest of the delay runs out.
                await delayTask;

            }
            catch (OperationCanceledException){}
        }

        internal void restartPlotting()
        {
            // Restarting x at 0 together with a fresh, empty series makes the chart start again
            // from the left edge.
            xValue = 0;

            // The limits are the values loaded at construction, so preference changes made
            // afterwards are not picked up here.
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

            // Clearing before adding leaves exactly one series, and the field now points at it, so
            // later readVariable calls append to it. No redraw is requested here; the next
            // successful sample triggers one.
            LinePlotModel.Series.Clear();
            LinePlotModel.Series.Add(lineSeries);
        }
    }
}
