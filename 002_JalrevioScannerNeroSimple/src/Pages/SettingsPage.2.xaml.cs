/*
 * Builds the settings page's controls in code and stacks them in a vertically scrolling layout.
 * Visibility of the Wi-Fi and Bluetooth sections, the network button colours and the Bluetooth
 * fields come from bindings, while other inputs are wired to this class's handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.SimpleAudioPlayer;
using System.Diagnostics;
using Xamarin.Essentials;
using OxyPlot;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.Utils;

namespace Jalrevio.Scanner.NeroSimple.Pages
{
    public partial class SettingsPage : ContentPage
    {
        private Button WifiSelectedButon;
        private Button BluetoothSelectedButon;
        private Grid WifiOptionsGrid;
        private Entry ServerAddressEntry;
        private Entry TCPPortEntry;
        private Grid BluetoothOptionsGrid;
        private Label DefaultBluetoothDeviceLabel;
        /// <summary>
        /// Lists BondedBluetoothDevices by Name, and its selection feeds the read-only name and
        /// address entries below.
        /// </summary>
        private Picker bluetoothDevicesPicker;
        private Entry BluetoothNameEntry;
        private Entry BluetoothAddressEntry;
        /// <summary>
        /// Toggled state flows both ways through the BluetoothDeviceIsJalrevioSensor binding, not
        /// through a click handler.
        /// </summary>
        private Xamarin.Forms.Switch BluetoothDeviceIsJalrevioSensorSwitch;
        private Entry CoolingTempEntry;
        private Entry MaxBatteryVoltsEntry;
        private Entry MinBatteryVoltsEntry;
        private Entry MaxOxygenSensorVoltsEntry;
        private Entry MinOxygenSensorVoltsEntry;
        private Xamarin.Forms.Switch FlashingLiveDataSelectionButton;
        private Xamarin.Forms.Switch OBDResponseReadingTimeSwitch;
        private Button resetButton;
        private Label AppVersionLabel;

        /// <summary>
        /// Each section grid's header spans both columns of row 0, so its row count includes it:
        /// Wi-Fi asks for 3 rows for the header, address and port.
        /// </summary>
        private void InitializeComponent()
        {
            var appResources = Application.Current.Resources;

            Grid CreateSectionGrid(int rowCount, double firstColumnStars)
            {
                var grid = new Grid { ColumnSpacing = 1d };
                for (int row = 0; row < rowCount; row++)
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(firstColumnStars, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                return grid;
            }

            void AddHeader(Grid grid, string text)
            {
                var header = new Label
                {
                    Text = text,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.DarkBlue,
                    FontAttributes = FontAttributes.Bold
                };
                grid.Children.Add(header, 0, 2, 0, 1);
            }

            void AddFieldLabel(Grid grid, int row, string text)
            {
                var label = new Label
                {
                    Text = text,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                grid.Children.Add(label, 0, row);
            }

            Entry AddEntry(Grid grid, int row, Keyboard keyboard)
            {
                var entry = new Entry
                {
                    Text = "",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Keyboard = keyboard
                };
                grid.Children.Add(entry, 1, row);
                return entry;
            }

            Xamarin.Forms.Switch AddSwitch(Grid grid, int row)
            {
                var toggle = new Xamarin.Forms.Switch
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    OnColor = (Color)appResources["OnColorSwitches"]
                };
                grid.Children.Add(toggle, 1, row);
                return toggle;
            }

            Button CreateNetworkButton(string colorPath)
            {
                var button = new Button
                {
                    FontFamily = (OnPlatform<string>)appResources["MaterialFontFamily"],
                    Text = "",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(8d, 1d, 8d, 1d),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button))
                };
                button.Clicked += NetworkTechnologyButton_Clicked;
                button.SetBinding(VisualElement.BackgroundColorProperty, colorPath);
                return button;
            }

            var enabledButtonStyle = new Style(typeof(Button));
            enabledButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = appResources["NavigationBarColor"] });
            enabledButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = appResources["NavigationBarTextColor"] });
            enabledButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 10 });
            enabledButtonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Button)) });
            enabledButtonStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Gray });
            enabledButtonStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
            Resources = new ResourceDictionary { { "EnabledButton", enabledButtonStyle } };

            Title = "Configurações";

            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5d, 2d, 8d, 2d)
            };

            // Connection type selection
            var networkGrid = new Grid { ColumnSpacing = 1d };
            networkGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80d) });
            networkGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            networkGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            WifiSelectedButon = CreateNetworkButton("WifiButtonColor");
            networkGrid.Children.Add(WifiSelectedButon, 0, 0);
            BluetoothSelectedButon = CreateNetworkButton("BluetoothButtonColor");
            networkGrid.Children.Add(BluetoothSelectedButon, 1, 0);
            mainLayout.Children.Add(networkGrid);

            // Wi-Fi options
            WifiOptionsGrid = CreateSectionGrid(3, 1d);
            WifiOptionsGrid.SetBinding(VisualElement.IsVisibleProperty, "IsWifiSelected");
            AddHeader(WifiOptionsGrid, AppResources.WifiSettings);
            AddFieldLabel(WifiOptionsGrid, 1, AppResources.IPAddress);
            ServerAddressEntry = AddEntry(WifiOptionsGrid, 1, Keyboard.Default);
            AddFieldLabel(WifiOptionsGrid, 2, AppResources.PortTCPIP);
            TCPPortEntry = AddEntry(WifiOptionsGrid, 2, Keyboard.Numeric);
            mainLayout.Children.Add(WifiOptionsGrid);

            // Bluetooth options
            BluetoothOptionsGrid = CreateSectionGrid(5, 1d);
            BluetoothOptionsGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBluetoothSelected");
            AddHeader(BluetoothOptionsGrid, AppResources.SettingsBluetooth);
            DefaultBluetoothDeviceLabel = new Label
            {
                FontFamily = (OnPlatform<string>)appResources["MaterialFontFamily"],
                Text = "",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            BluetoothOptionsGrid.Children.Add(DefaultBluetoothDeviceLabel, 0, 1);
            bluetoothDevicesPicker = new Picker { Title = AppResources.ClickHere };
            bluetoothDevicesPicker.SetBinding(Picker.ItemsSourceProperty, "BondedBluetoothDevices");
            bluetoothDevicesPicker.ItemDisplayBinding = new Binding("Name");
            bluetoothDevicesPicker.SetBinding(Picker.SelectedItemProperty, "SelectedBluetoothDevice");
            BluetoothOptionsGrid.Children.Add(bluetoothDevicesPicker, 1, 1);
            AddFieldLabel(BluetoothOptionsGrid, 2, AppResources.DeviceName);
            BluetoothNameEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false
            };
            BluetoothNameEntry.SetBinding(Entry.TextProperty, "SelectedBluetoothDevice.Name", BindingMode.TwoWay);
            BluetoothOptionsGrid.Children.Add(BluetoothNameEntry, 1, 2);
            AddFieldLabel(BluetoothOptionsGrid, 3, AppResources.DeviceAddress);
            BluetoothAddressEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false
            };
            BluetoothAddressEntry.SetBinding(Entry.TextProperty, "SelectedBluetoothDevice.Address", BindingMode.TwoWay);
            BluetoothOptionsGrid.Children.Add(BluetoothAddressEntry, 1, 3);
            AddFieldLabel(BluetoothOptionsGrid, 4, AppResources.IsJALREVIOSensor);
            BluetoothDeviceIsJalrevioSensorSwitch = AddSwitch(BluetoothOptionsGrid, 4);
            BluetoothDeviceIsJalrevioSensorSwitch.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, "BluetoothDeviceIsJalrevioSensor", BindingMode.TwoWay);
            mainLayout.Children.Add(BluetoothOptionsGrid);

            // Cooling system monitoring
            var coolingGrid = CreateSectionGrid(2, 1d);
            AddHeader(coolingGrid, AppResources.CoolingSystemMonitoringFunction);
            AddFieldLabel(coolingGrid, 1, AppResources.CoolingSystemWarningTemperature);
            CoolingTempEntry = AddEntry(coolingGrid, 1, Keyboard.Numeric);
            CoolingTempEntry.TextChanged += CoolingTempEntry_TextChanged;
            mainLayout.Children.Add(coolingGrid);

            // Battery test
            var batteryGrid = CreateSectionGrid(3, 1d);
            AddHeader(batteryGrid, AppResources.BatteryTestFunction);
            AddFieldLabel(batteryGrid, 1, AppResources.LimitHighVolts);
            MaxBatteryVoltsEntry = AddEntry(batteryGrid, 1, Keyboard.Default);
            AddFieldLabel(batteryGrid, 2, AppResources.LimitLowVolts);
            MinBatteryVoltsEntry = AddEntry(batteryGrid, 2, Keyboard.Default);
            mainLayout.Children.Add(batteryGrid);

            // Oxygen sensor test
            var oxygenSensorGrid = CreateSectionGrid(3, 1d);
            AddHeader(oxygenSensorGrid, AppResources.OxygenSensorTestFunction);
            AddFieldLabel(oxygenSensorGrid, 1, AppResources.LimitHighVolts);
            MaxOxygenSensorVoltsEntry = AddEntry(oxygenSensorGrid, 1, Keyboard.Default);
            AddFieldLabel(oxygenSensorGrid, 2, AppResources.LimitLowVolts);
            MinOxygenSensorVoltsEntry = AddEntry(oxygenSensorGrid, 2, Keyboard.Default);
            MinOxygenSensorVoltsEntry.TextChanged += MinOxygenSensorVoltsEntry_TextChanged;
            mainLayout.Children.Add(oxygenSensorGrid);

            // Live data selection page
            var liveDataGrid = CreateSectionGrid(2, 3d);
            AddHeader(liveDataGrid, AppResources.LiveDataSelectionPage);
            AddFieldLabel(liveDataGrid, 1, AppResources.FlashingButtons);
            FlashingLiveDataSelectionButton = AddSwitch(liveDataGrid, 1);
            mainLayout.Children.Add(liveDataGrid);

            // ELM adapter options
            var adapterGrid = CreateSectionGrid(2, 3d);
            AddHeader(adapterGrid, AppResources.ELMAdapterOptions);
            AddFieldLabel(adapterGrid, 1, AppResources.SlowModeToLowQualityAdapters);
            OBDResponseReadingTimeSwitch = AddSwitch(adapterGrid, 1);
            mainLayout.Children.Add(adapterGrid);

            resetButton = new Button
            {
                Style = enabledButtonStyle,
                Text = AppResources.RestoreToRecommendedValues,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            resetButton.Clicked += resetButton_Clicked;
            mainLayout.Children.Add(resetButton);

            AppVersionLabel = new Label
            {
                Text = "Placeholder Placeholder Placeholder Placeholder Placeholder Placeholder Placeholder",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };
            mainLayout.Children.Add(AppVersionLabel);

            Content = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = mainLayout
            };
        }
    }
}
