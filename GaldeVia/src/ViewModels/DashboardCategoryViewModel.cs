/*
 * Dashboard category tile that carries its section's rules in one class. Completion is persisted
 * per section in Settings under "-" plus the section name. It also holds the days-left wording,
 * the bond refund and key return labels, and navigation to the cleaning checklist. The constructor
 * reads the stored completion flag, auto-completes KeyReturn when the bond says the keys are
 * returned, and then sets the labels. Changes to Completed raise CalculatePercentageComplete, so
 * subscribers can recompute overall progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Text;
using GaldeVia.Helpers;
using GaldeVia.Models.Enums;
using System.Windows.Input;
using Xamarin.Forms;
using GaldeVia.Views;

namespace GaldeVia.ViewModels
{
    public class DashboardCategoryViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned only by the two-argument constructor. The parameterless constructor leaves it
        /// null.
        /// </summary>
        AppManager appManager;
        bool completed;
        /// <summary>
        /// Fixed at construction; no member of this class recomputes it.
        /// </summary>
        int daysLeft;
        string organiseText;
        Color organiseTextColor;
        string daysLeftText;
        bool isSelectedCompaniesGridVisible;

        public ProgramSection ProgramSection { get; set; }
        public ObservableCollection<ServiceHireModel> ServicesHired { get; set; }

        public string CategoryName { get; set; }

        public String CategoryBackgroundColor { get; set; }
        public string DaysLeftText
        {
            get
            {
                return daysLeftText;
            }
            set
            {
                daysLeftText = value;
                OnPropertyChanged("DaysLeftText");
            }
        }

        public string OrganiseTextDefault { get; set; }

        public string OrganiseText
        {
            get
            {
                return organiseText;
            }
            set
            {
                // Changing the text also notifies the arrow, grid and hired-services bindings.
                // ServicesHired has a plain setter that raises nothing itself, so views re-read it
                // here.
                organiseText = value;
                OnPropertyChanged("OrganiseText");
                OnPropertyChanged("IsArrowVisible");
                OnPropertyChanged("IsSelectedCompaniesGridVisible");
                OnPropertyChanged("SelectedCompaniesExist");
                OnPropertyChanged("ServicesHired");
            }
        }

        public Color OrganiseTextColor
        {
            get
            {
                return organiseTextColor;
            }
            set
            {
                organiseTextColor = value;
                OnPropertyChanged("OrganiseTextColor");
            }
        }

        public string ImageSource { get; set; }

        public bool Completed
        {
            get
            {
                return completed;
            }
            set
            {
                completed = value;
                // The tickbox image follows the flag. Its change is raised below, because
                // TickboxImageSource has a plain setter.
                TickboxImageSource = completed ? "TickboxTicked.png" : "TickboxEmpty.png";

                OnPropertyChanged("Completed");
                OnPropertyChanged("TickboxImageSource");

                if (CalculatePercentageComplete != null)
                {
                    // Fires on every assignment, including the constructor's, with an empty string
                    // as sender. During construction no handler can be attached yet.
                    CalculatePercentageComplete?.Invoke("", EventArgs.Empty);
                }
            }
        }

        public string TickboxImageSource { get; set; }

        public event EventHandler CalculatePercentageComplete;

        public bool SelectedCompaniesExist
        {
            get
            {
                // A null ServicesHired counts as zero, so the result is false.
                int count = ServicesHired?.Count ?? 0;

                return count > 0;
            }
        }

        public bool IsSelectedCompaniesGridVisible
        {
            get
            {
                // The getter ignores the backing field and follows SelectedCompaniesExist. The
                // setter stores the value and raises notifications.
                return SelectedCompaniesExist;
            }
            set
            {
                isSelectedCompaniesGridVisible = value;

                OnPropertyChanged("IsSelectedCompaniesGridVisible");
                OnPropertyChanged("SelectCompanyImageSource");
            }
        }

        public bool IsChecklistVisible
        {
            get
            {
                return ProgramSection == ProgramSection.Prepare;
            }
        }
        public ICommand CompleteCommand { get; set; }

        public ICommand SelectedCompaniesCommand { get; set; }

        public ICommand ShowChecklistPageCommand { get; set; }

        public DashboardCategoryViewModel()
        {

        }

        /// <summary>
        /// Leaves SelectedCompaniesCommand and OrganiseText unassigned.
        /// </summary>
        public DashboardCategoryViewModel(ProgramSection programSection, int daysLeft) : base()
        {
            appManager = AppManager.GetInstance();

            CompleteCommand = new Command(OnCompletePressed);

            ShowChecklistPageCommand = new Command(OnShowChecklistPressed);

            ProgramSection = programSection;

            this.daysLeft = daysLeft;

            // The key suffix is, for example, "-Moving", and a missing value defaults to "false".
            // Values written with bool.ToString() are "True" or "False", which Boolean.Parse
            // accepts case-insensitively. A stored string that is not a boolean throws
            // FormatException here.
            Completed = Boolean.Parse(Settings.GetString(SettingsKey.SectionComplete, "-" + programSection.ToString(), "false"));

            if (ProgramSection == ProgramSection.KeyReturn)
            {
                // Like the KeyReturn subclass, this writes the setting and logs the activity only
                // when the stored value differs.
                if (appManager.CurrentBond.KeyReturned)
                {
                    Completed = true;
                    if (Settings.GetString(SettingsKey.SectionComplete, "-" + ProgramSection.ToString(), "false") != Completed.ToString())
                    {
                        Settings.SetString(SettingsKey.SectionComplete, "-" + ProgramSection.ToString(), Completed.ToString());
                        appManager.SaveUserActivity(ProgramSection.ToString(), Models.Enums.ActivityActionType.SectionCompleted, "Auto set to completed because keys marked as returned in VT");
                    }
                }
            }

            // BondRefund takes its DaysLeftText from SetBondLabels. Every other section uses the
            // generic days-left wording, and KeyReturn additionally picks its wording.
            if (ProgramSection != ProgramSection.BondRefund)
            {
                DaysLeftText = GetDaysLeftString();

                if (ProgramSection == ProgramSection.KeyReturn)
                {
                    // This sets only OrganiseTextDefault, not OrganiseText.
                    SetKeyReturnLabels();
                }
            }
            else
            {
                SetBondLabels();
            }
        }

        private async void OnShowChecklistPressed(object obj)
        {
            // Logged on every press, before the help-count check.
            appManager.SaveUserActivity(ProgramSection.Prepare.ToString(), Models.Enums.ActivityActionType.SubsectionSelected, "Cleaning Checklist");
            // The cleaning help page appears for the first three presses; the counter is saved
            // before the push. After that, the checklist group page opens directly.
            if (appManager.CurrentUser.CleaningListHelpPageShownCount < 3)
            {
                appManager.CurrentUser.CleaningListHelpPageShownCount++;
                await appManager.SaveUserPrefsAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new CleaningListHelpPage());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new CleaningListGroupPage());
            }
        }

        public void OnCompletePressed(object source)
        {
            // Toggles the flag. The setting is written and the activity logged before Completed
            // changes, so CalculatePercentageComplete subscribers see the persisted value.
            bool complete = !Completed;

            Settings.SetString(SettingsKey.SectionComplete, "-" + ProgramSection.ToString(), complete.ToString());

            appManager.SaveUserActivity(ProgramSection.ToString(), complete ? Models.Enums.ActivityActionType.SectionCompleted : Models.Enums.ActivityActionType.SectionUncompleted);

            Completed = complete;

            // The labels are rebuilt after the toggle so "Completed" appears or disappears at
            // once.
            if (ProgramSection != ProgramSection.BondRefund)
            {
                DaysLeftText = GetDaysLeftString();
            }
            else
            {
                SetBondLabels();
            }
        }

        public void SetKeyReturnLabels()
        {
            // For example, daysLeft 3 gives "Before you return…", 0 gives "You return…", and -2
            // gives "…were to be returned…".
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
        }

        public void SetBondLabels()
        {            
            bool agentSharingInspectionDate = appManager.CurrentBond.ShareInspectionDate;
            DateTime vacateInspectionDate = appManager.CurrentBond.InspectionDate;
            double bondRefundAmount = appManager.CurrentBond.BondRefund;

            // Without a shared inspection date, days are never counted. The refund amount alone
            // decides between "to be confirmed" and "Confirmed".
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
                // A 1 January 2000 inspection date is treated as unscheduled and clears
                // DaysLeftText.
                if (vacateInspectionDate == new DateTime(2000, 1, 1))
                {
                    DaysLeftText = "";

                    OrganiseTextDefault = "Your vacate inspection date is not yet scheduled by your agent";
                }
                else
                {
                    DaysLeftText = GetDaysLeftString();

                    // With a real date: future dates show the countdown, today shows the today
                    // wording, and past dates are labelled by the refund amount. For example,
                    // daysLeft -3 with refund 0 gives "Vacate Inspection Completed".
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

            if (Completed)
            {
                // Applied last, so completion overrides every branch above.
                DaysLeftText = "Completed";
            }
        }

        /// <summary>
        /// Completed wins first. Otherwise: 5 gives "5 days left", 1 gives "Due tomorrow", 0 gives
        /// "Due today", and -1 gives "Due yesterday". A count of -4 gives "4 days ago" for
        /// KeyReturn and "4 days overdue" for every other section.
        /// </summary>
        private string GetDaysLeftString()
        {
            if (Completed)
            {
                return "Completed";
            }
            else if (daysLeft > 1)
            {
                return daysLeft.ToString() + " days left";
            }
            else if (daysLeft == 1)
            {
                return "Due tomorrow";
            }
            else if (daysLeft == 0)
            {
                return "Due today";
            }
            else if (daysLeft == -1)
            {
                return "Due yesterday";
            }
            else if (ProgramSection == ProgramSection.KeyReturn)
            {
                return (-daysLeft).ToString() + " days ago";
            }
            else
            {
                return (-daysLeft).ToString() + " days overdue";
            }
        }
    }
}
