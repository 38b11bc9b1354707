/*
 * Drives the dashboard: the move-out heading and countdown, the six section tiles and the overall
 * completion percentage. The constructor fetches the shared AppManager and computes the percentage
 * from saved settings. InitialiseCategories then builds the tiles and subscribes to each tile's
 * completion event. UpdateCategoryServicesHired, which needs those tiles, refreshes their booking
 * summaries. A tap on a tile goes through SelectedItem, which hands it to the tile's OnSelected
 * and clears the selection.
 */
using System;
using System.Collections.ObjectModel;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class DashboardViewModel : BaseViewModel
    {
        public ObservableCollection<DashboardCategoryViewModelBase> CategoryList { get; set; }

        public string MoveOutInText
        {
            get
            {
                // Compares against the current time, while DaysLeftText uses today's date.
                // TimeSpan.Days truncates toward zero: with a midnight move-out date and the clock
                // at 10:00 that day, the span is -10 hours, Days is 0 and the text is still "You
                // move out of".
                if ((appManager.CurrentBond.MoveOutDate - DateTime.Now).Days >= 0)
                {
                    return "You move out of";
                }
                else
                {
                    return "You moved out of";
                }
            }
        }

        public string MoveOutAddress => appManager.CurrentBond.PropertyAddressShort;
        public string DaysLeftText
        {
            get
            {
                // Whole days between today and the move-out date. For example, 5 gives "in 5
                // Days", and -3 reaches the last line as "3 Days ago".
                int numDays = (appManager.CurrentBond.MoveOutDate - DateTime.Today).Days;
                if (numDays == 1)
                {
                    return "Tomorrow";
                }
                else if (numDays > 1)
                {
                    return "in " + numDays.ToString() + " Days";
                }
                else if (numDays == 0)
                {
                    return "Today";
                }
                else if (numDays == -1)
                {
                    return "Yesterday";
                }

                return ((-numDays).ToString() + " Days ago");
            }
        }

        double percentageComplete;

        /// <summary>
        /// The stored fraction as a whole-number percentage for display; 0.67 becomes 67.
        /// </summary>
        public int PercentageCompleteInt
        {
            get
            {
                return (int)Math.Round(percentageComplete * 100, 0);
            }
        }

        public double PercentageComplete
        {
            get
            {
                return percentageComplete;
            }
            set
            {
                percentageComplete = value;
                OnPropertyChanged(nameof(PercentageComplete));
                OnPropertyChanged(nameof(PercentageCompleteInt));
            }
        }

        DashboardCategoryViewModelBase selectedItem;
        public DashboardCategoryViewModelBase SelectedItem
        {
            get
            {
                return selectedItem;
            }
            // Clears the selection as soon as an item is set, then runs that tile's OnSelected.
            // The list therefore never keeps a highlighted tile, and the getter returns null.
            set
            {
                selectedItem = value;
                if (value != null)
                {
                    selectedItem = null;
                    value.OnSelected();
                }
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Names the server only for Production or Preprod; any other server shows an empty string.
        /// </summary>
        public string TargetServer => appManager.serverAddress == ApiManager.ServerAddress.Production || appManager.serverAddress == ApiManager.ServerAddress.Preprod ? appManager.serverAddress.ToString() : "";
        AppManager appManager;
        public DashboardViewModel()
        {
            Title = "Dashboard";
            appManager = AppManager.GetInstance();
            // Works before any tiles exist because the count reads only settings.
            CalculatePercentageComplete();
        }

        public void InitialiseCategories()
        {
            Helpers.Debug.Log("InitialiseCategories - started");

            // Six tiles in a fixed display order; each new tile reads its own completion flag in
            // its constructor.
            CategoryList = new ObservableCollection<DashboardCategoryViewModelBase>()
            {
                new DashboardCategoryMovingViewModel(appManager),
                new DashboardCategoryPrepareViewModel(appManager),
                new DashboardCategoryChangeAddressViewModel(appManager),
                new DashboardCategoryDisconnectionsViewModel(appManager),
                new DashboardCategoryKeyReturnViewModel(appManager),
                new DashboardCategoryBondRefundViewModel(appManager)
            };

            foreach (DashboardCategoryViewModelBase category in CategoryList)
            {
                // After this, any tile's completion toggle recomputes the dashboard percentage.
                category.CalculatePercentageComplete += OnCalculatePercentageComplete;
            }

            // Again now that the tiles exist: the key-return tile may have just saved its completion.
            CalculatePercentageComplete();

            // CategoryList has no notifying setter, so the view is told here.
            OnPropertyChanged(nameof(CategoryList));

            Helpers.Debug.Log("InitialiseCategories - finished");
        }

        /// <summary>
        /// Requires InitialiseCategories to have run, since CategoryList is otherwise null. Loads
        /// the bookings once and applies the same rules as the tile's own method to each tile.
        /// </summary>
        public void UpdateCategoryServicesHired()
        {
            Helpers.Debug.Log("UpdateCategoryServicesHired - started");
            ServiceHireManager serviceHireManager = ServiceHireManager.Load();

            foreach (DashboardCategoryViewModelBase category in CategoryList)
            {
                if (category.ProgramSection != ProgramSection.KeyReturn && category.ProgramSection != ProgramSection.BondRefund)
                {
                    if (serviceHireManager.BookingExists(category.ProgramSection))
                    {
                        ObservableCollection<ServiceHireModel> servicesHired = new ObservableCollection<ServiceHireModel>();
                        foreach (ServiceHireModel service in serviceHireManager.GetBookingInformation(category.ProgramSection))
                        {
                            servicesHired.Add(service);
                        }
                        // Assigned before OrganiseText, whose setter raises the change events for
                        // ServicesHired and the visibility flags.
                        category.ServicesHired = servicesHired;

                        //set organise text
                        string organiseText = servicesHired.Count.ToString();
                        if (category.ProgramSection == ProgramSection.Disconnections || category.ProgramSection == ProgramSection.ChangeAddress)
                        {
                            organiseText += (servicesHired.Count == 1) ? " COMPANY SELECTED" : " COMPANIES SELECTED";
                        }
                        else
                        {
                            organiseText += (servicesHired.Count == 1) ? " SUPPLIER BOOKED" : " SUPPLIERS BOOKED";
                        }

                        category.OrganiseTextColor = Color.FromHex("#13B5AF");
                        category.OrganiseText = organiseText;
                        Helpers.Debug.Log("UpdateCategoryServicesHired - " + category.ProgramSection.ToString() + " " + category.OrganiseText);
                    }
                    else
                    {
                        category.ServicesHired = null;
                        category.OrganiseTextColor = Color.FromHex("#B5B6B7");
                        category.OrganiseText = category.OrganiseTextDefault;
                        Helpers.Debug.Log("UpdateCategoryServicesHired - " + category.ProgramSection.ToString() + " " + category.OrganiseText);
                    }
                }
                else
                {
                    // KeyReturn and BondRefund tiles never show bookings and always fall back to
                    // the default text.
                    category.ServicesHired = null;
                    category.OrganiseTextColor = Color.FromHex("#B5B6B7");
                    category.OrganiseText = category.OrganiseTextDefault;
                }
            }
            
            OnPropertyChanged(nameof(CategoryList));
            Helpers.Debug.Log("UpdateCategoryServicesHired - finished");
        }

        /// <summary>
        /// The sender and arguments are ignored; every toggle triggers a full recount.
        /// </summary>
        private void OnCalculatePercentageComplete(object o, EventArgs e)
        {
            CalculatePercentageComplete();
        }

        /// <summary>
        /// Counts the saved completion flags for section values 0 through 5 and stores the fraction
        /// rounded to two places. For example, 4 complete gives 4/6.0 = 0.666..., stored as 0.67.
        /// </summary>
        public void CalculatePercentageComplete()
        {
            int numComplete = 0;
            for (int i = 0; i<6; i++)
            {
                // Uses the same key form the tiles write, the section name prefixed with a dash,
                // and treats a missing flag as not complete.
                if (bool.Parse(Settings.GetString(SettingsKey.SectionComplete, "-" + ((ProgramSection)i).ToString(), "false")))
                {
                    numComplete++;
                }
            }
            PercentageComplete = Math.Round(numComplete / 6.0, 2);
        }
    }
}
