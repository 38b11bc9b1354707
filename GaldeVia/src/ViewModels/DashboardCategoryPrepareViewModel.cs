/*
 * Dashboard tile for the prepare-property section, counting days to the bond's cleaning services
 * date. Selecting it shows a recommended-company help page while a recommended prepare company
 * exists and fewer than three help shows have occurred; otherwise it opens the prepare page.
 */
using System;
using Xamarin.Forms;
using GaldeVia.Views;
using GaldeVia.Helpers;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class DashboardCategoryPrepareViewModel : DashboardCategoryViewModelBase
    {
        public DashboardCategoryPrepareViewModel(IAppManager appManager)
            : base(appManager, ProgramSection.Prepare)
        {
            // Set before GetDaysLeftString reads it.
            daysLeft = (appManager.CurrentBond.CleaningServicesDate - DateTime.Today).Days;

            CategoryName = "PREPARE PROPERTY";
            ImageSource = "CleaningIcon.png";
            CategoryBackgroundColor = ColorHelpers.ToHex(appManager.ColorManager.CleaningColor);
            OrganiseTextDefault = "Organise help to prepare property 2 weeks before you move";

            OrganiseText = OrganiseTextDefault;

            DaysLeftText = GetDaysLeftString();

            UpdateCategoryServicesHired();
        }

        public async override void OnSelected()
        {
            // Shares RecommendedCompanyHelpPageShownCount with the Moving tile, so shows from
            // either tile count toward the same limit of three. Without a recommended prepare
            // company, the counter is left untouched.
            if (appManager.CompanyData.GetPrepareCompanies().Exists(c => c.Recommended) && appManager.CurrentUser.RecommendedCompanyHelpPageShownCount < 3)
            {
                appManager.CurrentUser.RecommendedCompanyHelpPageShownCount++;
                await appManager.SaveUserPrefsAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new RecommendedCompanyPage(ProgramSection.Prepare));
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new PreparePage());
            }
        }
    }
}
