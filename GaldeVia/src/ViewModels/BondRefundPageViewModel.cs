/*
 * Builds fixed display strings for a bond refund page from the current bond when the view model is
 * created. None of its properties raise change notifications, so later changes to the bond are not
 * shown.
 */
using System;

using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;

namespace GaldeVia.ViewModels
{
    public class BondRefundPageViewModel : BaseViewModel
    {
        public string InspectionDateString { get; set; }
        public bool ContactAgentVisible { get; set; }
        public string BondPaidString { get; set; }
        public string BondRefundString { get; set; }

        public string Comment { get; set; }

        public BondRefundPageViewModel()
        {
            Title = "Bond Refund";
            AppManager appManager = AppManager.GetInstance();

            // There are four outcomes. A scheduled date is shown only if sharing is allowed,
            // otherwise the bond's own message is used; an unscheduled date shows a
            // not-yet-scheduled notice only if sharing is allowed. The agent contact is offered
            // only when a date is scheduled.
            if (appManager.CurrentBond.InspectionDate != new DateTime(2000, 1, 1))
            {
                if (appManager.CurrentBond.ShareInspectionDate)
                {
                    InspectionDateString = appManager.CurrentBond.InspectionDate.ToString("dd MMM yyyy");
                }
                else
                {
                    InspectionDateString = appManager.CurrentBond.NoInspectionDateMessage;
                }
                ContactAgentVisible = true;
            }
            else
            {
                if (appManager.CurrentBond.ShareInspectionDate)
                {
                    InspectionDateString = "Your vacate inspection date is not yet scheduled by your agent";
                }
                else
                {
                    InspectionDateString = appManager.CurrentBond.NoInspectionDateMessage;
                }
                ContactAgentVisible = false;
            }

            BondPaidString = "$" + appManager.CurrentBond.BondAmount.ToString();
            // Any refund above zero is shown with a dollar sign before the bond's ToString text;
            // zero or negative shows a pending message instead.
            BondRefundString = (appManager.CurrentBond.BondRefund > 0 ? "$" + appManager.CurrentBond.BondRefund.ToString() : "Still to be determined");
        }
    }
}
