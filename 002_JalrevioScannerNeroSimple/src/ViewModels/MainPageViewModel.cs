/*
 * Main-page view model that tracks whether an ELM327 Bluetooth adapter or the sensor reader is
 * connected and exposes the flags and texts the page binds to. FetchELM327Config must run first:
 * it loads ElmConfig and picks the page mode. GetConfiguredELMInstance then obtains a controller
 * and hands the same instance to the diagnostic module. Connect and disconnect requests branch on
 * the mode. A one-shot timer polls the adapter and reschedules itself, renewing the controller
 * when replies stop. connectToECU runs the protocol search and copies its result into the bound
 * text.
 */
#region [UsingDirectives]

using System;
using System.Threading;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using Jalrevio.Scanner.NeroSimple.ViewModels.SubViewModels;

using DryIoc;
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.Utils;
using static Jalrevio.Scanner.NeroSimple.Abstractions.UIAbstractions;
using System.Threading.Tasks;

#endregion [UsingDirectives]

namespace Jalrevio.Scanner.NeroSimple.ViewModels
{

    /// <summary>
    /// Setters here raise RaisePropertyChanged only when the stored value really changes, and they
    /// also raise the read-only flags derived from them, since those have no notification of their
    /// own.
    /// </summary>
    public class MainPageViewModel : SimpleViewModel
    {
        /// <summary>
        /// Bound to the busy indicator. Connect and disconnect set it true and clear it in their
        /// finally blocks, while connectToECU toggles it through the main thread.
        /// </summary>
        private bool _showActivityIndicator = false;
        public bool showActivityIndicator
        {
            get => _showActivityIndicator;
            set
            {
                if (_showActivityIndicator != value)
                {
                    _showActivityIndicator = value;
                    RaisePropertyChanged(nameof(showActivityIndicator));
                }
            }
        }

        /// <summary>
        /// Starts true so that the constructor's assignment of false is a real change: the setter
        /// then runs, connectedText becomes the Disconnected text and bindings are notified.
        /// </summary>
        private bool _isConnected = true;
        public bool isConnected
        {
            get => _isConnected;
            set
            {
                // Keeps _isDisconnected as the exact inverse and switches connectedText between
                // the connected and disconnected texts. For example, going from true to false also
                // clears protocolFound and raises the six mode-combined flags, so the ELM327
                // controls hide together.
                if (_isConnected != value)
                {
                    _isDisconnected = !value;
                    _isConnected = value;
                    if (value) // if connected
                    {
                        connectedText = AppResources.Connected;
                    }
                    else // if disconnected
                    {
                        connectedText = AppResources.Disconnected;
                        // A protocol found on a link that has dropped no longer applies; clearing
                        // it also turns protocolFoundAndELM327Mode false.
                        protocolFound = false;
                    }
                    RaisePropertyChanged(nameof(isDisconnected));
                    RaisePropertyChanged(nameof(isConnected));

                    RaisePropertyChanged(nameof(isConnectedAndELM327Mode));
                    RaisePropertyChanged(nameof(isDisconnectedAndELM327Mode));

                    RaisePropertyChanged(nameof(isConnectedAndJalrevioSensorReadingMode));
                    RaisePropertyChanged(nameof(isNotConnectedAndJalrevioSensorReadingMode));

                    RaisePropertyChanged(nameof(IsBluetoothConnectButtonVisible));
                    RaisePropertyChanged(nameof(IsBluetoothDisconnectButtonVisible));
                }
            }
        }
        /// <summary>
        /// Written only by isConnected's setter, which raises its notification; the setter here
        /// raises nothing.
        /// </summary>
        private bool _isDisconnected = false;
        public bool isDisconnected
        {
            get => _isDisconnected;
            set { _isDisconnected = value; }
        }
        public bool isDisconnectedAndELM327Mode => isDisconnected && IsELM327MainPageMode;
        public bool isConnectedAndELM327Mode => isConnected && IsELM327MainPageMode;
        /// <summary>
        /// In sensor mode, connection follows the reader's IsSetup rather than isConnected; a null
        /// reader counts as not set up.
        /// </summary>
        public bool isConnectedAndJalrevioSensorReadingMode => (JalrevioSensorReader?.IsSetup ?? false) && IsJalrevioSensorReadingMainPageMode;
        public bool isNotConnectedAndJalrevioSensorReadingMode => !isConnectedAndJalrevioSensorReadingMode;

