/*
 * Dashboard tile for the disconnections section. It counts days to the bond's utilities date and
 * opens the company groups page for disconnections.
 */
using System;
using Xamarin.Forms;
using GaldeVia.Helpers;
using GaldeVia.Views;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class DashboardCategoryDisconnectionsViewModel : DashboardCategoryViewModelBase
    {
        public DashboardCategoryDisconnectionsViewModel(IAppManager appManager)
            : base(appManager, ProgramSection.Disconnections)
        {
            // Set first, because GetDaysLeftString reads it.
            daysLeft = (appManager.CurrentBond.UtilitiesDate - DateTime.Today).Days;

            CategoryName = "DISCONNECTIONS";
            ImageSource = "DisconnectionsIcon.png";
            CategoryBackgroundColor = ColorHelpers.ToHex(appManager.ColorManager.UtilitiesColor);
            OrganiseTextDefault = "Disconnect services 7 days before you move";

            OrganiseText = OrganiseTextDefault;

            DaysLeftText = GetDaysLeftString();

            UpdateCategoryServicesHired();
        }

        public async override void OnSelected()
        {
            // Always navigates to the same page; there is no lead-in or help step.
            await Application.Current.MainPage.Navigation.PushAsync(new CompanyGroupsPage(ProgramSection.Disconnections));
        }
    }
}
