/*
 * Drives the whole app through AppSession against an emulated adapter loaded from a car file,
 * covering live data selection, gauges, the oscilloscope plot, and reading and clearing trouble
 * codes. Each test starts an AdapterServer, connects the app over Wi-Fi through Open, then reads
 * the rendered screen as text items such as row, label, plot and group lines, waiting on them
 * because the app updates asynchronously. The adapter's car is changed mid-test with SetPid or
 * RemovePid, and an Elm327 subclass alters one answer to create a timing case. Most tests end by
 * asserting the screen recorded no errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Elm327Adapter;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Xamarin.Forms;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    public class LiveDataAndTroubleCodeTests
    {
        /// <summary>Wi-Fi to the adapter, Connect to ECU, then the main page's button opens the page.</summary>
        private static void Open(AppSession app, AdapterServer adapter, string button, string page)
        {
            // The adapter must be listening before ConnectToEcu, since connecting talks to it on
            // its port.
            adapter.Start();
            app.ConnectToEcu(adapter.Port);
            app.Tap(button);
            app.WaitForPage(page);
        }

        /// <summary>The screen's items without their numbers, one a line.</summary>
        private static string Items(AppSession app) => string.Join("\n", app.Screen.Items().Select(i => i.Substring(i.IndexOf(". ") + 2)));

        /// <summary>
        /// Items are joined with newlines, so the text can span several consecutive items; on
        /// timeout the rendered screen becomes the failure message.
        /// </summary>
        private static void WaitForItems(AppSession app, string text) =>
            Assert.True(app.Screen.WaitFor(() => Items(app).Contains(text), AppSession.Wait), app.Screen.Render());

        private static void TapButton(AppSession app, string text) => app.Tap("button \"" + text + "\"");

        /// <summary>
        /// Takes the count from the first 'N points' in the rendered screen; with none shown the
        /// group is empty and int.Parse throws FormatException.
        /// </summary>
        private static int Points(AppSession app) => int.Parse(Regex.Match(app.Screen.Render(), @"(\d+) points").Groups[1].Value);

        [Fact]
        public void LostAdapterStopsTheReadingsWithAMessage()
        {
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                Open(app, adapter, AppResources.readPIDVariableButton_Text, "LiveDataSelectionPage");
                WaitForItems(app, "row \"Engine coolant temperature | 83.00 | °C\"");
                // Stopping the adapter mid-reading makes the next read fail; the page must answer
                // with an info alert carrying ErrorReadingVariables.
                adapter.Stop();
                Assert.Equal(AppResources.ErrorReadingVariables, app.Answer(AppResources.INFO, AppResources.OK).Message);
            }
        }

        [Fact]
        public void LiveDataSelectionAndGauges()
        {
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                Open(app, adapter, AppResources.readPIDVariableButton_Text, "LiveDataSelectionPage");
                WaitForItems(app, "row \"Engine coolant temperature | 83.00 | °C\"");
                WaitForItems(app, "row \"Engine speed | 1726.00 | rpm\"");

                TapButton(app, AppResources.LiveData);
                // With nothing selected, each button answers with an info alert instead of opening
                // its page.
                Assert.Equal(AppResources.RadialGaugeNoVariablesMessage, app.Answer(AppResources.INFO, AppResources.OK).Message);
                TapButton(app, AppResources.LineChartLiveDataPageTitle);
                // The oscilloscope message is built from two resource parts joined by one space.
                Assert.Equal(AppResources.OscilloscopeNoVariablesMessage_1 + " " + AppResources.OscilloscopeNoVariablesMessage_2, app.Answer(AppResources.INFO, AppResources.OK).Message);

                // Coolant, rpm and a variable the car lacks (PID 08): the gauges and oscilloscope buttons flash.
                app.Tap("Engine coolant temperature");
                app.Tap("Engine speed");
                app.Tap("Short term fuel trim - Bank 2");
                // Waits for the Engine speed row to take its selected form, whose first cell is
                // the literal text given here.
                WaitForItems(app, "row \"\udb81\udd14 | Engine speed");
                // An opacity below 1 on the oscilloscope button is read as its flashing having
                // started.
                Assert.True(app.Screen.WaitFor(() => ((Page)app.Screen.CurrentPage).FindByName<Button>("oscilloscopeButton").Opacity < 1, AppSession.Wait));
                TapButton(app, AppResources.LineChartLiveDataPageTitle);
                // The refusal message quotes the number of selected variables, 3 here.
                Assert.Contains(" 3 " + AppResources.OscilloscopeTooManyVariablesMessage_3, app.Answer(AppResources.INFO, AppResources.OK).Message);

                TapButton(app, AppResources.LiveData);
                app.WaitForPage("LiveDataPage");
                WaitForItems(app, "label \"83.00 °C\"");
                WaitForItems(app, "label \"1726.00 rpm\"");
                // The variable with no data still shows its name, followed by the NODATA text
                // instead of a value.
                WaitForItems(app, "label \"Short term fuel trim - Bank 2\"\nlabel \"" + AppResources.NODATA + "\"");

                // Coolant rises to 120 °C: current and max follow, min stays (Min, Current, Max labels).
                adapter.Car.SetPid(0x05, new byte[] { 0xA0 });
                // 0xA0 is 160, and 160 - 40 gives 120; min keeps the 83 already seen while current
                // and max both become 120.
                WaitForItems(app, "label \"83.00\"\nlabel \"120.00\"\nlabel \"120.00\"");

                // The variable that had no data gets a value: its gauge shows again.
                adapter.Car.SetPid(0x08, new byte[] { 0x90 });
                // 0x90 is 144, and 144 * 100 / 128 - 100 gives 12.5 %.
                WaitForItems(app, "label \"12.50 %\"");
                Assert.Empty(app.Screen.Errors);
            }
        }

        [Fact]
        public void OscilloscopePlotsAndPauses()
        {
            var log = new StringWriter();
            // Synchronized because the adapter writes the log from its own thread while the test
            // later reads it in AssertOneReadLoop.
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Synchronized(log) })
            using (var app = new AppSession())
            {
                Open(app, adapter, AppResources.readPIDVariableButton_Text, "LiveDataSelectionPage");
                app.Tap("Engine speed");
                TapButton(app, AppResources.LineChartLiveDataPageTitle);
                app.WaitForPage("LineChartLiveDataPage");
                WaitForItems(app, "plot \"Engine speed\"");
                // The pattern needs at least 3 points (a digit 3 to 9, or two or more digits) and
                // a last point whose y is 1726.
                Assert.True(app.Screen.WaitFor(() => Regex.IsMatch(app.Screen.Render(), @"\b([3-9]|\d\d+) points, last .*\(\d+, 1726\)"), AppSession.Wait), app.Screen.Render());

                // Pause: after the read in flight, no more points; play: they come again.
                app.Screen.Tap(app.Screen.Find("button"));
                // The half-second wait lets a read already in flight land before the count is
                // taken; 1.5 s later the count must be the same.
                Thread.Sleep(500);
                var paused = Points(app);
                Thread.Sleep(1500);
                Assert.Equal(paused, Points(app));
                app.Screen.Tap(app.Screen.Find("button"));
                // More than two new points are required, so one late point from before the pause
                // cannot pass the check.
                Assert.True(app.Screen.WaitFor(() => Points(app) > paused + 2, AppSession.Wait), app.Screen.Render());

                // The car stops answering the PID: the reads keep their 100 ms pace (at most 10 a second).
                adapter.Car.RemovePid(0x0C);
                // The adapter log lines with '-> 010C' are the requests it received; their pace is
                // checked though every one now goes unanswered.
                AppSession.AssertOneReadLoop(log, "-> 010C");
                Assert.Empty(app.Screen.Errors);
            }
        }

        [Fact]
        public void TroubleCodesReadAndClear()
        {
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                Open(app, adapter, AppResources.readAndClearDTCButton_Text, "ReadAndClearDTCsPage");
                // Summary and rows form one contiguous block, matched across items by
                // WaitForItems.
                var read = "label \"1 " + AppResources.PendingDTCs + " " + AppResources.And + " 2 " + AppResources.storedDTCs + "\"\n"
                    + "row \"P0171 | System Too Lean (Bank 1)\"\n"
                    + "row \"P0133 | O2 Sensor Circuit Slow Response (Bank 1 Sensor 1)\"\n"
                    + "row \"P0300 | Random/Multiple Cylinder Misfire Detected\"";
                WaitForItems(app, read);
                // The Pending group comes first and holds P0171; the Stored group follows it.
                Assert.Matches("group \"" + AppResources.Pending + "\":\n.*P0171.*\n.*group \"" + AppResources.Stored + "\":", app.Screen.Render());

                // No leaves the codes; Yes clears them (04) and the re-read finds none.
                TapButton(app, AppResources.ClearDTCAndReadAgain);
                // Answering No must leave both the screen and the car untouched.
                Assert.Equal(AppResources.ClearDTCConfimationMessage, app.Answer(AppResources.Alert, AppResources.No).Message);
                // The pause gives any clear request time to reach the adapter before the screen
                // and StoredCodes are checked unchanged.
                Thread.Sleep(500);
                Assert.Contains(read, Items(app));
                Assert.Equal(2, adapter.Car.StoredCodes.Count);

                TapButton(app, AppResources.ClearDTCAndReadAgain);
                app.Answer(AppResources.Alert, AppResources.Yes);
                // Yes sends the clear, the page reads again, and the car's stored list is empty
                // too.
                WaitForItems(app, "label \"" + AppResources.NoDTCsFound + "\"");
                Assert.DoesNotContain("row ", Items(app));
                Assert.Empty(adapter.Car.StoredCodes);
                Assert.Empty(app.Screen.Errors);
            }
        }

        [Fact]
        public void TroubleCodeGroupsKeepTheirCodesWhileTheScreenIsBusy()
        {
            // The car is wrapped in BusyScreenElm327 so one answer also blocks the app's main
            // thread.
            using (var adapter = new AdapterServer(new BusyScreenElm327(Car.Load(AppSession.CarFile("can-car.txt")))) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                Open(app, adapter, AppResources.readAndClearDTCButton_Text, "ReadAndClearDTCsPage");
                WaitForItems(app, "label \"1 " + AppResources.PendingDTCs + " " + AppResources.And + " 2 " + AppResources.storedDTCs + "\"");
                // The rows must still fall under the right group even though the main thread was
                // blocked while the pending codes were answered.
                Assert.Matches("group \"" + AppResources.Pending + "\":\n.*P0171.*\n.*group \"" + AppResources.Stored + "\":\n.*P0133", app.Screen.Render());
                Assert.Empty(app.Screen.Errors);
            }
        }

        /// <summary>An adapter that answers as the stand-in does; the phone's main thread is busy for a moment as the pending codes come.</summary>
        private class BusyScreenElm327 : Elm327
        {
            public BusyScreenElm327(Car car) : base(car) { }

            protected override System.Collections.Generic.List<string> Answer(string command)
            {
                // Blocks the main thread for a second while the answer is still returned at once,
                // so the answer arrives while the screen is busy.
                if (command == "07")
                    Device.BeginInvokeOnMainThread(() => Thread.Sleep(1000));
                return base.Answer(command);
            }
        }

        [Theory]
        [InlineData("can-car-many-codes.txt")]
        [InlineData("iso9141-car.txt")]
        public void TroubleCodesOfOtherCars(string car)
        {
            using (var adapter = new AdapterServer(AppSession.CarFile(car)) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                Open(app, adapter, AppResources.readAndClearDTCButton_Text, "ReadAndClearDTCsPage");
                // Expected codes come from the car itself, so one assertion fits any car file.
                var pending = adapter.Car.PendingCodes;
                var stored = adapter.Car.StoredCodes;
                WaitForItems(app, "label \"" + pending.Count + " " + AppResources.PendingDTCs + " " + AppResources.And + " " + stored.Count + " " + AppResources.storedDTCs + "\"");
                // Singleline lets .* cross lines, splitting the render into the Pending part and
                // the Stored part.
                var groups = Regex.Match(app.Screen.Render(), "group \"" + AppResources.Pending + "\":(.*)group \"" + AppResources.Stored + "\":(.*)", RegexOptions.Singleline);
                // Each row's code is taken in order, so the group must list codes in the same
                // order as the car's list.
                Assert.Equal(pending, Regex.Matches(groups.Groups[1].Value, "row \"(P\\d{4}) \\| \\w").Select(m => m.Groups[1].Value));
                Assert.Equal(stored, Regex.Matches(groups.Groups[2].Value, "row \"(P\\d{4}) \\| \\w").Select(m => m.Groups[1].Value));
                Assert.Empty(app.Screen.Errors);
            }
        }
    }
}
