using System.IO;
using Elm327Adapter;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    public class ConnectionTests
    {
        private static string CarFile(string name) => Path.Combine(System.AppContext.BaseDirectory, "cars", name);

        [Fact]
        public void WifiWatchAndConnectToEcu()
        {
            using (var adapter = new AdapterServer(CarFile("can-car.txt")) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                adapter.Start();
                app.UseWifi(adapter.Port);

                // The connection watch sends ATI and turns the light green.
                Assert.True(app.Screen.WaitFor("green_light", AppSession.Wait), app.Screen.Render());
                Assert.True(app.Screen.WaitFor("label \"" + AppResources.Connected + "\"", AppSession.Wait), app.Screen.Render());

                app.Tap(AppResources.connectToECUButton_Text);
                Assert.True(app.Screen.WaitFor("ISO 15765-4 CAN (11 bit ID, 500 kbaud)", AppSession.Wait), app.Screen.Render());
                Assert.True(app.Screen.WaitFor(() => !app.Screen.Render().Contains(AppResources.readAndClearDTCButton_Text + " \udb84\uddbe\" (disabled)"), AppSession.Wait), app.Screen.Render());

                // The adapter goes away: the watch turns back to Disconnected.
                adapter.Stop();
                Assert.True(app.Screen.WaitFor("label \"" + AppResources.Disconnected + "\"", System.TimeSpan.FromSeconds(30)), app.Screen.Render());
                Assert.Empty(app.Screen.Errors);
            }
        }
    }
}
