/*
 * Holds app-wide defaults: the SQLite file name, its location and open flags, the assembly
 * version, and setting key names set beside their default values. The defaults cover first-boot
 * and live-data flags, sensor voltage limits and the ELM327 adapter link. The default adapter
 * configuration object is assembled once from the separate Wi-Fi and Bluetooth defaults declared
 * below it.
 */
using static Jalrevio.Scanner.NeroSimple.Abstractions.UIAbstractions;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using SQLite;
using System;
using System.IO;
using System.Reflection;

namespace Jalrevio.Scanner.NeroSimple.Core.Utils
{
    public static class Constants
    {

        #region Eclipse-style Constants

        public static string DatabaseFilename
        {
            get
            {
                return "obdiiScanner.db3";
            }
        }

        public static string DatabasePassword
        {
            get
            {
                return "<database-password>";
            }
        }

        /// <summary>
        /// The path is rebuilt on each access by combining the per-user local application data
        /// folder with DatabaseFilename.
        /// </summary>
        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFilename);
        


        public const bool DebugFlag = false;

        /// <summary>
        /// ReadWrite together with Create opens the database file and creates it if it is absent.
        /// SharedCache lets connections in the process share one cache.
        /// </summary>
        public const SQLiteOpenFlags Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;


        #endregion

        #region Application Values

        #region Version-Related

        /// <summary>
        /// Static fields initialize in textual order, and ApplicationVersionStr calls ToString on
        /// ApplicationVersion. If the two were swapped, that call would hit null and type
        /// initialization would fail.
        /// </summary>
        public static Version ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version;
        public static string ApplicationVersionStr = ApplicationVersion.ToString();
        public const string LastRunAppVersionStrKeyName = "LastRunAppVersion";
        public const string LastRunAppVersionStrValue = "1.0.0.0";

        #endregion
        
        public const string MainPageModeKeyName = "MainPageMode";
        public const MainPageMode MainPageModeValue = MainPageMode.ELM327Adapter;
        #region First boot message at Splash Page Constants

        public const string FirstTimeBootKeyName = "FirstTimeBoot";
        public const bool FirstTimeBootValue = true;

        #endregion

        #region First selection in Live Data Page Constants

        public const string FirstTimeLiveDataSelectionKeyName = "FirstTimeLiveDataSelection";
        public const bool FirstTimeLiveDataSelectionValue = true;

        #endregion

        #region Button flashing

        public const string FlashingButtonsLiveDataSelectionKeyName = "FlashingButtonsLiveDataSelection";
        public const bool FlashingButtonsLiveDataSelectionValue = true;

        #endregion

        #region Specific Function Constants

        /// <summary>
        /// The battery limits span 9 to 12 volts and the oxygen-sensor limits span 0.1 to 0.9
        /// volts. In each pair the Min default stays below the Max default.
        /// </summary>
        public const string MaxBatteryVoltsKeyName = "SpecFunc_MaxBatteryVolts";
        public const double MaxBatteryVoltsValue = 12d;

        public const string MinBatteryVoltsKeyName = "SpecFunc_MinBatteryVolts";
        public const double MinBatteryVoltsValue = 9d;

        public const string MaxOxygenSensorVoltsKeyName = "SpecFunc_MaxOxygenSensorVolts";
        public const double MaxOxygenSensorVoltsValue = 0.9;

        public const string MinOxygenSensorVoltsKeyName = "SpecFunc_MinOxygenSensorVolts";
        public const double MinOxygenSensorVoltsValue = 0.1;

        public const string CoolingTempWarningKeyName = "CoolingTempWarning";
        public const int CoolingTempWarningValue = 95;

        /// <summary>
        /// OBD service that readVariableValue sends for current data.
        /// </summary>
        public const string OBD_MODE_READ_VARIABLE = "01";

        #endregion

        #region ELM327 Connection Preferences Constants

        public const string ELM327ConfigurationKeyName = "ELM327Configuration";
        /// <summary>
        /// This object is built once, at class initialization, so it captures whatever
        /// WifiServerAddressValue returns at that moment. A later change to the environment
        /// variable reaches the property but not this object. The other values it reads are
        /// constants, so their declaration order below does not matter.
        /// </summary>
        public static ELM327AdapterConfiguration ELM327ConfigurationValue = new ELM327AdapterConfiguration()
        {
            ELM327NetworkTechnology = ELM327NetworkTechnology.WIFI,
            ResponseReadingSpeedOption = ELM327ResponseReadingSpeedOption.NORMAL,
            BluetoothAddress = BluetoothDeviceAddressValue,
            BluetoothDeviceName = BluetoothDeviceNameValue,
            ServerIPAddress = WifiServerAddressValue,
            TCPPort = WifiTCPPortValue
        };

        public const string NetworkTechnologyKeyName = "ELM327NetworkTechnology";
        public const ELM327NetworkTechnology NetworkTechnologyValue = ELM327NetworkTechnology.WIFI;

        /// <summary>
        /// This reading-speed default has no key name of its own. It matches the speed set in
        /// ELM327ConfigurationValue.
        /// </summary>
        public const ELM327ResponseReadingSpeedOption ResponseReadingSpeedOption = ELM327ResponseReadingSpeedOption.NORMAL;

        public const String WifiServerAddressKeyName = "serverAddress";
        /// <summary>
        /// Default adapter endpoint for the Wi-Fi link, paired with WifiTCPPortValue. The
        /// JALREVIO_ELM327_ADDRESS setting, where the platform gives one, points it elsewhere.
        /// </summary>
        public static String WifiServerAddressValue => Environment.GetEnvironmentVariable("JALREVIO_ELM327_ADDRESS") ?? "192.168.0.10";

        public const String WifiTCPPortKeyName = "TCPPort";
        public const int WifiTCPPortValue = 35000;

        public const String BluetoothDeviceNameKeyName = "BluetoothDeviceName";
        public const String BluetoothDeviceNameValue = "V-LINK";

        public const String BluetoothDeviceAddressKeyName = "BluetoothAddressName";
        public const String BluetoothDeviceAddressValue = "00:11:22:33:44:55";

        #endregion

        #region Sensor Selection Constants

        /// <summary>
        /// Sensor-selection flag, false by default.
        /// </summary>
        public const string IsJalrevioSensorKey = "IsJalrevioSensorKey";
        public const bool IsJalrevioSensorValue = false;

        #endregion

        #endregion
    }
}
