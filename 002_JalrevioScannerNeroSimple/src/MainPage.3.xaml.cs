using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.CustomViews.Controls;
using Jalrevio.Scanner.NeroSimple.CustomViews.Forms.Pages.SensorChartPages;
using Jalrevio.Scanner.NeroSimple.Pages;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Page constructor, and InitializeComponent must run first so the named buttons and labels
        /// exist before their text is set.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // ViewModel is set here, not bound in XAML, so every binding on the page resolves
            // against this instance.
            ViewModel = new MainPageViewModel();

            //Update labels on the main buttons in this page
            (connectToECUButton as DisablingButton).buttonLabel = "TEST CONNECTION";
            (readPIDVariableButton as DisablingButton).buttonLabel = "LIVE DATA";
            (readAndClearDTCButton as DisablingButton).buttonLabel = "ERROR CODES";
            (testsButton as DisablingButton).buttonLabel = "TESTS";
            (jalrevioSensorReadingButton as DisablingButton).buttonLabel = "SENSOR READINGS";
            (settingsButton as DisablingButton).buttonLabel = "SETTINGS";

            //Update labels on "custom" buttons in this page
            clickableForPSRButtonLabel.Text = "Open";
        }

        //The following code is only in place to enable the MainPage to be a gradient. It's a workaround to
        //consider deleting if there's a better way to enable a gradient background.
        private void ContentPage_SizeChanged(object sender, EventArgs e)
        {
            // The background colour is made transparent so the gradient image set next is not
            // covered by a solid fill.
            this.BackgroundColor = Color.Transparent;
            // The gradient is rebuilt from the grid's current height on every size change, so it
            // always spans the page after rotation or layout.
            this.BackgroundImage = new AppColorsAndGradients(pageHeight: gridLayoutView.Height, colorGradientMode: AppColorsAndGradients.ColorGradientModeEnum.VerticalUp);
        }

    }
}
