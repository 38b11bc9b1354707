/*
 * Dashboard tile for the key return section. It counts days to the key return date and picks its
 * wording from that count. It auto-completes the section when the bond records the keys as
 * returned. It also rewords past-due text from "overdue" to "ago".
 */
using System;
using System.Text;
using Xamarin.Forms;
using GaldeVia.Helpers;
using GaldeVia.Views;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class DashboardCategoryKeyReturnViewModel : DashboardCategoryViewModelBase
    {
        public DashboardCategoryKeyReturnViewModel(IAppManager appManager)
            : base(appManager, ProgramSection.KeyReturn)
        {
            daysLeft = (appManager.CurrentBond.KeyReturnDate - DateTime.Today).Days;

            CategoryName = "KEY RETURN";
            ImageSource = "KeyReturnIcon.png";
            CategoryBackgroundColor = ColorHelpers.ToHex(appManager.ColorManager.KeyReturnColor);

            // More than one day left reads "Before you return…". Exactly one or zero days reads
            // "You return…". Any negative count reads "…were to be returned…".
            if (daysLeft > 1)
            {
                OrganiseTextDefault = "Before you return the keys to your agent";
            }
            else if (daysLeft == 1 || daysLeft == 0)
            {
                OrganiseTextDefault = "You return the keys to your agent";
            }
            else
            {
                OrganiseTextDefault = "Your keys were to be returned to your agent";
            }

            OrganiseText = OrganiseTextDefault;

            DaysLeftText = GetDaysLeftString();

            // When the keys are returned, the section is forced complete. DaysLeftText is then
            // recomputed, because the earlier value was built before Completed was set.
            if(appManager.CurrentBond.KeyReturned)
            {
                Completed = true;
                DaysLeftText = GetDaysLeftString();
                // The stored flag under "-KeyReturn" is written, and the activity logged, only
                // when the stored value differs. Repeated construction therefore logs once.
                if (Settings.GetString(SettingsKey.SectionComplete, "-" + ProgramSection.ToString(), "false") != Completed.ToString())
                {
					Settings.SetString(SettingsKey.SectionComplete, "-" + ProgramSection.ToString(), Completed.ToString());
                    appManager.SaveUserActivity(ProgramSection.ToString(), Models.Enums.ActivityActionType.SectionCompleted, "Auto set to completed because keys marked as returned in VT");
                }
            }
        }

        public async override void OnSelected()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new KeyReturnPage());
        }

        public override string GetDaysLeftString()
        {
            // Replaces each "overdue" in the base text with "ago". For example, "3 days overdue"
            // becomes "3 days ago".
            return base.GetDaysLeftString().Replace("overdue", "ago");
        }
    }
}
