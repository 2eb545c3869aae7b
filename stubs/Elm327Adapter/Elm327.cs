// Stand-in for a device: the ELM327 chip's command interpreter. It takes one command (the text
// before CR) and gives back the bytes the adapter would send: the echo when echo is on, the reply
// lines, an empty line and the ">" prompt. Lines end in CR, or CR LF after ATL1. Settings (echo,
// linefeeds, headers, protocol) persist across TCP connections, as in an adapter that stays
// powered by the car; ATZ and ATD put them back to the power-up defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Elm327Adapter
{
    public class Elm327
    {
        public const string Version = "ELM327 v1.5";

        private static readonly Dictionary<int, string> ProtocolNames = new Dictionary<int, string>
        {
            { 0, "AUTO" },
            { 1, "SAE J1850 PWM" },
            { 2, "SAE J1850 VPW" },
            { 3, "ISO 9141-2" },
            { 4, "ISO 14230-4 (KWP 5BAUD)" },
            { 5, "ISO 14230-4 (KWP FAST)" },
            { 6, "ISO 15765-4 (CAN 11/500)" },
            { 7, "ISO 15765-4 (CAN 29/500)" },
            { 8, "ISO 15765-4 (CAN 11/250)" },
            { 9, "ISO 15765-4 (CAN 29/250)" }
        };

        private readonly object sync = new object();

        private bool echo;
        private bool linefeeds;
        private bool headers;
        /// <summary>Protocol set by ATSP (0 = automatic search).</summary>
        private int protocolSetting;
        /// <summary>ATSP0 or ATSPA<x>: search the others when the set one does not answer.</summary>
        private bool automatic;
        /// <summary>Protocol in use once the car answered; 0 until then.</summary>
        private int activeProtocol;
        private string lastCommand = string.Empty;

        public Elm327(Car car)
        {
            Car = car;
            Reset();
        }

        public Car Car { get; }

        public bool Echo { get { lock (sync) { return echo; } } }

        public bool Linefeeds { get { lock (sync) { return linefeeds; } } }

        public bool Headers { get { lock (sync) { return headers; } } }

        /// <summary>
        /// Answers one command, given without its CR. Returns everything the adapter sends back,
        /// prompt included.
        /// </summary>
        public string Execute(string command)
        {
            return Respond(command, out _);
        }

        /// <summary>
        /// As Execute, and also hands out the reply lines (without echo and prompt) for the log.
        /// </summary>
        public string Respond(string command, out List<string> lines)
        {
            lock (sync)
            {
                var text = new StringBuilder();
                if (echo)
                    text.Append(command).Append(LineEnd);

                var normalized = new string(command.Where(c => c > ' ').ToArray()).ToUpperInvariant();
                if (normalized.Length == 0)
                    normalized = lastCommand; // an empty command repeats the last one
                else
                    lastCommand = normalized;

                lines = normalized.Length == 0 ? new List<string>() : Answer(normalized);

                foreach (var line in lines)
                    text.Append(line).Append(LineEnd);
                text.Append(LineEnd).Append('>');
                return text.ToString();
            }
        }

        private string LineEnd => linefeeds ? "\r\n" : "\r";

        private void Reset()
        {
            echo = true;
            linefeeds = false;
            headers = false;
            protocolSetting = 0;
            automatic = true;
            activeProtocol = 0;
        }

        protected virtual List<string> Answer(string command)
        {
            if (command == "ATZ")
            {
                // The adapter restarts: two empty lines, then its name.
                Reset();
                return new List<string> { string.Empty, string.Empty, Version };
            }

            if (command.StartsWith("AT", StringComparison.Ordinal))
                return new List<string> { AnswerAt(command.Substring(2)) };

            if (command.Length < 2 || !command.All(Uri.IsHexDigit))
                return new List<string> { "?" };

            return AnswerObd(command);
        }

        private string AnswerAt(string at)
        {
            switch (at)
            {
                case "I":
                    return Version;
                case "D":
                    Reset();
                    return "OK";
                case "E0":
                case "E1":
                    echo = at == "E1";
                    return "OK";
                case "L0":
                case "L1":
                    linefeeds = at == "L1";
                    return "OK";
                case "H0":
                case "H1":
                    // Accepted; the replies are always given without headers.
                    headers = at == "H1";
                    return "OK";
                case "AT0":
                case "AT1":
                case "AT2":
                    return "OK";
                case "RV":
                    return Car.Voltage.ToString("0.0", CultureInfo.InvariantCulture) + "V";
                case "DPN":
                    return (automatic ? "A" : string.Empty) + CurrentProtocol.ToString("X");
                case "DP":
                    return (automatic && CurrentProtocol != 0 ? "AUTO, " : string.Empty) + ProtocolNames[CurrentProtocol];
            }

            if (at.StartsWith("ST", StringComparison.Ordinal) && at.Length >= 3 && at.Length <= 4 && at.Skip(2).All(Uri.IsHexDigit))
                return "OK";

            if (at.StartsWith("SP", StringComparison.Ordinal))
            {
                var value = at.Substring(2);
                var auto = value.StartsWith("A", StringComparison.Ordinal) && value.Length == 2;
                if (auto)
                    value = value.Substring(1);
                if (value.Length == 1 && value[0] >= '0' && value[0] <= '9')
                {
                    protocolSetting = value[0] - '0';
                    automatic = auto || protocolSetting == 0;
                    activeProtocol = 0;
                    return "OK";
                }
            }

            return "?";
        }

        private int CurrentProtocol => activeProtocol != 0 ? activeProtocol : protocolSetting;

        /// <summary>
        /// Before the first request on a protocol the adapter tries the car: a "SEARCHING..." line
        /// when it searches automatically, "BUS INIT: ...OK" when told ISO 9141 or KWP, and
        /// "UNABLE TO CONNECT" when the car does not answer.
        /// </summary>
        private bool Connect(List<string> lines)
        {
            if (activeProtocol != 0)
                return true;

            var carProtocol = Car.Protocol;
            if (protocolSetting != 0 && carProtocol == protocolSetting)
            {
                if (carProtocol >= 3 && carProtocol <= 5)
                    lines.Add("BUS INIT: ...OK");
                activeProtocol = carProtocol;
                return true;
            }

            if (automatic)
            {
                lines.Add("SEARCHING...");
                if (carProtocol != 0)
                {
                    activeProtocol = carProtocol;
                    return true;
                }
            }

            lines.Add("UNABLE TO CONNECT");
            return false;
        }

        private List<string> AnswerObd(string command)
        {
            var lines = new List<string>();
            if (!Connect(lines))
                return lines;

            // Two hex digits of mode, then for mode 01 two of PID; anything after (the app's
            // response-count digit, or further PIDs) is ignored.
            var mode = command.Substring(0, 2);
            switch (mode)
            {
                case "01":
                    lines.Add(command.Length >= 4 ? AnswerMode01(byte.Parse(command.Substring(2, 2), NumberStyles.HexNumber)) : "NO DATA");
                    break;
                case "03":
                    lines.AddRange(CodeLines(0x43, Car.StoredCodes));
                    break;
                case "07":
                    lines.AddRange(CodeLines(0x47, Car.PendingCodes));
                    break;
                case "04":
                    Car.ClearCodes();
                    lines.Add(FormatBytes(new byte[] { 0x44 }));
                    break;
                default:
                    lines.Add("NO DATA");
                    break;
            }
            return lines;
        }

        private string AnswerMode01(byte pid)
        {
            var data = pid % 0x20 == 0 ? Car.GetSupportBitmap(pid) : Car.GetPid(pid);
            if (data == null)
                return "NO DATA";

            return FormatBytes(new[] { (byte)0x41, pid }.Concat(data));
        }

        /// <summary>
        /// Mode 03/07 reply. CAN: the service byte, the count of codes, two bytes a code; up to 7
        /// bytes fit one frame, a longer reply comes as the ELM327 shows ISO-TP messages: a line with
        /// the byte count in three hex digits, then "0:" with the first 6 bytes and "1:", "2:"...
        /// with 7 bytes each, the last one filled up with 00 as the ECU pads its frame. Other
        /// protocols: one line per three codes, the service byte then six bytes, padded with 00.
        /// </summary>
        private List<string> CodeLines(byte service, List<string> codes)
        {
            var codeBytes = codes.SelectMany(Car.EncodeCode).ToList();
            var lines = new List<string>();

            if (Car.IsCan)
            {
                var message = new List<byte> { service, (byte)codes.Count };
                message.AddRange(codeBytes);
                if (message.Count <= 7)
                {
                    lines.Add(FormatBytes(message));
                    return lines;
                }

                lines.Add(message.Count.ToString("X3") + " ");
                var offset = 0;
                for (var frame = 0; offset < message.Count; frame++)
                {
                    var size = frame == 0 ? 6 : 7;
                    var part = message.Skip(offset).Take(size).ToList();
                    while (part.Count < size)
                        part.Add(0x00);
                    offset += size;
                    lines.Add((frame % 16).ToString("X") + ": " + FormatBytes(part));
                }
                return lines;
            }

            do
            {
                var part = codeBytes.Take(6).ToList();
                codeBytes = codeBytes.Skip(6).ToList();
                while (part.Count < 6)
                    part.Add(0x00);
                lines.Add(FormatBytes(new[] { service }.Concat(part)));
            }
            while (codeBytes.Count > 0);
            return lines;
        }

        /// <summary>
        /// Data bytes as the adapter prints them with spaces on: two uppercase hex digits, each
        /// followed by a space (so a line of bytes ends in a space before its CR).
        /// </summary>
        public static string FormatBytes(IEnumerable<byte> bytes)
        {
            var text = new StringBuilder();
            foreach (var b in bytes)
                text.Append(b.ToString("X2")).Append(' ');
            return text.ToString();
        }
    }
}
