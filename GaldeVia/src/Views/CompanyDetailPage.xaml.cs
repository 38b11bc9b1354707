/*
 * Shows a company's detail page and, each time it appears, may ask the user whether they contacted
 * the company. The guard in OpenCompanyContactedDialog decides this from the view model's
 * ShowPopup and Hired flags. A "Yes" answer opens the booking page through the view model. On iOS
 * the subscription made in OnAppearing is removed in OnDisappearing.
 */
using System;
using GaldeVia.Helpers;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyDetailPage : ContentPage
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so the dialog method returns
        /// early.
        /// </summary>
        CompanyDetailPageViewModel companyDetailPageViewModel;

        public CompanyDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        public CompanyDetailPage(CompanyViewModel companyViewModel, ProgramSection programSection)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            companyDetailPageViewModel = new CompanyDetailPageViewModel(companyViewModel, programSection);
            BindingContext = companyDetailPageViewModel;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the question is also offered when AppManager posts APP_RESUMED, not only
                // in OnAppearing. Subscribed here because OnDisappearing removes it.
                MessagingCenter.Subscribe<AppManager>(AppManager.GetInstance(), AppManager.APP_RESUMED, (sender) =>
                {
                    // DisplayAlert touches the UI, so the message callback is moved onto the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OpenCompanyContactedDialog();
                    });
                });
            }

            OpenCompanyContactedDialog();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Without this, each later OnAppearing would add another subscription and the
                // question could be asked several times.
                MessagingCenter.Unsubscribe<AppManager>(AppManager.GetInstance(), AppManager.APP_RESUMED);
            }

            base.OnDisappearing();
        }

        private async void OpenCompanyContactedDialog()
        {
            // Skips when there is no view model, when the question was already answered, or when
            // Hired is set.
            if (companyDetailPageViewModel == null || !companyDetailPageViewModel.ShowPopup || companyDetailPageViewModel.Hired)
            {
                return;
            }

            var dialogResult = await DisplayAlert("Company Contacted", companyDetailPageViewModel.PopupQuestion, "Yes, I did", "No, I Didn't");

            // Cleared after either answer, so later appearances or resumes skip the question.
            companyDetailPageViewModel.ShowPopup = false;

            if (dialogResult)
            {
                companyDetailPageViewModel.OpenCompanyBookPage();
            }
        }
    }
}
