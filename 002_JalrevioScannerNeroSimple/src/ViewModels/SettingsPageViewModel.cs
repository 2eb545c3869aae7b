/*
 * Backs the settings screen. The constructor loads alarm thresholds and a display flag from
 * Application.Current.Properties, FetchELMConfig loads the ELM327 adapter configuration, and
 * FetchBluetoothBondedDevices lists paired devices through the platform IBluetoothHelper. Each
 * threshold is kept as text for its entry field and exposed again as a parsed number, and setters
 * raise change notifications for themselves and for the properties derived from them.
 * NetworkTechnology drives the button colours and selection flags, and the selected Bluetooth
 * device's name can set BluetoothDeviceIsJalrevioSensor, which in turn decides MainPageMode.
 * ReadingSpeedOptionFromSelection turns the speed toggle back into an adapter option.
 */
using static Jalrevio.Scanner.NeroSimple.Abstractions.UIAbstractions;
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.ViewModels
{
    public class SettingsPageViewModel : SimpleViewModel
    {
        #region FIELDS

        bool _IsResponseReadingSpeedSlow;
        ELM327NetworkTechnology _NetworkTechnology;
        string _serverAddress = string.Empty;
        string _TCPPort = string.Empty;
        string _DefaultBluetoothDeviceName = string.Empty;
        string _DefaultBluetoothDeviceAddress = string.Empty;
        /// <summary>
        /// A fresh device object built from the stored configuration in FetchELMConfig and used as
        /// the initial selection; it is not taken from BondedBluetoothDevices.
        /// </summary>
        BondedBluetoothDevice ConfigDefaultBluetoothDevice;
        List<BondedBluetoothDevice> _BondedBluetoothDevices = new List<BondedBluetoothDevice>();
        BondedBluetoothDevice _SelectedBluetoothDevice;
        bool _BluetoothDeviceIsJalrevioSensor;
        string _CoolingTempWarningString;
        string _MaxOxygenSensorVoltsString;
        string _MinOxygenSensorVoltsString;
        string _MaxBatteryVoltsString;
        string _MinBatteryVoltsString;
        bool _FlashingLiveDataSelectionButtons;
        /// <summary>
        /// Placeholder only until the constructor, which always assigns AppVersion, replaces it.
        /// </summary>
        string _AppVersion = "No version";
        #endregion

        #region PROPERTIES
        /// <summary>
        /// UI toggle for the adapter's response reading speed; FetchELMConfig sets it from the
        /// stored option and ReadingSpeedOptionFromSelection maps it back.
        /// </summary>
        public bool IsResponseReadingSpeedSlow
        {
            get { return _IsResponseReadingSpeedSlow; }
            set
            {
                if (!_IsResponseReadingSpeedSlow.Equals(value))
                {
                    _IsResponseReadingSpeedSlow = value;
                    RaisePropertyChanged(nameof(IsResponseReadingSpeedSlow));
                }
            }
        }

        /// <summary>
        /// Besides its own notification, a change notifies the four properties computed from it so
        /// bound buttons and panels refresh, and re-notifies SelectedBluetoothDevice and
        /// BluetoothDeviceIsJalrevioSensor so their bindings re-read them even though their values
        /// did not change.
        /// </summary>
        public ELM327NetworkTechnology NetworkTechnology
        {
            get { return _NetworkTechnology; }
            set
            {
                if (!_NetworkTechnology.Equals(value))
                {
                    _NetworkTechnology = value;
                    RaisePropertyChanged(nameof(NetworkTechnology));

                    RaisePropertyChanged(nameof(WifiButtonColor));
                    RaisePropertyChanged(nameof(BluetoothButtonColor));
                    RaisePropertyChanged(nameof(IsBluetoothSelected));
                    RaisePropertyChanged(nameof(IsWifiSelected));


                    RaisePropertyChanged(nameof(SelectedBluetoothDevice));
                    RaisePropertyChanged(nameof(BluetoothDeviceIsJalrevioSensor));
                }
            }
        }

        /// <summary>
        /// Orange marks the active technology and light grey the other: with BLUETOOTH selected,
        /// WifiButtonColor is LightGray and BluetoothButtonColor is Orange.
        /// </summary>
        public Color WifiButtonColor
        {
            get
            {
                if (NetworkTechnology != ELM327NetworkTechnology.WIFI)
                {
                    return Color.LightGray;
                }
                else
                {
                    return Color.Orange;
                }
            }
        }
        public Color BluetoothButtonColor
        {
            get
            {
                if (NetworkTechnology != ELM327NetworkTechnology.BLUETOOTH)
                {
                    return Color.LightGray;
                }
                else
                {
                    return Color.Orange;
                }
            }
        }
        /// <summary>
        /// True only for BLUETOOTH; together with IsWifiSelected, any enum value other than
        /// BLUETOOTH or WIFI makes both flags false.
        /// </summary>
        public bool IsBluetoothSelected
        {
            get
            {
                if (NetworkTechnology != ELM327NetworkTechnology.BLUETOOTH)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool IsWifiSelected
        {
            get
            {
                if (NetworkTechnology != ELM327NetworkTechnology.WIFI)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Kept exactly as typed; nothing here checks that it is a valid address.
        /// </summary>
        public string serverAddress
        {
            get { return _serverAddress; }
            set
            {
                if (!_serverAddress.Equals(value))
                {
                    _serverAddress = value;
                    RaisePropertyChanged(nameof(serverAddress));
                }
            }
        }

        /// <summary>
        /// Port held as text for the entry field; FetchELMConfig fills it with
        /// cfg.TCPPort.ToString().
        /// </summary>
        public string TCPPort
        {
            get { return _TCPPort; }
            set
            {
                if (!_TCPPort.Equals(value))
                {
                    _TCPPort = value;
                    RaisePropertyChanged(nameof(TCPPort));
                }
            }
        }

        public string DefaultBluetoothDeviceName
        {
            get { return _DefaultBluetoothDeviceName; }
            set
            {
                if (!_DefaultBluetoothDeviceName.Equals(value))
                {
                    _DefaultBluetoothDeviceName = value;
                    RaisePropertyChanged(nameof(DefaultBluetoothDeviceName));
                }
            }
        }
        public string DefaultBluetoothDeviceAddress
        {
            get { return _DefaultBluetoothDeviceAddress; }
            set
            {
                if (!_DefaultBluetoothDeviceAddress.Equals(value))
                {
                    _DefaultBluetoothDeviceAddress = value;
                    RaisePropertyChanged(nameof(DefaultBluetoothDeviceAddress));
                }
            }
        }
        /// <summary>
        /// List&lt;T&gt;.Equals is reference equality, so assigning a new list, as
        /// FetchBluetoothBondedDevices does, always notifies even when it holds the same devices.
        /// The extra notifications for the selection and sensor flag let a picker bound to both
        /// re-match its selected item against the new items.
        /// </summary>
        public List<BondedBluetoothDevice> BondedBluetoothDevices
        {
            get
            {
                return _BondedBluetoothDevices;
            }
            set
            {
                if (!_BondedBluetoothDevices.Equals(value))
                {
                    _BondedBluetoothDevices = value;
                    RaisePropertyChanged(nameof(BondedBluetoothDevices));
                    RaisePropertyChanged(nameof(SelectedBluetoothDevice));
                    RaisePropertyChanged(nameof(BluetoothDeviceIsJalrevioSensor));
                }
            }
        }
        public BondedBluetoothDevice SelectedBluetoothDevice
        {
            get
            {
                return _SelectedBluetoothDevice;
            }
            set
            {
                // The first selection is stored and notified without calling SetMainPageMode, so
                // the initial value set by FetchELMConfig does not reclassify the device.
                if (_SelectedBluetoothDevice == null)
                {
                    _SelectedBluetoothDevice = value;
                    RaisePropertyChanged(nameof(SelectedBluetoothDevice));

                    return;
                }
                // Later selections compare with Equals; assigning the same device again does
                // nothing, while a different one is stored, notified and passed to
                // SetMainPageMode.
                if (!_SelectedBluetoothDevice.Equals(value))
                {
                    _SelectedBluetoothDevice = value;
                    RaisePropertyChanged(nameof(SelectedBluetoothDevice));

                    SetMainPageMode(value);
                }
            }
        }

        /// <summary>
        /// Classifies by case-insensitive substring match on the lowered name: "HC-06 Sensor"
        /// becomes "hc-06 sensor" and sets the flag true, while "OBDII" contains none of the
        /// substrings and sets it false. Because the bare "hc" test is included, any name
        /// containing those two letters in that order counts. A null device leaves the flag as it
        /// was.
        /// </summary>
        void SetMainPageMode(BondedBluetoothDevice bondedBluetoothDevice)
        {
            if (bondedBluetoothDevice != null)
            {
                if (bondedBluetoothDevice.Name.ToLower().Contains("jalrevio") || bondedBluetoothDevice.Name.ToLower().Contains("hc06") || bondedBluetoothDevice.Name.ToLower().Contains("hc-06") || bondedBluetoothDevice.Name.ToLower().Contains("hc"))
                {
                    BluetoothDeviceIsJalrevioSensor = true;
                }
                else
                {
                    BluetoothDeviceIsJalrevioSensor = false;
                }
            }
        }


        /// <summary>
        /// Depends only on the sensor flag: true selects JalrevioSensorReading and false selects
        /// ELM327Adapter.
        /// </summary>
        public MainPageMode MainPageMode
        {
            get
            {
                // Derived on read and never notified; bindings must re-read it after
                // BluetoothDeviceIsJalrevioSensor changes.
                if (BluetoothDeviceIsJalrevioSensor == false)
                {
                    return MainPageMode.ELM327Adapter;
                }
                else
                {
                    return MainPageMode.JalrevioSensorReading;
                }
            }
        }
        /// <summary>
        /// Written by SetMainPageMode when the selection changes, and overwritten from stored
        /// preferences at the end of FetchELMConfig.
        /// </summary>
        public bool BluetoothDeviceIsJalrevioSensor
        {
            get
            {
                return _BluetoothDeviceIsJalrevioSensor;
            }
            set
            {
                if (!_BluetoothDeviceIsJalrevioSensor.Equals(value))
                {
                    _BluetoothDeviceIsJalrevioSensor = value;
                    RaisePropertyChanged(nameof(BluetoothDeviceIsJalrevioSensor));
                }
            }
        }
        /// <summary>
        /// Raw entry text; each change also notifies CoolingTempWarning, its parsed form.
        /// </summary>
        public string CoolingTempWarningString
        {
            get
            {
                return _CoolingTempWarningString;
            }
            set
            {
                if (_CoolingTempWarningString != value)
                {
                    _CoolingTempWarningString = value;
                    RaisePropertyChanged(nameof(CoolingTempWarningString));
                    RaisePropertyChanged(nameof(CoolingTempWarning));
                }
            }
        }

        /// <summary>
        /// Parses the text with double.TryParse in the current culture and rounds to a whole
        /// number: "96.6" gives 97, and because Math.Round defaults to banker's rounding, "94.5"
        /// gives 94. Null, empty or non-numeric text falls back to 95.
        /// </summary>
        public int CoolingTempWarning
        {
            get
            {
                if (double.TryParse(CoolingTempWarningString, out double doubleValue))
                {
                    return (int)Math.Round(doubleValue, 0);
                }
                return 95;
            }
        }


        public string MaxOxygenSensorVoltsString
        {
            get
            {
                return _MaxOxygenSensorVoltsString;
            }
            set
            {
                if (_MaxOxygenSensorVoltsString != value)
                {
                    _MaxOxygenSensorVoltsString = value;
                    RaisePropertyChanged(nameof(MaxOxygenSensorVoltsString));
                    RaisePropertyChanged(nameof(MaxOxygenSensorVolts));
                }
            }
        }
        /// <summary>
        /// Same parse as the cooling warning but without rounding; text that does not parse yields
        /// -1. MinOxygenSensorVolts, MaxBatteryVolts and MinBatteryVolts follow the same rule.
        /// </summary>
        public double MaxOxygenSensorVolts
        {
            get
            {
                if (double.TryParse(MaxOxygenSensorVoltsString, out double doubleValue))
                {
                    return doubleValue;
                }
                return -1;
            }
        }

        public string MinOxygenSensorVoltsString
        {
            get
            {
                return _MinOxygenSensorVoltsString;
            }
            set
            {
                if (_MinOxygenSensorVoltsString != value)
                {
                    _MinOxygenSensorVoltsString = value;
                    RaisePropertyChanged(nameof(MinOxygenSensorVoltsString));
                    RaisePropertyChanged(nameof(MinOxygenSensorVolts));
                }
            }
        }
        public double MinOxygenSensorVolts
        {
            get
            {
                if (double.TryParse(MinOxygenSensorVoltsString, out double doubleValue))
                {
                    return doubleValue;
                }
                return -1;
            }
        }

        public string MaxBatteryVoltsString
        {
            get
            {
                return _MaxBatteryVoltsString;
            }
            set
            {
                if (_MaxBatteryVoltsString != value)
                {
                    _MaxBatteryVoltsString = value;
                    RaisePropertyChanged(nameof(MaxBatteryVoltsString));
                    RaisePropertyChanged(nameof(MaxBatteryVolts));
                }
            }
        }
        public double MaxBatteryVolts
        {
            get
            {
                if (double.TryParse(MaxBatteryVoltsString, out double doubleValue))
                {
                    return doubleValue;
                }
                return -1;
            }
        }

        public string MinBatteryVoltsString
        {
            get
            {
                return _MinBatteryVoltsString;
            }
            set
            {
                if (_MinBatteryVoltsString != value)
                {
                    _MinBatteryVoltsString = value;
                    RaisePropertyChanged(nameof(MinBatteryVoltsString));
                    RaisePropertyChanged(nameof(MinBatteryVolts));
                }
            }
        }
        public double MinBatteryVolts
        {
            get
            {
                if (double.TryParse(MinBatteryVoltsString, out double doubleValue))
                {
                    return doubleValue;
                }
                return -1;
            }
        }

        /// <summary>
        /// Display flag for the live data selection buttons; the constructor sets it to true when
        /// no stored value exists.
        /// </summary>
        public bool FlashingLiveDataSelectionButtons
        {
            get
            {
                return _FlashingLiveDataSelectionButtons;
            }
            set
            {
                if (_FlashingLiveDataSelectionButtons != value)
                {
                    _FlashingLiveDataSelectionButtons = value;
                    RaisePropertyChanged(nameof(FlashingLiveDataSelectionButtons));
                }

            }
        }
        public string AppVersion
        {
            get
            {
                return _AppVersion;
            }
            set
            {
                if (_AppVersion != value)
                {
                    _AppVersion = value;
                    RaisePropertyChanged(nameof(AppVersion));
                }
            }
        }
        #endregion

        /// <summary>
        /// For each setting, a stored value under its key is unboxed to the type it was saved as
        /// (int for the cooling warning, double for the voltages, bool for the flashing flag) and
        /// turned into text; otherwise a default is used. The stored object must be exactly that
        /// type for the unboxing cast to succeed. Assigning through the property setters fires
        /// notifications for both the text and the parsed properties.
        /// </summary>
        public SettingsPageViewModel() : base()
        {
            if (Application.Current.Properties.ContainsKey(Constants.CoolingTempWarningKeyName))
            {
                CoolingTempWarningString = ((int)Application.Current.Properties[Constants.CoolingTempWarningKeyName]).ToString();
            }
            else
            {
                // Same value that CoolingTempWarning returns when its text does not parse.
                CoolingTempWarningString = 95.ToString();
            }

            if (Application.Current.Properties.ContainsKey(Constants.MaxOxygenSensorVoltsKeyName))
            {
                MaxOxygenSensorVoltsString = ((double)Application.Current.Properties[Constants.MaxOxygenSensorVoltsKeyName]).ToString();
            }
            else
            {
                MaxOxygenSensorVoltsString = Constants.MaxOxygenSensorVoltsValue.ToString();
            }

            if (Application.Current.Properties.ContainsKey(Constants.MinOxygenSensorVoltsKeyName))
            {
                MinOxygenSensorVoltsString = ((double)Application.Current.Properties[Constants.MinOxygenSensorVoltsKeyName]).ToString();
            }
            else
            {
                MinOxygenSensorVoltsString = Constants.MinOxygenSensorVoltsValue.ToString();
            }

            if (Application.Current.Properties.ContainsKey(Constants.MaxBatteryVoltsKeyName))
            {
                MaxBatteryVoltsString = ((double)Application.Current.Properties[Constants.MaxBatteryVoltsKeyName]).ToString();
            }
            else
            {
                MaxBatteryVoltsString = Constants.MaxBatteryVoltsValue.ToString();
            }

            if (Application.Current.Properties.ContainsKey(Constants.MinBatteryVoltsKeyName))
            {
                MinBatteryVoltsString = ((double)Application.Current.Properties[Constants.MinBatteryVoltsKeyName]).ToString();
            }
            else
            {
                MinBatteryVoltsString = Constants.MinBatteryVoltsValue.ToString();
            }

            if (Application.Current.Properties.ContainsKey(Constants.FlashingButtonsLiveDataSelectionKeyName))
            {
                FlashingLiveDataSelectionButtons = (bool)Application.Current.Properties[Constants.FlashingButtonsLiveDataSelectionKeyName];
            }
            else
            {
                FlashingLiveDataSelectionButtons = true;
            }

            // Localized prefix, a fixed maker line and the version constant, each separated by
            // Environment.NewLine.
            AppVersion = Resources.Localization.AppResources.DevelopedBy + " " + Environment.NewLine + "Example Automotive Electronics Ltd." + " " + Environment.NewLine + "(v" + Constants.ApplicationVersionStr + ")";
        }

        /// <summary>
        /// Waits for the helper's Initialization task before asking for paired devices, then
        /// replaces the whole list through the setter so bindings are notified.
        /// </summary>
        public async System.Threading.Tasks.Task FetchBluetoothBondedDevices()
        {
            IBluetoothHelper bluetoothHelper = DependencyService.Get<IBluetoothHelper>();
            await bluetoothHelper.Initialization;

            var bondedDevices = await bluetoothHelper.ListPairedDevices();

            BondedBluetoothDevices = bondedDevices;
        }

        /// <summary>
        /// Deserializes the XML string stored under the configuration key, or falls back to
        /// Constants.ELM327ConfigurationValue when the key is absent, then copies its fields into
        /// the bindable properties. Order matters at the end: the selection assignment may run
        /// SetMainPageMode when a device was already selected, and the preference read afterwards
        /// overwrites BluetoothDeviceIsJalrevioSensor, so the stored flag wins over name detection.
        /// </summary>
        public async void FetchELMConfig()
        {
            ELM327AdapterConfiguration cfg;

            if (Application.Current.Properties.ContainsKey(Constants.ELM327ConfigurationKeyName))
            {
                string stringCfg = (string)Application.Current.Properties[Constants.ELM327ConfigurationKeyName];
                cfg = (ELM327AdapterConfiguration)XMLSerializer.Deserialize((string)stringCfg, typeof(ELM327AdapterConfiguration));
            }
            else
            {
                cfg = Constants.ELM327ConfigurationValue;
            }

            NetworkTechnology = cfg.ELM327NetworkTechnology;
            // Slow in the UI maps to SLOW and not-slow to NORMAL;
            // ReadingSpeedOptionFromSelection applies the inverse mapping.
            IsResponseReadingSpeedSlow = cfg.ResponseReadingSpeedOption == ELM327ResponseReadingSpeedOption.SLOW;
            serverAddress = (cfg.ServerIPAddress);
            TCPPort = cfg.TCPPort.ToString();

            // Builds the selection from the stored name and address, so it reflects the saved
            // configuration rather than a device from the paired list.
            this.ConfigDefaultBluetoothDevice = new BondedBluetoothDevice { Name = cfg.BluetoothDeviceName, Address = cfg.BluetoothAddress };
            this.SelectedBluetoothDevice = ConfigDefaultBluetoothDevice;

            // Falls back to false, passed as the default, when no preference is stored.
            BluetoothDeviceIsJalrevioSensor = PreferencesManager.GetKeyValue(Constants.IsJalrevioSensorKey, false);
        }
        /// <summary>
        /// Reports the helper's IsEnabled state after its initialization has finished; it does not
        /// try to switch Bluetooth on.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsBluetoothEnabled()
        {
            IBluetoothHelper bluetoothHelper = DependencyService.Get<IBluetoothHelper>();
            await bluetoothHelper.Initialization;

            return bluetoothHelper.IsEnabled;
        }

        /// <summary>
        /// Only two outcomes: SLOW when the toggle is on, NORMAL otherwise.
        /// </summary>
        public ELM327ResponseReadingSpeedOption ReadingSpeedOptionFromSelection()
        {
            ELM327ResponseReadingSpeedOption retval;
            if (this.IsResponseReadingSpeedSlow)
            {
                retval = ELM327ResponseReadingSpeedOption.SLOW;
            }
            else
            {
                retval = ELM327ResponseReadingSpeedOption.NORMAL;
            }
            return retval;
        }
    }
}
