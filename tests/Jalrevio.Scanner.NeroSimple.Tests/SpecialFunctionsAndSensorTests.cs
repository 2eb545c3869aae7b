/*
 * Tests the special functions for battery voltage, coolant watch and oxygen sensor against an
 * emulated adapter, and the sensor readings page against a SensorServer reached over the emulated
 * Bluetooth link. Settings are typed before a function opens, so its limits can be checked on the
 * plot series. Shared helpers open a function or the sensor page, check that play/pause freezes
 * and resumes the plot's x, and send the page disappearing and appearing as a return from the
 * background would; AssertOneReadLoop then checks the adapter log for a single read loop.
 * NoVoltageElm327 answers ATRV with only OK to drive the read-error path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Elm327Adapter;
using JalrevioSensor;
using Jalrevio.Scanner.NeroSimple.CustomViews;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    public class SpecialFunctionsAndSensorTests
    {
        private const string PlayPause = "\U000F040E";

        [Fact]
        public void BatteryPlotsAtrvWithSettingsLimitsAndPauses()
        {
            var log = new StringWriter();
            // Synchronized because the adapter writes the log from its own thread while
            // AssertOneReadLoop reads it.
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Synchronized(log) })
            using (var app = new AppSession())
            {
                adapter.Start();
                // The upper limit goes in item 2 and the lower limit in item 4 of the battery
                // settings, later seen as LimitHi 13 and LimitLo 10.
                app.Type(AppResources.BatteryTestFunction, 2, "13");
                app.Type(AppResources.BatteryTestFunction, 4, "10");
                OpenSpecialFunction(app, adapter.Port, AppResources.BatteryTest);
                // The function opens with a dialog titled BatteryTest, dismissed with button "1".
                app.Answer(AppResources.BatteryTest, "1");

                // The plot renders points as '(x, y)'; this waits for a point whose y is 14.1.
                Assert.True(app.Screen.WaitFor(", 14.1)", AppSession.Wait), app.Screen.Render());
                var series = app.Screen.OnMainThread(() => (ThreeColorLineSeries)app.Screen.CurrentPage.FindByName<PlotView>("oxyLinePlotView").Model.Series[0]);
                // The series limits come from the settings typed above, not from defaults.
                Assert.Equal((13.0, 10.0), (series.LimitHi, series.LimitLo));
                AssertPlayPause(app, () => series.Points.Last().X);
                PauseAndResume(app);
                // After the return, the log must show requests for atrv from one read loop, not
                // two.
                AppSession.AssertOneReadLoop(log, "-> atrv");
                Assert.Empty(app.Screen.Errors);
            }
        }

        [Fact]
        public void BatteryReplyWithoutVoltageShowsReadError()
        {
            // The car is wrapped so ATRV alone gets a reply without a number.
            using (var adapter = new AdapterServer(new NoVoltageElm327(Car.Load(AppSession.CarFile("can-car.txt")))) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                adapter.Start();
                OpenSpecialFunction(app, adapter.Port, AppResources.BatteryTest);
                app.Answer(AppResources.BatteryTest, "1");
                // With no number in the reply, the page reports BatteryVoltageReadError in an info
                // dialog instead of plotting.
                Assert.Equal(AppResources.BatteryVoltageReadError, app.Answer(AppResources.INFO, "1").Message);
            }
        }

        [Fact]
        public void CoolantWatchTurnsRedAndBeepsAboveWarning()
        {
            // The speaker reports to the console, so Console.Out is captured; the earlier writer
            // is restored in finally.
            var console = Console.Out;
            var speaker = new StringWriter();
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                Console.SetOut(TextWriter.Synchronized(speaker));
                try
                {
                    adapter.Start();
                    // The warning temperature of 100 is typed into item 1 of the coolant settings.
                    app.Type(AppResources.CoolingSystemWarningTemperature, 1, "100");
                    OpenSpecialFunction(app, adapter.Port, AppResources.CoolingSystemTemperatureMonitoring);
                    // The opening dialog quotes the typed threshold, showing the setting reached
                    // the function.
                    Assert.Contains("100°C", app.Answer(AppResources.CoolantTemperatureMonitoring, "1").Message);
                    Assert.True(app.Screen.WaitFor("label \"83.00 °C\"", AppSession.Wait), app.Screen.Render());
                    // Reads the dashboard frame color on the main thread at each call, so the
                    // waits below see changes.
                    Func<Color> frame = () => app.Screen.OnMainThread(() =>
                        ((CustomLiveDataDashboardView)((Grid)((ContentPage)app.Screen.CurrentPage).Content).Children[0]).FrameBackgroundColor);
                    Assert.Equal(Color.White, frame());

                    Thread.Sleep(1500); // the welcome beep is over
                    // Clearing the capture means only a beep caused by the overheat counts.
                    speaker.GetStringBuilder().Clear();
                    // 0xA0 is 160, and 160 - 40 gives 120 °C, above the 100 threshold.
                    adapter.Car.SetPid(0x05, new byte[] { 0xA0 }); // 120 °C
                    Assert.True(app.Screen.WaitFor(() => frame() == Color.Red, AppSession.Wait), app.Screen.Render());
                    Assert.True(app.Screen.WaitFor(() => speaker.ToString().Contains("[speaker] plays"), AppSession.Wait));

                    // 0x8A is 138, and 138 - 40 gives 98, below the threshold less one degree, so
                    // the frame turns white again.
                    adapter.Car.SetPid(0x05, new byte[] { 0x8A }); // 98 °C, below 100 - 1
                    Assert.True(app.Screen.WaitFor(() => frame() == Color.White, AppSession.Wait), app.Screen.Render());
                    Assert.Empty(app.Screen.Errors);
                }
                finally { Console.SetOut(console); }
            }
        }

        [Fact]
        public void OxygenSensorPlotsChosenSensorWithSettingsLimits()
        {
            var log = new StringWriter();
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Synchronized(log) })
            using (var app = new AppSession())
            {
                adapter.Start();
                // The upper limit goes in item 2 and the lower limit in item 4 of the oxygen
                // sensor settings.
                app.Type(AppResources.OxygenSensorTestFunction, 2, "0.8");
                app.Type(AppResources.OxygenSensorTestFunction, 4, "0.2");
                OpenSpecialFunction(app, adapter.Port, AppResources.TestSensorOxygen);
                app.Answer(AppResources.OxygenSensorVoltageTest, "1");

                // Waits until the rendered picker reports 8 items.
                Assert.True(app.Screen.WaitFor("(8 items)", AppSession.Wait), app.Screen.Render());
                Assert.True(app.Screen.WaitFor(", 0.45)", AppSession.Wait), app.Screen.Render()); // sensor 1: 0x5A / 200
                // Index 1 picks the second sensor, whose plotted value then changes to 0.8.
                app.Screen.Pick(app.Screen.Find("picker"), 1);
                Assert.True(app.Screen.WaitFor(", 0.8)", AppSession.Wait), app.Screen.Render()); // sensor 2: 0xA0 / 200
                Func<ThreeColorLineSeries> series = () => app.Screen.OnMainThread(() =>
                    (ThreeColorLineSeries)app.Screen.CurrentPage.FindByName<PlotView>("oxyLinePlotView").Model.Series[0]);
                // Both limits come from the settings typed above.
                Assert.Equal((0.8, 0.2), (series().LimitHi, series().LimitLo));
                AssertPlayPause(app, () => series().Points.Last().X);

                // Back in the app: one read loop, still on the sensor chosen.
                PauseAndResume(app);
                // 0115 requests PID 0x15, so after the return the single loop still reads the
                // second sensor.
                AppSession.AssertOneReadLoop(log, "-> 0115");
                // 0xA0 / 200 gives 0.8, the chosen sensor's value.
                Assert.Equal(0.8, app.Screen.OnMainThread(() => series().Points.Last().Y));
                Assert.Empty(app.Screen.Errors);
            }
        }

        [Fact]
        public void JalrevioSensorGaugesPlotsPauseAndResync()
        {
            // The server starts with pressure 2.5, flow 12.3 and 27 % alcohol.
            using (var sensor = new SensorServer(2.5, 12.3, 27) { Log = TextWriter.Null })
            using (var app = OpenSensorReadings(sensor))
            {
                foreach (var value in new[] { "2.50 bar", "12.30 L/min", "27.00 % alcohol" })
                    Assert.True(app.Screen.WaitFor("label \"" + value + "\"", AppSession.Wait), app.Screen.Render());
                // The extra half second gives a late render the chance to show a high-pressure
                // gauge, which must stay absent for this sensor.
                Thread.Sleep(500);
                Assert.DoesNotContain("High Pressure Sensor", app.Screen.Render());

                app.Tap("\U000F012A"); // title bar: plots
                foreach (var point in new[] { ", 2.5)", ", 12.3)", ", 27)" })
                    Assert.True(app.Screen.WaitFor(point, AppSession.Wait), app.Screen.Render());

                Func<double> pressure = () => app.Screen.OnMainThread(() =>
                    ((LineSeries)app.Screen.CurrentPage.FindByName<PlotView>("PressureOxyLinePlotView").Model.Series[0]).Points.Last().Y);
                // While paused the plot takes no new value: a second after SetValue the last
                // pressure is still 2.5; play lets 3.1 arrive.
                app.Tap(PlayPause);
                sensor.SetValue("pressure", 3.1);
                Thread.Sleep(1000);
                Assert.Equal(2.5, pressure());
                app.Tap(PlayPause);
                Assert.True(app.Screen.WaitFor(() => pressure() == 3.1, AppSession.Wait), app.Screen.Render());

                // A stray byte: the reader resyncs and later values still arrive.
                sensor.SendGarbageOnce();
                Func<string> history = () => app.Screen.OnMainThread(() => app.Screen.CurrentPage.FindByName<Label>("messageHistoryLabel").Text);
                // The message history must report the attempt to sync after the stray byte.
                Assert.True(app.Screen.WaitFor(() => history().Contains("attempting to sync"), AppSession.Wait), history());
                sensor.SetValue("flow", 7.5);
                // A value set after the stray byte must still reach the plot.
                Assert.True(app.Screen.WaitFor(", 7.5)", AppSession.Wait), app.Screen.Render());
                Assert.Empty(app.Screen.Errors);
            }

            // The high-pressure sensor: its gauge alone.
            using (var sensor = new SensorServer(highPressure: 350) { Log = TextWriter.Null, Interval = 3000 })
            using (var app = OpenSensorReadings(sensor))
            {
                Assert.True(app.Screen.WaitFor("label \"350.00 bar\"", AppSession.Wait), app.Screen.Render());
                Thread.Sleep(500);
                // Only the high-pressure gauge is shown; the ordinary Pressure label is absent.
                Assert.DoesNotContain("label \"Pressure\"", app.Screen.Render());

                // Left and opened again while a frame is awaited: the readings go on.
                app.Screen.Back();
                app.WaitForPage("MainPage");
                app.Tap(AppResources.JalrevioSensorRead);
                app.WaitForPage("JalrevioSensorReadingPage");
                // Each new value must reach the reopened page, so the reading loop carried on
                // across the reopen.
                foreach (var value in new[] { 420, 450 })
                {
                    sensor.SetValue("highpressure", value);
                    Assert.True(app.Screen.WaitFor("label \"" + value + ".00 bar\"", AppSession.Wait), app.Screen.Render());
                }
                Assert.Empty(app.Screen.Errors);
            }
        }

        /// <summary>From Settings: the sensor as the paired Jalrevio device, connect, open its readings page.</summary>
        private static AppSession OpenSensorReadings(SensorServer sensor)
        {
            // The caller owns the returned session and disposes it.
            sensor.Start();
            var app = new AppSession("on\nJALREVIO 00:11:22:33:44:55 " + sensor.Port + "\n");
            app.Tap(AppResources.BluetoothSelectedButon_Text);
            app.Screen.Pick(app.Screen.Find("picker"), 0);
            // Waits until the first switch item ends with 'switch on' after the device is picked,
            // before leaving Settings.
            Assert.True(SpinWait.SpinUntil(() => app.Screen.Items().First(i => i.Contains(". switch")).EndsWith("switch on"), AppSession.Wait), app.Screen.Render());
            app.Screen.Back();
            app.WaitForPage("MainPage");
            app.Tap("\U000F00B2");
            // The connection must succeed before the readings page can be opened.
            Assert.Equal(AppResources.MPVMBluetoothConnected, app.Answer(AppResources.INFO, "1").Message);
            app.Tap(AppResources.JalrevioSensorRead);
            app.WaitForPage("JalrevioSensorReadingPage");
            return app;
        }

        /// <summary>From Settings: Wi-Fi to the adapter, connect to the ECU, open a special function.</summary>
        private static void OpenSpecialFunction(AppSession app, int port, string function)
        {
            // ConnectToEcu uses Wi-Fi to the given port; the adapter must already be started.
            app.ConnectToEcu(port);
            app.Tap(AppResources.testsButton_Text);
            app.Tap(function);
        }

        /// <summary>The app goes to the background and comes back, as Android pauses and resumes it: the page disappears and appears again.</summary>
        private static void PauseAndResume(AppSession app) =>
            app.Screen.OnMainThread(() => { var page = app.Screen.CurrentPage; page.SendDisappearing(); page.SendAppearing(); });

        /// <summary>The play/pause button stops the plot's x from advancing and starts it again.</summary>
        private static void AssertPlayPause(AppSession app, Func<double> lastX)
        {
            // 300 ms lets a point in flight land before x is taken; 700 ms later x must be the
            // same, then play must move it forward.
            app.Tap(PlayPause);
            Thread.Sleep(300);
            var paused = lastX();
            Thread.Sleep(700);
            Assert.Equal(paused, lastX());
            app.Tap(PlayPause);
            Assert.True(app.Screen.WaitFor(() => lastX() > paused, AppSession.Wait), app.Screen.Render());
        }

        /// <summary>An adapter that answers as the stand-in does, but ATRV with no voltage (just "OK").</summary>
        private class NoVoltageElm327 : Elm327
        {
            public NoVoltageElm327(Car car) : base(car) { }

            /// <summary>
            /// Only ATRV gets the short "OK" reply; every other command is answered by the base
            /// class.
            /// </summary>
            protected override System.Collections.Generic.List<string> Answer(string command) =>
                command == "ATRV" ? new System.Collections.Generic.List<string> { "OK" } : base.Answer(command);
        }
    }
}
