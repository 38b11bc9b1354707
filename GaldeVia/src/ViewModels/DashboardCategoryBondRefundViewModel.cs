/*
 * Dashboard tile for the bond refund section. It counts days to the vacate inspection and picks
 * its labels from four inputs: whether the agent shares the inspection date, whether that date is
 * the unscheduled marker, the days left, and the refund amount. The labels are rebuilt after each
 * completion toggle.
 */
using System;
using Xamarin.Forms;
using GaldeVia.Views;
using GaldeVia.Helpers;

namespace GaldeVia.ViewModels
{
    public class DashboardCategoryBondRefundViewModel : DashboardCategoryViewModelBase
    {
        public DashboardCategoryBondRefundViewModel(IAppManager appManager)
            : base(appManager, Models.Enums.ProgramSection.BondRefund)
        {
            // This runs after the base constructor. An inspection three days from today gives 3,
            // and a past date gives a negative count.
            daysLeft = (appManager.CurrentBond.InspectionDate - DateTime.Today).Days;

            CategoryName = "BOND REFUND";
            ImageSource = "BondRefundIcon.png";
            CategoryBackgroundColor = appManager.ColorManager.GetProgramSectionColorHex(ProgramSection);
            // A placeholder that SetBondLabels replaces before OrganiseText copies it below.
            OrganiseTextDefault = "";

            SetBondLabels();

            OrganiseText = OrganiseTextDefault;
        }

        public async override void OnSelected()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new BondRefundPage());
        }

        public override void OnCompletePressed(object source)
        {
            base.OnCompletePressed(source);

            // Relabels after the base toggle. This method updates OrganiseTextDefault and
            // DaysLeftText but does not itself assign OrganiseText.
            SetBondLabels();
        }

        public void SetBondLabels()
        {
            bool agentSharingInspectionDate = appManager.CurrentBond.ShareInspectionDate;
            DateTime vacateInspectionDate = appManager.CurrentBond.InspectionDate;
            double bondRefundAmount = appManager.CurrentBond.BondRefund;

            // When the date is not shared, DaysLeftText shows only "Confirmed", and only once a
            // non-zero refund amount exists.
            if (!agentSharingInspectionDate)
            {
                DaysLeftText = "";

                if (bondRefundAmount == 0)
                {
                    OrganiseTextDefault = "Your bond refund amount is still to be confirmed by your agent";
                }
                else
                {
                    DaysLeftText = "Confirmed";
                    OrganiseTextDefault = "Your bond refund amount has been confirmed by your agent";                    
                }
            }
            else
            {
                // A 1 January 2000 inspection date is treated as "not yet scheduled".
                if (vacateInspectionDate == new DateTime(2000, 1, 1))
                {
                    DaysLeftText = "";

                    OrganiseTextDefault = "Your vacate inspection date is not yet scheduled by your agent";
                }
                else
                {
                    DaysLeftText = GetDaysLeftString();

                    // Trace: if daysLeft is -2 and the refund is 0, the result is "Vacate
                    // Inspection Completed". If daysLeft is -2 and the refund is 150, the result
                    // is "Confirmed".
                    if (daysLeft > 0)
                    {
                        OrganiseTextDefault = "Before the vacate inspection is conducted by your agent";
                    }
                    else if (daysLeft == 0)
                    {
                        OrganiseTextDefault = "Your vacate inspection will be conducted by your agent today";
                    }
                    else if (bondRefundAmount == 0)
                    {
                        DaysLeftText = "Vacate Inspection Completed";
                        OrganiseTextDefault = "Your bond refund amount is still to be determined by your agent";
                    }
                    else
                    {
                        DaysLeftText = "Confirmed";
                        OrganiseTextDefault = "Your bond refund amount has been confirmed by your agent";
                    }
                }
            }

            // Runs last, so a completed section always shows "Completed" whatever the branches
            // chose.
            if (Completed)
            {
                DaysLeftText = "Completed";
            }
        }
    }
}
