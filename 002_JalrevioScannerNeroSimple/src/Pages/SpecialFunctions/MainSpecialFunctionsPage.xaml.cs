/*
 * Button handlers that each open a test page with Navigation.PushAsync. The cooling and oxygen
 * handlers first load variable records from App.Database by numeric id and pass them to the new
 * page's constructor. Only the oxygen handler catches failures.
 */
using System;
using System.Collections.Generic;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Pages.SpecialFunctions;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.Pages.SpecialFunctions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainSpecialFunctionsPage : ContentPage
    {
        public MainSpecialFunctionsPage()
        {
            InitializeComponent();
            Title = AppResources.testsButton_Text;
        }

        private async void CoolingTestButton_Clicked(object sender, System.EventArgs e)
        {
            // Unlike the oxygen handler, there is no null check or try/catch here, so the fetched
            // value goes straight to the page constructor.
            var coolingTestVariable = await App.Database.fetchVariable(5);

            await Navigation.PushAsync(new CoolingFunctionPage(coolingTestVariable));
        }

        private async void BatteryTestButton_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new BatteryFunctionPage());
        }

        private async void OxygenSensorTestButton_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Ids are fetched in this order, one awaited call at a time, and the resulting
                // list keeps that order.
                List<int> oxygenIds = new List<int>() { 20, 22, 24, 26, 28, 30, 32, 34 };
                List<Variable> oxygenVoltageVars = new List<Variable>();
                foreach (int id in oxygenIds)
                {
                    var oxygenVariable = await App.Database.fetchVariable(id);

                    // Null results are skipped, so the page may get fewer than eight variables, or
                    // an empty list.
                    if (oxygenVariable is not null)
                        oxygenVoltageVars.Add(oxygenVariable);
                }

                await Navigation.PushAsync(new OxygenSensorFunctionPage(oxygenVoltageVars));
            }
            catch (Exception)
            {
                // A throw from any fetch or from the push ends up here, so the user sees an alert.
                var errorMessage = AppResources.SomethingWentWrongAccessingDatabase;

                await DisplayAlert(AppResources.INFO, errorMessage, AppResources.OK);
            }
        }
    }
}