        /// <summary>
        /// Replaced in the constructor once isConnected goes false.
        /// </summary>
        private string _connectedText = "WOW";
        public string connectedText
        {
            get => _connectedText;
            set
            {
                // The comparison calls Equals on the stored text, so it must never become null;
                // protocolFound's setter passes an empty string instead of a null name for this
                // reason.
                if (!_connectedText.Equals(value))
                {
                    _connectedText = value;
                    RaisePropertyChanged(nameof(connectedText));
                }
            }
        }
        private bool _protocolFound = false;
        public bool protocolFound
        {
            get => _protocolFound;
            set
            {
                // On becoming true, the number and name are copied from the diagnostic module, and
                // the name replaces connectedText. On becoming false, protocolFoundNumber keeps
                // its last value.
                if (_protocolFound != value)
                {
                    _protocolFound = value;
                    if (value) // found
                    {
                        protocolFoundNumber = _obdii.protocolFoundNumber;
                        connectedText = _obdii.protocolFoundName ?? "";
                        RaisePropertyChanged(nameof(protocolFoundNumber));
                    }

                    RaisePropertyChanged(nameof(protocolFound));                    
                    RaisePropertyChanged(nameof(protocolFoundAndELM327Mode));
                }
            }
        }
        public bool protocolFoundAndELM327Mode => protocolFound && IsELM327MainPageMode;
        /// <summary>
        /// Its own setter raises nothing, so protocolFound's setter raises the notification after
        /// copying the value.
        /// </summary>
        public int protocolFoundNumber { get; set; }
        public string protocolName { get; set; }

        /// <summary>
        /// Diagnostic mode is the default until DecideMainPageMode reads the configuration and the
        /// stored preference.
        /// </summary>
        private MainPageMode _MPDiagOrSensorReadingMode = MainPageMode.ELM327Adapter;
        public MainPageMode MPDiagOrSensorReadingMode
        {
            get => _MPDiagOrSensorReadingMode;
            set
            {
                if (!_MPDiagOrSensorReadingMode.Equals(value))
                {
                    _MPDiagOrSensorReadingMode = value;
                    RaisePropertyChanged(nameof(MPDiagOrSensorReadingMode));

                    RaisePropertyChanged(nameof(IsELM327MainPageMode));
                    RaisePropertyChanged(nameof(IsJalrevioSensorReadingMainPageMode));

                    RaisePropertyChanged(nameof(IsBluetoothConnectButtonVisible));
                    RaisePropertyChanged(nameof(IsBluetoothDisconnectButtonVisible));
                }
            }
        }
        public bool IsELM327MainPageMode => MPDiagOrSensorReadingMode == MainPageMode.ELM327Adapter;
        public bool IsJalrevioSensorReadingMainPageMode => MPDiagOrSensorReadingMode == MainPageMode.JalrevioSensorReading;


