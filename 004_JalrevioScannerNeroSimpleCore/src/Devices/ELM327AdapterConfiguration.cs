/*
 * Holds the settings for reaching an ELM327 adapter over Wi-Fi or Bluetooth, which
 * ELM327Controller compares to decide whether its singleton must be rebuilt.
 */
namespace Jalrevio.Scanner.NeroSimple.Core.Devices
{
    public enum ELM327ResponseReadingSpeedOption
    {
        SLOW,
        NORMAL
    }

    public class ELM327AdapterConfiguration
    {
        public ELM327NetworkTechnology ELM327NetworkTechnology { get; set; }

        /// <summary>
        /// setupELM sends atat2 for NORMAL and atat0 for SLOW, which chooses the adapter's adaptive
        /// timing mode.
        /// </summary>
        public ELM327ResponseReadingSpeedOption ResponseReadingSpeedOption { get; set; } = ELM327ResponseReadingSpeedOption.NORMAL;

        /// <summary>
        /// Server's IPv4 address
        /// </summary>
        public string ServerIPAddress { get; set; }

        public int TCPPort { get; set; }

        public string BluetoothDeviceName { get; set; }

        public string BluetoothAddress { get; set; }

        /// <summary>
        /// Equal only when all six settings match, so changing any one of them, even the read
        /// speed, makes GetInstanceAsync build a new controller.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            ELM327AdapterConfiguration bugger = (ELM327AdapterConfiguration)obj;
            bool netTech = bugger.ELM327NetworkTechnology == this.ELM327NetworkTechnology;
            bool ip = bugger.ServerIPAddress == this.ServerIPAddress;
            bool port = bugger.TCPPort == this.TCPPort;
            bool device = bugger.BluetoothDeviceName == this.BluetoothDeviceName;
            bool mac = bugger.BluetoothAddress == this.BluetoothAddress;
            bool respSpeed = bugger.ResponseReadingSpeedOption == this.ResponseReadingSpeedOption;

            if (netTech && ip && port && device && mac && respSpeed)
                return true;

            return false;
        }
    }
}
