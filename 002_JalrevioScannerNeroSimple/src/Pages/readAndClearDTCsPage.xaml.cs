/*
 * Xamarin.Forms page that reads diagnostic trouble codes through one shared view model, shows them
 * in a grouped list and lets the user clear them after confirming. The constructor binds the list,
 * activity indicator and debug label to that view model, then starts a read without awaiting it.
 * Reads and clears run the view model's async calls inside Task.Run, then refresh the summary
 * label from the view model's pending and confirmed counts. Any failure is shown as an alert
 * instead of propagating.
 */
using System;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using System.Threading.Tasks;

namespace Jalrevio.Scanner.NeroSimple.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadAndClearDTCsPage : ContentPage
    {
        /// <summary>
        /// One instance serves every binding and every read or clear call, so the list, indicator
        /// and summary label all reflect the same state.
        /// </summary>
        ReadAndClearDTCsPageViewModel dtcViewModel = new ReadAndClearDTCsPageViewModel();

        public ReadAndClearDTCsPage()
        {
            InitializeComponent();
            Title = AppResources.ReadAndClearDTCsTitle;
            BindingContext = dtcViewModel;

            dtcListView.BindingContext = dtcViewModel;
            // The path is a string resolved at runtime, so renaming the view model member breaks
            // the binding without a compile error.
            dtcListView.SetBinding(ListView.ItemsSourceProperty, "foundDTCs");

            // Grouping
            dtcListView.IsGroupingEnabled = true;
            // Grouping expects each item in foundDTCs to be a group exposing LongName and
            // ShortName.
            dtcListView.GroupDisplayBinding = new Binding("LongName");
            if (Device.RuntimePlatform != Device.iOS)
            {
                dtcListView.GroupShortNameBinding = new Binding("ShortName");
            }

            // group header style
            dtcListView.GroupHeaderTemplate =
               new DataTemplate(() =>
               {
                   // The factory runs once for each group header the list creates.
                   StackLayout cellWrapper = new StackLayout();
                   Label lbl = new Label();
                   lbl.SetBinding(Label.TextProperty, "LongName");
                   lbl.BackgroundColor = Color.FromRgb(240, 240, 240);
                   lbl.FontAttributes = FontAttributes.Bold;

                   lbl.TextColor = Color.Black;
                   lbl.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                   cellWrapper.Children.Add(lbl);

                   return new ViewCell
                   {
                       View = cellWrapper
                   };

               });

            activityIndicatorDTCs.BindingContext = dtcViewModel;
            activityIndicatorDTCs.SetBinding(ActivityIndicator.IsRunningProperty, "isSearching");
            // Both properties follow isSearching, so the indicator is hidden whenever it is not
            // spinning.
            activityIndicatorDTCs.SetBinding(ActivityIndicator.IsVisibleProperty, "isSearching");

            responseStringLabel.BindingContext = dtcViewModel;
            responseStringLabel.SetBinding(Label.TextProperty, "debugResponseText");

            // Constructors cannot await, so the read continues after construction and its errors
            // are handled inside the method.
            triggerReadDTCs();

        }

        private async void triggerReadDTCs()
        {
            try
            {
                // Awaiting the Task.Run result rethrows exceptions from readDTCsAsync into the
                // catch below.
                await Task.Run(async () =>
                {
                    await dtcViewModel.readDTCsAsync();
                });
                // Reached only after a successful read, so the label never shows counts from a
                // failed read.
                determineCorrectDTCTitle();
            }
            catch (Exception)
            {
                string errorString = AppResources.ErrorReadingDTCs;
                await this.DisplayAlert(AppResources.Error, errorString, AppResources.OK);
            }

        }

        private async void clearDTCsButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The result is true only when the user picks the Yes button.
                bool answer = await this.DisplayAlert(AppResources.Alert, AppResources.ClearDTCConfimationMessage, AppResources.Yes, AppResources.No);
                if (answer == true)
                {
                    await Task.Run(async () =>
                    {
                        await dtcViewModel.clearAndRereadDTCs();
                    });
                    determineCorrectDTCTitle();
                }
            }
            catch (Exception)
            {
                string errorString = AppResources.ErrorClearingDTCs;
                await this.DisplayAlert(AppResources.Error, errorString, AppResources.OK);
            }
        }

        private void determineCorrectDTCTitle()
        {
            // With 2 pending and 0 confirmed codes, the else branch runs and the label reads the
            // pending count 2, then the confirmed count 0.
            if (dtcViewModel.foundPendingDTCs.Count == 0 && dtcViewModel.foundConfirmedDTCs.Count == 0)
            {
                dtcTitleOrNoDTCLabel.Text = AppResources.NoDTCsFound;
            }
            else
            {
                dtcTitleOrNoDTCLabel.Text = dtcViewModel.foundPendingDTCs.Count + " " + AppResources.PendingDTCs + " "
                     + AppResources.And + " " + dtcViewModel.foundConfirmedDTCs.Count + " " + AppResources.storedDTCs;
            }
        }
    }
}
