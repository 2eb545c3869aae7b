/*
 * Runs the settings screen for an ELM327 adapter link and the app's warning limits. The
 * constructor localizes labels, points each control's binding context at one shared
 * SettingsPageViewModel, binds its properties, and on iOS forces Wi-Fi and hides the Bluetooth
 * choice. On appearing, the page loads bonded Bluetooth devices (except on iOS) and the stored
 * adapter configuration into the view model, then checks that the selected radio is usable. On
 * disappearing, it reads the view model back, serializes an adapter configuration to XML, writes
 * it and the limit values into App.Current.Properties, falls back to defaults where inputs are
 * invalid or inconsistent, and saves through PreferencesManager.
 */
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using System;
using System.Resources;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Single view model shared by every bound control; OnAppearing fills it and OnDisappearing
        /// reads it back, so both rely on it being set in the constructor.
        /// </summary>
        private SettingsPageViewModel spvm;
        private TapGestureRecognizer _tapGestureRecognizer;
        /// <summary>
        /// Counts taps on the version label; TapGestureRecognizer_Tapped resets it to zero once it
        /// reaches 30.
        /// </summary>
        private int TapCount;
        public SettingsPage()
        {
            // Created first; the named controls used below exist only after InitializeComponent
            // runs.
            spvm = new SettingsPageViewModel();

            InitializeComponent();

            Title = AppResources.Settings;
            // Each label gets a fixed non-BMP character appended after the localized text, written
            // as a UTF-16 surrogate pair.
            WifiSelectedButon.Text = AppResources.WifiSelectedButon_Text + " \uDB81\uDDA9";
            BluetoothSelectedButon.Text = AppResources.BluetoothSelectedButon_Text + "\uDB80\uDCAF";
            DefaultBluetoothDeviceLabel.Text = AppResources.SelectDefaultBluetoothDevice + " \uDB80\uDEC7";

            // Binding contexts are set per control rather than on the page, so only these controls
            // resolve their paths against spvm.
            ServerAddressEntry.BindingContext = spvm;
            TCPPortEntry.BindingContext = spvm;
            CoolingTempEntry.BindingContext = spvm;
            MaxBatteryVoltsEntry.BindingContext = spvm;
            MinBatteryVoltsEntry.BindingContext = spvm;
            MaxOxygenSensorVoltsEntry.BindingContext = spvm;
            MinOxygenSensorVoltsEntry.BindingContext = spvm;
            BluetoothSelectedButon.BindingContext = spvm;
            WifiSelectedButon.BindingContext = spvm;
            BluetoothOptionsGrid.BindingContext = spvm;
            WifiOptionsGrid.BindingContext = spvm;
            BluetoothNameEntry.BindingContext = spvm;
            BluetoothAddressEntry.BindingContext = spvm;
            bluetoothDevicesPicker.BindingContext = spvm;
            FlashingLiveDataSelectionButton.BindingContext = spvm;
            AppVersionLabel.BindingContext = spvm;
            OBDResponseReadingTimeSwitch.BindingContext = spvm;

            // These bindings are TwoWay: what the user types or toggles reaches the view model,
            // which OnDisappearing saves.
            ServerAddressEntry.SetBinding(Entry.TextProperty, "serverAddress", BindingMode.TwoWay);
            TCPPortEntry.SetBinding(Entry.TextProperty, "TCPPort", BindingMode.TwoWay);
            CoolingTempEntry.SetBinding(Entry.TextProperty, "CoolingTempWarningString", BindingMode.TwoWay);
            MaxBatteryVoltsEntry.SetBinding(Entry.TextProperty, "MaxBatteryVoltsString", BindingMode.TwoWay);
            MinBatteryVoltsEntry.SetBinding(Entry.TextProperty, "MinBatteryVoltsString", BindingMode.TwoWay);
            MaxOxygenSensorVoltsEntry.SetBinding(Entry.TextProperty, "MaxOxygenSensorVoltsString", BindingMode.TwoWay);
            MinOxygenSensorVoltsEntry.SetBinding(Entry.TextProperty, "MinOxygenSensorVoltsString", BindingMode.TwoWay);
            FlashingLiveDataSelectionButton.SetBinding(Switch.IsToggledProperty, "FlashingLiveDataSelectionButtons", BindingMode.TwoWay);

            // The version label is display-only, so it is OneWay; taps on it are handled by the
            // gesture recognizer added below.
            AppVersionLabel.SetBinding(Label.TextProperty, "AppVersion", BindingMode.OneWay);
            OBDResponseReadingTimeSwitch.SetBinding(Switch.IsToggledProperty, "IsResponseReadingSpeedSlow", BindingMode.TwoWay);


            // Kept in a field so the finalizer can unsubscribe this same instance.
            _tapGestureRecognizer = new TapGestureRecognizer();
            _tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            AppVersionLabel.GestureRecognizers.Add(_tapGestureRecognizer);

            // On iOS, Wi-Fi is selected by calling the click handler directly with the Wi-Fi
            // button as sender, which also runs the hardware check; the Bluetooth button is then
            // disabled and hidden so it can't be chosen.
            if (Device.RuntimePlatform == Device.iOS)
            {
                NetworkTechnologyButton_Clicked(WifiSelectedButon, new EventArgs());
                BluetoothSelectedButon.IsEnabled = false;
                BluetoothSelectedButon.IsVisible = false;
            }
        }

        /// <summary>
        /// async void because it overrides a void lifecycle method; an exception from loading can't
        /// reach a caller, so it is caught here and shown as an alert.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // The bonded-device lookup is skipped on iOS, matching the constructor's
                // Wi-Fi-only setup there.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    await spvm.FetchBluetoothBondedDevices();
                }
                
                spvm.FetchELMConfig();

                // The hardware check runs last and reads spvm's IsBluetoothSelected and
                // IsWifiSelected as they stand after the fetches.
                await CheckHardwareEnabled();
            }
            catch (Exception)
            {

                var message2 = AppResources.ErrorOpeningSettings;
                await DisplayAlert(AppResources.Error, message2, AppResources.OK);
            }
        }

        /// <summary>
        /// Saves when the page is left. An unparsable port, e.g. "35a0", shows an error and falls
        /// back to 35000, and the rest of the configuration is still saved.
        /// </summary>
        protected async override void OnDisappearing()
        {
            try
            {
                if (!int.TryParse(spvm.TCPPort, out int port))
                {
                    await DisplayAlert(AppResources.Error, AppResources.InvalidTCPFormat, AppResources.OK);
                    port = 35000;
                }

                // With no selected Bluetooth device, a fixed default name and address are written
                // instead of null.
                var elmconfig = new ELM327AdapterConfiguration
                {
                    ELM327NetworkTechnology = spvm.NetworkTechnology,
                    ResponseReadingSpeedOption = spvm.ReadingSpeedOptionFromSelection(),
                    BluetoothDeviceName = spvm.SelectedBluetoothDevice == null ? "V-LINK" : spvm.SelectedBluetoothDevice.Name,
                    BluetoothAddress = spvm.SelectedBluetoothDevice == null ? "00:00:5E:00:53:01" : spvm.SelectedBluetoothDevice.Address,
                    ServerIPAddress = spvm.serverAddress,
                    TCPPort = port
                };

                // Stored as serialized XML text under a single key, not as an object.
                var elm327config = XMLSerializer.Serialize(elmconfig);

                App.Current.Properties["ELM327Configuration"] = elm327config;

                // A value of -1 skips the write, so the previously stored warning stays in place,
                // and an error is shown.
                if(spvm.CoolingTempWarning != -1) 
                {
                    App.Current.Properties["CoolingTempWarning"] = spvm.CoolingTempWarning;
                }
                
                else
                {
                    await DisplayAlert(AppResources.Error, AppResources.InvalidTemperatureFormat, AppResources.OK);
                }

                // Voltage limits equal to -1 are not written, so the stored value remains.
                if (spvm.MaxBatteryVolts != -1) { App.Current.Properties["SpecFunc_MaxBatteryVolts"] = spvm.MaxBatteryVolts; }
                if (spvm.MinBatteryVolts != -1) { App.Current.Properties["SpecFunc_MinBatteryVolts"] = spvm.MinBatteryVolts; }

                // Compares the stored pair after the updates, so a new value is also checked
                // against the other side's old value. For example, a max of 8.5 with a stored min
                // of 9.0 resets both to 12.0 and 9.0.
                if ((double)App.Current.Properties["SpecFunc_MaxBatteryVolts"] < (double)App.Current.Properties["SpecFunc_MinBatteryVolts"])
                {


                    await DisplayAlert(AppResources.Error, AppResources.InvalidBatteryLimits, AppResources.OK);
                    App.Current.Properties["SpecFunc_MaxBatteryVolts"] = 12.0;
                    App.Current.Properties["SpecFunc_MinBatteryVolts"] = 9.0;
                }

                if (spvm.MaxOxygenSensorVolts != -1) { App.Current.Properties["SpecFunc_MaxOxygenSensorVolts"] = spvm.MaxOxygenSensorVolts; }
                if (spvm.MinOxygenSensorVolts != -1) { App.Current.Properties["SpecFunc_MinOxygenSensorVolts"] = spvm.MinOxygenSensorVolts; }

                // Same check for the oxygen sensor pair; e.g. a min of 0.95 with a max of 0.9
                // resets them to 0.9 and 0.1.
                if ((double)App.Current.Properties["SpecFunc_MaxOxygenSensorVolts"] < (double)App.Current.Properties["SpecFunc_MinOxygenSensorVolts"])
                {
                    await DisplayAlert(AppResources.Error, AppResources.InvalidOxygenSensorVoltageLimits, AppResources.OK);
                    App.Current.Properties["SpecFunc_MaxOxygenSensorVolts"] = 0.9;
                    App.Current.Properties["SpecFunc_MinOxygenSensorVolts"] = 0.1;
                }

                App.Current.Properties["FlashingButtonsLiveDataSelection"] = spvm.FlashingLiveDataSelectionButtons;

                // These two values go through PreferencesManager directly rather than through
                // App.Current.Properties.
                PreferencesManager.AddOrUpdateKeyValue("IsJalrevioSensorKey", spvm.BluetoothDeviceIsJalrevioSensor);
                PreferencesManager.AddOrUpdateKeyValue("MainPageMode", (int)spvm.MainPageMode);

                // Persists everything written above; base.OnDisappearing is reached only if saving
                // doesn't throw.
                await PreferencesManager.SaveCurrentPropertiesAsync();

                base.OnDisappearing();
            }
            catch (Exception)
            {

                var message = AppResources.ErrorSavingSettings;
                await DisplayAlert(AppResources.Error, message, AppResources.OK);

            }
        }

        /// <summary>
        /// After Yes, writes defaults into the view model's string and selection properties. They
        /// reach the entries through the bindings and are persisted only when the page disappears.
        /// </summary>
        private async void resetButton_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert(AppResources.Reset, AppResources.OverrideSettingsMessage, AppResources.Yes, AppResources.No))
            {
                // ToString uses the current culture, so 12.0 becomes "12" and 0.9 may become
                // "0,9", which is the form the entries then display.
                spvm.CoolingTempWarningString = 95.ToString();
                spvm.MaxBatteryVoltsString = 12.0.ToString();
                spvm.MinBatteryVoltsString = 9.0.ToString();
                spvm.MaxOxygenSensorVoltsString = 0.9.ToString();
                spvm.MinOxygenSensorVoltsString = 0.1.ToString();

                spvm.NetworkTechnology = ELM327NetworkTechnology.WIFI;

                spvm.serverAddress = Core.Utils.Constants.WifiServerAddressValue;
                spvm.TCPPort = 35000.ToString();
                // A new device object, not one from the bonded list, carrying the same defaults
                // OnDisappearing uses when nothing is selected.
                spvm.SelectedBluetoothDevice = new BondedBluetoothDevice { Name = "V-LINK", Address = "00:00:5E:00:53:01" };
            }
        }

        /// <summary>
        /// Shared by both buttons: the Wi-Fi button selects WIFI and any other sender selects
        /// BLUETOOTH; each branch then checks the hardware.
        /// </summary>
        private async void NetworkTechnologyButton_Clicked(object sender, EventArgs e)
        {
            

            if (sender.Equals(WifiSelectedButon))
            {
                spvm.NetworkTechnology = ELM327NetworkTechnology.WIFI;
                await CheckHardwareEnabled();
            }
            else
            {
                spvm.NetworkTechnology = ELM327NetworkTechnology.BLUETOOTH;
                await CheckHardwareEnabled();
            }
        }

        /// <summary>
        /// Only informs: it alerts when Bluetooth is off, or, for Wi-Fi, when network access is
        /// None or Unknown, and it never changes the selection. If neither flag is set, nothing
        /// runs.
        /// </summary>
        public async Task CheckHardwareEnabled()
        {
            if (spvm.IsBluetoothSelected)
            {
                if (!await spvm.IsBluetoothEnabled()) await DisplayAlert(AppResources.INFO, AppResources.TurnOnBluetoothMessage, AppResources.OK);
            }
            else if(spvm.IsWifiSelected)
            {
                // Reads overall network access, not a Wi-Fi link specifically, so a cellular
                // connection also passes.
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.None || current == NetworkAccess.Unknown) await DisplayAlert(AppResources.INFO, AppResources.TurnOnWifiMessage, AppResources.OK);
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            TapCount++;

            // The 30th tap shows a fixed verification alert and restarts the count.
            if (TapCount >= 30)
            {
                await DisplayAlert("Legal", "Verification bd497ae5868fad11188f8fac336d1eb79133e8bdff5d8200c5b6f56441aa4abbd006f3652e02c1cb845f80d3895d4d1574af87e65b8226968f9d5d17f2abdb2f", "OK");
                TapCount = 0;
            }
        }

        /// <summary>
        /// Cleanup runs only when the garbage collector finalizes the page.
        /// </summary>
        ~SettingsPage()
        {
            // The views are released on the main thread, not on the finalizer thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // DISPOSE
                _tapGestureRecognizer.Tapped -= TapGestureRecognizer_Tapped;
                AppVersionLabel.GestureRecognizers.Clear();

                spvm = null;

                // Removes the TwoWay text bindings and binding contexts of the seven entries that
                // were wired in the constructor.
                ServerAddressEntry.RemoveBinding(Entry.TextProperty);
                TCPPortEntry.RemoveBinding(Entry.TextProperty);
                CoolingTempEntry.RemoveBinding(Entry.TextProperty);
                MaxBatteryVoltsEntry.RemoveBinding(Entry.TextProperty);
                MinBatteryVoltsEntry.RemoveBinding(Entry.TextProperty);
                MaxOxygenSensorVoltsEntry.RemoveBinding(Entry.TextProperty);
                MinOxygenSensorVoltsEntry.RemoveBinding(Entry.TextProperty);

                ServerAddressEntry.BindingContext = null;
                TCPPortEntry.BindingContext = null;
                CoolingTempEntry.BindingContext = null;
                MaxBatteryVoltsEntry.BindingContext = null;
                MinBatteryVoltsEntry.BindingContext = null;
                MaxOxygenSensorVoltsEntry.BindingContext = null;
                MinOxygenSensorVoltsEntry.BindingContext = null;
                BindingContext = null;
                Content = null;
                // DISPOSE

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            });
        }

        /// <summary>
        /// Compares each edit against a fixed string; see CheckIfValuesAreEqual.
        /// </summary>
        private async void CoolingTempEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            await CheckIfValuesAreEqual(sender as Entry, e.NewTextValue, "653128972");
        }

        private async void MinOxygenSensorVoltsEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            await CheckIfValuesAreEqual(sender as Entry, e.NewTextValue, "1674727702");
        }

        /// <summary>
        /// On an exact match, the entry is cleared and a fixed alert is shown. Setting Text raises
        /// TextChanged again with an empty value, which doesn't match, so the handler doesn't loop.
        /// </summary>
        private async Task CheckIfValuesAreEqual(Entry sender, string newTextValue, string stringChecker)
        {
            if (newTextValue == stringChecker)
            {
                sender.Text = string.Empty;

                await DisplayAlert("Legal", "Verification purposes...bd497ae5868fad11188f8fac336d1eb79133e8bdff5d8200c5b6f56441aa4abbd006f3652e02c1cb845f80d3895d4d1574af87e65b8226968f9d5d17f2abdb2f", "OK");
            }
        }
    }
}
