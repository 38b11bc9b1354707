/*
 * Dashboard tile for the change-of-address section, counting days to the bond's change-address
 * date. Selecting it shows a lead-in page for the user's first three selections, then goes
 * straight to the company groups page.
 */
using System;
using Xamarin.Forms;
using GaldeVia.Views;
using GaldeVia.Helpers;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class DashboardCategoryChangeAddressViewModel : DashboardCategoryViewModelBase
    {
        public DashboardCategoryChangeAddressViewModel(IAppManager appManager)
            : base(appManager, ProgramSection.ChangeAddress)
        {
            // Must be set before GetDaysLeftString below, which reads it.
            daysLeft = (appManager.CurrentBond.ChangeAddressDate - DateTime.Today).Days;
            
            CategoryName = "CHANGE ADDRESS";
            ImageSource = "ChangeAddressIcon.png";
            CategoryBackgroundColor = ColorHelpers.ToHex(appManager.ColorManager.ChangeAddressColor);
            OrganiseTextDefault = "Redirect your mail and change address 5 days before you move";
            
            OrganiseText = OrganiseTextDefault;

            DaysLeftText = GetDaysLeftString();

            UpdateCategoryServicesHired();
        }

        public async override void OnSelected()
        {
            // The counter is incremented and saved before the push. After three shows, every
            // selection goes to CompanyGroupsPage.
            if (appManager.CurrentUser.ChangeOfAddressLeadinPageShownCount < 3)
            {
                appManager.CurrentUser.ChangeOfAddressLeadinPageShownCount++;
                await appManager.SaveUserPrefsAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new ChangeOfAddressLeadinPage());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new CompanyGroupsPage(ProgramSection.ChangeAddress));
            }
        }
    }
}
