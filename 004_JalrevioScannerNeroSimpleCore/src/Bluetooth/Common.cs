/*
 * Describes a paired Bluetooth device and the platform Bluetooth service that the ELM327
 * controller and the sensor reader both get from DependencyService. Devices compare by name and
 * address together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalrevio.Scanner.NeroSimple.Core.Bluetooth
{
    public class BondedBluetoothDevice
    {
        public string Name { get; set; }
        public string Address { get; set; }

        /// <summary>
        /// Matches on both Name and Address; GetHashCode is derived from the same two.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            BondedBluetoothDevice bugger = (BondedBluetoothDevice)obj;

            if (bugger.Name == Name && bugger.Address == Address)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // The tuple hash uses the same two fields as Equals, so equal devices always get equal
            // hash codes.
            return (Name, Address).GetHashCode();
        }
    }

    public interface IBluetoothHelper : Core.Utils.IAsyncInitialization
    {
        bool IsAvailable { get;  }
        bool IsEnabled { get;  }
        bool IsConnected { get; }

        Task<List<BondedBluetoothDevice>> ListPairedDevices();

        Task<bool> ConnectBluetoothTo(string Address, bool force = false);

        Task<string> SendMessageAsync(string message);

        Task<bool> WriteLine(string stringToSend);

        Task<string> ReadUntil(string stopSymbol);

        /// <summary>
        /// The count overload is the one the sensor reader uses to pull fixed-length frames.
        /// </summary>
        Task<byte[]> ReadUntil(uint numberOfBytesToRead);

        Task CloseConnection();
    }
}
