/*
 * Polls one diagnostic variable through IModuleDiag and plots its readings as a scrolling OxyPlot
 * line. Each reading is colored against a high and low voltage limit taken from user preferences.
 * Each call to readVariable takes at most one sample and appends it to lineSeries at the next
 * xValue. The caller repeats the call to keep the plot moving. playFlag pauses sampling, and
 * restartPlotting swaps in an empty series and resets xValue.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using DryIoc;

namespace Jalrevio.Scanner.NeroSimple.ViewModels.SpecialFunctions
{
    internal class OxygenSensorFunctionPageViewModel : SimpleViewModel
    {
        private Variable _VariableToPoll;
        private ObservableCollection<Variable> _VariablesMenu;
        /// <summary>
        /// When false, readVariable returns at once without sampling or waiting the usual 100 ms.
        /// </summary>
        public bool playFlag;
        private LineSeries lineSeries;
        /// <summary>
        /// Resolved from App._container in the constructor; IfUnresolved.Throw makes construction
        /// fail if no IModuleDiag is registered.
        /// </summary>
        private readonly IModuleDiag _obdii;
        /// <summary>
        /// X coordinate of the next point. It advances only on successful readings and is reset to
        /// 0 by restartPlotting.
        /// </summary>
        private int xValue = 0;
        private double UserPrefLimitHigh;
        private double UserPrefLimitLow;
        /// <summary>
        /// Cap on retained points; see the trimming step in readVariable.
        /// </summary>
        private int numberOfPoints = 50;

        public PlotModel LinePlotModel { get; set; }

        public Variable VariableToPoll
        {
            get => _VariableToPoll; set
            {
                if (_VariableToPoll != value)
                {
                    _VariableToPoll = value;
                    // SimpleViewModel raises this on the main thread, so the event arrives after
                    // this setter returns.
                    RaisePropertyChanged("VariableToPoll");
                }
            }
        }

        public ObservableCollection<Variable> VariablesMenu
        {
            get => _VariablesMenu; set
            {
                if (_VariablesMenu != value)
                {
                    _VariablesMenu = value;
                    RaisePropertyChanged("VariablesMenu");
                }
            }
        }


        public OxygenSensorFunctionPageViewModel()
        {
            playFlag = true;

            initializePlot();
            _obdii = App._container.Resolve<IModuleDiag>(IfUnresolved.Throw); // the controller to the OBDII hardware
        }

        private void initializePlot()
        {
            // Must run before the series is built, because LimitHi and LimitLo copy these values
            // at creation.
            fetchUserPreferences();

            LinePlotModel = new PlotModel { Title = AppResources.OxygenSensorVoltagePlotTitle };
            // Points above LimitHi are drawn in ColorHi, points below LimitLo in ColorLo, and all
            // others in Color.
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
                StrokeThickness = 2,
            };


            LinePlotModel.Series.Add(lineSeries);

            // Panning is off on the y axis but zoom stays enabled; the x axis allows neither.
            LinePlotModel.Axes.Add(new LinearAxis
            {
                Key = "yAxis",
                Position = AxisPosition.Left,
                MajorGridlineColor = OxyColor.FromRgb(180, 180, 180),
                MajorGridlineStyle = LineStyle.Dot,
                MinorGridlineColor = OxyColor.FromRgb(230, 230, 230),
                MinorGridlineStyle = LineStyle.LongDash,
                MinorGridlineThickness = .5,
                IsPanEnabled = false
            });

            LinePlotModel.Axes.Add(new LinearAxis
            {
                Key = "xAxis",
                Position = AxisPosition.Bottom,
                IsPanEnabled = false,
                IsZoomEnabled = false
            });
        }

        private void fetchUserPreferences()
        {
            if (Application.Current.Properties.ContainsKey("SpecFunc_MaxOxygenSensorVolts"))
            {
                // The stored value must be a boxed double. Any other type throws
                // InvalidCastException, which is not caught here and so reaches the constructor.
                UserPrefLimitHigh = (double)Application.Current.Properties["SpecFunc_MaxOxygenSensorVolts"];
            }
            else
            {
                UserPrefLimitHigh = 0.9;
            }
            if (Application.Current.Properties.ContainsKey("SpecFunc_MinOxygenSensorVolts"))
            {
                UserPrefLimitLow = (double)Application.Current.Properties["SpecFunc_MinOxygenSensorVolts"];
            }
            else
            {
                UserPrefLimitLow = 0.1;
            }

            // Only an inverted pair is reset. For example, a stored minimum of 0.95 and maximum of
            // 0.8 become 0.1 and 0.9, while equal limits are kept.
            if (UserPrefLimitLow > UserPrefLimitHigh)
            {
                UserPrefLimitLow = 0.1;
                UserPrefLimitHigh = 0.9;
            }
        }

        public async Task readVariable(CancellationToken ct)
        {
            try
            {
                ct.ThrowIfCancellationRequested();
                if (playFlag == false)
                {
                    return;
                }

                ct.ThrowIfCancellationRequested();
                // The delay starts before the read, so the 100 ms includes read time. A 30 ms read
                // waits about 70 ms more, and a read over 100 ms adds no wait.
                var delayTask = Task.Delay(100);
                VariableReading varReading;
                // Only InvalidOperationException is absorbed here. Other exceptions from the
                // device read pass out of readVariable, except cancellation, which the outer catch
                // swallows.
                try
                {
                    // attempt to read the variable from the device
                    varReading = await _obdii.readVariableValue(VariableToPoll, "01");
                }
                catch (InvalidOperationException)
                {
                    // if an error occurs while trying to read the variable,
                    // set the varReading to null so the plot is blank.
                    // This keeps the timer alive
                    varReading = null;
                }

                // A failed or empty reading returns early, after the delay, without advancing
                // xValue, so it leaves no gap on the x axis.
                if (varReading == null)
                {
                    await delayTask;
                    return;
                }
                if (varReading.value == null)
                {
                    await delayTask;
                    return;
                }

                var y = (double)varReading.value;
                var x = (double)xValue;

                lineSeries.Points.Add(new DataPoint(x, y));
                xValue++;

                /* Remove the first item */
                if (lineSeries.Points.Count / numberOfPoints > 0)
                {
                    // Integer division is nonzero once Count reaches 50, so the oldest point is
                    // dropped. The series then settles at 49 points after each successful read.
                    lineSeries.Points.RemoveAt(0);
                }


                // The redraw is queued and not awaited, so the method can return before the plot
                // refreshes.
                Device.BeginInvokeOnMainThread(() =>
                {
                    /* Update data series and redraw graph axis */
                    try
                    {
                        // Passing true makes OxyPlot re-read the series data, not just repaint.
                        LinePlotModel.InvalidatePlot(true);
                    }
                    catch (Exception)
                    {
                        // ignore and move on. Doubters may say that this is a hack around,
                        // but it works well. Don't knock it until you try to find a better way. 
                    }
                });
                await delayTask;
                return;
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// The new series reuses the limits read at construction, so preference changes made since
        /// then are not picked up.
        /// </summary>
        internal void restartPlotting()
        {
            xValue = 0;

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
                StrokeThickness = 2,
            };

            // No redraw happens here; the cleared plot appears on the next successful
            // readVariable.
            LinePlotModel.Series.Clear();
            LinePlotModel.Series.Add(lineSeries);

        }
    }
}
