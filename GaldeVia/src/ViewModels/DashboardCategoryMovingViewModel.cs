/*
 * Dashboard tile for the moving section, counting days to the bond's moving services date.
 * Selecting it shows a recommended-company help page when a recommended moving company exists and
 * the help page has been shown fewer than three times; otherwise it opens the moving page.
 */
using System;
using Xamarin.Forms;
using GaldeVia.Views;
using GaldeVia.Helpers;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class DashboardCategoryMovingViewModel : DashboardCategoryViewModelBase
    {
        public DashboardCategoryMovingViewModel(IAppManager appManager)
            : base(appManager, ProgramSection.Moving)
        {
            // Set before GetDaysLeftString below reads it.
            daysLeft = (appManager.CurrentBond.MovingServicesDate - DateTime.Today).Days;

            CategoryName = "MOVING";
            ImageSource = "MovingIcon.png";
            CategoryBackgroundColor = ColorHelpers.ToHex(appManager.ColorManager.RemovalistColor);
            OrganiseTextDefault = "Organise moving assistance 2 weeks before you move";

            OrganiseText = OrganiseTextDefault;

            DaysLeftText = GetDaysLeftString();

            UpdateCategoryServicesHired();
        }

        public async override void OnSelected()
        {
            // This counter is also read and incremented by the Prepare tile, so shows from both
            // tiles share the three-show limit. With no recommended moving company, the help page
            // is skipped and the counter is left unchanged.
            if (appManager.CompanyData.GetMovingCompanies().Exists(c => c.Recommended) && appManager.CurrentUser.RecommendedCompanyHelpPageShownCount < 3)
            {
                appManager.CurrentUser.RecommendedCompanyHelpPageShownCount++;
                await appManager.SaveUserPrefsAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new RecommendedCompanyPage(ProgramSection.Moving));
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new MovingPage());
            }
        }
    }
}
