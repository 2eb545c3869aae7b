// Stand-in for Android: the app's private data folder and the other settings a phone would give
// the app (where the paired-devices list lives), plus logcat.
using System;
using System.IO;

namespace AndroidStandIn
{
    /// <summary>
    /// Where the app keeps its data here. The folder comes from the JALREVIO_DATA_DIR environment
    /// variable (or the launcher's argument), default ./appdata under the current directory.
    /// XDG_DATA_HOME is pointed at it, so Environment.SpecialFolder.LocalApplicationData (the
    /// app's database) lands there too, as does Application.Properties (PropertyStore.forms) and
    /// logcat.txt. Delete the folder to start as a fresh install.
    /// </summary>
    public static class AndroidEnvironment
    {
        public const string DataDirVariable = "JALREVIO_DATA_DIR";
        public const string BluetoothFileVariable = "JALREVIO_BLUETOOTH_FILE";
        public const string AdapterAddressVariable = "JALREVIO_ELM327_ADDRESS";

        /// <summary>The app's data folder (absolute).</summary>
        public static string DataDir { get; private set; }

        /// <summary>The paired-devices file: JALREVIO_BLUETOOTH_FILE, default bluetooth.txt in the data folder.</summary>
        public static string BluetoothFile { get; private set; }

        public static string PropertiesFile => Path.Combine(DataDir, "PropertyStore.forms");

        public static string LogcatFile => Path.Combine(DataDir, "logcat.txt");

        /// <summary>The data folder a start without an explicit folder uses.</summary>
        public static string DefaultDataDir()
        {
            var fromEnv = Environment.GetEnvironmentVariable(DataDirVariable);
            return string.IsNullOrWhiteSpace(fromEnv) ? Path.Combine(Directory.GetCurrentDirectory(), "appdata") : fromEnv;
        }

        internal static void Set(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir ?? DefaultDataDir());
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
            // The adapter's default Wi-Fi address points at this machine, where its stand-in listens.
            if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(AdapterAddressVariable)))
                Environment.SetEnvironmentVariable(AdapterAddressVariable, "127.0.0.1");
            var bt = Environment.GetEnvironmentVariable(BluetoothFileVariable);
            BluetoothFile = string.IsNullOrWhiteSpace(bt) ? Path.Combine(DataDir, "bluetooth.txt") : Path.GetFullPath(bt);
        }
    }

    /// <summary>Stand-in for logcat: a text file in the data folder.</summary>
    internal static class Logcat
    {
        private static readonly object Gate = new object();

        public static void WriteLine(string line)
        {
            var dir = AndroidEnvironment.DataDir;
            if (dir == null) return;
            lock (Gate)
            {
                try { File.AppendAllText(AndroidEnvironment.LogcatFile, $"{DateTime.Now:HH:mm:ss.fff} {line}{Environment.NewLine}"); }
                catch (IOException) { }
            }
        }
    }

    /// <summary>A TextWriter onto logcat: in the console program, the app's Console output goes here, as on a phone.</summary>
    internal sealed class LogcatWriter : TextWriter
    {
        private readonly System.Text.StringBuilder _line = new System.Text.StringBuilder();
        public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;

        public override void Write(char value)
        {
            lock (_line)
            {
                if (value == '\n') { Logcat.WriteLine("I/mono-stdout: " + _line.ToString().TrimEnd('\r')); _line.Clear(); }
                else _line.Append(value);
            }
        }
    }
}
