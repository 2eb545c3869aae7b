using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag.Implementations;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Answers one command on a listener at 127.0.0.1 and returns what the controller read.
        /// </summary>
        private static async Task<double?> ReadVoltageAnswering(string reply)
        {
            // Port 0 lets the operating system choose a free port; the chosen one is read back
            // from LocalEndpoint below, so no fixed port has to be free.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var config = new ELM327AdapterConfiguration
                {
                    ELM327NetworkTechnology = ELM327NetworkTechnology.WIFI,
                    ServerIPAddress = "127.0.0.1",
                    TCPPort = ((IPEndPoint)listener.LocalEndpoint).Port
                };
                // The listener is already started, so a connection the controller opens here is
                // queued by the operating system until AcceptTcpClientAsync in the server task
                // takes it.
                var controller = await ELM327Controller.RenewInstanceAsync(config);
                var server = Task.Run(async () =>
                {
                    using (var client = await listener.AcceptTcpClientAsync())
                    {
                        var stream = client.GetStream();
                        var command = new StringBuilder();
                        var buffer = new byte[64];
                        // TCP may split a command over several reads, so bytes are accumulated
                        // until the carriage return that ends a command has arrived.
                        while (!command.ToString().Contains("\r"))
                            command.Append(Encoding.ASCII.GetString(buffer, 0, await stream.ReadAsync(buffer, 0, buffer.Length)));
                        // This assertion runs inside the server task; a failure faults that task
                        // and only surfaces when it is awaited below.
                        Assert.StartsWith("atrv", command.ToString());
                        var bytes = Encoding.ASCII.GetBytes(reply);
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        // Keeps the connection open briefly after the reply, so the controller can
                        // read it before the client is disposed and the socket closes.
                        await Task.Delay(200);
                    }
                });
                var voltage = await controller.readVoltage();
                // Awaiting the server after the read makes any assertion failure inside it fail
                // the test.
                await server;
                return voltage;
            }
            finally
            {
                // Stopping in finally frees the port even when the controller or the server task
                // throws.
                listener.Stop();
            }
        }

        [Fact]
        public async Task ReadsBatteryVoltageOverWifi()
        {
            // The reply carries the line ending, a blank line and the '>' prompt; readVoltage must
            // cut them and the trailing V to parse 12.6.
            Assert.Equal(12.6, await ReadVoltageAnswering("12.6V\r\n\r\n>"));
        }

        [Fact]
        public async Task AdapterErrorReplyGivesNoVoltage()
        {
            // An error reply yields null rather than an exception, since a throw here would fail
            // the test instead of reaching Assert.Null.
            Assert.Null(await ReadVoltageAnswering("?\r\n\r\n>"));
        }

        [Fact]
        public async Task SupportedVariablesFollowTheSupportBitmaps()
        {
            // SAE J1979 support bitmaps: the most significant bit of each range's first byte is
            // its first PID.
            using (var adapter = new Elm327Adapter.AdapterServer(Elm327Adapter.Car.Parse("protocol 6\n01 00 07 65 00\n05 7B\n0C 1A F8\n21 00 0C")) { Log = TextWriter.Null })
            {
                adapter.Start();
                var config = new ELM327AdapterConfiguration { ELM327NetworkTechnology = ELM327NetworkTechnology.WIFI, ServerIPAddress = "127.0.0.1", TCPPort = adapter.Port };
                var obdii = new OBDII { elm327Controller = await ELM327Controller.RenewInstanceAsync(config) };

                // The ECU connection is made first, through the same controller the listing then
                // uses to query the car.
                Assert.True(await obdii.connectToECU());
                var variables = await obdii.listAvailableVariablesAsync();

                // Sorted before comparing, so the order in which variables come back does not
                // matter; these are database variable ids, which need not equal PID numbers.
                Assert.Equal(new[] { 1, 5, 12, 40, 41 }, variables.Select(v => v.Variable_Id).OrderBy(id => id));
            }
        }

        [Fact]
        public async Task WifiLinkConnectsAgainAfterTheAdapterClosesIt()
        {
            var car = Elm327Adapter.Car.Parse("protocol 6\n05 7B");
            using (var adapter = new Elm327Adapter.AdapterServer(car) { Log = TextWriter.Null })
            {
                adapter.Start();
                var config = new ELM327AdapterConfiguration { ELM327NetworkTechnology = ELM327NetworkTechnology.WIFI, ServerIPAddress = "127.0.0.1", TCPPort = adapter.Port };
                var controller = await ELM327Controller.RenewInstanceAsync(config);
                // The emulated adapter's answer to 'ati' contains ELM327, which shows the link
                // carries an exchange end to end.
                Assert.Contains("ELM327", await controller.sendMessageAsync("ati"));

                // The adapter restarts: the exchange that finds the link closed fails, the next connects again.
                adapter.Stop();
                // The replacement server reuses the old port, so the controller's stored
                // configuration reaches it unchanged.
                using (var back = new Elm327Adapter.AdapterServer(car, adapter.Port) { Log = TextWriter.Null })
                {
                    back.Start();
                    // Record.ExceptionAsync absorbs whatever the first exchange does, throw or
                    // not; only the second exchange must succeed.
                    await Record.ExceptionAsync(() => controller.sendMessageAsync("ati"));
                    Assert.Contains("ELM327", await controller.sendMessageAsync("ati"));
                }
            }
        }

        [Fact]
        public void ResponseRules()
        {
            // Terminators and the prompt are cut; a reply without them is kept as it is.
            Assert.Equal("41 0C 1A F8", ModuleDiagTools.removeEndOfResponseChars("41 0C 1A F8\r\n\r\n>"));
            // A reply with nothing to cut comes back unchanged rather than shortened.
            Assert.Equal("OK", ModuleDiagTools.removeEndOfResponseChars("OK"));

            var bytes = ModuleDiagTools.removeEndOfResponseCharsAndParseBytes("41 0C 1A F8\r\n\r\n>");
            // removeFirstTwoBytes drops the 0x41 and 0x0C at the front, leaving only the two data
            // bytes.
            Assert.Equal(new byte[] { 0x1A, 0xF8 }, ModuleDiagTools.removeFirstTwoBytes(bytes));
            // Assert.Throws requires exactly System.Exception, not a subclass, so the parser must
            // throw that type for a non-hex token.
            Assert.Throws<System.Exception>(() => ModuleDiagTools.parseBytesFromString("41 0C ZZ"));
            // The second argument caps how many bytes are parsed from the front: 2 keeps 0x41 and
            // 0x0C and ignores the rest.
            Assert.Equal(new byte[] { 0x41, 0x0C }, ModuleDiagTools.parseBytesFromString("41 0C 1A F8", 2));

            // Both the NO DATA text and a bare '?' count as errors, with their terminators still
            // attached.
            Assert.True(ModuleDiagTools.checkIfError("NO DATA\r\n\r\n>"));
            Assert.True(ModuleDiagTools.checkIfError("?\r\n\r\n>"));
            Assert.False(ModuleDiagTools.checkIfError("41 05 7B\r\n\r\n>"));
        }
    }
}
