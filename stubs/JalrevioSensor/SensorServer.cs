// Stand-in for a device: the Jalrevio add-on sensor. A TCP server on 127.0.0.1 that, to each
// client, streams rounds of 4-byte frames (3, type, two data bytes) every Interval milliseconds
// until the client closes. It is one sensor: the one that sends pressure (type 80), flow (86) and
// alcohol (70) frames, or the high-pressure sensor that sends only high pressure (65) frames.
// Pressure, flow and alcohol are sent as integer and fraction digits (2.5 -> 2, 5; 12.34 -> 12,
// 34), which is how the app reads them back; high pressure as a big-endian 16-bit integer
// (350 -> 01 5E). Nothing the client sends is read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace JalrevioSensor
{
    public class SensorServer : LoopbackServer
    {
        public const byte StartByte = 3;
        public const byte PressureType = 80;
        public const byte FlowType = 86;
        public const byte AlcoholType = 70;
        public const byte HighPressureType = 65;

        /// <summary>
        /// The stray byte SendGarbageOnce puts in the stream; it is not the start byte 3.
        /// </summary>
        public const byte GarbageByte = 0xEE;

        private readonly object sync = new object();
        private double pressure;
        private double flow;
        private double alcohol;
        private double highPressure;
        private int garbagePending;

        /// <summary>
        /// The sensor that sends pressure, flow and alcohol.
        /// </summary>
        /// <param name="pressure">bar, 0 to 255.99</param>
        /// <param name="flow">L/min, 0 to 255.99</param>
        /// <param name="alcohol">% alcohol, 0 to 255.99</param>
        /// <param name="port">Port on 127.0.0.1; 0 picks a free one (read it from Port after Start).</param>
        public SensorServer(double pressure, double flow, double alcohol, int port = 0)
            : base(port)
        {
            this.pressure = pressure;
            this.flow = flow;
            this.alcohol = alcohol;
        }

        /// <summary>
        /// The high-pressure sensor, which sends high pressure alone.
        /// </summary>
        /// <param name="highPressure">bar, whole number 0 to 65535</param>
        /// <param name="port">Port on 127.0.0.1; 0 picks a free one (read it from Port after Start).</param>
        public SensorServer(double highPressure, int port = 0)
            : base(port)
        {
            this.highPressure = highPressure;
            IsHighPressureSensor = true;
        }

        public bool IsHighPressureSensor { get; }

        /// <summary>
        /// Time between rounds of four frames, in milliseconds.
        /// </summary>
        public int Interval { get; set; } = 200;

        public double Pressure
        {
            get { lock (sync) { return pressure; } }
            set { lock (sync) { pressure = value; } }
        }

        public double Flow
        {
            get { lock (sync) { return flow; } }
            set { lock (sync) { flow = value; } }
        }

        public double Alcohol
        {
            get { lock (sync) { return alcohol; } }
            set { lock (sync) { alcohol = value; } }
        }

        public double HighPressure
        {
            get { lock (sync) { return highPressure; } }
            set { lock (sync) { highPressure = value; } }
        }

        /// <summary>
        /// Sets a value this sensor sends by name: pressure, flow or alcohol, or highpressure on the
        /// high-pressure sensor (any case).
        /// </summary>
        public void SetValue(string name, double value)
        {
            var key = name.ToLowerInvariant();
            if (IsHighPressureSensor ? key == "pressure" || key == "flow" || key == "alcohol" : key == "highpressure")
                throw new ArgumentException("this sensor does not send " + key);

            switch (key)
            {
                case "pressure":
                    Pressure = value;
                    break;
                case "flow":
                    Flow = value;
                    break;
                case "alcohol":
                    Alcohol = value;
                    break;
                case "highpressure":
                    HighPressure = value;
                    break;
                default:
                    throw new ArgumentException("no value named " + name + " (pressure, flow, alcohol, highpressure)");
            }
        }

        /// <summary>
        /// The next round starts with one stray byte, so a reader taking 4 bytes at a time loses
        /// sync once and must find the start byte again.
        /// </summary>
        public void SendGarbageOnce()
        {
            Interlocked.Exchange(ref garbagePending, 1);
        }

        /// <summary>
        /// One round: the pressure, flow and alcohol frames (12 bytes), or the high pressure frame
        /// alone (4 bytes).
        /// </summary>
        public byte[] BuildRound()
        {
            if (IsHighPressureSensor)
                return EncodeWord(HighPressureType, HighPressure);

            var round = new List<byte>();
            round.AddRange(EncodeDigits(PressureType, Pressure));
            round.AddRange(EncodeDigits(FlowType, Flow));
            round.AddRange(EncodeDigits(AlcoholType, Alcohol));
            return round.ToArray();
        }

        /// <summary>
        /// A frame whose two data bytes are the integer part and the fraction digits, read back by
        /// the app as "{first}.{second}": 2.5 gives 2, 5 and 12.34 gives 12, 34. A fraction with a
        /// leading zero (2.05) cannot be written so and is rounded to tenths (2.1).
        /// </summary>
        public static byte[] EncodeDigits(byte type, double value)
        {
            var rounded = Math.Round((decimal)Math.Max(0, Math.Min(value, 255.99)), 2, MidpointRounding.AwayFromZero);
            var whole = (int)Math.Floor(rounded);
            var hundredths = (int)((rounded - whole) * 100);

            int fraction;
            if (hundredths % 10 == 0)
                fraction = hundredths / 10;
            else if (hundredths > 10)
                fraction = hundredths;
            else
                fraction = hundredths >= 5 ? 1 : 0;

            return new[] { StartByte, type, (byte)whole, (byte)fraction };
        }

        /// <summary>
        /// A frame whose two data bytes are a big-endian 16-bit whole number: 350 gives 01 5E.
        /// </summary>
        public static byte[] EncodeWord(byte type, double value)
        {
            var word = (int)Math.Round(Math.Max(0, Math.Min(value, 65535)), MidpointRounding.AwayFromZero);
            return new[] { StartByte, type, (byte)(word >> 8), (byte)(word & 0xFF) };
        }

        public string Describe()
        {
            if (IsHighPressureSensor)
                return string.Format(CultureInfo.InvariantCulture,
                    "high-pressure sensor: high pressure {0} bar, every {1} ms", HighPressure, Interval);

            return string.Format(CultureInfo.InvariantCulture,
                "pressure {0} bar, flow {1} L/min, alcohol {2} %, every {3} ms",
                Pressure, Flow, Alcohol, Interval);
        }

        protected override string Title => "Jalrevio sensor stand-in";

        protected override async Task ServeAsync(TcpClient client, int id, CancellationToken token)
        {
            WriteLog(string.Format("[{0}] client connected, streaming", id));
            client.NoDelay = true;
            var stream = client.GetStream();
            while (!token.IsCancellationRequested && client.Connected)
            {
                var round = BuildRound();
                if (Interlocked.Exchange(ref garbagePending, 0) == 1)
                {
                    var withGarbage = new byte[round.Length + 1];
                    withGarbage[0] = GarbageByte;
                    round.CopyTo(withGarbage, 1);
                    round = withGarbage;
                    WriteLog(string.Format("[{0}] sent a stray byte {1:X2}", id, GarbageByte));
                }

                await stream.WriteAsync(round, 0, round.Length, token);
                await Task.Delay(Interval, token);
            }
        }
    }
}
