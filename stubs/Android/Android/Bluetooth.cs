// Stand-in for Android: Android.Bluetooth (BluetoothAdapter, BluetoothDevice, BluetoothSocket) as
// 001's BluetoothHelper calls it. The adapter's state and paired devices come from the
// paired-devices file (see AndroidEnvironment.BluetoothFile); a device's RFCOMM socket is a TCP
// connection to 127.0.0.1 at the port the file gives for it.
//
// File format (read again on every call, so edits take effect at once):
//   first line:  on | off | none     (none = the phone has no Bluetooth adapter)
//   then lines:  NAME ADDRESS PORT   (NAME may contain spaces; ADDRESS as 00:1D:A5:68:98:8B)
//   blank lines and lines starting with # are ignored. A missing file means "on", nothing paired.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using AndroidStandIn;

namespace Android.Bluetooth
{
    /// <summary>Stand-in for Android.Bluetooth.BluetoothAdapter.</summary>
    public sealed class BluetoothAdapter
    {
        private static readonly Regex AddressPattern = new Regex("^[0-9A-F]{2}(:[0-9A-F]{2}){5}$");

        private BluetoothAdapter() { }

        /// <summary>Null when the phone has no Bluetooth (file's first line "none").</summary>
        public static BluetoothAdapter DefaultAdapter =>
            PairedDevicesFile.Read().State == "none" ? null : new BluetoothAdapter();

        public bool IsEnabled => PairedDevicesFile.Read().State == "on";

        /// <summary>The paired devices; Android returns an empty set while Bluetooth is off.</summary>
        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                var file = PairedDevicesFile.Read();
                if (file.State != "on") return new List<BluetoothDevice>();
                return file.Devices.Select(d => new BluetoothDevice(d.Address, d.Name)).ToList();
            }
        }

        /// <summary>As Android: any well-formed address gives a device, paired or not.</summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !AddressPattern.IsMatch(address))
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            var known = PairedDevicesFile.Read().Devices.FirstOrDefault(d => d.Address == address);
            return new BluetoothDevice(address, known?.Name);
        }

        public bool CancelDiscovery() => IsEnabled;
    }

    /// <summary>Stand-in for Android.Bluetooth.BluetoothDevice.</summary>
    public sealed class BluetoothDevice
    {
        internal BluetoothDevice(string address, string name)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; }
        public string Name { get; }

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);
    }

    /// <summary>
    /// Stand-in for Android.Bluetooth.BluetoothSocket: a TCP connection to 127.0.0.1 at the port the
    /// paired-devices file gives for the device.
    /// </summary>
    public sealed class BluetoothSocket : IDisposable
    {
        private readonly BluetoothDevice _device;
        private TcpClient _client;
        private bool _closed;

        internal BluetoothSocket(BluetoothDevice device) => _device = device;

        public BluetoothDevice RemoteDevice => _device;

        /// <summary>As Android's: true after Connect until Close (a peer hang-up is not noticed).</summary>
        public bool IsConnected => _client != null && !_closed;

        public Stream InputStream { get; private set; }
        public Stream OutputStream { get; private set; }

        /// <summary>Fails with Java.IO.IOException, as Android's, when nothing answers.</summary>
        public void Connect()
        {
            if (_closed) throw new Java.IO.IOException("socket closed");
            var file = PairedDevicesFile.Read();
            if (file.State != "on") throw new Java.IO.IOException("Bluetooth is off");
            var entry = file.Devices.FirstOrDefault(d => d.Address == _device.Address);
            if (entry == null)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            var client = new TcpClient();
            try
            {
                client.Connect("127.0.0.1", entry.Port);
            }
            catch (SocketException ex)
            {
                client.Dispose();
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1", ex);
            }
            _client = client;
            var net = client.GetStream();
            InputStream = new JavaStream(net, reading: true);
            OutputStream = new JavaStream(net, reading: false);
        }

        public void Close()
        {
            _closed = true;
            _client?.Close();
        }

        public void Dispose() => Close();
    }

    /// <summary>
    /// The socket's streams as Xamarin.Android gives them (InputStreamInvoker/OutputStreamInvoker):
    /// reads block until data arrives, 0 at end of stream, and timeouts are not supported (setting
    /// ReadTimeout throws InvalidOperationException). A closed or broken link fails with a
    /// System.IO.IOException whose inner exception is the Java.IO.IOException, as the invokers wrap it.
    /// </summary>
    internal sealed class JavaStream : Stream
    {
        private readonly NetworkStream _inner;
        private readonly bool _reading;

        public JavaStream(NetworkStream inner, bool reading)
        {
            _inner = inner;
            _reading = reading;
        }

        public override bool CanRead => _reading;
        public override bool CanWrite => !_reading;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!_reading) throw new NotSupportedException();
            try { return _inner.Read(buffer, offset, count); }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                throw new IOException("socket closed", new Java.IO.IOException("socket closed", ex));
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_reading) throw new NotSupportedException();
            try { _inner.Write(buffer, offset, count); }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                throw new IOException("Broken pipe", new Java.IO.IOException("Broken pipe", ex));
            }
        }

        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    internal sealed class PairedDevicesFile
    {
        internal sealed class Entry
        {
            public string Name;
            public string Address;
            public int Port;
        }

        public string State = "on";
        public List<Entry> Devices = new List<Entry>();

        public static PairedDevicesFile Read()
        {
            var result = new PairedDevicesFile();
            var path = AndroidEnvironment.BluetoothFile;
            if (path == null || !File.Exists(path)) return result;
            bool first = true;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (first)
                {
                    first = false;
                    result.State = line.ToLowerInvariant();
                    continue;
                }
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3 || !int.TryParse(parts[parts.Length - 1], out var port)) continue;
                result.Devices.Add(new Entry
                {
                    Name = string.Join(" ", parts.Take(parts.Length - 2)),
                    Address = parts[parts.Length - 2].ToUpperInvariant(),
                    Port = port,
                });
            }
            return result;
        }
    }
}
