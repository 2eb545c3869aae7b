/*
 * Streams readings from a Bluetooth sensor board. A background loop reads fixed-length frames,
 * decodes each with JalrevioSensorParser and publishes the sensor key and value on an Rx subject.
 * A frame that does not decode makes the loop discard bytes until the next frame lines up. Reading
 * can start only after connectBluetoothTo has succeeded, and StartReading creates or restarts the
 * loop while the link is up.
 */
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.Core.Devices
{
    /// <summary>
    /// Keys shared by the parser, the published tuples and SensorIdx.
    /// </summary>
    internal static class PSRConstants
    {
        public static readonly string pressure = "pressure";
        public static readonly string flow = "flow";
        public static readonly string alcohol = "alcohol";
        public static readonly string highPressure = "highPressure";
    }

    public class JalrevioSensorReader
    {
        private IBluetoothHelper BluetoothHelper;

        private bool _IsSetup = false;

        /// <summary>
        /// message <$pressure, $flow, $alcohol>
        /// </summary>
        public Subject<(string sensorType, decimal value)> SensorStream = new Subject<(string sensorType, decimal value)>();

        /// <summary>
        /// Each index maps to the Variables entry whose Variable_Id is -(index + 1): pressure 0
        /// goes to -1 and high pressure 3 goes to -4.
        /// </summary>
        public Dictionary<string, int> SensorIdx = new Dictionary<string, int>()
        {
            {PSRConstants.pressure, 0 },
            {PSRConstants.flow, 1 },
            {PSRConstants.alcohol, 2 },
            {PSRConstants.highPressure, 3},
        };

        /// <summary>
        /// A dropped link makes this false even while _IsSetup stays true, so the loop idles until
        /// the link returns.
        /// </summary>
        public bool IsSetup => _IsSetup && IsBluetoothConnected;

        public bool IsBluetoothConnected
        {
            get
            {
                if (BluetoothHelper != null && BluetoothHelper.IsConnected)
                    return true;
                return false;
            }
        }
        public bool IsBluetoothEnabled
        {
            get
            {
                if (BluetoothHelper != null && BluetoothHelper.IsEnabled)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Token of the most recent loop. StartReading checks it to decide whether the previous
        /// loop must be awaited.
        /// </summary>
        public CancellationToken cancellationToken;

        /// <summary>
        /// The cold task that starts the read loop; its result is the running loop.
        /// </summary>
        public Task<Task> ReadTask { get; private set; }

        /// <summary>
        /// Definitions of the four sensors. Their texts follow CoreStartup.AppCultureInfo as it
        /// stands when the reader is built.
        /// </summary>
        public readonly IList<Variable> Variables = new List<Variable>
        {
            new Variable
            {
                Variable_Id = -1,
                Var_Desc = CoreStartup.AppCultureInfo == "en"? "Pressure": "Pressão",
                Eng_Unit = "bar",
                Is_Plottable = true,
                Min = 0,
                Max = 10
            },
            new Variable
            {
                Variable_Id = -2,
                Var_Desc = CoreStartup.AppCultureInfo == "en"? "Flow": "Vazão",
                Eng_Unit = "L/min",
                Is_Plottable = true,
                Min = 0,
                Max = 10
            },
            new Variable
            {
                Variable_Id = -3,
                Var_Desc = CoreStartup.AppCultureInfo == "en"? "Fuel Analysis": "Análise Combustível",
                Eng_Unit = CoreStartup.AppCultureInfo == "en"? "% alcohol": "% álcool",
                Is_Plottable = true,
                Min = 0,
                Max = 100
            },
            new Variable
            {
                Variable_Id = -4,
                Var_Desc = CoreStartup.AppCultureInfo == "en"? "High Pressure Sensor": "Sensor de Alta Pressão",
                Eng_Unit = "bar",
                Is_Plottable = true,
                Min = 0,
                Max = 1600
            }
        };

        public string MessageHistory { get; private set; } = "start";

        public JalrevioSensorReader()
        {
            // The helper comes from DependencyService at construction. A reader built without one
            // reports not connected.
            BluetoothHelper = DependencyService.Get<IBluetoothHelper>();
        }

        /// <summary>
        /// Replaces the stream, so earlier subscribers see no more values; the loop publishes only
        /// on the stream made here. The task is created cold and started by StartReading. If it is
        /// not connected, the loop spins without delay until cancelled.
        /// </summary>
        private Task<Task> newReadTask(uint rxBlockLength, CancellationToken ct)
        {
            cancellationToken = ct;
            // The local copy ties this loop to its own subject, even after a later call replaces
            // SensorStream.
            var sensorStream = SensorStream = new Subject<(string sensorType, decimal value)>();
            return new Task<Task>(async () =>
            {
                try
                {
                    byte[] rx;
                    while (!ct.IsCancellationRequested)
                    {
                        if (IsBluetoothConnected && IsSetup)
                        {
                            // Started before the read, so each pass lasts at least 15 ms counting
                            // the read. A 4 ms read is followed by an 11 ms wait.
                            Task delayTask = Task.Delay(15);

                            rx = await BluetoothHelper.ReadUntil(rxBlockLength);

                            var (key, value) = JalrevioSensorParser.Parse(rx);

                            if (key != string.Empty)
                            {
                                sensorStream.OnNext((key, value));
                            }
                            else
                            {
                                //some bytes might've been lost
                                MessageHistory += "attempting to sync..." + Environment.NewLine;
                                MessageHistory = MessageHistory.LimitLenghtAt(500);

                                await AttemptSyncingImpure(rx);
                            }

                            await delayTask;
                        }
                    }

                    // Cancellation completes the stream. Any exception, whether from the read, the
                    // parse or the resync, ends the loop and reaches subscribers through OnError.
                    sensorStream.OnCompleted();
                }
                catch (Exception ex)
                {
                    sensorStream.OnError(ex);
                }
            }, ct);
        }

        private async Task AttemptSyncingImpure(byte[] rx)
        {
            Func<uint, Task> discardBytes = async (uint nbBytes) => {
                await BluetoothHelper.ReadUntil(nbBytes);
            };

            /// meaning controlByte comes in the middle of the message (+ up to 7 bytes ahead have been already fetched)
            int controlByteIdx = Array.IndexOf(rx, (byte) 3);
            MessageHistory += $"controlByteIdx: {controlByteIdx}{Environment.NewLine}";
            MessageHistory = MessageHistory.LimitLenghtAt(500);

            // With fixed-length frames, skipping controlByteIdx bytes makes the next read start on
            // a frame. In the 4-byte frame [7, 9, 3, 4] the 3 is at index 2, so 2 bytes are
            // discarded. A 3 at index 0, or no 3 at all (-1), discards a single byte.
            uint numberOfBytesToDiscard = (uint)(controlByteIdx <= 0? 1 : controlByteIdx);
            await discardBytes(numberOfBytesToDiscard);
        }

        /// <summary>
        /// Restarts a created task or builds a new one. When the previous token was cancelled, the
        /// old loop is awaited before the new one starts so two readers never share the link; the
        /// new stream is in place before that wait. The returned task starts the loop.
        /// </summary>
        public async Task<Task> StartReading(uint rxBlockLength, CancellationToken ct)
        {
            this.MessageHistory = "";
            if (IsBluetoothConnected && IsSetup)
            {
                // A task built earlier but never started runs as it is, unless the new token is
                // already cancelled.
                if (ReadTask?.Status == TaskStatus.Created && !ct.IsCancellationRequested)
                {
                    ReadTask.Start();
                }
                else
                {
                    // On the first call ReadTask is null and the stored token is default, so no
                    // previous loop is awaited.
                    var previousLoop = cancellationToken.IsCancellationRequested ? ReadTask.Unwrap() : null;

                    ReadTask = newReadTask(rxBlockLength, ct);
                    if (previousLoop != null)
                        await previousLoop;
                    ReadTask.Start();
                }
                // The result is the outer task, and unwrapping it gives the running loop itself.
                return ReadTask;
            }

            // Starting a reader that is not connected and set up throws, with a message in the app
            // language.
            throw new Exception(CoreStartup.AppCultureInfo == "en"? "Reader not setup or bluetooth not connected" : "Algo deu errado com o Leitor ou o Bluetooth está desconectado");
        }

        public async Task<bool> connectBluetoothTo(string bluetoothAddress, bool force = false)
        {
            if (BluetoothHelper.IsEnabled)
            {
                bool res = await BluetoothHelper.ConnectBluetoothTo(bluetoothAddress, force);
                // _IsSetup is set only by a successful connect, and cleared when a disconnect
                // leaves the link closed.
                if (res)
                    _IsSetup = true;

                return res;
            }
            return false;
        }

        public async Task<bool> disconnectBluetooth()
        {
            await BluetoothHelper.CloseConnection();
            if (!BluetoothHelper.IsConnected)
                _IsSetup = false;

            return !BluetoothHelper.IsConnected;
        }
    }
}