        /// <summary>
        /// Resolved once in the constructor. Each ELM327 controller the view model obtains or
        /// renews is handed to it through AssignELMToOBDII, so both always talk to the same
        /// adapter.
        /// </summary>
        public IModuleDiag _obdii
        {
            get;
            private set;
        }
        public ELM327Controller ELM327 { get; set; }
        public ELM327AdapterConfiguration ElmConfig { get; private set; }
        /// <summary>
        /// Short-circuits on a null controller before ElmConfig is read. With a controller present,
        /// ElmConfig must already have been set by FetchELM327Config.
        /// </summary>
        public bool IsELMReady => ELM327 != null && ELM327.ready && ElmConfig.ELM327NetworkTechnology == ELM327NetworkTechnology.BLUETOOTH;
        public bool IsELMNotReady => ELM327 == null || !ELM327.ready && ElmConfig.ELM327NetworkTechnology == ELM327NetworkTechnology.BLUETOOTH;
        /// <summary>
        /// Both read ElmConfig directly, so they need FetchELM327Config to have run.
        /// </summary>
        public bool IsBluetoothSelected => ElmConfig.ELM327NetworkTechnology == ELM327NetworkTechnology.BLUETOOTH;
        public bool IsWifiSelected => ElmConfig.ELM327NetworkTechnology == ELM327NetworkTechnology.WIFI;


        public bool IsBluetoothConnectButtonVisible
        {
            get
            {
                // In diagnostic mode visibility follows the ELM327 controller's ready flag. In
                // sensor mode it follows JalrevioSensorReader.IsSetup, not isConnected.
                if (MPDiagOrSensorReadingMode == MainPageMode.ELM327Adapter)
                {
                    return IsELMNotReady && IsELM327MainPageMode;
                }
                else
                {
                    return !isConnectedAndJalrevioSensorReadingMode;
                }

            }
        }
        /// <summary>
        /// In sensor mode this is the exact negation of the connect button, so exactly one of the
        /// two is visible.
        /// </summary>
        public bool IsBluetoothDisconnectButtonVisible
        {
            get
            {
                if (MPDiagOrSensorReadingMode == MainPageMode.ELM327Adapter)
                {
                    return IsELMReady && IsELM327MainPageMode;
                }
                else
                {
                    return isConnectedAndJalrevioSensorReadingMode;
                }

            }
        }

        /// <summary>
        /// La periode du timer quand le scanner n'est pas connecté
        /// </summary>
        private int intervalDisconnected = 2000;
        /// <summary>
        /// La période du timer quand le scanner est connecté
        /// </summary>
        private int intervalConnected = 7000;
        /// <summary>
        /// Le timer checkant si on n'a pas perdu la connexion avec le scanner
        /// </summary>
        private volatile Timer timer;

        /// <summary>
        /// Static, so shared by every instance. checkConnectionAsync does nothing while it is
        /// false; startTimer, disposeTimer and the exception path in the check change it.
        /// </summary>
        public static bool timerValid;

        /// <summary>
        /// Resolved in the constructor. Its IsSetup, IsBluetoothConnected and IsBluetoothEnabled
        /// drive the sensor-mode flags and messages.
        /// </summary>
        public JalrevioSensorReader JalrevioSensorReader;

        /// <summary>
        /// Constructeur. Initialise le module de diagnostic et le lecteur de capteur. lance un timer qui vérifie si le dongle est connecté
        /// </summary>
        public MainPageViewModel() : base()
        {
            // IfUnresolved.Throw makes a missing container registration fail construction instead
            // of leaving the module null.
            _obdii = DryIoc.Resolver.Resolve<IModuleDiag>(App._container, IfUnresolved.Throw);
            JalrevioSensorReader = DryIoc.Resolver.Resolve<JalrevioSensorReader>(App._container, IfUnresolved.Throw);

            // Runs the full setter because _isConnected started true, so connectedText and all
            // derived flags are initialised here.
            isConnected = false;

            // One-shot timer. The due time is 2000 ms here because isConnected was just set false,
            // and the period is Timeout.Infinite, so each tick must reschedule itself with Change.
            timer = new Timer(checkConnectionAsync, null, isConnected ? intervalConnected : intervalDisconnected, Timeout.Infinite); // lance un timer qui vérifie l'état du bluetooth                                                                                                                                      

            timerValid = true;
            protocolFound = false;

        }

