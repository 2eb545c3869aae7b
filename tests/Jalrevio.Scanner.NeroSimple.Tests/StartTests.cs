/*
 * Launches the app twice through AndroidLauncher against the same temporary data folder. The first
 * launch must show the main page, the welcome alert and a copied database file, then reach
 * SettingsPage once the alert is answered. The second launch must show no alert and have
 * FirstTimeBoot cleared. The folder is deleted afterwards.
 */
using System;
using System.IO;
using System.Linq;
using AndroidStandIn;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.Droid;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Xamarin.Forms;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    /// <summary>
    /// Starts the app as the README's start command does (AndroidLauncher: MainActivity on the
    /// Android stand-in), without the console.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// One 15-second limit shared by every wait except the short no-alert check on the second
        /// launch.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        [Fact]
        public void FirstStartWelcomesAndOpensSettings_RestartDoesNotWelcomeAgain()
        {
            // A new GUID in "N" form gives each run its own empty folder, which is what makes the
            // first launch count as a first start.
            var dataDir = Path.Combine(Path.GetTempPath(), "jalrevio-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var screen = AndroidLauncher.Start(typeof(MainActivity).Assembly, dataDir))
                {
                    // The main page with its buttons.
                    Assert.True(screen.WaitFor("Settings", Wait), screen.Render());
                    Assert.Equal("MainPage", screen.CurrentPage.GetType().Name);
                    Assert.Contains(screen.Items(), i => i.Contains("button \"" + AppResources.connectToECUButton_Text));
                    Assert.True(screen.Find("button \"" + AppResources.settingsButton_Text) > 0, screen.Render());

                    // Fresh data folder: the welcome alert, the database copied, then Settings.
                    var alert = screen.WaitForAlert(Wait);
                    Assert.NotNull(alert);
                    Assert.Equal(AppResources.Welcome, alert.Title);
                    Assert.True(File.Exists(Path.Combine(dataDir, Constants.DatabaseFilename)));
                    screen.Answer("1");
                    // Waits on a predicate, so it passes as soon as the current page's type name
                    // becomes SettingsPage.
                    Assert.True(screen.WaitFor(() => screen.CurrentPage.GetType().Name == "SettingsPage", Wait), screen.Render());
                    Assert.Empty(screen.Errors);
                }

                // The first screen is disposed before this line, and the relaunch reuses dataDir,
                // so it reads whatever state the first launch left there.
                using (var screen = AndroidLauncher.Start(typeof(MainActivity).Assembly, dataDir))
                {
                    // Restart with the same folder: the first-start flag stays cleared.
                    Assert.True(screen.WaitFor("Settings", Wait), screen.Render());
                    // Read through OnMainThread; the cast assumes the FirstTimeBoot key exists and
                    // holds a bool.
                    Assert.False(screen.OnMainThread(() => (bool)Application.Current.Properties["FirstTimeBoot"]));
                    // Null here means no alert appeared within two seconds.
                    Assert.Null(screen.WaitForAlert(TimeSpan.FromSeconds(2)));
                    Assert.Equal("MainPage", screen.CurrentPage.GetType().Name);
                    Assert.Empty(screen.Errors);
                }
            }
            finally
            {
                // Deletes recursively; an IOException is swallowed so a failed cleanup cannot
                // replace the test's own result.
                try { Directory.Delete(dataDir, true); } catch (IOException) { }
            }
        }
    }
}
