/*
 * Wraps an Android Bluetooth adapter as an RFCOMM serial link that sends text commands and reads
 * replies ending in a '>' prompt. ConnectBluetoothTo must run first, because it opens the socket
 * and stores the input and output streams that the write and read methods use. SendMessageAsync
 * pairs one WriteLine with one ReadUntil. A static semaphore holds that pair for its full span,
 * and a static lock guards each single stream call, so both are shared by every instance. Failures
 * are logged or caught and reported as false, empty text or a partly filled buffer rather than
 * thrown.
 */
using Android.Bluetooth;
using Java.Util;
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Jalrevio.Scanner.NeroSimple.Droid
{
    public class BluetoothHelper : IBluetoothHelper, IAsyncInitialization
    {
        /// <summary>
        /// Nothing needs to be awaited at startup, so the constructor sets this to an already
        /// completed task.
        /// </summary>
        public Task Initialization { get; set; }
        public BluetoothAdapter mBluetoothAdapter;
        private BluetoothSocket mBluetoothSocket;

        private System.IO.Stream mInputStream;
        private System.IO.Stream mOutputStream;

        private UUID myUUID = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
        public string mAddress { get; private set; }

        /// <summary>
        /// True only while a socket exists and reports itself connected; ConnectBluetoothTo uses it
        /// to decide whether to reconnect.
        /// </summary>
        public bool IsConnected => mBluetoothSocket != null && mBluetoothSocket.IsConnected;

        /// <summary>
        /// Static, so all instances share it: one thread at a time may touch the socket or its
        /// streams.
        /// </summary>
        private static volatile object CommunicationLocker = new object();
        /// <summary>
        /// Allows one request at a time and is held across the whole write-then-read pair in
        /// SendMessageAsync.
        /// </summary>
        private static volatile SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public BluetoothHelper()
        {
            mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            Initialization = Task.CompletedTask;
        }

        public bool IsAvailable
        {
            get
            {
                if (mBluetoothAdapter == null) return false;
                return true;
            }
        }

        public bool IsEnabled
        {
            get
            {
                if (mBluetoothAdapter == null) return false;
                if (mBluetoothAdapter.IsEnabled) return true;

                return false;
            }
        }

        public async Task<List<BondedBluetoothDevice>> ListPairedDevices()
        {
            // Copies the name and address of each bonded device; no discovery or connection
            // happens here.
            List<BluetoothDevice> blueItems = mBluetoothAdapter.BondedDevices.ToList<BluetoothDevice>();

            List<BondedBluetoothDevice> itemList = blueItems.Select(bd => new BondedBluetoothDevice
            {
                Name = bd.Name,
                Address = bd.Address,

            }).ToList();

            return itemList;
        }

        /// <summary>
        /// With force false, an open connection is kept and true is returned without touching the
        /// socket. With force true, any socket is closed and a new one is opened. Any exception
        /// while connecting yields false.
        /// </summary>
        public async Task<bool> ConnectBluetoothTo(string Address, bool force = false)
        {
            return await Task.Run(() =>
            {
                try
                {
                    lock (CommunicationLocker)
                    {
                        if (IsConnected && force)
                        {
                            mBluetoothSocket.Close();
                        }

                        if ((mBluetoothSocket == null || !IsConnected) || force)
                        {
                            // Stored before the attempt, so it holds the last address tried even
                            // if the connection fails.
                            mAddress = Address;
                            BluetoothDevice dispostivo = this.mBluetoothAdapter.GetRemoteDevice(Address);
                            Android.Util.Log.Debug("CDC", "device obtained");
                            // A socket left from an earlier attempt is closed before it is
                            // replaced. The UUID above is the serial port service class, which
                            // serial adapters advertise for RFCOMM links.
                            mBluetoothSocket?.Close();
                            // The insecure variant opens the RFCOMM channel without requiring an
                            // authenticated, encrypted link.
                            mBluetoothSocket = dispostivo.CreateInsecureRfcommSocketToServiceRecord(this.myUUID);
                            Android.Util.Log.Debug("CDC", "BT Socket created");

                            // Cancelar el discovery al conectar
                            BluetoothAdapter.DefaultAdapter.CancelDiscovery();
                            Android.Util.Log.Debug("CDC", "Discovery canceled");

                            // Blocking call, which is why the whole method runs inside Task.Run.
                            mBluetoothSocket.Connect();
                            Android.Util.Log.Debug("CDC", "Connection established");

                            mInputStream = mBluetoothSocket.InputStream;
                            mOutputStream = mBluetoothSocket.OutputStream;
                        }

                        return true;
                    }
                }
                catch (IOException ex)
                {
                    Android.Util.Log.Debug("CDC", "DoInBackground exception catch. e: " + ex.Message);
                    return false;
                }
                catch (Java.IO.IOException ex)
                {
                    Android.Util.Log.Debug("CDC", "DoInBackground exception catch. e: " + ex.Message);
                    return false;
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Debug("CDC", "DoInBackground exception catch. e: " + ex.Message);
                    return false;
                }

            });
        }

        public async Task<bool> WriteLine(string stringToSend)
        {
            // A CR LF pair ends each command, so "ATZ" goes out as 5 ASCII bytes.
            var data = Encoding.ASCII.GetBytes(stringToSend + "\r\n");

            try
            {
                lock (CommunicationLocker)
                {
                    mOutputStream.Write(data, 0, data.Length);
                }

                return true;
            }
            catch (IOException ex)
            {
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        public async Task<string> ReadUntil(string stopSymbol)
        {
            string responseData = string.Empty;

            try
            {
                lock (CommunicationLocker)
                {
                    try
                    {
                        // A 5000 ms timeout keeps one Read from blocking forever on streams that
                        // accept it; the catch covers streams that do not.
                        mInputStream.ReadTimeout = 5000;
                    }
                    catch (Exception ex)
                    {
                        //No todos lo soportan
                    }

                    byte[] buffer = new byte[256];
                    int bytes;
                    int numReads = 0;
                    // Each pass reads up to 256 bytes and appends them. The loop stops once '>'
                    // has arrived or after 30 reads, so one reply is capped at 7680 bytes.
                    do
                    {
                        numReads++;
                        bytes = mInputStream.Read(buffer, 0, buffer.Length);
                        responseData += Encoding.ASCII.GetString(buffer, 0, bytes);
                    } while (!responseData.Contains(">") && numReads < 30);

                    // When the cap is reached without the prompt the whole reply is replaced by
                    // this fixed text, which itself ends in the prompt, so callers parse it like a
                    // normal adapter answer.
                    if (!responseData.Contains(">"))//Si en 30 intentos
                    {
                        responseData = "NO DATA\r\n\r\n>\r\n";
                    }

                }
            }
            catch (Exception ex)
            {

            }

            // A newline is added to every result, including the fixed text and the empty string
            // left by an exception.
            return responseData + "\n";

        }

        /// <summary>
        /// The semaphore keeps one caller's command and reply from interleaving with another's. A
        /// null message is sent as an empty line, and a failed write returns an empty string.
        /// </summary>
        public async Task<string> SendMessageAsync(string message)
        {
            return await Task.Run(async () =>
            {
                string responseData = string.Empty;
                try
                {
                    await semaphoreSlim.WaitAsync();
                    responseData = string.Empty;
                    if (await WriteLine(message ?? ""))
                    {
                        responseData = await ReadUntil(">");
                    }
                }
                finally
                {
                    semaphoreSlim.Release();
                }
                return responseData;
            });


        }

        public async Task CloseConnection()
        {
            await Task.Run(() =>
            {
                try
                {
                    // Only the socket is closed; the stream fields keep their old references until
                    // the next connect replaces them.
                    mBluetoothSocket.Close();
                }
                catch (IOException ex)
                {
                    Android.Util.Log.Debug("CDC", "Could not close the connect socket", ex);
                }
            });
        }

        /// <summary>
        /// Fills a buffer of exactly the requested size. For example, asking for 10 bytes when the
        /// first read returns 4 makes the next read start at offset 4 for up to 6 bytes. After 30
        /// reads or an exception, the unfilled tail stays zero.
        /// </summary>
        public async Task<Byte[]> ReadUntil(uint numberOfBytesToRead)
        {
            byte[] buffer = new byte[numberOfBytesToRead];
            try
            {
                lock (CommunicationLocker)
                {
                    try
                    {
                        mInputStream.ReadTimeout = 5000;
                    }
                    catch (Exception ex)
                    {
                        //No todos lo soportan
                    }

                    int bytes = 0;
                    long bytesReadCount = 0;
                    int numReads = 0;
                    do
                    {
                        numReads++;
                        // The offset and count advance with bytesReadCount, so later reads fill
                        // the rest of the buffer instead of overwriting it.
                        bytes = mInputStream.Read(buffer, (int)bytesReadCount, (int)((long)numberOfBytesToRead - bytesReadCount));
                        bytesReadCount += bytes;
                    } while (bytesReadCount < (long)numberOfBytesToRead && numReads < 30);
                }
            }
            catch (Exception ex)
            {

            }

            return buffer;
        }
    }
}
