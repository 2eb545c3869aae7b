/*
 * Shows live sensor readings for four variable slots, either as gauges or as one line plot per
 * slot. The constructor resolves the shared JalrevioSensorReader and builds the reading slots, the
 * per-slot plot state and the plot models. It draws each plot title from the reader's variables,
 * so the reader must already hold at least four variables. StartReading then starts acquisition
 * and subscribes to the sensor stream. Each event is routed by variable name to a slot index,
 * which picks the reading slot, the plot series, the plot model and the plot state together. The
 * newest value is written to its slot and appended to a rolling window of at most 100 points per
 * series.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.ViewModels
{
    class JalrevioSensorReadingPageViewModel : SimpleViewModel
    {
        /// <summary>
        /// Cap on points kept per series; once a series holds this many, each new point drops the
        /// oldest.
        /// </summary>
        private int _PlotMaxNumberOfPoints = 100;

        /// <summary>
        /// Set by StartReading to the reader's acquisition task, so a caller can await it or watch
        /// it end after cancellation.
        /// </summary>
        public Task ReadingTask;

        /// <summary>
        /// One entry per reading slot, created in the constructor with the same count as
        /// VarReadings and indexed by the same slot index.
        /// </summary>
        private List<StreamState> _PlotStates;

        private class StreamState
        {
            /// <summary>
            /// Starts at -1 so the first point of a series gets x = 0; each later point gets the
            /// next whole number.
            /// </summary>
            public int PlotLastIndex { get; set; } = -1;
        }

        public JalrevioSensorReader JalrevioSensorReader { get; private set; }
        public ICommand CopyToClipboardAction { get; private set; }
        public ICommand ToggleAcquisitionCommand { get; private set; }
        public bool PauseAcquisition { get; set; }

        /// <summary>
        /// Passes through to the reader, so the list can change without this view model raising any
        /// notification.
        /// </summary>
        public IList<Variable> Variables => JalrevioSensorReader.Variables;

        /// <summary>
        /// One slot per variable index; StartReading replaces an element rather than editing it, so
        /// bound views receive a replace change.
        /// </summary>
        public ObservableCollection<VariableReading> VarReadings { get; set; }

        /// <summary>
        /// Index-aligned with LineSeries and VarReadings: slot i uses LinePlotModels[i] and
        /// LineSeries[i].
        /// </summary>
        public ObservableCollection<PlotModel> LinePlotModels { get; set; }
        public IList<LineSeries> LineSeries { get; set; }


        private bool _IsGaugeMode = true;

        /// <summary>
        /// IsPlotMode is derived from this flag, so both names are raised; the guard skips
        /// notifications when the value is unchanged.
        /// </summary>
        public bool IsGaugeMode
        {
            get { return _IsGaugeMode; }
            set
            {
                if (value != _IsGaugeMode)
                {
                    _IsGaugeMode = value;
                    RaisePropertyChanged(nameof(IsGaugeMode));
                    RaisePropertyChanged(nameof(IsPlotMode));
                }
            }
        }

        public bool IsPlotMode => !IsGaugeMode;

        public ICommand ToggleGaugeAndPlotModes { get; private set; }


        //gauge visibility

        ObservableCollection<bool> _gaugeVisibilityList = new ObservableCollection<bool> { true, false };

        /// <summary>
        /// Two complementary flags, exactly one of them true, recomputed on every unpaused event by
        /// setGaugesVisibility.
        /// </summary>
        public ObservableCollection<bool> GaugeVisibilityList
        {
            get
            {
                return _gaugeVisibilityList;
            }
        }

        /// <summary>
        /// Index 3 turns the second flag on and the first off; any other index does the reverse, so
        /// visibility follows the slot of the latest event.
        /// </summary>
        private void setGaugesVisibility(int sensorIdx)
        {
            if (sensorIdx == 3)
            {
                _gaugeVisibilityList[0] = false;
                _gaugeVisibilityList[1] = true;
            }
            else
            {
                _gaugeVisibilityList[0] = true;
                _gaugeVisibilityList[1] = false;
            }

            RaisePropertyChanged(nameof(GaugeVisibilityList));
        }

        //cunstruction

        public JalrevioSensorReadingPageViewModel()
        {
            JalrevioSensorReader = App._container.Resolve<JalrevioSensorReader>();

            // Copies the reader's MessageHistory text to the system clipboard.
            CopyToClipboardAction = new Command(async () => await Clipboard.SetTextAsync(JalrevioSensorReader.MessageHistory));
            // While paused, incoming events are dropped, not queued, so resuming shows only later
            // readings.
            ToggleAcquisitionCommand = new Command(() => PauseAcquisition = !PauseAcquisition);

            ToggleGaugeAndPlotModes = new Command(() => IsGaugeMode = !IsGaugeMode);

            // NaN marks a slot that has not received a reading yet.
            VarReadings = new ObservableCollection<VariableReading>
            {
                new VariableReading{
                    value = Double.NaN,
                    isPlottable = true
                },
                new VariableReading
                {
                    value = Double.NaN,
                    isPlottable = true
                },
                new VariableReading
                {
                    value = Double.NaN,
                    isPlottable = true
                },
                new VariableReading
                {
                    value = Double.NaN,
                    isPlottable = true
                }
            };

            _PlotStates = Enumerable.Range(0, VarReadings.Count).Select(x => new StreamState()).ToList();

            PlotInitialization();
        }

        private void PlotInitialization()
        {
            LinePlotModels = new ObservableCollection<PlotModel>();
            // Reads Variables[0] to [3] directly, so fewer than four variables throws here and the
            // constructor fails.
            LinePlotModels.Add(new PlotModel { Title = JalrevioSensorReader.Variables[0].Var_Desc + " (" + JalrevioSensorReader.Variables[0].Eng_Unit + ")" });
            LinePlotModels.Add(new PlotModel { Title = JalrevioSensorReader.Variables[1].Var_Desc + " (" + JalrevioSensorReader.Variables[1].Eng_Unit + ")" });
            LinePlotModels.Add(new PlotModel { Title = JalrevioSensorReader.Variables[2].Var_Desc + " (" + JalrevioSensorReader.Variables[2].Eng_Unit + ")" });
            LinePlotModels.Add(new PlotModel { Title = JalrevioSensorReader.Variables[3].Var_Desc + " (" + JalrevioSensorReader.Variables[3].Eng_Unit + ")" });



            LineSeries = new List<LineSeries>();

            for (int i = 0; i < LinePlotModels.Count; i += 1)
            {
                var ls = new LineSeries()
                {
                    MarkerType = OxyPlot.MarkerType.Square,
                    MarkerFill = OxyColor.FromRgb(100, 100, 100),
                    MarkerSize = 2,
                    Color = OxyPlot.OxyColor.FromRgb(225, 185, 65),
                    StrokeThickness = 2
                };

                LineSeries.Add(ls);
                LinePlotModels[i].Series.Add(ls);

                // Left axis with dotted major and dashed minor grid lines; panning is off on both
                // axes and zooming is off on the x axis.
                LinePlotModels[i].Axes.Add(new LinearAxis
                {
                    Key = "yAxis",
                    Position = AxisPosition.Left,
                    MajorGridlineColor = OxyColor.FromRgb(180, 180, 180),
                    MajorGridlineStyle = OxyPlot.LineStyle.Dot,
                    MinorGridlineColor = OxyColor.FromRgb(230, 230, 230),
                    MinorGridlineStyle = OxyPlot.LineStyle.LongDash,
                    MinorGridlineThickness = 0.5,
                    IsPanEnabled = false
                });

                LinePlotModels[i].Axes.Add(new LinearAxis
                {
                    Key = "xAxis",
                    Position = AxisPosition.Bottom,
                    IsPanEnabled = false,
                    IsZoomEnabled = false
                });

                // Passes false because no data has been added yet, so only the layout needs
                // redrawing.
                LinePlotModels[i].InvalidatePlot(false);
            }


        }


        public void StartReading(CancellationToken ct)
        {
            // Start acquisition before subscribing; the same token cancels both the reading task
            // and the subscription.
            ReadingTask = JalrevioSensorReader.StartReading(4, ct);

            JalrevioSensorReader.SensorStream.Subscribe(@event =>
            {
                try
                {
                    // The pause flag is read once per event, so toggling it affects the next
                    // event, not one already being handled.
                    if (!PauseAcquisition)
                    {
                        (string var_name, decimal value) = @event;
                        // Maps the variable name to the slot index used for all four index-aligned
                        // collections.
                        var varIdx = JalrevioSensorReader.SensorIdx[var_name];

                        setGaugesVisibility(varIdx);

                        VarReadings[varIdx] = new VariableReading
                        {
                            value = (float)Convert.ToDouble(value),
                            isPlottable = true
                        };

                        // The series points, the notifications and the redraw go to the main
                        // thread, so the points never change while the plot is drawn; the reading
                        // slot changes on the thread that raised the event.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                // Worked example: after 100 points the last index is 99, so the
                                // next index is 100, which reaches the cap; the point at x = 0 is
                                // removed and x = 100 is added, leaving x = 1 to 100.
                                var nextIndex = _PlotStates[varIdx].PlotLastIndex + 1;

                                if (nextIndex >= _PlotMaxNumberOfPoints)
                                    ((DataPointSeries)LineSeries[varIdx]).Points.RemoveAt(0);

                                ((DataPointSeries)LineSeries[varIdx]).Points.Add(new DataPoint(nextIndex, Convert.ToDouble(value)));
                                _PlotStates[varIdx].PlotLastIndex = nextIndex;

                                // Both names are raised so bindings to the collection and to
                                // reader values read them again after each event.
                                RaisePropertyChanged(nameof(VarReadings));
                                RaisePropertyChanged(nameof(JalrevioSensorReader));

                                // Passes true so OxyPlot refreshes its data from the series'
                                // points before redrawing.
                                LinePlotModels[varIdx].InvalidatePlot(true);
                            }
                            catch (Exception)
                            { }
                        });
                    }
                }
                catch (Exception) { }
            },
            e =>
            {
            },
            () =>
            {
            }, ct);
        }
    }
}
