/*
 * Shows a page without a navigation bar, loads its XAML layout, and binds it to a view model built
 * from the company view model the caller passes in.
 */
using GaldeVia.CustomRenderers;
using GaldeVia.ViewModels;
using MvvmHelpers;
using Xamarin.Forms;

namespace GaldeVia.Views
{
    public partial class ChangeOfAddressIdentificationPage : ContentPage
    {
        ChangeOfAddressIdentificationPageViewModel vm;

        public ChangeOfAddressIdentificationPage(CompanyViewModel companyViewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            vm = new ChangeOfAddressIdentificationPageViewModel(companyViewModel);

            // XAML bindings resolve against the view model only from this assignment on.
            BindingContext = vm;
        }
    }
}
