/*
 * Shows a popup listing each hired service's provider; tapping one closes the popup and opens that
 * provider's detail page through the app's main page navigation. The program section is passed to
 * every list entry and to the detail page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GaldeVia.Helpers;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardCompanyPopup : PopupPage
    {
        public DashboardCompanyPopup(List<ServiceHireModel> servicesHired, ProgramSection programSection)
        {
            InitializeComponent();

            DashboardCompanyPopupViewModel vm = new DashboardCompanyPopupViewModel();
            vm.Companies = new ObservableCollection<CompanyViewModel>();

            foreach (ServiceHireModel s in servicesHired)
            {
                vm.Companies.Add(new CompanyViewModel(s.serviceProvider, programSection));
            }

            BindingContext = vm;
            
            // Clearing the selection at the end fires this handler again with null, which the
            // check below skips; clearing also lets the same entry be tapped again.
            listView.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    CompanyViewModel selectedCompany = (CompanyViewModel)e.SelectedItem;
                    // Navigation goes through the app's main page, not this popup.
                    await Navigation.PopPopupAsync();
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new CompanyDetailPage(selectedCompany, programSection));
                    ((ListView)sender).SelectedItem = null;
                }
            };
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
