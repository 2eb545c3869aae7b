/*
 * Keeps one process-wide link to an ELM327 OBD adapter, sends it text commands and returns the raw
 * replies. GetInstanceAsync builds or replaces the single controller when the adapter
 * configuration changes, and keeps that configuration in a static field that the Wi-Fi path reads.
 * Wi-Fi controllers are ready at once and open their TCP socket on the first message. Bluetooth
 * controllers get the platform helper and become ready only after connectBluetoothTo succeeds.
 * setupELM then sends the initialization commands, and sendMessageAsync routes every later command
 * over the chosen transport.
 */
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.Core.Devices
{
    public enum ELM327NetworkTechnology
    {
        WIFI,
        BLUETOOTH
    }

    /// <summary>
    /// This class holds all that is necessary to communicate with ELM327.
    /// It uses singleton as only one open communication is necessary
    /// </summary>
    public class ELM327Controller
    {
        /// <summary>
        /// Serializes creation and replacement of the singleton across async callers.
        /// </summary>
        private static readonly SemaphoreSlim _createSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Held for each whole Wi-Fi send-and-read, so concurrent commands never interleave on the
        /// socket.
        /// </summary>
        private static readonly object _communicationLocker = new object();

        private static ELM327Controller _instance;

        /// <summary>
        /// Shared by the singleton; each new controller overwrites it in its constructor.
        /// </summary>
        private static ELM327AdapterConfiguration ELM327AdapaterConfiguration;

        public bool ready { get; set; }

        private ELM327NetworkTechnology NetworkTechnology;

        private IBluetoothHelper BluetoothHelper;

        public bool isBluetoothConnected
        {
            get
            {
                if (BluetoothHelper != null && BluetoothHelper.IsConnected)
                    return true;
                return false;
            }
        }

        public bool isBluetoothEnabled
        {
            get
            {
                if (BluetoothHelper != null && BluetoothHelper.IsEnabled)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Copied from the configuration in the constructor; it decides which timing command
        /// setupELM sends.
        /// </summary>
        public ELM327ResponseReadingSpeedOption ResponseReadingSpeedOption { get; } = ELM327ResponseReadingSpeedOption.NORMAL;

        public string messageHistory = string.Empty;

        private TcpClient TcpClient;

        private NetworkStream NetworkStream;

        public int ReadStreamTimeout = -1;

        /// <summary>
        /// Returns null until GetInstanceAsync or RenewInstanceAsync has created a controller.
        /// </summary>
        public static ELM327Controller GetInstance()
        {
            if (_instance == null)
                return null;

            return _instance;
        }

        public static async Task<ELM327Controller> RenewInstanceAsync(ELM327AdapterConfiguration adapterConfiguration)
        {
            // The previous controller is marked not ready and its Wi-Fi socket closed, as when the
            // configuration changes.
            _instance?.IsNotSetup();
            _instance?.closeWifiConnection();
            _instance = null;
            // Because _instance is null here, GetInstanceAsync always builds a fresh controller,
            // even for an unchanged configuration.
            return await GetInstanceAsync(adapterConfiguration);
        }

        public static async Task<ELM327Controller> GetInstanceAsync(ELM327AdapterConfiguration adapterConfiguration)
        {
            // Checked once before and once after taking the semaphore, so callers that queue
            // behind a creation reuse its controller instead of building another.
            if (_instance == null || !adapterConfiguration.Equals(ELM327AdapaterConfiguration))
            {
                await _createSemaphore.WaitAsync();
                try
                {
                    if (_instance == null || !adapterConfiguration.Equals(ELM327AdapaterConfiguration))
                    {
                        if (_instance != null && !adapterConfiguration.Equals(ELM327AdapaterConfiguration))
                        {
                            // The old instance is marked not ready and its Wi-Fi socket closed so
                            // holders of a stale reference stop using it.
                            _instance.IsNotSetup();
                            _instance.closeWifiConnection();
                        }

                        _instance = new ELM327Controller(adapterConfiguration);

                        if (adapterConfiguration.ELM327NetworkTechnology == ELM327NetworkTechnology.BLUETOOTH)
                        {
                            // Only Bluetooth controllers get a helper; on Wi-Fi controllers it
                            // stays null.
                            _instance.BluetoothHelper = DependencyService.Get<IBluetoothHelper>();
                        }
                        else
                        {
                            //set ready forcibly only for WiFi
                            _instance.IsSetup();
                        }
                    }
                }
                finally
                {
                    _createSemaphore.Release();
                }
            }

            return _instance;
        }

        private ELM327Controller(ELM327AdapterConfiguration adapterConfiguration)
        {
            ELM327AdapaterConfiguration = adapterConfiguration;
            NetworkTechnology = adapterConfiguration.ELM327NetworkTechnology;
            this.ResponseReadingSpeedOption = adapterConfiguration.ResponseReadingSpeedOption;
        }

        /// <summary>
        /// To be configured after connectiong to ELM327
        /// </summary>
        /// <returns></returns>
        private void IsSetup()
        {
            ready = true;
        }

        private void IsNotSetup()
        {
            ready = false;
        }

        /// <summary>
        /// Closes the Wi-Fi socket; the next message opens a new connection.
        /// </summary>
        private void closeWifiConnection()
        {
            NetworkStream?.Dispose();
            TcpClient?.Close();
            NetworkStream = null;
            TcpClient = null;
        }

        /// <summary>
        /// To be configured after connectiong to ELM327
        /// </summary>
        /// <returns></returns>
        public Task setupELM()
        {
            return Task.Run(async () =>
            {
                // Commands are awaited one at a time in this order. An exception from any of them
                // ends the sequence and leaves ready unchanged.
                await sendMessageAsync("atd");//reset all
                await sendMessageAsync("atz");//reset all
                await sendMessageAsync("ate0");//echo off
                await sendMessageAsync("atl1");//linefeeds on
                await sendMessageAsync("atspa0");//Use automatic protocol
                // Turns header bytes off in replies.
                await sendMessageAsync("ath0");

                if (ResponseReadingSpeedOption == ELM327ResponseReadingSpeedOption.NORMAL)
                    await sendMessageAsync("atat2");
                else if (ResponseReadingSpeedOption == ELM327ResponseReadingSpeedOption.SLOW)
                    await sendMessageAsync("atat0");

                /// all good
                ready = true;
                return;
            });
        }

        public async Task<string> sendMessageAsync(string message)
        {
            string data;
            // Any technology other than WIFI goes to the Bluetooth path.
            if (NetworkTechnology == ELM327NetworkTechnology.WIFI)
            {
                data = await sendMessageToWifiAdapterAsync(message);
            }
            else
            {
                data = await sendMessageToBluetoothAdapterAsync(message);
            }
            return data;
        }

        public async Task<double?> readVoltage()
        {
            double result = -1;
            string data = await sendMessageAsync("atrv");

            // When ModuleDiagTools.checkIfError flags the reply, null is returned instead of a
            // voltage.
            if (ModuleDiagTools.checkIfError(data))
                return null;

            data = ModuleDiagTools.removeEndOfResponseChars(data);

            // Control characters are stripped from the text before 'V', and the rest is parsed
            // with en-US rules. "12.3V" gives 12.3 whatever the device culture, and text that does
            // not parse gives null.
            if (double.TryParse(Regex.Replace(data.Substring(0, data.IndexOf('V')), @"\p{C}+", string.Empty), NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out result))
                return result;

            return null;
        }

        public async Task<bool> connectBluetoothTo (string bluetoothAddress, bool force = false)
        {
            // Returns false without trying when Bluetooth is off. A successful connection marks
            // the controller ready.
            if (BluetoothHelper.IsEnabled)
            {
                bool res = await BluetoothHelper.ConnectBluetoothTo(bluetoothAddress, force);
                if (res)
                    IsSetup();

                return res;
            }
            return false;
        }

        private async Task<string> sendMessageToBluetoothAdapterAsync(string message)
        {
            if (BluetoothHelper.IsConnected)
            {
                return await BluetoothHelper.SendMessageAsync(message);
            }

            // Sending with no open Bluetooth link throws IOException instead of returning a reply.
            throw new IOException("Bluetooth not connected");
        }

        public async Task<bool> disconnectBluetooth()
        {
            // ready is cleared only when the helper reports the link closed. The return value says
            // whether it is closed.
            await BluetoothHelper.CloseConnection();
            if (!BluetoothHelper.IsConnected)
                IsNotSetup();

            return !BluetoothHelper.IsConnected;
        }

        private async Task<string> sendMessageToWifiAdapterAsync(string message, bool parse = false)
        {
            // The blocking socket work runs on a pool thread. The adapter receives the command
            // followed by CR and LF.
            var result = await Task.Run(async () => await sendMessageToWifiAdapter(message + "\r\n", parse));
            return result;
        }

        private async Task<string> sendMessageToWifiAdapter(string message, bool parse = false)
        {
            string data = string.Empty;

            try
            {
                int port = ELM327AdapaterConfiguration.TCPPort; //this port is fixed on the ELM327 configuration.
                lock (_communicationLocker)
                {
                    // The socket and stream are opened lazily and reused for later commands until
                    // a failure or a closed connection drops them.
                    if (TcpClient == null)
                        TcpClient = new TcpClient(ELM327AdapaterConfiguration.ServerIPAddress, port);
                    // Commands are sent as ASCII bytes.
                    Byte[] sendbytes = Encoding.ASCII.GetBytes(message);

                    if (NetworkStream == null)
                        NetworkStream = TcpClient.GetStream();
                    Thread.Sleep(5);
                    NetworkStream.Write(sendbytes, 0, sendbytes.Length);
                    Thread.Sleep(5);
                    sendbytes = new Byte[256];
                    int bytes;
                    int attemptToReceive = 0;
                    // Reads 256-byte chunks until the '>' prompt arrives or 10 reads have been
                    // made. Each Read blocks until data or the socket closes; a closed socket
                    // ends the reads and is dropped, so the next message connects again.
                    do
                    {
                        attemptToReceive++;
                        bytes = NetworkStream.Read(sendbytes, 0, sendbytes.Length);
                        if (bytes == 0)
                        {
                            closeWifiConnection();
                            break;
                        }

                        data += Encoding.ASCII.GetString(sendbytes, 0, bytes);
                    }
                    while (!data.Contains(">") && attemptToReceive < 10);

                    // When no '>' prompt has arrived, a fixed NO DATA reply ending in '>' is
                    // returned, so callers parse it like an adapter answer. Ten 256-byte reads cap
                    // one reply at 2,560 bytes.
                    if (!data.Contains(">"))
                        data = "NO DATA\r\n\r\n>\r\n";
                }
            }
            catch (Exception t)
            {
                // A failed exchange drops the socket too, so the next message connects again.
                closeWifiConnection();
                throw t;
            }

            // Every Wi-Fi reply gets a trailing newline.
            return data + "\n";
        }
    }
}
