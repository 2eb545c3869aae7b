using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Elm327Adapter;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    public class ConnectionTests
    {
        private const string Protocol = "label \"ISO 15765-4 CAN (11 bit ID, 500 kbaud)\"";

        [Fact]
        public void WifiWatchConnectToEcuAndAskAgain()
        {
            var log = new StringWriter();
            using (var adapter = new AdapterServer(AppSession.CarFile("can-car.txt")) { Log = TextWriter.Synchronized(log) })
            using (var app = new AppSession())
            {
                adapter.Start();
                // The connection watch (ATI) turns the light green; Connect to ECU finds the protocol.
                app.ConnectToEcu(adapter.Port);
                Assert.Contains("green_light", app.Screen.Render());
                Assert.True(app.Screen.WaitFor(Protocol, AppSession.Wait), app.Screen.Render());

                // A protocol is found already: the app asks again, and No keeps it without a new search.
                app.Tap(AppResources.connectToECUButton_Text);
                Assert.Equal(AppResources.AlreadyConnectedMessage, app.Answer(AppResources.Alert, AppResources.NoKeepConnection).Message);
                Thread.Sleep(1500);
                Assert.Single(Regex.Matches(log.ToString(), "-> 0100"));
                Assert.True(app.Screen.WaitFor(Protocol, AppSession.Wait), app.Screen.Render());

                // The adapter restarts: the watch turns Disconnected, then Connected, and Connect to ECU
                // finds the protocol through the renewed link, the one link the adapter serves.
                adapter.Stop();
                var backLog = new StringWriter();
                using (var back = new AdapterServer(AppSession.CarFile("can-car.txt"), adapter.Port) { Log = TextWriter.Synchronized(backLog) })
                {
                    back.Start();
                    Assert.True(app.Screen.WaitFor("label \"" + AppResources.Disconnected + "\"", TimeSpan.FromSeconds(30)), app.Screen.Render());
                    Assert.True(app.Screen.WaitFor("label \"" + AppResources.Connected + "\"", AppSession.Wait), app.Screen.Render());
                    app.Tap(AppResources.connectToECUButton_Text);
                    Assert.True(app.Screen.WaitFor(Protocol, AppSession.Wait), app.Screen.Render());
                    Assert.DoesNotContain("[2]", backLog.ToString());

                    // The adapter goes away: the watch turns back to Disconnected.
                    back.Stop();
                    Assert.True(app.Screen.WaitFor("label \"" + AppResources.Disconnected + "\"", TimeSpan.FromSeconds(30)), app.Screen.Render());
                    Assert.Empty(app.Screen.Errors);
                }
            }
        }

        [Fact]
        public void ProtocolNotFoundWhenTheCarNeverAnswers()
        {
            using (var adapter = new AdapterServer(AppSession.CarFile("no-answer-car.txt")) { Log = TextWriter.Null })
            using (var app = new AppSession())
            {
                adapter.Start();
                app.UseWifi(adapter.Port);
                Assert.True(app.Screen.WaitFor("label \"" + AppResources.Connected + "\"", AppSession.Wait), app.Screen.Render());
                app.Tap(AppResources.connectToECUButton_Text);
                Assert.True(app.Screen.WaitFor("label \"" + AppResources.ProtocolNotFound + "\"", TimeSpan.FromSeconds(40)), app.Screen.Render());
                Assert.Empty(app.Screen.Errors);
            }
        }
    }
}