        /// <summary>
        /// Replaces the current timer with a new one-shot timer, due in 7000 ms if connected and
        /// 2000 ms if not, and turns the check back on.
        /// </summary>
        public void startTimer()
        {
            lock (timer)
            {
                timer = new Timer(checkConnectionAsync, null, isConnected ? intervalConnected : intervalDisconnected, Timeout.Infinite); // lance un timer qui vérifie l'état du bluetooth                                                                                                                                      
                timerValid = true;
            }
        }
        /// <summary>
        /// Stops the current timer and clears timerValid, so a callback that starts afterwards
        /// skips its work.
        /// </summary>
        public void disposeTimer()
        {
            lock (timer)
            {
                timer.Dispose();
                timerValid = false;
            }
        }

        /// <summary>
        /// Vérifie si le dongle est toujours connecté.
        /// </summary>
        /// <param name="state"></param>
        public async void checkConnectionAsync(object state)
        {
            // Any exception during a tick clears timerValid and returns before Change is reached.
            // The one-shot timer is then not rescheduled, and checks stop until startTimer is
            // called.
            try
            {
                if (timerValid)
                {
                    // Vérifie si l'ELM327 est toujours connecté.
                    var elm327 = ELM327;
                    string msg = string.Empty;
                    // Only a ready controller is queried; otherwise msg stays empty and the tick
                    // is handled as "no adapter reply".
                    if (elm327?.ready == true)
                    {
                        // Sends the "ati" request and blocks for at most intervalConnected (7000
                        // ms). A timeout leaves msg empty, which is handled the same as no reply.
                        var at = elm327.sendMessageAsync("ati");
                        var isCompe = at.Wait(intervalConnected);
                        msg = isCompe ? at.Result : "";
                    }

                    // Locks on the current timer so that state changes and rescheduling here do
                    // not interleave with startTimer or disposeTimer.
                    lock (timer)
                    {
                        // There are three outcomes. A reply containing "ELM" means the adapter is
                        // alive: the next check is due in 7000 ms. No reply while connected means
                        // the controller is renewed, isConnected is set false and the next check
                        // is due in 2000 ms. No reply while already disconnected means another
                        // check in 2000 ms.
                        if (msg.Contains("ELM"))
                        {
                            // Si l'OBD dongle est connecté on le met en marche, mais aussi le conteneur sera visible seulement si le bluetooth est en marche (voir xaml).             
                            if (!isConnected)
                            {
                                // Going through the setter updates connectedText and the button
                                // flags before the slower 7000 ms polling starts.
                                isConnected = true;
                                timer.Change(intervalConnected, Timeout.Infinite);
                            }
                            else
                            {
                                timer.Change(intervalConnected, Timeout.Infinite);
                            }
                        }
                        else if (isConnected)
                        {
                            // Si la puce OBD Bluetooth est déconnectée, on cache le conteneur avec les contrôles ELM327.
                            timer.Change(intervalDisconnected, Timeout.Infinite);
                            // After a lost connection a fresh controller replaces the old one, here
                            // and in the diagnostic module, before isConnected drops, so the next
                            // Connect starts from a new instance.
                            ELM327 = ELM327Controller.RenewInstanceAsync(ElmConfig).Result;
                            AssignELMToOBDII(ELM327);
                            isConnected = false;
                        }
                        else
                        {
                            // Si la puce OBD Bluetooth est toujours déconnectée.
                            timer.Change(intervalDisconnected, Timeout.Infinite);
                        }
                    }
                }
            }
            catch (Exception)  // ce catch à été ajouter pour permettre d'ouvrir l'émulateur simduino sans connection Bluetooth
            {
                // Static, so this stops the checks for every instance until startTimer sets it
                // again.
                MainPageViewModel.timerValid = false;
                return;
            }
        }

