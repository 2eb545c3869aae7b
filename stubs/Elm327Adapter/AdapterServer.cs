// Stand-in for a device: the ELM327 adapter's Wi-Fi side, a TCP server on 127.0.0.1. Each client
// is served until it closes; several may connect one after another (or at once), all talking to
// the same adapter. A command ends at CR; LF and other control characters are ignored.
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace Elm327Adapter
{
    public class AdapterServer : LoopbackServer
    {
        /// <param name="car">The car the adapter is plugged into.</param>
        /// <param name="port">Port on 127.0.0.1; 0 picks a free one (read it from Port after Start).</param>
        public AdapterServer(Car car, int port = 0)
            : this(new Elm327(car), port)
        {
        }

        public AdapterServer(Elm327 adapter, int port = 0)
            : base(port)
        {
            Adapter = adapter;
        }

        public AdapterServer(string carFilePath, int port = 0)
            : this(Car.Load(carFilePath), port)
        {
        }

        public Car Car => Adapter.Car;

        public Elm327 Adapter { get; }

        protected override string Title => "ELM327 stand-in for " + Car.Name;

        protected override async Task ServeAsync(TcpClient client, int id, CancellationToken token)
        {
            WriteLog(string.Format("[{0}] client connected", id));
            var stream = client.GetStream();
            var buffer = new byte[256];
            var command = new StringBuilder();
            while (!token.IsCancellationRequested)
            {
                var count = await stream.ReadAsync(buffer, 0, buffer.Length, token);
                if (count == 0)
                    break;

                for (var i = 0; i < count; i++)
                {
                    var c = (char)buffer[i];
                    if (c == '\r')
                    {
                        var reply = Adapter.Respond(command.ToString(), out var lines);
                        WriteLog(string.Format("[{0}] -> {1}", id, command));
                        WriteLog(string.Format("[{0}] <- {1}", id, string.Join(" | ", lines.Where(line => line.Length > 0).Select(line => line.TrimEnd()))));
                        command.Clear();
                        var bytes = Encoding.ASCII.GetBytes(reply);
                        await stream.WriteAsync(bytes, 0, bytes.Length, token);
                    }
                    else if (c >= ' ' && c < 0x7F)
                    {
                        command.Append(c);
                    }
                }
            }
        }
    }
}
