// Stand-in for a device: the ELM327 OBD-II adapter, plugged into a car described by a car file.
// It is a TCP server on 127.0.0.1 that answers the app as the adapter does (over Wi-Fi: Settings,
// 127.0.0.1 and the port; over Bluetooth: a paired device whose port is this one).
//
// Run:   dotnet run --project stubs/Elm327Adapter -- <car file> [port] [--no-console]
//        e.g. dotnet run --project stubs/Elm327Adapter -- stubs/Elm327Adapter/cars/can-car.txt 35000
// The port is 35000 when not given; 0 picks a free one. It runs until Ctrl+C, "quit", or the end of
// standard input (with --no-console standard input is not read and only Ctrl+C ends it). Every
// command and reply is logged to standard error.
//
// Car file: one item a line, "#" starts a comment, case does not matter.
//   name Demo car                 a name for the log (optional)
//   protocol 6                    OBD protocol 1-9 as ATDPN numbers them (1 J1850 PWM, 2 J1850 VPW,
//                                 3 ISO 9141-2, 4 KWP 5 baud, 5 KWP fast, 6-9 CAN);
//                                 "protocol none" = the car never answers (UNABLE TO CONNECT)
//   voltage 12.6                  battery voltage, the ATRV reply
//   05 7B                         a mode 01 PID the car supports: the PID, then its data bytes in
//   0C 1A F8                      hex (05 7B = coolant 0x7B - 40 = 83 °C; 0C 1A F8 = 1726 rpm).
//                                 PIDs 00, 20, 40, 60 are not listed: they are computed from the
//                                 PIDs that are. PID 01's first byte follows the stored codes.
//   stored P0133 P0300            stored trouble codes (mode 03); may repeat, the lists add up
//   pending P0171                 pending trouble codes (mode 07)
//
// What it answers (commands end at CR; spaces and LF are ignored; any case):
//   ATZ, ATI -> ELM327 v1.5        ATD, ATE0/1, ATL0/1, ATH0/1, ATSP<x>, ATSPA<x>, ATAT<n>, ATST<hh> -> OK
//   ATRV -> 12.6V                  ATDPN -> A6 (the A when searched automatically), ATDP -> its name
//   01<pid>[count] -> 41 <pid> <bytes>, or NO DATA for a PID the car lacks; the first request after
//     ATZ/ATD/ATSP0/ATSPA0 is preceded by SEARCHING...
//   03 / 07 -> stored / pending codes (CAN: count first, multi-frame when over 7 bytes;
//     others: lines of three codes), 04 -> 44 and both lists cleared; anything else -> ?
// Echo is on and linefeeds off at power-up and after ATZ/ATD; headers are never shown.
//
// Console commands while running (standard input):
//   set 05 A0        set a PID's data bytes (adds the PID if the car lacked it)
//   remove 0C        the car no longer supports a PID
//   stored P0133 ... replace the stored codes (none given = no codes); pending ... likewise
//   voltage 13.9     battery voltage
//   show             print the car;  help;  quit
using System;
using System.Globalization;
using System.Linq;

namespace Elm327Adapter
{
    public class Program
    {
        public const int DefaultPort = 35000;

        public static int Main(string[] args)
        {
            var noConsole = args.Contains("--no-console");
            var positional = args.Where(arg => !arg.StartsWith("--", StringComparison.Ordinal)).ToArray();
            if (positional.Length < 1 || positional.Length > 2)
            {
                Console.Error.WriteLine("usage: Elm327Adapter <car file> [port] [--no-console]");
                return 2;
            }

            Car car;
            int port = DefaultPort;
            try
            {
                car = Car.Load(positional[0]);
                if (positional.Length == 2)
                    port = int.Parse(positional[1], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            using (var server = new AdapterServer(car, port))
            {
                server.RunFromConsole(car.Describe(), noConsole, words => RunCommand(server, words));
            }
            return 0;
        }

        private static void RunCommand(AdapterServer server, string[] words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "set":
                    var bytes = Car.ParseHexBytes(words.Skip(1));
                    server.Car.SetPid(bytes[0], bytes.Skip(1).ToArray());
                    Console.Error.WriteLine("PID {0:X2} = {1}", bytes[0], Elm327.FormatBytes(bytes.Skip(1)).TrimEnd());
                    break;
                case "remove":
                    server.Car.RemovePid(Car.ParseHexBytes(words.Skip(1))[0]);
                    Console.Error.WriteLine("removed");
                    break;
                case "stored":
                    server.Car.SetStoredCodes(words.Skip(1).ToArray());
                    Console.Error.WriteLine("stored: " + string.Join(" ", server.Car.StoredCodes));
                    break;
                case "pending":
                    server.Car.SetPendingCodes(words.Skip(1).ToArray());
                    Console.Error.WriteLine("pending: " + string.Join(" ", server.Car.PendingCodes));
                    break;
                case "voltage":
                    server.Car.Voltage = double.Parse(words[1], CultureInfo.InvariantCulture);
                    Console.Error.WriteLine("battery " + server.Car.Voltage.ToString("0.0", CultureInfo.InvariantCulture) + " V");
                    break;
                case "show":
                    Console.Error.WriteLine(server.Car.Describe());
                    break;
                default:
                    Console.Error.WriteLine("commands: set PP BB [BB..], remove PP, stored CODES, pending CODES, voltage V, show, quit");
                    break;
            }
        }
    }
}