        /// <summary>
        /// Loads the adapter configuration saved under "ELM327Configuration" in the application
        /// properties, or uses the default from Constants when the key is absent. It then stores it
        /// and chooses the page mode. The method contains no await, so it finishes before returning
        /// its task.
        /// </summary>
        public async Task<ELM327AdapterConfiguration> FetchELM327Config()
        {
            // The as casts yield null rather than throw when the stored value or the deserialized
            // object has another type.
            var elmConfigRes = Application.Current.Properties.ContainsKey("ELM327Configuration") ?
                                        XMLSerializer.Deserialize(Application.Current.Properties["ELM327Configuration"] as string, typeof(ELM327AdapterConfiguration)) as ELM327AdapterConfiguration :
                                        Constants.ELM327ConfigurationValue;
            ElmConfig = elmConfigRes;
            DecideMainPageMode(ElmConfig);
            return elmConfigRes;
        }
        /// <summary>
        /// Asks ELM327Controller.GetInstanceAsync for a controller matching ElmConfig, so
        /// FetchELM327Config must have run first. The instance goes to the diagnostic module before
        /// it is stored here.
        /// </summary>
        public async Task<ELM327Controller> GetConfiguredELMInstance()
        {
            var elmInstance = await ELM327Controller.GetInstanceAsync(ElmConfig);
            var previousInstance = ELM327;
            AssignELMToOBDII(elmInstance);
            ELM327 = elmInstance;
            // Notifications are raised only when the returned instance differs from the previous
            // one, after it is stored, so bindings read the new controller.
            if (elmInstance != previousInstance)
            {
                RaisePropertyChanged(nameof(IsELMReady));
                RaisePropertyChanged(nameof(IsELMNotReady));
                RaisePropertyChanged(nameof(IsBluetoothConnectButtonVisible));
                RaisePropertyChanged(nameof(IsBluetoothDisconnectButtonVisible));
            }
            return elmInstance;
        }
        /// <summary>
        /// Keeps the diagnostic module on the same controller as the view model. It is called both
        /// when an instance is fetched and when the connection check renews one.
        /// </summary>
        public void AssignELMToOBDII(ELM327Controller elm327)
        {
            _obdii.elm327Controller = elm327;
        }

        public void DecideMainPageMode(ELM327AdapterConfiguration elmConfig)
        {
            // Sensor-reader mode needs both Bluetooth and a stored "MainPageMode" preference of
            // SensorReaderJalrevio. Wi-Fi always gives diagnostic mode whatever the preference
            // says.
            var mode = elmConfig.ELM327NetworkTechnology == ELM327NetworkTechnology.BLUETOOTH &&
                       PreferencesManager.GetKeyValue("MainPageMode", MainPageMode.ELM327Adapter)
                                 == MainPageMode.JalrevioSensorReading ?
                       MainPageMode.JalrevioSensorReading :
                       MainPageMode.ELM327Adapter;

            MPDiagOrSensorReadingMode = mode;

            // In sensor mode the text is fixed to the sensor label. When leaving that mode, it is
            // replaced only while it still shows that label, so a protocol name already displayed
            // in diagnostic mode is kept.
            if (mode == MainPageMode.JalrevioSensorReading)
            {
                connectedText = AppResources.JalrevioSensor;
            }
            else
            {
                if (connectedText == AppResources.JalrevioSensor)
                {
                    connectedText = isConnected ? AppResources.Connected : AppResources.Disconnected;
                }
            }

            // These four flags depend on the mode, but the mode setter does not raise them, so
            // they are raised here.
            RaisePropertyChanged(nameof(isConnectedAndJalrevioSensorReadingMode));
            RaisePropertyChanged(nameof(isNotConnectedAndJalrevioSensorReadingMode));

            RaisePropertyChanged(nameof(isConnectedAndELM327Mode));
            RaisePropertyChanged(nameof(isDisconnectedAndELM327Mode));
        }

