using System;
using System.IO;
using AndroidStandIn;
using Jalrevio.Scanner.NeroSimple.Droid;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    /// <summary>
    /// Starts the app as the start command does, on a fresh data folder, and walks the first-start
    /// flow to the Settings page.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        public AppSession(string pairedDevices = "on")
        {
            DataDir = Path.Combine(Path.GetTempPath(), "jalrevio-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            File.WriteAllText(Path.Combine(DataDir, "bluetooth.txt"), pairedDevices);
            Screen = AndroidLauncher.Start(typeof(MainActivity).Assembly, DataDir);
            Answer(AppResources.Welcome, "1");
            Assert.True(Screen.WaitFor(() => Screen.CurrentPage.GetType().Name == "SettingsPage", Wait), Screen.Render());
        }

        public static string CarFile(string name) => Path.Combine(AppContext.BaseDirectory, "cars", name);

        public string DataDir { get; }

        public AppScreen Screen { get; private set; }

        /// <summary>Waits for the dialog with this title, checks it and answers it.</summary>
        public ScreenAlert Answer(string title, string button)
        {
            var alert = Screen.WaitForAlert(Wait);
            Assert.True(alert != null, "no dialog: " + Screen.Render());
            Assert.Equal(title, alert.Title);
            Screen.Answer(button);
            return alert;
        }

        /// <summary>Taps the first item that shows this text.</summary>
        public void Tap(string text)
        {
            Assert.True(Screen.WaitFor(text, Wait), Screen.Render());
            Screen.Tap(Screen.Find(text));
        }

        public void Type(string nearLabel, int offset, string text) => Screen.Type(Screen.Find(nearLabel) + offset, text);

        public void WaitForPage(string name) =>
            Assert.True(Screen.WaitFor(() => Screen.CurrentPage.GetType().Name == name, Wait), Screen.Render());

        /// <summary>From Settings: Wi-Fi to the adapter stand-in at 127.0.0.1 and this port, then back.</summary>
        public void UseWifi(int port)
        {
            Tap(AppResources.WifiSelectedButon_Text);
            Screen.Type(Screen.Find("entry \"35000\""), port.ToString());
            Screen.Back();
            WaitForPage("MainPage");
        }

        /// <summary>From Settings: Wi-Fi to the adapter, Connected, then Connect to ECU until the protocol is found.</summary>
        public void ConnectToEcu(int port)
        {
            UseWifi(port);
            Assert.True(Screen.WaitFor("label \"" + AppResources.Connected + "\"", Wait), Screen.Render());
            Tap(AppResources.connectToECUButton_Text);
            Assert.True(Screen.WaitFor(() => !Screen.Render().Contains(AppResources.testsButton_Text + " \udb80\ude95\" (disabled)"), Wait), Screen.Render());
        }

        /// <summary>Reads paced at 100 ms by one loop: at most about 20 of these requests in two seconds.</summary>
        public static void AssertOneReadLoop(StringWriter log, string request)
        {
            System.Threading.Thread.Sleep(500);
            var before = log.ToString().Split(request).Length;
            System.Threading.Thread.Sleep(2000);
            Assert.InRange(log.ToString().Split(request).Length - before, 1, 25);
        }

        /// <summary>Stops the app as Android does (properties saved) and starts it again on the same data.</summary>
        public void Restart()
        {
            Screen.Stop();
            Screen = AndroidLauncher.Start(typeof(MainActivity).Assembly, DataDir);
        }

        public void Dispose()
        {
            Screen.Stop();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
