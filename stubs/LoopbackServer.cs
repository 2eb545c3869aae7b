// Stand-in helper: the shared TCP-on-127.0.0.1 part of the device stand-ins (stubs/Elm327Adapter,
// stubs/JalrevioSensor), compiled into each. It listens, accepts clients one after another (or at
// once), serves each until it closes and logs; a stand-in says how a client is served. It also runs
// a stand-in from the command line, with console commands on standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public abstract class LoopbackServer : IDisposable
    {
        private readonly int requestedPort;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private CancellationTokenSource cancellation;
        private int clientCount;

        /// <param name="port">Port on 127.0.0.1; 0 picks a free one (read it from Port after Start).</param>
        protected LoopbackServer(int port)
        {
            requestedPort = port;
        }

        /// <summary>
        /// The port listened on; known after Start.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Where the stand-in logs; Console.Error by default, TextWriter.Null for none.
        /// </summary>
        public TextWriter Log { get; set; } = Console.Error;

        /// <summary>
        /// What the stand-in is, for the log line once listening.
        /// </summary>
        protected abstract string Title { get; }

        public void Start()
        {
            if (listener != null)
                return;

            cancellation = new CancellationTokenSource();
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            WriteLog(string.Format("{0} listening on 127.0.0.1:{1}", Title, Port));
            _ = AcceptLoopAsync(listener, cancellation.Token);
        }

        public void Stop()
        {
            if (listener == null)
                return;

            cancellation.Cancel();
            listener.Stop();
            listener = null;
            lock (clients)
            {
                foreach (var client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Runs until Ctrl+C, "quit" (or "exit"), or the end of standard input; with noConsole standard
        /// input is not read and only Ctrl+C ends it. Every other console line goes to command, split
        /// into words; what it throws for a bad line is printed.
        /// </summary>
        public void RunFromConsole(string description, bool noConsole, Action<string[]> command)
        {
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            Start();
            Console.Error.WriteLine(description);

            if (!noConsole)
            {
                var consoleThread = new Thread(() => RunConsole(command, stop)) { IsBackground = true };
                consoleThread.Start();
            }

            stop.Wait();
            Stop();
        }

        /// <summary>
        /// Serves one client until it closes; the connection is closed and logged afterwards.
        /// </summary>
        protected abstract Task ServeAsync(TcpClient client, int id, CancellationToken token);

        protected void WriteLog(string text)
        {
            var log = Log;
            if (log == null)
                return;
            lock (log)
            {
                log.WriteLine(text);
                log.Flush();
            }
        }

        private static void RunConsole(Action<string[]> command, ManualResetEventSlim stop)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;

                var name = words[0].ToLowerInvariant();
                if (name == "quit" || name == "exit")
                    break;

                try
                {
                    command(words);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    Console.Error.WriteLine("? " + e.Message);
                }
            }

            // "quit", or the end of standard input.
            stop.Set();
        }

        private async Task AcceptLoopAsync(TcpListener server, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await server.AcceptTcpClientAsync(token);
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    return;
                }
                catch (SocketException)
                {
                    return;
                }

                lock (clients)
                {
                    clients.Add(client);
                }
                var id = Interlocked.Increment(ref clientCount);
                _ = ServeUntilClosedAsync(client, id, token);
            }
        }

        private async Task ServeUntilClosedAsync(TcpClient client, int id, CancellationToken token)
        {
            try
            {
                await ServeAsync(client, id, token);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is OperationCanceledException || e is ObjectDisposedException)
            {
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }
                client.Close();
                WriteLog(string.Format("[{0}] client closed", id));
            }
        }
    }
}
