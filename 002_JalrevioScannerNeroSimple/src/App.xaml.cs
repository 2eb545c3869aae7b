/*
 * Bootstraps the application. The constructor loads the XAML, seeds default settings into the
 * persisted Properties dictionary, builds a DryIoc container with singleton registrations for the
 * diagnostic module and the sensor reader, and then shows MainPage inside a coloured
 * NavigationPage. The database context is shared through a static property that creates it on
 * first access. The lifecycle overrides are empty.
 */
using DryIoc;
using Jalrevio.Scanner.NeroSimple.Core.Data;
using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag.Implementations;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Jalrevio.Scanner.NeroSimple
{
    public partial class App : Application
    {
        /// <summary>
        /// Backing field for Database; it stays null until the getter first runs.
        /// </summary>
        static Core.Data.ScannerDBContext db;
        /// <summary>
        /// Static so that other code can reach the container; it is null until App's constructor
        /// has run.
        /// </summary>
        public static IContainer _container;
        public static ScannerDBContext Database
        {
            get
            {
                // Creates the context on the first call, and every later call returns that same
                // instance.
                if (db == null)
                {
                    db = new Core.Data.ScannerDBContext();
                }
                return db;
            }
        }

        public App()
        {
            InitializeComponent();
            // Defaults are seeded right after the XAML loads and before the container and first
            // page are created.
            initializeUserPreferences();
            _container = new Container();
            // Reuse.Singleton makes DryIoc return one shared OBDII instance for every IModuleDiag
            // resolve.
            _container.Register<IModuleDiag, OBDII>(Reuse.Singleton);
            _container.Register<JalrevioSensorReader>(Reuse.Singleton);

            // The first page is wrapped in a NavigationPage so it gets a navigation bar; the hex
            // values set the bar, bar text and page background colours.
            MainPage = new NavigationPage(new MainPage())
                                            {
                                                BarBackgroundColor = Color.FromHex("#ffcc01"),
                                                BarTextColor = Color.FromHex("#21205f"),
                                                BackgroundColor = Color.FromHex("#fffced")
                                            };
            
        }

        /// <summary>
        /// Each setting is added only when its key is missing, so values saved by earlier runs or
        /// changed by the user are left alone; the ContainsKey checks also stop Add from throwing
        /// on an existing key.
        /// </summary>
        private void initializeUserPreferences()
        {
            if (!Application.Current.Properties.ContainsKey("FirstTimeBoot"))
            {
                Application.Current.Properties.Add("FirstTimeBoot", true);
            }
            if (!Application.Current.Properties.ContainsKey("LastRunAppVersion"))
            {
                Application.Current.Properties.Add("LastRunAppVersion", "1.0.0.0");
            }
            if (!Application.Current.Properties.ContainsKey("FirstTimeLiveDataSelection"))
            {
                Application.Current.Properties.Add("FirstTimeLiveDataSelection", true);
            }
            if (!Application.Current.Properties.ContainsKey("ELM327Configuration"))
            {
                // The configuration value is stored as serialized XML text rather than as the
                // object itself.
                var startingMode = XMLSerializer.Serialize(Constants.ELM327ConfigurationValue);

                Application.Current.Properties.Add("ELM327Configuration", startingMode);
            }
            if (!Application.Current.Properties.ContainsKey("CoolingTempWarning"))
            {
                // Stored as the int 95, while the voltage limits below are doubles; readers must
                // cast to the matching type.
                Application.Current.Properties.Add("CoolingTempWarning", 95);
            }
            if (!Application.Current.Properties.ContainsKey("SpecFunc_MaxBatteryVolts"))
            {
                Application.Current.Properties.Add("SpecFunc_MaxBatteryVolts",12.0);
            }
            if (!Application.Current.Properties.ContainsKey("SpecFunc_MinBatteryVolts"))
            {
                Application.Current.Properties.Add("SpecFunc_MinBatteryVolts", 9.0);
            }
            if (!Application.Current.Properties.ContainsKey("SpecFunc_MaxOxygenSensorVolts"))
            {
                Application.Current.Properties.Add("SpecFunc_MaxOxygenSensorVolts", 0.9);
            }
            if (!Application.Current.Properties.ContainsKey("SpecFunc_MinOxygenSensorVolts"))
            {
                Application.Current.Properties.Add("SpecFunc_MinOxygenSensorVolts", 0.1);
            }
            if (!Application.Current.Properties.ContainsKey("FlashingButtonsLiveDataSelection"))
            {
                Application.Current.Properties.Add("FlashingButtonsLiveDataSelection", true);
            }
            // These two defaults go through PreferencesManager instead of the Properties
            // dictionary.
            PreferencesManager.InitializeKeyValue("MainPageMode", 0);
            PreferencesManager.InitializeKeyValue("IsJalrevioSensorKey", false);


        }
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