        /// <summary>
        /// Branches on the page mode. In diagnostic mode ELM327 must already be set by
        /// GetConfiguredELMInstance. An adapter that is already ready, or a Wi-Fi configuration, is
        /// reported as already connected with Flag true. After a failed connection, the message
        /// depends on whether Bluetooth is turned on. The finally block refreshes the button flags
        /// whatever the outcome.
        /// </summary>
        public async Task<BooleanAndMessage> ConnectBluetoothToConfigAddress()
        {
            try
            {
                showActivityIndicator = true;
                if (IsELM327MainPageMode)
                {
                    var elm327 = ELM327;
                    if (!elm327.ready && ElmConfig.ELM327NetworkTechnology == ELM327NetworkTechnology.BLUETOOTH)
                    {
                        if (!await elm327.connectBluetoothTo(ElmConfig.BluetoothAddress, false))
                        {
                            if (elm327.isBluetoothEnabled)
                            {
                                return new BooleanAndMessage { Flag = false, Message = AppResources.MPVMBluetootErrorMessage_1 + Environment.NewLine + Environment.NewLine + AppResources.MPVMBluetootErrorMessage_2 };
                            }
                            else
                            {
                                return new BooleanAndMessage { Flag = false, Message = AppResources.MPVMBluetoothTurnedOffError };
                            }
                        }
                        else
                        {
                            // Runs one connection check right away so isConnected can change
                            // without waiting for the 2000 ms timer. It is not awaited, so the
                            // result returns before that check finishes.
                            Task.Run(() => checkConnectionAsync(null));
                            return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetoothConnected };
                        }
                    }
                    else
                    {
                        return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetootAlreadyConnected };
                    }
                }
                else if (IsJalrevioSensorReadingMainPageMode)
                {
                    return await ConnectToJalrevioSensorBluetooth();
                }
                else
                {
                    return new BooleanAndMessage { Flag = true, Message = AppResources.UnknownMainPageMode };
                }
            }
            finally
            {
                RaisePropertyChanged(nameof(IsELMReady));
                RaisePropertyChanged(nameof(IsELMNotReady));
                RaisePropertyChanged(nameof(IsBluetoothConnectButtonVisible));
                RaisePropertyChanged(nameof(IsBluetoothDisconnectButtonVisible));

                RaisePropertyChanged(nameof(isConnectedAndJalrevioSensorReadingMode));
                RaisePropertyChanged(nameof(isNotConnectedAndJalrevioSensorReadingMode));
                showActivityIndicator = false;
            }
        }
        /// <summary>
        /// Same decision sequence as the diagnostic branch, but keyed on the sensor reader's
        /// IsSetup and using the address from ElmConfig.
        /// </summary>
        private async Task<BooleanAndMessage> ConnectToJalrevioSensorBluetooth()
        {
            var ptsr = JalrevioSensorReader;
            if (!ptsr.IsSetup)
            {
                if (!await ptsr.connectBluetoothTo(ElmConfig.BluetoothAddress, false))
                {
                    if (ptsr.IsBluetoothEnabled)
                    {
                        return new BooleanAndMessage { Flag = false, Message = AppResources.MPVMBluetootErrorMessage_1 + Environment.NewLine + Environment.NewLine + AppResources.MPVMBluetootErrorMessage_2 };
                    }
                    else
                    {
                        return new BooleanAndMessage { Flag = false, Message = AppResources.MPVMBluetoothTurnedOffError };
                    }
                }
                else
                {
                    return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetoothConnected };
                }
            }
            else
            {
                return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetootAlreadyConnected };
            }
        }
        /// <summary>
        /// In diagnostic mode, disconnects only a ready Bluetooth adapter. Success is judged by
        /// re-reading isBluetoothConnected after the await. isConnected is not changed here; the
        /// timer's connection check updates it.
        /// </summary>
        public async Task<BooleanAndMessage> DisconnectBluetooth()
        {
            try
            {
                showActivityIndicator = true;
                if (IsELM327MainPageMode)
                {
                    var elm327 = ELM327;
                    if (elm327.ready && ElmConfig.ELM327NetworkTechnology == ELM327NetworkTechnology.BLUETOOTH)
                    {
                        if (elm327.isBluetoothConnected)
                        {
                            await elm327.disconnectBluetooth();
                        }

                        // Reached even when the adapter was not connected before, which then
                        // counts as a successful disconnect.
                        if (!elm327.isBluetoothConnected)
                        {
                            return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetoothDisconnected };
                        }
                        else
                        {
                            return new BooleanAndMessage { Flag = false, Message = AppResources.ErrorDisconnectingToBluetooth };
                        }
                    }
                    else
                    {
                        return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetoothAlreadyDisconnected };
                    }
                }
                else if (IsJalrevioSensorReadingMainPageMode)
                {
                    return await DisconnectFromJalrevioSensorBluetooth();
                }
                else
                {
                    return new BooleanAndMessage { Flag = true, Message = AppResources.UnknownMainPageMode };
                }
            }
            finally
            {
                RaisePropertyChanged(nameof(IsELMReady));
                RaisePropertyChanged(nameof(IsELMNotReady));
                RaisePropertyChanged(nameof(IsBluetoothConnectButtonVisible));
                RaisePropertyChanged(nameof(IsBluetoothDisconnectButtonVisible));

                RaisePropertyChanged(nameof(isConnectedAndJalrevioSensorReadingMode));
                RaisePropertyChanged(nameof(isNotConnectedAndJalrevioSensorReadingMode));
                showActivityIndicator = false;
            }
        }

        /// <summary>
        /// Unlike connecting, which checks IsSetup, this is keyed on the reader's
        /// IsBluetoothConnected, both before and after the disconnect attempt.
        /// </summary>
        private async Task<BooleanAndMessage> DisconnectFromJalrevioSensorBluetooth()
        {
            var ptsr = JalrevioSensorReader;
            if (ptsr.IsBluetoothConnected)
            {
                await ptsr.disconnectBluetooth();
                if (!ptsr.IsBluetoothConnected)
                {
                    return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetoothDisconnected };
                }
                else
                {
                    return new BooleanAndMessage { Flag = false, Message = AppResources.ErrorDisconnectingToBluetooth };
                }
            }
            else
            {
                return new BooleanAndMessage { Flag = true, Message = AppResources.MPVMBluetoothAlreadyDisconnected };
            }
        }

        /// <summary>
        /// Waits for the helper's Initialization before reading IsEnabled, so the flag reflects a
        /// finished setup.
        /// </summary>
        public async Task<bool> IsBluetoothEnabled()
        {
            var bluetoothHelper = DependencyService.Get<IBluetoothHelper>();
            await bluetoothHelper.Initialization;
            return bluetoothHelper.IsEnabled;
        }

        public async Task connectToECU()
        {
            // le gros bout, il découvre le protocol en cours.
            await Task.Run(async () =>
            {
                // A new search drops the protocol found before, so a success below copies the new
                // one.
                protocolFound = false;
                connectedText = AppResources.SearchingProtocols; // afficher l'état
                // The search task is started before the indicator is shown, so the two run
                // concurrently.
                var findprotocolTask = _obdii.connectToECU();
                await Device.InvokeOnMainThreadAsync(() => showActivityIndicator = true);
                var searchingRes = await findprotocolTask;
                // True copies the new protocol number and name through protocolFound's setter, and
                // the name becomes connectedText. False keeps the searching text until it is
                // replaced just below.
                protocolFound = searchingRes;
                await Device.InvokeOnMainThreadAsync(() => showActivityIndicator = false);

                if (!protocolFound)
                {
                    connectedText = AppResources.ProtocolNotFound;
                }
            }
            );
        }

        /// <summary>
        /// Copies the message history of the controller currently held by the diagnostic module, so
        /// a controller must have been assigned first.
        /// </summary>
        public async Task CopyMessageHistoryToClipboard()
        {
            await Clipboard.SetTextAsync(_obdii.elm327Controller.messageHistory);
        }
    }

}
