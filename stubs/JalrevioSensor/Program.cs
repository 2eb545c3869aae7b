// Stand-in for a device: the Jalrevio add-on sensor. It is a TCP server on 127.0.0.1 that streams
// the sensor's 4-byte frames; the app reaches it over Bluetooth, as a paired device (marked as the
// Jalrevio sensor) whose port is this one. One sensor per run: by default the one that sends
// pressure, flow and alcohol; with --highpressure, the high-pressure sensor that sends only that.
//
// Run:   dotnet run --project stubs/JalrevioSensor -- [port] [--pressure 2.5] [--flow 12.3]
//            [--alcohol 27] [--interval 200] [--no-console]
//   or:  dotnet run --project stubs/JalrevioSensor -- [port] --highpressure 350 [--interval 200]
//            [--no-console]
// e.g.   dotnet run --project stubs/JalrevioSensor -- 35001 --pressure 2.5 --flow 12.3 --alcohol 27
//        dotnet run --project stubs/JalrevioSensor -- 35001 --highpressure 350
// The port is 35001 when not given; 0 picks a free one. Values not given take those above. It runs
// until Ctrl+C, "quit", or the end of standard input (with --no-console standard input is not read
// and only Ctrl+C ends it).
//
// Console commands while running (standard input):
//   set pressure 3.1     (or flow, alcohol; set highpressure on the high-pressure sensor)
//   garbage              send one stray byte, so the app's reader must find the frames again
//   show;  help;  quit
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JalrevioSensor
{
    public class Program
    {
        public const int DefaultPort = 35001;

        public static int Main(string[] args)
        {
            var port = DefaultPort;
            var noConsole = false;
            var values = new Dictionary<string, double>
            {
                { "pressure", 2.5 },
                { "flow", 12.3 },
                { "alcohol", 27 },
                { "highpressure", 350 }
            };
            var interval = 200;
            var highPressureSensor = false;
            var otherValueGiven = false;

            try
            {
                for (var i = 0; i < args.Length; i++)
                {
                    var arg = args[i];
                    if (arg == "--no-console")
                        noConsole = true;
                    else if (arg == "--interval")
                        interval = int.Parse(args[++i], CultureInfo.InvariantCulture);
                    else if (arg.StartsWith("--", StringComparison.Ordinal) && values.ContainsKey(arg.Substring(2).ToLowerInvariant()))
                    {
                        var name = arg.Substring(2).ToLowerInvariant();
                        values[name] = double.Parse(args[++i], CultureInfo.InvariantCulture);
                        if (name == "highpressure")
                            highPressureSensor = true;
                        else
                            otherValueGiven = true;
                    }
                    else if (!arg.StartsWith("--", StringComparison.Ordinal))
                        port = int.Parse(arg, CultureInfo.InvariantCulture);
                    else
                        throw new FormatException("unknown option " + arg);
                }
                if (highPressureSensor && otherValueGiven)
                    throw new FormatException("one sensor per run: --highpressure alone, or --pressure, --flow and --alcohol");
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: JalrevioSensor [port] [--pressure P] [--flow F] [--alcohol A] [--interval MS] [--no-console]");
                Console.Error.WriteLine("   or: JalrevioSensor [port] --highpressure H [--interval MS] [--no-console]   (the high-pressure sensor)");
                return 2;
            }

            using (var server = highPressureSensor
                ? new SensorServer(values["highpressure"], port)
                : new SensorServer(values["pressure"], values["flow"], values["alcohol"], port))
            {
                server.Interval = interval;
                server.RunFromConsole(server.Describe(), noConsole, words => RunCommand(server, words));
            }
            return 0;
        }

        private static void RunCommand(SensorServer server, string[] words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "set":
                    server.SetValue(words[1], double.Parse(words[2], CultureInfo.InvariantCulture));
                    Console.Error.WriteLine(server.Describe());
                    break;
                case "garbage":
                    server.SendGarbageOnce();
                    break;
                case "show":
                    Console.Error.WriteLine(server.Describe());
                    break;
                default:
                    Console.Error.WriteLine(server.IsHighPressureSensor
                        ? "commands: set highpressure VALUE, garbage, show, quit"
                        : "commands: set pressure|flow|alcohol VALUE, garbage, show, quit");
                    break;
            }
        }
    }
}
