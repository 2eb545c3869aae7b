/*
 * Builds the main page's interface in code. It sets up a title bar with Bluetooth connect and
 * disconnect buttons, and a three-column grid that holds the connection status, an idle activity
 * indicator and the action buttons. Each button's Clicked event is wired to its handler.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalrevio.Scanner.NeroSimple.Utils;
using Jalrevio.Scanner.NeroSimple.CustomViews.Controls;

namespace Jalrevio.Scanner.NeroSimple
{
    public partial class MainPage : ContentPage
    {
        private Button bluetoothConnectButton;
        private Button bluetoothDisconnectButton;
        private Grid gridLayoutView;
        private Label connectedStatusLabel;
        private ActivityIndicator activityIndicator;
        private DisablingButton connectToECUButton;
        private DisablingButton readPIDVariableButton;
        private DisablingButton readAndClearDTCButton;
        private DisablingButton testsButton;
        private DisablingButton jalrevioSensorReadingButton;
        private Label clickableForPSRButtonLabel;
        private DisablingButton settingsButton;
        private Button copyButton;
        private Image redLightImage;
        private Image greenLightImage;
        private StackLayout elm327ConnectedLabelAndIcon;

		/// <summary>
		/// The action buttons sit in the two-star rows 3 to 13, with one-star rows between them as
		/// gaps. Row 11 stacks the sensor button, a transparent label and a copy button that starts
		/// hidden.
		/// </summary>
		private void InitializeComponent()
		{
			bluetoothConnectButton = new Button();
			bluetoothDisconnectButton = new Button();
			Grid grid = new Grid();
			gridLayoutView = grid;
			connectedStatusLabel = new Label();
			activityIndicator = new ActivityIndicator();
			connectToECUButton = new DisablingButton();
			readPIDVariableButton = new DisablingButton();
			readAndClearDTCButton = new DisablingButton();
			testsButton = new DisablingButton();
			jalrevioSensorReadingButton = new DisablingButton();
			clickableForPSRButtonLabel = new Label();
			settingsButton = new DisablingButton();
			copyButton = new Button();

			//
			// Page styles for enabled and disabled buttons
			//
			ResourceDictionary styles = new ResourceDictionary();
			this.Resources = styles;

			Style enabledButtonStyle = new Style(typeof(Button));
			enabledButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Application.Current.Resources["NavigationBarColor"] });
			enabledButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Application.Current.Resources["NavigationBarTextColor"] });
			enabledButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 10 });
			enabledButtonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Button)) });
			enabledButtonStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Gray });
			enabledButtonStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
			styles.Add("EnabledButton", enabledButtonStyle);

			Style disabledButtonStyle = new Style(typeof(Button));
			disabledButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray });
			disabledButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.DarkGray });
			disabledButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 10 });
			disabledButtonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Button)) });
			disabledButtonStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Gray });
			disabledButtonStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 1d });
			styles.Add("DisabledButton", disabledButtonStyle);

			StackLayout customHeaderView = new StackLayout();
            customHeaderView.Orientation = StackOrientation.Horizontal;
            customHeaderView.HorizontalOptions = LayoutOptions.FillAndExpand;
            customHeaderView.VerticalOptions = LayoutOptions.FillAndExpand;
            Label label = new Label
            {
                Text = "JALREVIO Nero",
                TextColor = (Application.Current.Resources["NavigationBarTextColor"] as Color?) ?? Color.Transparent,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };
            customHeaderView.Children.Add(label);

		    bluetoothConnectButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
		    bluetoothConnectButton.Text = "\U000F00B2";
		    bluetoothConnectButton.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
		    bluetoothConnectButton.BackgroundColor = (Application.Current.Resources["BluetoothMainPageConnectColor"] as Color?) ?? Color.Transparent;
		    bluetoothConnectButton.TextColor = (Application.Current.Resources["NavigationBarTextColor"] as Color?) ?? Color.Transparent;
            bluetoothConnectButton.VerticalOptions = LayoutOptions.FillAndExpand;
            bluetoothConnectButton.HorizontalOptions = LayoutOptions.End;
            bluetoothConnectButton.Clicked += bluetoothConnectButton_Clicked;
            bluetoothConnectButton.CornerRadius = 50;
            customHeaderView.Children.Add(bluetoothConnectButton);

            bluetoothDisconnectButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
		    bluetoothDisconnectButton.Text = "\U000F00B1";
		    bluetoothDisconnectButton.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
		    bluetoothDisconnectButton.BackgroundColor = (Application.Current.Resources["BluetoothMainPageDisconnectColor"] as Color?) ?? Color.Transparent;
		    bluetoothDisconnectButton.TextColor = (Application.Current.Resources["NavigationBarTextColor"] as Color?) ?? Color.Transparent;
            bluetoothDisconnectButton.VerticalOptions = LayoutOptions.FillAndExpand;
            bluetoothDisconnectButton.HorizontalOptions = LayoutOptions.End;
            bluetoothDisconnectButton.Clicked += bluetoothDisconnectButton_Clicked;
            bluetoothDisconnectButton.CornerRadius = 50;
			customHeaderView.Children.Add(bluetoothDisconnectButton);
		    NavigationPage.SetTitleView(this, customHeaderView);
		    this.Resources = styles;

		    //
			// Grid colum/row definitions below define grid dimensions as a whole
			//
		    grid.VerticalOptions = LayoutOptions.FillAndExpand;

		    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
		    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            //
		    // Images and Labels display ECU Connection status
		    //
            Image image = new Image
            {
                Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = "Jalrevio.Scanner.NeroSimple.Resources.red_light_icon128.png" }).ProvideValue(null),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 25
            };
		    redLightImage = image;
            Image imagegreen = new Image
			{
				Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = "Jalrevio.Scanner.NeroSimple.Resources.green_light_icon128.png" }).ProvideValue(null),
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 25
			};
		    greenLightImage = imagegreen;

		    StackLayout ELM327ConnectedLabelAndIconStackLayout = new StackLayout();
		    elm327ConnectedLabelAndIcon = ELM327ConnectedLabelAndIconStackLayout;
            ELM327ConnectedLabelAndIconStackLayout.SetValue(Grid.RowProperty, 1);
            ELM327ConnectedLabelAndIconStackLayout.SetValue(Grid.ColumnProperty, 1);
            ELM327ConnectedLabelAndIconStackLayout.SetValue(Xamarin.Forms.StackLayout.OrientationProperty, Xamarin.Forms.StackOrientation.Horizontal);

		    ELM327ConnectedLabelAndIconStackLayout.Children.Add(redLightImage);
			ELM327ConnectedLabelAndIconStackLayout.Children.Add(greenLightImage);

			//1) Set values for the elements 
			connectedStatusLabel.Text = "conexao";
			connectedStatusLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            connectedStatusLabel.VerticalOptions = LayoutOptions.Center;
            connectedStatusLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            
		    //2) Put the label in the stack layout for positioning relative to in
			ELM327ConnectedLabelAndIconStackLayout.Children.Add(connectedStatusLabel);
			grid.Children.Add(ELM327ConnectedLabelAndIconStackLayout);

            //
            // NOTE: activityIndicator starts OFF !!!
            //
            activityIndicator.SetValue(Grid.RowProperty, 2);
            activityIndicator.SetValue(Grid.ColumnProperty, 1);
            activityIndicator.HorizontalOptions = LayoutOptions.FillAndExpand;
            activityIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = (bool)new Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("True");
		    grid.Children.Add(activityIndicator);

			//
			// Set the Button to connect to the ECU
			//
			connectToECUButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
			connectToECUButton.Text = "\uF16A";
			connectToECUButton.SetDynamicResource(DisablingButton.EnabledStyleProperty, "EnabledButton");
			connectToECUButton.SetDynamicResource(DisablingButton.DisabledStyleProperty, "DisabledButton");

			connectToECUButton.SetValue(Grid.RowProperty, 3);
			connectToECUButton.SetValue(Grid.ColumnProperty, 1);
            connectToECUButton.HorizontalOptions = LayoutOptions.FillAndExpand;
			connectToECUButton.Clicked += connectToECUButton_Clicked;

			//
			// "ReadPIDVariableButton"
			//
			this.readPIDVariableButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
			readPIDVariableButton.Text = "\uF72C";
            readPIDVariableButton.SetDynamicResource(DisablingButton.EnabledStyleProperty, "EnabledButton");
			readPIDVariableButton.SetDynamicResource(DisablingButton.DisabledStyleProperty, "DisabledButton");

			readPIDVariableButton.SetValue(Grid.RowProperty, 5);
            readPIDVariableButton.SetValue(Grid.ColumnProperty, 1);
			this.readPIDVariableButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            readPIDVariableButton.Clicked += readPIDVariableButton_Clicked;


		    //
			// "Read and Clear DTC Code Button" 
			//
			this.readAndClearDTCButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
		    readAndClearDTCButton.Text = "\U000F01ca";
		    readAndClearDTCButton.SetDynamicResource(DisablingButton.EnabledStyleProperty, "EnabledButton");
		    readAndClearDTCButton.SetDynamicResource(DisablingButton.DisabledStyleProperty, "DisabledButton");

			readAndClearDTCButton.SetValue(Grid.RowProperty, 7);
            readAndClearDTCButton.SetValue(Grid.ColumnProperty, 1);
			this.readAndClearDTCButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            readAndClearDTCButton.Clicked += readAndClearDTCButton_Clicked;

			//
			// "Tests Button"
			//
			this.testsButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
			testsButton.Text = "\U000F0218";
            testsButton.SetDynamicResource(DisablingButton.EnabledStyleProperty, "EnabledButton");
			testsButton.SetDynamicResource(DisablingButton.DisabledStyleProperty, "DisabledButton");

			testsButton.SetValue(Grid.RowProperty, 9);
            testsButton.SetValue(Grid.ColumnProperty, 1);
            this.testsButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            testsButton.Clicked += testsButton_Clicked;

			//
			// "Jalrevio Sensor Reading Button"
			//
			this.jalrevioSensorReadingButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
			jalrevioSensorReadingButton.Text = "\U000F07B6";
            jalrevioSensorReadingButton.SetDynamicResource(DisablingButton.EnabledStyleProperty, "EnabledButton");
			jalrevioSensorReadingButton.SetDynamicResource(DisablingButton.DisabledStyleProperty, "DisabledButton");

			jalrevioSensorReadingButton.SetValue(Grid.RowProperty, 11);
            jalrevioSensorReadingButton.SetValue(Grid.ColumnProperty, 1);
			this.jalrevioSensorReadingButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            jalrevioSensorReadingButton.Clicked += this.jalrevioSensorReadingButton_Clicked;

		    clickableForPSRButtonLabel.Text = "";
		    clickableForPSRButtonLabel.SetValue(Grid.RowProperty, 11);
		    clickableForPSRButtonLabel.SetValue(Grid.ColumnProperty, 1);
            clickableForPSRButtonLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			clickableForPSRButtonLabel.BackgroundColor = Color.Transparent;

			//
			// "Settings Button"
			//
			this.settingsButton.FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"];
			settingsButton.Text = "\U000F04ba";
            settingsButton.SetDynamicResource(DisablingButton.EnabledStyleProperty, "EnabledButton");
			settingsButton.SetDynamicResource(DisablingButton.DisabledStyleProperty, "DisabledButton");

			settingsButton.SetValue(Grid.RowProperty, 13);
            settingsButton.SetValue(Grid.ColumnProperty, 1);
			this.settingsButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            settingsButton.Clicked += this.settingsButton_Clicked;

			//
			// "Copy Button"
			//
		    copyButton.Text = "\U000F018F";
			copyButton.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
			copyButton.SetValue(Grid.ColumnProperty, 0);
			copyButton.SetValue(Grid.RowProperty, 11);
            copyButton.SetValue(Xamarin.Forms.VisualElement.IsVisibleProperty, false);
			this.copyButton.Clicked += this.copyButton_Clicked;

			//
			// Add all elements to the grid object
			//
			grid.Children.Add(connectToECUButton);
			grid.Children.Add(readPIDVariableButton);
			grid.Children.Add(readAndClearDTCButton);
			grid.Children.Add(testsButton);
			grid.Children.Add(jalrevioSensorReadingButton);
			grid.Children.Add(clickableForPSRButtonLabel);
			grid.Children.Add(settingsButton);
			grid.Children.Add(copyButton);

			//
			// Finally set grid as Page Content
			//
			this.SetValue(Xamarin.Forms.ContentPage.ContentProperty, grid);
        }
	}
}
