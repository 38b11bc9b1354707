/*
 * Shows a page with no navigation bar, bound to a view model it creates itself. Each time the page
 * appears, it awaits message loading, then sets up the view model. It then removes a
 * CleaningListHelpPage sitting directly beneath it in the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Grid;
using FFImageLoading.Forms;

using GaldeVia.ViewModels;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CleaningListGroupPage : ContentPage
    {

		#region ViewModel
        CleaningListGroupPageViewModel cleaningListGroupPageViewModel;
        #endregion

        public CleaningListGroupPage()
        {

            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            cleaningListGroupPageViewModel = new CleaningListGroupPageViewModel();

            BindingContext = cleaningListGroupPageViewModel;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // SetupViewModel runs only after this await completes.
            await cleaningListGroupPageViewModel.LoadMessagesAsync();

            cleaningListGroupPageViewModel.SetupViewModel();

            // With fewer than two pages there is no page beneath this one to inspect.
            if (Navigation.NavigationStack.Count >= 2) 
            {
                
                // Count - 2 is the page just below the top; with three pages it is index 1.
                var page = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];

                if (page.GetType().Name == "CleaningListHelpPage") 
                {
                    // Removing it means Back skips the help page.
                    Navigation.RemovePage(page);
                }

            }
        }
    }
}
