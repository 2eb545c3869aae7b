// Stand-in for a device: the car behind the ELM327 adapter stand-in. It holds what a car file
// says (protocol, battery voltage, mode 01 PID bytes, stored and pending trouble codes) and can be
// changed while the server runs. The file format is described in Program.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Elm327Adapter
{
    public class Car
    {
        private static readonly Regex CodePattern = new Regex("^[PCBU][0-3][0-9A-F]{3}$");

        private readonly object sync = new object();
        private readonly SortedDictionary<byte, byte[]> pids = new SortedDictionary<byte, byte[]>();
        private readonly List<string> storedCodes = new List<string>();
        private readonly List<string> pendingCodes = new List<string>();
        private double voltage = 12.6;

        /// <summary>
        /// A name for the console log; the file's "name" line, or the file name.
        /// </summary>
        public string Name { get; set; } = "car";

        /// <summary>
        /// OBD protocol number 1 to 9 as ATDPN numbers them (6 to 9 are CAN); 0 means the car never
        /// answers, so every request ends in UNABLE TO CONNECT.
        /// </summary>
        public int Protocol { get; set; }

        public bool IsCan => Protocol >= 6 && Protocol <= 9;

        public double Voltage
        {
            get { lock (sync) { return voltage; } }
            set { lock (sync) { voltage = value; } }
        }

        public static Car Load(string path)
        {
            var car = Parse(File.ReadAllText(path));
            if (car.Name == "car")
                car.Name = Path.GetFileNameWithoutExtension(path);
            return car;
        }

        /// <summary>
        /// Reads the car file text. Throws FormatException naming the line that is wrong.
        /// </summary>
        public static Car Parse(string text)
        {
            var car = new Car();
            var protocolGiven = false;
            var lineNumber = 0;

            foreach (var rawLine in text.Split('\n'))
            {
                lineNumber++;
                var line = rawLine;
                var hash = line.IndexOf('#');
                if (hash >= 0)
                    line = line.Substring(0, hash);
                line = line.Trim();
                if (line.Length == 0)
                    continue;

                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var keyword = words[0].ToLowerInvariant();

                try
                {
                    switch (keyword)
                    {
                        case "name":
                            car.Name = line.Substring(words[0].Length).Trim();
                            break;
                        case "protocol":
                            car.Protocol = ParseProtocol(words);
                            protocolGiven = true;
                            break;
                        case "voltage":
                            car.voltage = double.Parse(words[1].TrimEnd('V', 'v'), CultureInfo.InvariantCulture);
                            break;
                        case "stored":
                            car.storedCodes.AddRange(ParseCodes(words.Skip(1)));
                            break;
                        case "pending":
                            car.pendingCodes.AddRange(ParseCodes(words.Skip(1)));
                            break;
                        default:
                            var bytes = ParseHexBytes(words);
                            if (bytes.Length < 2)
                                throw new FormatException("a PID line needs the PID and at least one data byte");
                            if (bytes[0] % 0x20 == 0)
                                throw new FormatException("PIDs 00, 20, 40, 60... are computed from the PIDs listed; do not list them");
                            car.pids[bytes[0]] = bytes.Skip(1).ToArray();
                            break;
                    }
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    throw new FormatException(string.Format("car file line {0}: \"{1}\": {2}", lineNumber, rawLine.Trim(), e.Message));
                }
            }

            if (!protocolGiven)
                throw new FormatException("car file: no \"protocol\" line");

            return car;
        }

        private static int ParseProtocol(string[] words)
        {
            var value = words[1].ToLowerInvariant();
            if (value == "none")
                return 0;

            var number = int.Parse(value, CultureInfo.InvariantCulture);
            if (number < 1 || number > 9)
                throw new FormatException("protocol must be 1 to 9 or none");
            return number;
        }

        public static List<string> ParseCodes(IEnumerable<string> words)
        {
            var codes = new List<string>();
            foreach (var word in words)
            {
                var code = word.ToUpperInvariant();
                if (!CodePattern.IsMatch(code))
                    throw new FormatException("\"" + word + "\" is not a trouble code such as P0133");
                codes.Add(code);
            }
            return codes;
        }

        public static byte[] ParseHexBytes(IEnumerable<string> words)
        {
            return words.Select(word =>
            {
                if (word.Length != 2)
                    throw new FormatException("\"" + word + "\" is not a byte of two hex digits");
                return byte.Parse(word, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }).ToArray();
        }

        /// <summary>
        /// The two bytes of a trouble code as mode 03 and 07 send them: P0133 gives 01 33, C0300
        /// gives 43 00 (letter P, C, B, U = 0 to 3 in the top two bits, then the first digit).
        /// </summary>
        public static byte[] EncodeCode(string code)
        {
            var letter = "PCBU".IndexOf(code[0]);
            var firstNibble = letter * 4 + (code[1] - '0');
            var digits = firstNibble.ToString("X") + code.Substring(2);
            return new[]
            {
                byte.Parse(digits.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                byte.Parse(digits.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Sets (or adds) a PID's data bytes. PIDs 00, 20, 40... are computed and cannot be set.
        /// </summary>
        public void SetPid(byte pid, byte[] data)
        {
            if (pid % 0x20 == 0)
                throw new ArgumentException("PIDs 00, 20, 40, 60... are computed from the PIDs listed");
            if (data == null || data.Length == 0)
                throw new ArgumentException("a PID needs at least one data byte");

            lock (sync)
            {
                pids[pid] = (byte[])data.Clone();
            }
        }

        public void RemovePid(byte pid)
        {
            lock (sync)
            {
                pids.Remove(pid);
            }
        }

        /// <summary>
        /// The PID's data bytes, or null when the car lacks it. PID 01's first byte follows the
        /// stored codes (bit 7 = MIL on when any is stored, bits 0-6 = how many), as in a car.
        /// </summary>
        public byte[] GetPid(byte pid)
        {
            lock (sync)
            {
                if (!pids.TryGetValue(pid, out var data))
                    return null;

                data = (byte[])data.Clone();
                if (pid == 0x01)
                    data[0] = (byte)((storedCodes.Count > 0 ? 0x80 : 0x00) | Math.Min(storedCodes.Count, 0x7F));
                return data;
            }
        }

        public List<byte> ListPids()
        {
            lock (sync)
            {
                return pids.Keys.ToList();
            }
        }

        /// <summary>
        /// The four bytes of support PID 00, 20, 40..., or null when the car does not support that
        /// range's request. SAE J1979 order: bit 7 of byte A is the first PID after the range start,
        /// bit 0 of byte D is the next support PID, set when any later PID is listed.
        /// </summary>
        public byte[] GetSupportBitmap(byte rangeStart)
        {
            lock (sync)
            {
                if (rangeStart != 0 && !pids.Keys.Any(pid => pid > rangeStart))
                    return null;

                var bitmap = new byte[4];
                for (var i = 1; i <= 32; i++)
                {
                    var pid = rangeStart + i;
                    var supported = pid % 0x20 == 0
                        ? pids.Keys.Any(listed => listed > pid)
                        : pids.ContainsKey((byte)pid);
                    if (supported)
                        bitmap[(i - 1) / 8] |= (byte)(0x80 >> ((i - 1) % 8));
                }
                return bitmap;
            }
        }

        public List<string> StoredCodes
        {
            get { lock (sync) { return storedCodes.ToList(); } }
        }

        public List<string> PendingCodes
        {
            get { lock (sync) { return pendingCodes.ToList(); } }
        }

        public void SetStoredCodes(params string[] codes)
        {
            var parsed = ParseCodes(codes);
            lock (sync)
            {
                storedCodes.Clear();
                storedCodes.AddRange(parsed);
            }
        }

        public void SetPendingCodes(params string[] codes)
        {
            var parsed = ParseCodes(codes);
            lock (sync)
            {
                pendingCodes.Clear();
                pendingCodes.AddRange(parsed);
            }
        }

        /// <summary>
        /// What mode 04 does: both code lists are emptied.
        /// </summary>
        public void ClearCodes()
        {
            lock (sync)
            {
                storedCodes.Clear();
                pendingCodes.Clear();
            }
        }

        public string Describe()
        {
            var protocol = Protocol == 0 ? "none (never answers)" : Protocol.ToString(CultureInfo.InvariantCulture);
            var lines = new List<string>
            {
                "car " + Name + ", protocol " + protocol + ", battery " + Voltage.ToString("0.0", CultureInfo.InvariantCulture) + " V",
                "stored: " + string.Join(" ", StoredCodes),
                "pending: " + string.Join(" ", PendingCodes)
            };
            foreach (var pid in ListPids())
                lines.Add(string.Format("PID {0:X2}: {1}", pid, Elm327.FormatBytes(GetPid(pid)).TrimEnd()));
            return string.Join(Environment.NewLine, lines);
        }
    }
}
