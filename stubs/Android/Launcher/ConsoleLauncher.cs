// Stand-in for Android: the phone itself for a user at a terminal - starts the app as Android does
// (AndroidLauncher), prints the screen (AppScreen.Render) and reads the user's touches as commands
// from standard input, on a thread other than the app's main thread.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace AndroidStandIn
{
    public static class ConsoleLauncher
    {
        private const string Help =
            "commands: tap N | type N TEXT | toggle N | pick N I | back | show | quit   (a dialog: answer with its number or button text)";

        /// <summary>
        /// The program's entry: args may hold "--data DIR" (else JALREVIO_DATA_DIR, else ./appdata).
        /// </summary>
        public static int Run(Assembly appAssembly, string[] args)
        {
            string dataDir = null;
            for (int i = 0; i < args.Length; i++)
            {
                if ((args[i] == "--data" || args[i] == "-d") && i + 1 < args.Length) dataDir = args[++i];
                else if (args[i] == "--help" || args[i] == "-h")
                {
                    Console.WriteLine("usage: [--data DIR]   data folder (default: $" + AndroidEnvironment.DataDirVariable + " or ./appdata)");
                    Console.WriteLine(Help);
                    return 0;
                }
            }

            Console.OutputEncoding = Encoding.UTF8;
            var screenOut = Console.Out;
            // As on a phone, what the app writes to the console goes to logcat, not to the screen.
            Console.SetOut(new LogcatWriter());

            var printLock = new object();
            long changedAt = 0;
            bool busy = true;
            bool quitting = false;
            void Print(string text)
            {
                lock (printLock)
                {
                    screenOut.WriteLine();
                    screenOut.Write(text);
                    screenOut.Flush();
                }
            }

            var activityType = AndroidLauncher.FindMainLauncher(appAssembly);
            screenOut.WriteLine($"Android stand-in: starting {activityType.FullName} (data folder: {Path.GetFullPath(dataDir ?? AndroidEnvironment.DefaultDataDir())})");
            AppScreen screen;
            try
            {
                screen = AndroidLauncher.Start(appAssembly, dataDir);
            }
            catch (Exception ex)
            {
                screenOut.WriteLine("The app failed to start (on a phone: it closes at once):");
                screenOut.WriteLine(ex);
                return 1;
            }
            screen.Changed += () => Interlocked.Exchange(ref changedAt, DateTime.UtcNow.Ticks);
            screenOut.WriteLine(Help);

            // Dialogs and pages that open by themselves (after a delay, a timer) are printed when the
            // screen has been still for a moment.
            var printer = new Thread(() =>
            {
                while (!screen.IsStopped)
                {
                    Thread.Sleep(100);
                    var at = Interlocked.Read(ref changedAt);
                    if (at == 0 || busy || DateTime.UtcNow.Ticks - at < TimeSpan.FromMilliseconds(400).Ticks) continue;
                    Interlocked.Exchange(ref changedAt, 0);
                    try { Print(screen.Render()); } catch (InvalidOperationException) { }
                }
                // The app closed itself (Activity.Finish / QuitApplication): the process ends, as on a phone.
                if (!quitting)
                {
                    lock (printLock) screenOut.WriteLine("(the app has closed)");
                    // Environment.Exit ends the whole process here, unlike Android, where
                    // finishing the last activity destroys the activity but leaves the process
                    // running until the system reclaims it.
                    Environment.Exit(0);
                }
            }) { IsBackground = true, Name = "screen" };

            Thread.Sleep(800);
            Print(screen.Render());
            Interlocked.Exchange(ref changedAt, 0);
            busy = false;
            printer.Start();

            string line;
            while (!screen.IsStopped && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (screen.IsStopped) break;
                busy = true;
                try
                {
                    var note = Execute(screen, line, out bool quit);
                    if (quit) { quitting = true; break; }
                    if (note != null) lock (printLock) screenOut.WriteLine("> " + note);
                    Thread.Sleep(400);
                    Interlocked.Exchange(ref changedAt, 0);
                    if (!screen.IsStopped) Print(screen.Render());
                }
                catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is FormatException)
                {
                    lock (printLock) screenOut.WriteLine("> " + ex.Message);
                }
                finally
                {
                    busy = false;
                }
            }

            quitting = true;
            screen.Stop();
            lock (printLock) screenOut.WriteLine("(the app has closed)");
            return 0;
        }

        private static string Execute(AppScreen screen, string line, out bool quit)
        {
            quit = false;
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = parts[0].ToLowerInvariant();
            int Number(int i) => parts.Length > i && int.TryParse(parts[i], out var n)
                ? n : throw new FormatException($"usage: {command} N ...");

            if (command == "quit" || command == "exit") { quit = true; return null; }
            if (command == "show") return null;
            if (command == "help") return Help;
            var alert = screen.PendingAlert;
            if (alert != null)
            {
                bool isCommand = command == "tap" || command == "type" || command == "toggle" || command == "pick" || command == "back";
                if (isCommand)
                    return "A dialog is open: answer it first (its button's number or text).";
                return screen.Answer(line);
            }

            switch (command)
            {
                case "tap": return screen.Tap(Number(1));
                case "type":
                    var text = parts.Length > 2 ? parts[2] : "";
                    return screen.Type(Number(1), text);
                case "toggle": return screen.Toggle(Number(1));
                case "pick":
                    if (parts.Length < 3 || !int.TryParse(parts[2].Trim(), out var index)) throw new FormatException("usage: pick N I");
                    return screen.Pick(Number(1), index);
                case "back": return screen.Back();
                default: return "unknown command. " + Help;
            }
        }
    }
}
