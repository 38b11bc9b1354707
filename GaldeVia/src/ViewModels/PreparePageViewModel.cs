/*
 * Drives the Prepare Property menu, whose four fixed entries lead to cleaner, trade or other
 * provider lists, or to the cleaning checklist. The constructor fixes three groups of company
 * types and also filters each group down to the types that currently have companies. Choosing an
 * entry sets SelectedItem, and its setter starts ProcessItem. ProcessItem logs the choice, pushes
 * the matching page, then clears SelectedItem so the same entry can be chosen again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class PreparePageViewModel : BaseViewModel
    {
        private CompanyTypeItem selectedItem;
        private AppManager appManager;
        private List<CompanyType> cleanerCompanyTypesAvailable;
        private List<CompanyType> tradeCompanyTypesAvailable;
        private List<CompanyType> otherCompanyTypesAvailable;
        private List<CompanyType> prepareCleanerCompanyTypes;
        private List<CompanyType> prepareTradeCompanyTypes;
        private List<CompanyType> prepareOtherCompanyTypes;
        public ObservableCollection<CompanyTypeItem> Items { get; set; }
        public PreparePageViewModel()
        {
            Title = "Prepare Property";
            appManager = AppManager.GetInstance();

            // Order matters in each group: ProcessItem passes the first type of the chosen group
            // to CompanyListPage as the starting type.
            prepareCleanerCompanyTypes = new List<CompanyType>
            {
                CompanyType.CleaningCompany,
                CompanyType.CarpetCleaning,
                CompanyType.WindowCleaner,
                CompanyType.TileCleaner,
                CompanyType.OvenCleaner,
            };

            prepareTradeCompanyTypes = new List<CompanyType>
            {
                CompanyType.Plasterer,
                CompanyType.Painter,
                CompanyType.Electrician,
                CompanyType.Plumber,
                CompanyType.Glazier,
            };

            prepareOtherCompanyTypes = new List<CompanyType>
            {
                CompanyType.Gardening,
                CompanyType.Handyman,
                CompanyType.PestControl,
                CompanyType.RubbishRemoval,
                CompanyType.GasBottle,
                CompanyType.PoolService,
            };

            // These lists are read from AppManager's company data once, at construction, so
            // companies loaded later are not reflected in them.
            cleanerCompanyTypesAvailable = GetCompanyTypesAvailable(prepareCleanerCompanyTypes);
            tradeCompanyTypesAvailable = GetCompanyTypesAvailable(prepareTradeCompanyTypes);
            otherCompanyTypesAvailable = GetCompanyTypesAvailable(prepareOtherCompanyTypes);

            // Each entry's CompanyType is a menu marker rather than a provider type. ProcessItem
            // maps it back to one of the three groups.
            Items = new ObservableCollection<CompanyTypeItem>();

            Items.Add(new CompanyTypeItem()
            {
                Description = "Find a cleaner",
                CompanyType = CompanyType.PrepareCleaner
            });

            Items.Add(new CompanyTypeItem()
            {
                Description = "Find a trade",
                CompanyType = CompanyType.PrepareTrade
            });

            Items.Add(new CompanyTypeItem()
            {
                Description = "Find other providers",
                CompanyType = CompanyType.PrepareOther
            });

            Items.Add(new CompanyTypeItem()
            {
                Description = "Cleaning checklist",
                CompanyType = CompanyType.PrepareChecklist
            });
        }

        /// <summary>
        /// Keeps the input order and returns only the types for which GetCompanies returns a
        /// non-empty list. An empty input gives an empty list.
        /// </summary>
        private List<CompanyType> GetCompanyTypesAvailable(List<CompanyType> companyTypes)
        {
            List<CompanyType> companyTypesAvailable = new List<CompanyType>();

            foreach(var companyType in companyTypes)
            {
                if (appManager.CompanyData.GetCompanies(companyType).Count > 0)
                {
                    companyTypesAvailable.Add(companyType);
                }
            }

            return companyTypesAvailable;
        }

        async void ProcessItem(CompanyTypeItem selectedItem)
        {
            // The checklist marker leaves this list empty, because its branch below never reads
            // it.
            List<CompanyType> companyTypes = new List<CompanyType>();
            switch (selectedItem.CompanyType)
            {
                case CompanyType.PrepareCleaner:
                    companyTypes = prepareCleanerCompanyTypes;
                    break;
                case CompanyType.PrepareTrade:
                    companyTypes = prepareTradeCompanyTypes;
                    break;
                case CompanyType.PrepareOther:
                    companyTypes = prepareOtherCompanyTypes;
                    break;
                case CompanyType.PrepareChecklist:
                    break;
                default:
                    break;
            }

            // Every non-checklist entry opens CompanyListPage with the whole group, the group's
            // first type, the Prepare section, and a title built from GetDescription of the
            // marker.
            if (selectedItem.CompanyType != CompanyType.PrepareChecklist)
            {
                AppManager.GetInstance().SaveUserActivity(ProgramSection.Prepare.ToString(), ActivityActionType.SubsectionSelected, selectedItem.Description);
                await Application.Current.MainPage.Navigation.PushAsync(new CompanyListPage(companyTypes, companyTypes.First(), ProgramSection.Prepare, "Prepare - " + selectedItem.CompanyType.GetDescription()));
            }
            else
            {
                AppManager.GetInstance().SaveUserActivity(ProgramSection.Prepare.ToString(), ActivityActionType.SubsectionSelected, selectedItem.Description);

                // The help page appears on the first three checklist visits: the count goes
                // 0→1→2→3 and is saved before navigating. After that, the group page opens
                // directly.
                if (appManager.CurrentUser.CleaningListHelpPageShownCount < 3)
                {
                    appManager.CurrentUser.CleaningListHelpPageShownCount += 1;
                    await appManager.SaveUserPrefsAsync();

                    await Application.Current.MainPage.Navigation.PushAsync(new CleaningListHelpPage());
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new CleaningListGroupPage());
                }
            }

            // Clearing the selection re-enters the setter with null. That skips ProcessItem but
            // still raises the change, so a bound list drops its selection.
            SelectedItem = null;
        }

        public CompanyTypeItem SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;

                // A null value, including the reset at the end of ProcessItem, only updates the
                // binding. ProcessItem is async void, so the setter returns before navigation
                // finishes.
                if (value != null)
                {
                    ProcessItem(value);
                }

                OnPropertyChanged(nameof(SelectedItem));
            }
        }
    }
}
