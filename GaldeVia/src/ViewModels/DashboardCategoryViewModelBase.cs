/*
 * Holds the shared state and behaviour of one dashboard tile for a program section: its completion
 * tick, its due-date text and a summary of the services booked for it. Completion is kept in app
 * settings under a key made from the section name. The constructor reads that key back, and
 * CompleteCommand toggles it. Every change to Completed raises CalculatePercentageComplete so a
 * listener can recount. UpdateCategoryServicesHired loads the bookings for the section, fills
 * ServicesHired and then sets OrganiseText, whose setter also announces the collection and the
 * visibility flags. Subclasses supply OnSelected.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GaldeVia.Helpers;
using GaldeVia.Models.Enums;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public abstract class DashboardCategoryViewModelBase : BaseViewModel
    {
        /// <summary>
        /// Chooses the settings key for the completion flag, the wording of the organise text and
        /// whether the checklist is shown. KeyReturn and BondRefund never list bookings.
        /// </summary>
        public ProgramSection ProgramSection { get; set; }
        public IAppManager appManager;
        /// <summary>
        /// Null when the section has no bookings or is KeyReturn or BondRefund. This property
        /// raises no change event of its own; the OrganiseText setter announces it, so it must be
        /// assigned before OrganiseText.
        /// </summary>
        public ObservableCollection<ServiceHireModel> ServicesHired { get; set; }

        #region Events
        /// <summary>
        /// Raised by the Completed setter with an empty string as sender. Listeners attach only
        /// after construction, so the assignment in the constructor fires it to nobody.
        /// </summary>
        public event EventHandler CalculatePercentageComplete;
        #endregion

        #region Properties
        public string CategoryName { get; set; }
        public string CategoryBackgroundColor { get; set; }

        private string daysLeftText;
        public string DaysLeftText
        {
            get { return daysLeftText; }
            set { daysLeftText = value; OnPropertyChanged(nameof(DaysLeftText)); }
        }

        /// <summary>
        /// Text shown in grey when the section has no bookings; UpdateCategoryServicesHired falls
        /// back to it.
        /// </summary>
        public string OrganiseTextDefault { get; set; }

        private string organiseText;
        /// <summary>
        /// Setting this also raises change events for the booking-related properties, which is how
        /// a new ServicesHired value reaches the view.
        /// </summary>
        public string OrganiseText
        {
            get { return organiseText; }
            set
            {
                organiseText = value;
                OnPropertyChanged(nameof(OrganiseText));
                OnPropertyChanged("IsArrowVisible");
                OnPropertyChanged(nameof(IsSelectedCompaniesGridVisible));
                OnPropertyChanged(nameof(SelectedCompaniesExist));
                OnPropertyChanged(nameof(ServicesHired));
            }
        }

        private Color organiseTextColor;
        public Color OrganiseTextColor
        {
            get { return organiseTextColor; }
            set
            {
                organiseTextColor = value;
                OnPropertyChanged(nameof(OrganiseTextColor));
            }
        }

        public string ImageSource { get; set; }

        private bool completed;

        public bool Completed
        {
            get { return completed; }
            set
            {
                completed = value;
                // TickboxImageSource has no notifying setter, so it is kept in step here and
                // announced below.
                TickboxImageSource = completed ? "TickboxTicked.png" : "TickboxEmpty.png";
                OnPropertyChanged(nameof(Completed));
                OnPropertyChanged(nameof(TickboxImageSource));
                // Raised after the notifications. The dashboard's handler recounts from settings,
                // so the settings must already hold the new value, as OnCompletePressed arranges.
                CalculatePercentageComplete?.Invoke("", EventArgs.Empty);
            }
        }

        public string TickboxImageSource { get; set; }

        /// <summary>
        /// Days until the section is due, negative when overdue. Only GetDaysLeftString reads it,
        /// so changing it does not refresh DaysLeftText until that result is assigned.
        /// </summary>
        public int daysLeft;

        // New properties for companies exists checking
        public bool SelectedCompaniesExist => (ServicesHired?.Count ?? 0) > 0;

        private bool isSelectedCompaniesGridVisible = false;
        public bool IsSelectedCompaniesGridVisible
        {
            // The getter reports whether bookings exist and ignores the stored field; the setter
            // only stores a value and raises notifications.
            get => SelectedCompaniesExist;
            set
            {
                isSelectedCompaniesGridVisible = value;
                OnPropertyChanged(nameof(IsSelectedCompaniesGridVisible));
                OnPropertyChanged("SelectCompanyImageSource");
            }
        }

        /// <summary>
        /// Only the Prepare tile shows the cleaning checklist.
        /// </summary>
        public bool IsChecklistVisible => ProgramSection == ProgramSection.Prepare;
        #endregion

        #region Commands
        public ICommand CompleteCommand { get; set; }
        public ICommand SelectedCompaniesCommand { get; set; }
        public ICommand ShowChecklistPageCommand { get; set; }
        #endregion

        public DashboardCategoryViewModelBase(
            IAppManager appManager,
            ProgramSection programSection
        )
        {
            this.appManager = appManager;
            ProgramSection = programSection;
            CompleteCommand = new Command(OnCompletePressed);
            ShowChecklistPageCommand = new Command(OnShowChecklistPressed);
            // Reads the flag stored under the section name prefixed with a dash, for example
            // "-Prepare", with "false" as the default. Values are written with bool.ToString, so
            // Parse receives "True" or "False".
            Completed = Boolean.Parse(appManager.MMOSettings.GetString(SettingsKey.SectionComplete, "-" + ProgramSection.ToString(), "false"));
            // Grey until a booking is found.
            OrganiseTextColor = Color.FromHex("#B5B6B7");
        }

        /// <summary>
        /// Logs the choice under the Prepare section, then opens the help page for the first three
        /// visits and the checklist groups after that. For example, with a count of 2 the help page
        /// opens and the count becomes 3, so the next tap goes straight to the groups.
        /// </summary>
        async void OnShowChecklistPressed(object obj)
        {
            appManager.SaveUserActivity(ProgramSection.Prepare.ToString(), ActivityActionType.SubsectionSelected, "Cleaning Checklist");

            if (appManager.CurrentUser.CleaningListHelpPageShownCount < 3)
            {
                appManager.CurrentUser.CleaningListHelpPageShownCount++;
                // The incremented count is saved before navigating.
                await appManager.SaveUserPrefsAsync();

                await Application.Current.MainPage.Navigation.PushAsync(new Views.CleaningListHelpPage());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new Views.CleaningListGroupPage());
            }
        }

        /// <summary>
        /// Toggles completion. The new flag is written to settings before Completed is assigned, so
        /// the recount triggered by the Completed setter reads the new value. It then logs a
        /// completed or uncompleted activity and refreshes the due text, since Completed takes
        /// priority there.
        /// </summary>
        public virtual void OnCompletePressed(object source)
        {
            bool completed = !Completed;
            appManager.MMOSettings.SetString(SettingsKey.SectionComplete, "-" + ProgramSection.ToString(), completed.ToString());
            appManager.SaveUserActivity(ProgramSection.ToString(), completed ? ActivityActionType.SectionCompleted : ActivityActionType.SectionUncompleted);
            Completed = completed;
            DaysLeftText = GetDaysLeftString();
        }

        /// <summary>
        /// Completion overrides the date. Otherwise, a daysLeft of 5 gives "5 days left", 1 gives
        /// "Due tomorrow", 0 gives "Due today" and -1 gives "Due yesterday"; -4 reaches the last
        /// line as "4 days overdue".
        /// </summary>
        public virtual string GetDaysLeftString()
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

            return ((-daysLeft).ToString() + " days overdue");
        }

        /// <summary>
        /// Loads the saved bookings and rebuilds this tile's ServicesHired and organise text. The
        /// same rules run over all tiles in DashboardViewModel.UpdateCategoryServicesHired.
        /// </summary>
        public void UpdateCategoryServicesHired()
        {
            Debug.Log("UpdateCategoryServicesHired - started");
            ServiceHireManager serviceHireManager = ServiceHireManager.Load();

            if (ProgramSection != ProgramSection.KeyReturn && ProgramSection != ProgramSection.BondRefund)
            {
                if (serviceHireManager.BookingExists(ProgramSection))
                {
                    // A fresh collection replaces the old one rather than being edited in place.
                    ObservableCollection<ServiceHireModel> servicesHired = new ObservableCollection<ServiceHireModel>();
                    foreach (ServiceHireModel service in serviceHireManager.GetBookingInformation(ProgramSection))
                    {
                        servicesHired.Add(service);
                    }
                    ServicesHired = servicesHired;

                    //set organise text
                    string organiseText = servicesHired.Count.ToString();
                    // The count is followed by the wording: one Disconnections booking gives "1
                    // COMPANY SELECTED", while three bookings in another listed section give "3
                    // SUPPLIERS BOOKED".
                    if (ProgramSection == ProgramSection.Disconnections || ProgramSection == ProgramSection.ChangeAddress)
                    {
                        organiseText += (servicesHired.Count == 1) ? " COMPANY SELECTED" : " COMPANIES SELECTED";
                    }
                    else
                    {
                        organiseText += (servicesHired.Count == 1) ? " SUPPLIER BOOKED" : " SUPPLIERS BOOKED";
                    }

                    OrganiseTextColor = Color.FromHex("#13B5AF");
                    // Assigned after ServicesHired so the change events it raises describe the new
                    // bookings.
                    OrganiseText = organiseText;
                    Debug.Log("UpdateCategoryServicesHired - " + ProgramSection.ToString() + " " + OrganiseText);
                }
                else
                {
                    ServicesHired = null;
                    OrganiseTextColor = Color.FromHex("#B5B6B7");
                    OrganiseText = OrganiseTextDefault;
                    Debug.Log("UpdateCategoryServicesHired - " + ProgramSection.ToString() + " " + OrganiseText);
                }
            }
            else
            {
                ServicesHired = null;
                OrganiseTextColor = Color.FromHex("#B5B6B7");
                OrganiseText = OrganiseTextDefault;
            }

            OnPropertyChanged("CategoryList");
            Debug.Log("UpdateCategoryServicesHired - finished");
        }

        /// <summary>
        /// Called by the dashboard when this tile is tapped.
        /// </summary>
        public abstract void OnSelected();
    }
}
