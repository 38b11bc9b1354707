/*
 * Fills a view model with the current user's first name and the current bond's property address,
 * or an apology when there is no bond, then binds it to the page. The button continues to the date
 * page, or pops to the navigation root when no bond is set.
 */
using System;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFGloss;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmAddressPage : ContentPage
    {
        private AppManager appManager;

        public ConfirmAddressPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            appManager = AppManager.GetInstance();
            var viewModel = new ConfirmAddressViewModel
            {
                FirstName = appManager.CurrentUser.FirstName,                
            };
            if (appManager.CurrentBond != null)
            {
                viewModel.Address = appManager.CurrentBond.PropertyAddress;
                viewModel.NextButtonText = "Confirm Address";
            } else
            {
                viewModel.Address = "Sorry we can't find your address. Please contact your real estate agent to receive an invite to Move Me Out";
                viewModel.NextButtonText = "OK";
            }

            BindingContext = viewModel;
        }

        async void NextClicked(object sender, EventArgs args)
        {
            // The bond is read again at click time, so the OK button shown without a bond leads
            // back to the root.
            if (appManager.CurrentBond == null)
            {
                await Navigation.PopToRootAsync();
                return;
            }

            await Navigation.PushAsync(new ConfirmDatePage());
        }
    }
}
