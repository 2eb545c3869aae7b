/*
 * Drives the scanner's main screen by binding its buttons, status label, lights and spinner to one
 * MainPageViewModel. Enablement and visibility therefore follow view-model flags such as
 * protocolFound and the connection-mode flags. Button handlers either push a feature page or ask
 * the view model to connect to the ECU or to connect or disconnect Bluetooth, and they report
 * results through alerts. OnAppearing loads the ELM327 configuration, restarts the view model's
 * timer, copies the database on first run or after a version change, and starts a blinking
 * Bluetooth connect button. OnDisappearing stops the timer and cancels that blinking through the
 * shared token source.
 */
using Jalrevio.Scanner.NeroSimple.CustomViews.Controls;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using Jalrevio.Scanner.NeroSimple.Pages;
using Jalrevio.Scanner.NeroSimple.Core.Data;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalrevio.Scanner.NeroSimple.Pages.SpecialFunctions;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels.SubViewModels;

namespace Jalrevio.Scanner.NeroSimple
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Each blink loop reads this token once when it starts. OnAppearing replaces the token
        /// together with its source, so a new loop never starts from a cancelled token.
        /// </summary>
        private CancellationToken _ctBluetoothFlash;
        /// <summary>
        /// OnDisappearing and the Bluetooth connect handler cancel this source to stop the blink
        /// loop. The initial instance lets a cancel before the first OnAppearing succeed.
        /// </summary>
        private CancellationTokenSource _tokenSourceBluetoothFlash = new CancellationTokenSource();
        MainPageViewModel mainPageViewModel;
        private TapGestureRecognizer _psrTapGestureRecognizer;

        public MainPage()
        {
            // Every binding below points at this single view-model instance.
            mainPageViewModel = new MainPageViewModel();
            InitializeComponent();

            // Each button label is a localized resource string followed by a fixed suffix.
            connectToECUButton.Text = AppResources.connectToECUButton_Text + " \udb80\udf49";
            readPIDVariableButton.Text = AppResources.readPIDVariableButton_Text + " \udb81\udc0d";
            readAndClearDTCButton.Text = AppResources.readAndClearDTCButton_Text + " \udb84\uddbe";
            testsButton.Text = AppResources.testsButton_Text + " \udb80\ude95";
            settingsButton.Text = AppResources.settingsButton_Text + " \udb82\udfe0";           
            copyButton.Text = AppResources.mainScreenCopyButton_Text;
            jalrevioSensorReadingButton.Text = AppResources.JalrevioSensorRead;
            

            // This is the page-wide context; the per-control assignments below set the same
            // instance explicitly.
            BindingContext = mainPageViewModel;

            redLightImage.BindingContext = mainPageViewModel;
            greenLightImage.BindingContext = mainPageViewModel;
            // The red light follows the disconnected flag and the green light follows the
            // connected flag; the view model computes both flags.
            redLightImage.SetBinding(Image.IsVisibleProperty, nameof(mainPageViewModel.isDisconnectedAndELM327Mode), BindingMode.TwoWay);
            greenLightImage.SetBinding(Image.IsVisibleProperty, nameof(mainPageViewModel.isConnectedAndELM327Mode), BindingMode.TwoWay);

            connectedStatusLabel.BindingContext = mainPageViewModel;
            connectedStatusLabel.SetBinding(Label.TextProperty, nameof(mainPageViewModel.connectedText), BindingMode.TwoWay);

            connectToECUButton.BindingContext = mainPageViewModel;
            // Connecting to the ECU is allowed only while isConnectedAndELM327Mode is true,
            // whereas the three feature buttons below need protocolFound.
            connectToECUButton.SetBinding(IsEnabledProperty, nameof(mainPageViewModel.isConnectedAndELM327Mode));

            readPIDVariableButton.BindingContext = mainPageViewModel;
            readPIDVariableButton.SetBinding(IsEnabledProperty, nameof(mainPageViewModel.protocolFound));

            readAndClearDTCButton.BindingContext = mainPageViewModel;
            readAndClearDTCButton.SetBinding(IsEnabledProperty, nameof(mainPageViewModel.protocolFound));

            testsButton.BindingContext = mainPageViewModel;
            testsButton.SetBinding(IsEnabledProperty, nameof(mainPageViewModel.protocolFound));

            activityIndicator.BindingContext = mainPageViewModel;
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(mainPageViewModel.showActivityIndicator));

            bluetoothConnectButton.BindingContext = mainPageViewModel;
            bluetoothConnectButton.SetBinding(IsVisibleProperty, nameof(mainPageViewModel.IsBluetoothConnectButtonVisible));

            bluetoothDisconnectButton.BindingContext = mainPageViewModel;
            bluetoothDisconnectButton.SetBinding(IsVisibleProperty, nameof(mainPageViewModel.IsBluetoothDisconnectButtonVisible));

            bluetoothDisconnectButton.BindingContext = mainPageViewModel;

            // These two bindings rely on the page-wide BindingContext. The label is enabled in the
            // opposite connection state to the button, so it can take taps while the button
            // cannot.
            jalrevioSensorReadingButton.SetBinding(IsEnabledProperty, nameof(mainPageViewModel.isConnectedAndJalrevioSensorReadingMode));
            clickableForPSRButtonLabel.SetBinding(IsEnabledProperty, nameof(mainPageViewModel.isNotConnectedAndJalrevioSensorReadingMode));

            
            _psrTapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the label on iOS always shows the Bluetooth-unavailable message. On other
            // platforms it shows the sensor-reading tip only while the button is disabled, and
            // otherwise nothing.
            _psrTapGestureRecognizer.Tapped += async (s, e) =>
            {
                if(!jalrevioSensorReadingButton.IsEnabled && Xamarin.Forms.Device.RuntimePlatform != Device.iOS)
                    await DisplayAlert(AppResources.INFO, AppResources.JalrevioSensorReadingPageTip, AppResources.GOTIT);
                else if(Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
                    await DisplayAlert(AppResources.INFO, AppResources.iOSBluetoothNotAvailable, AppResources.GOTIT);
            };
            clickableForPSRButtonLabel.GestureRecognizers.Add(_psrTapGestureRecognizer);
        }

        private async void connectToECUButton_Clicked(System.Object sender, System.EventArgs e)
        {
            var proceed = true;
            // When a protocol is already found, the user must confirm a new search. Answering no
            // leaves the connection, the timer and the button untouched.
            if (mainPageViewModel.protocolFound)
            {
                proceed = await DisplayAlert(AppResources.Alert, AppResources.AlreadyConnectedMessage, AppResources.YesSearchAgain, AppResources.NoKeepConnection);
            }

            if(proceed)
            {
                try
                {
                    // Hiding the button stops repeat taps during the attempt, and stopping the
                    // timer keeps its work from running alongside connectToECU.
                    connectToECUButton.IsVisible = false;
                    mainPageViewModel.disposeTimer();
                    // connectToECU runs on a thread-pool thread, and its exceptions come back
                    // through this await into the catch below.
                    await Task.Run(async () =>
                    {
                        await mainPageViewModel.connectToECU();
                    });
                }
                catch (Exception)
                {
                    // Any exception is reported as "protocol not found", whatever its cause.
                    mainPageViewModel.connectedText = AppResources.ProtocolNotFound;
                    await DisplayAlert(AppResources.Error, AppResources.ProtocolNotFound, AppResources.OK);
                }
                finally
                {
                    // This runs after success, and after failure once the error alert is
                    // dismissed. It restarts the timer, clears the spinner and shows the button
                    // again.
                    mainPageViewModel.startTimer();
                    mainPageViewModel.showActivityIndicator = false;
                    connectToECUButton.IsVisible = true;
                }
            }
        }

        private async void readPIDVariableButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Pushing is skipped when this page type is already on top of the stack, for example
            // after a double tap. The other navigation handlers use the same guard.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(LiveDataSelectionPage))
            {
                await Navigation.PushAsync(new Pages.LiveDataSelectionPage());
            }
        }

        private async void readAndClearDTCButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(ReadAndClearDTCsPage))
            {
                await Navigation.PushAsync(new Pages.ReadAndClearDTCsPage());
            }
        }

        private async void testsButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(MainSpecialFunctionsPage))
            {
                await Navigation.PushAsync(new Pages.SpecialFunctions.MainSpecialFunctionsPage());
            }
        }

        private async void jalrevioSensorReadingButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(JalrevioSensorReadingPage))
            {
                await Navigation.PushAsync(new Pages.JalrevioSensorReadingPage());
            }
        }

        private async void settingsButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other navigation handlers, this one catches a failed push and shows
                // an alert instead.
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(SettingsPage))
                {
                    await Navigation.PushAsync(new SettingsPage());
                }
            }
            catch(Exception ex)
            {
                string error = AppResources.ErrorOpeningSettings;
                await DisplayAlert(AppResources.Error, error, AppResources.OK);
            }
        }

        protected override async void OnAppearing()
        {
            // A full collection runs, then pending finalizers, then a second collection so objects
            // released by those finalizers are reclaimed too.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            
            await Task.Delay(500);

            // A new source is needed because OnDisappearing cancelled the previous one, and a
            // cancelled source cannot be reset.
            _tokenSourceBluetoothFlash = new CancellationTokenSource();
            _ctBluetoothFlash = _tokenSourceBluetoothFlash.Token;

            // The configuration must be fetched before IsELM327MainPageMode is read.
            await mainPageViewModel.FetchELM327Config();
            if (mainPageViewModel.IsELM327MainPageMode)
            {
                await mainPageViewModel.GetConfiguredELMInstance();

                // The timer starts only if it is not already running (the static timerValid) and
                // no connect attempt is showing the spinner. connectToECUButton_Clicked restarts
                // the timer itself in that case.
                if (!MainPageViewModel.timerValid && !mainPageViewModel.showActivityIndicator)
                {
                    mainPageViewModel.startTimer();
                }
            }

            //If this is the first time app ran after install show welcome message and automatically open Settings page
            if (Application.Current.Properties.ContainsKey("FirstTimeBoot"))
            {
                if ((bool)Application.Current.Properties["FirstTimeBoot"])
                {
                    // The flag is cleared and saved before the slow work, so the welcome path runs
                    // at most once even if later steps fail.
                    Application.Current.Properties["FirstTimeBoot"] = false;
                    await Application.Current.SavePropertiesAsync();

                    await Task.Run(() =>
                    {
                        // The bundled database is copied on a background thread to keep the UI
                        // responsive.
                        ScannerDBContext.CopyDBFromResources();
                    });

                    if(Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
                        await DisplayAlert(AppResources.Welcome, AppResources.WelcomeMessage_iOS_1 + System.Environment.NewLine + AppResources.WelcomeMessage_iOS_2 + System.Environment.NewLine + AppResources.WelcomeMessage_iOS_3, AppResources.OpenSettings);
                    else
                        await DisplayAlert(AppResources.Welcome, AppResources.WelcomeMessage_General_1 + System.Environment.NewLine + AppResources.WelcomeMessage_General_2, AppResources.OpenSettings);

                    // Settings opens after the welcome alert is dismissed, and the hardware check
                    // is skipped on this first run.
                    await Navigation.PushAsync(new SettingsPage());
                }
                else
                {
                    //check if the bluetooth is turned on
                    await CheckHardwareEnabled();
                }
            }

            //checks if version has been updated
            if (Application.Current.Properties.ContainsKey("LastRunAppVersion") && (string)Application.Current.Properties["LastRunAppVersion"] != Constants.ApplicationVersionStr)
            {
                // This runs only when a stored version exists and differs from the current one; a
                // missing key copies nothing here. The new value is set in memory only, with no
                // SavePropertiesAsync call in this block.
                Application.Current.Properties["LastRunAppVersion"] = Constants.ApplicationVersionStr;

                await Task.Run(() =>
                {
                    // The database is copied again after an upgrade.
                    ScannerDBContext.CopyDBFromResources();
                });

                // The release note appears only when the current version string is exactly this
                // value.
                if(Constants.ApplicationVersionStr == "1.2.0.0")
                { await DisplayAlert(AppResources.INFO, AppResources.ReleaseMessage1_2_0_0, AppResources.OK); }
            }

            if (mainPageViewModel.IsBluetoothSelected)
            {
                // The loop is started without awaiting, so OnAppearing returns while the button
                // keeps blinking until the token is cancelled.
                Task.Run(() => AnimateConnectButton());
            }
        }

        private async Task AnimateConnectButton()
        {
            // Cancellation is checked only between full cycles, so a fade already started still
            // finishes. Each cycle is 500 ms to invisible plus 500 ms back, one blink per second.
            // The loop keeps the token it started with; a later appearance starts its own loop.
            var ct = _ctBluetoothFlash;
            while (!ct.IsCancellationRequested)
            {
                await bluetoothConnectButton.FadeTo(0.0, 500, null);

                await bluetoothConnectButton.FadeTo(1.0, 500, null);
            }
        }

        /// <summary>
        /// Displays an alert box if the selected connection (Bluetooth or Wi-Fi) is not available.
        /// </summary>
        /// <returns></returns>
        public async Task CheckHardwareEnabled()
        {
            // Nothing is checked without an ELM327 instance. Bluetooth is tested first, so Wi-Fi
            // is checked only when Bluetooth is not selected.
            if(this.mainPageViewModel.ELM327 != null)
            {
                if (mainPageViewModel.IsBluetoothSelected)
                {
                    if (!(await mainPageViewModel.IsBluetoothEnabled()))
                    {
                        await DisplayAlert(AppResources.INFO, AppResources.TurnOnBluetoothMessage, AppResources.OK);
                    }
                }
                else if (mainPageViewModel.IsWifiSelected)
                {
                    var current = Xamarin.Essentials.Connectivity.NetworkAccess;

                    // Only None or Unknown count as unavailable; any other access level passes,
                    // local-only access included.
                    if (current == Xamarin.Essentials.NetworkAccess.None || current == Xamarin.Essentials.NetworkAccess.Unknown)
                    {
                        await DisplayAlert(AppResources.INFO, AppResources.TurnOnWifiMessage, AppResources.OK);
                    }
                }
            }
        }

        protected override void OnDisappearing()
        {
            // The timer and the blinking are stopped here, and the next OnAppearing creates a
            // fresh token source.
            mainPageViewModel.disposeTimer();

            _tokenSourceBluetoothFlash.Cancel();

            base.OnDisappearing();

            // The same collect, finalize and collect sequence as OnAppearing runs after the base
            // call.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        private async void bluetoothConnectButton_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Blinking stops as soon as the user starts a connection, whatever the outcome.
                _tokenSourceBluetoothFlash.Cancel();

                BooleanAndMessage baM = await mainPageViewModel.ConnectBluetoothToConfigAddress();

                // Flag only selects the alert title, and the view model supplies the message
                // either way.
                if (baM.Flag)
                    await DisplayAlert(AppResources.INFO, baM.Message, AppResources.OK);
                else
                    await DisplayAlert(AppResources.Error, baM.Message, AppResources.OK);
            }
            catch(Exception ex)
            {
                string error = AppResources.ErrorConnectingToBluetooth;
                await DisplayAlert(AppResources.Error, error, AppResources.OK);
            }
        }

        private async void bluetoothDisconnectButton_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Results are reported the same way as for connect. The blink loop is not
                // restarted here; the next OnAppearing starts a new one if Bluetooth is selected.
                BooleanAndMessage baM = await mainPageViewModel.DisconnectBluetooth();

                if (baM.Flag)
                    await DisplayAlert(AppResources.INFO, baM.Message, AppResources.OK);
                else
                    await DisplayAlert(AppResources.Error, baM.Message, AppResources.OK);
            }
            catch(Exception ex)
            {
                // Any exception from the disconnect call is replaced by this generic localized
                // error.
                string error = AppResources.ErrorDisconnectingToBluetooth;
                await DisplayAlert(AppResources.Error, error, AppResources.OK);
            }
        }

        private async void copyButton_Clicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
