/*
 * Drives the settings page and the Bluetooth connection through AppSession. One test types new
 * values, restarts the app to see they were kept, then restores the recommended values; another
 * types invalid values and checks each gets its own error alert on leaving the page while the
 * defaults stay. The Bluetooth test seeds AppSession with a state line followed by a paired
 * device's name, address and port, pointing the app's Bluetooth at a local AdapterServer, and
 * walks through connect, loss, reconnect, disconnect and the error paths.
 */
using System;
using System.IO;
using System.Linq;
using Elm327Adapter;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Xamarin.Forms;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    public class SettingsAndBluetoothTests
    {
        private const string Address = "00:1D:A5:68:98:8B";
        private const string ConnectButton = "button \"\U000F00B2\"";
        private const string DisconnectButton = "button \"\U000F00B1\"";

        /// <summary>
        /// Items are awaited in turn; a failure names the missing item and the whole screen.
        /// </summary>
        private static void Shows(AppSession app, params string[] items)
        {
            foreach (var item in items)
                Assert.True(app.Screen.WaitFor(item, AppSession.Wait), item + " not in:\n" + app.Screen.Render());
        }

        /// <summary>
        /// Waits until the item found by the label text ends with 'switch on' or 'switch off', as
        /// given.
        /// </summary>
        private static void SwitchAfter(AppSession app, string label, string state) =>
            Assert.True(app.Screen.WaitFor(() => app.Screen.Items()[app.Screen.Find(label)].EndsWith("switch " + state), AppSession.Wait), app.Screen.Render());

        private static void TypeInto(AppSession app, string item, string text) => app.Screen.Type(app.Screen.Find(item), text);

        /// <summary>
        /// The button defaults to "1" when the test does not care which button dismisses the alert.
        /// </summary>
        private static void Alert(AppSession app, string title, string message, string button = "1") =>
            Assert.Equal(message, app.Answer(title, button).Message);

        private static void OpenSettings(AppSession app)
        {
            app.Tap(AppResources.settingsButton_Text);
            app.WaitForPage("SettingsPage");
        }

        /// <summary>From Settings: Bluetooth, the paired device with this name picked, then back to the main page.</summary>
        private static void UseBluetooth(AppSession app, string name)
        {
            app.Tap(AppResources.BluetoothSelectedButon_Text);
            // The seeded device appears as entry [0] of the picker; picking it fills a disabled
            // name entry.
            Shows(app, "[0] " + name);
            app.Screen.Pick(app.Screen.Find("picker"), 0);
            Shows(app, "entry \"" + name + "\" (disabled)");
            app.Screen.Back();
            app.WaitForPage("MainPage");
        }

        [Fact]
        public void SettingsAreSavedShownAfterRestartAndReset()
        {
            // The seed names one paired device, so the Bluetooth picker has a single entry to
            // pick.
            using (var app = new AppSession("on\nOBDII " + Address + " 1\n"))
            {
                // Each entry is located by the default value it shows before typing, so every
                // field must still hold its default here.
                TypeInto(app, "entry \"127.0.0.1\"", "127.0.0.2");
                TypeInto(app, "entry \"35000\"", "35123");
                TypeInto(app, "entry \"95\"", "101");
                TypeInto(app, "entry \"12\"", "13.5");
                TypeInto(app, "entry \"9\"", "10.5");
                TypeInto(app, "entry \"0.9\"", "0.8");
                TypeInto(app, "entry \"0.1\"", "0.2");
                // Adding 1 to the label's index reaches the switch item that follows it.
                app.Screen.Toggle(app.Screen.Find(AppResources.FlashingButtons) + 1);
                app.Screen.Toggle(app.Screen.Find(AppResources.SlowModeToLowQualityAdapters) + 1);
                UseBluetooth(app, "OBDII");

                // Restarting checks the values were saved, not only held in memory.
                app.Restart();
                app.WaitForPage("MainPage");
                var config = app.Screen.OnMainThread(() => (string)Application.Current.Properties["ELM327Configuration"]);
                // '>SLOW<' in the stored configuration text shows the slow-mode toggle was saved.
                Assert.Contains(">SLOW<", config);
                OpenSettings(app);
                Shows(app, "entry \"OBDII\"", "entry \"" + Address + "\"", "entry \"101\"", "entry \"13.5\"", "entry \"10.5\"", "entry \"0.8\"", "entry \"0.2\"");
                SwitchAfter(app, AppResources.FlashingButtons, "off");
                SwitchAfter(app, AppResources.SlowModeToLowQualityAdapters, "on");
                // The Wi-Fi fields appear after switching to Wi-Fi and still hold the values typed
                // before Bluetooth was chosen.
                app.Tap(AppResources.WifiSelectedButon_Text);
                Shows(app, "entry \"127.0.0.2\"", "entry \"35123\"");

                app.Tap(AppResources.RestoreToRecommendedValues);
                // Reset asks for confirmation first; Yes restores every field listed next.
                Alert(app, AppResources.Reset, AppResources.OverrideSettingsMessage, AppResources.Yes);
                Shows(app, "entry \"127.0.0.1\"", "entry \"35000\"", "entry \"95\"", "entry \"12\"", "entry \"9\"", "entry \"0.9\"", "entry \"0.1\"");
                Assert.Empty(app.Screen.Errors);
            }
        }

        [Fact]
        public void SettingsErrorsKeepDefaultPortAndRestoreLimits()
        {
            using (var app = new AppSession())
            {
                // Three invalid inputs: a port that is not a number, a battery upper limit of 8
                // against a lower limit of 9, and an oxygen upper limit of 0.05 against a lower
                // limit of 0.1.
                TypeInto(app, "entry \"35000\"", "35x");
                TypeInto(app, "entry \"12\"", "8");
                TypeInto(app, "entry \"0.9\"", "0.05");
                // Leaving the page triggers validation; each error arrives as its own alert, in
                // this order.
                app.Screen.Back();
                Alert(app, AppResources.Error, AppResources.InvalidTCPFormat);
                Alert(app, AppResources.Error, AppResources.InvalidBatteryLimits);
                Alert(app, AppResources.Error, AppResources.InvalidOxygenSensorVoltageLimits);
                app.WaitForPage("MainPage");
                OpenSettings(app);
                // None of the rejected values was saved, so the defaults show again.
                Shows(app, "entry \"35000\"", "entry \"12\"", "entry \"9\"", "entry \"0.9\"", "entry \"0.1\"");
                Assert.Empty(app.Screen.Errors);
            }
        }

        [Fact]
        public void BluetoothAdapterConnectDisconnectAndErrors()
        {
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Null })
            {
                // The adapter starts first so its port is known when the seed text is built.
                adapter.Start();
                using (var app = new AppSession("on\nOBDII " + Address + " " + adapter.Port + "\n"))
                {
                    UseBluetooth(app, "OBDII");
                    app.Tap(ConnectButton);
                    Alert(app, AppResources.INFO, AppResources.MPVMBluetoothConnected);
                    // After connecting, both the green_light item and the Connected label are
                    // shown.
                    Shows(app, "green_light", "label \"" + AppResources.Connected + "\"");

                    // The adapter goes away and comes back on the same port: the watch goes on.
                    adapter.Stop();
                    // The loss is noticed without any tap, and the label turns to Disconnected.
                    Shows(app, "label \"" + AppResources.Disconnected + "\"");
                    // Same port as before, so the seeded device still points at the new server.
                    using (var back = new AdapterServer(AppSession.CarFile("can-car.txt"), adapter.Port) { Log = TextWriter.Null })
                    {
                        back.Start();
                        app.Tap(ConnectButton);
                        Alert(app, AppResources.INFO, AppResources.MPVMBluetoothConnected);
                        app.Tap(DisconnectButton);
                        Alert(app, AppResources.INFO, AppResources.MPVMBluetoothDisconnected);
                        app.Tap(ConnectButton);
                        Alert(app, AppResources.INFO, AppResources.MPVMBluetoothConnected);
                        Shows(app, "green_light", "label \"" + AppResources.Connected + "\"");
                        app.Tap(DisconnectButton);
                        Alert(app, AppResources.INFO, AppResources.MPVMBluetoothDisconnected);
                    }

                    // With the replacement server disposed as well, connecting fails with the
                    // two-part error message.
                    app.Tap(ConnectButton);
                    Alert(app, AppResources.Error, AppResources.MPVMBluetootErrorMessage_1 + Environment.NewLine + Environment.NewLine + AppResources.MPVMBluetootErrorMessage_2);
                    // Rewriting bluetooth.txt with state off makes the next connect report
                    // Bluetooth turned off, so the app reads this file again on connect.
                    File.WriteAllText(Path.Combine(app.DataDir, "bluetooth.txt"), "off\nOBDII " + Address + " " + adapter.Port + "\n");
                    app.Tap(ConnectButton);
                    Alert(app, AppResources.Error, AppResources.MPVMBluetoothTurnedOffError);
                    Assert.Empty(app.Screen.Errors);
                }
            }
        }
    }
}
