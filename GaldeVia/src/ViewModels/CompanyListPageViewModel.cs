/*
 * Backs a company list page for one company type within a program section. GetCompanies stores the
 * type it lists, and each later change to SearchText reruns the listing for that stored type,
 * narrowed by name. Selecting a company pushes its detail page and clears the selection. The add
 * command pushes an add page with the section, the type list and the stored type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;
using GaldeVia.Extensions;
using GaldeVia.Helpers;

namespace GaldeVia.ViewModels {
    public class CompanyListPageViewModel : BaseViewModel {

        CompanyViewModel selectedItem;
        AppManager appManager;
        string searchText;
        List<CompanyType> companyTypes;
        /// <summary>
        /// The section and type are kept for the detail and add pages and for repeated searches.
        /// </summary>
        ProgramSection programSection { get; set; }
        CompanyType companyType { get; set; }

        public ObservableCollection<CompanyViewModel> Companies { get; set; }
        public Color TabColor { get; set; }

        public bool IsSearchEnabled { get; set; }

        public ICommand SearchClearCommand { get; set; }
        public ICommand AddCompanyCommand { get; set; }

        public string SearchText {
            get {
                return searchText;
            }
            set {
                searchText = value;
                PerformCompanySearch();
                OnPropertyChanged("SearchText");
            }
        }

        public CompanyViewModel SelectedItem {
            get {
                return selectedItem;
            }
            set {
                selectedItem = value;
                if(value != null) OnItemSelected(value);
                OnPropertyChanged("SelectedItem");
            }
        }

        public CompanyListPageViewModel() {
        }

        /// <summary>
        /// Title prefers the group title passed in and falls back to the type's description when
        /// that title is null or empty. Search is offered only in the Disconnections and
        /// ChangeAddress sections.
        /// </summary>
        public CompanyListPageViewModel(List<CompanyType> companyTypes, CompanyType companyType, ProgramSection programSection, string companyGroupTitle) {

            SearchClearCommand = new Command(OnSearchClearPressed);
            AddCompanyCommand = new Command(OnAddCompanyPressed);

            this.companyTypes = companyTypes;
            this.programSection = programSection;
            appManager = AppManager.GetInstance();

            TabColor = Color.FromHex("#838386");

            Title = string.IsNullOrEmpty(companyGroupTitle) ? companyType.GetDescription() : companyGroupTitle;

            IsSearchEnabled = programSection == ProgramSection.Disconnections || programSection == ProgramSection.ChangeAddress;

            // Tabs keep the default colour except in Moving and Prepare, which use the removalist
            // or cleaning colour with its luminosity lowered by 0.2.
            switch(programSection) {
            case ProgramSection.Moving:
                TabColor = appManager.ColorManager.RemovalistColor.AddLuminosity(-0.2);
                break;
            case ProgramSection.Prepare:
                TabColor = appManager.ColorManager.CleaningColor.AddLuminosity(-0.2);
                break;
            default:
                break;
            }
        }

        async private void OnAddCompanyPressed(object obj) {
            await(Application.Current.MainPage).Navigation.PushAsync(new CompanyAddPage(programSection, companyTypes, companyType));
        }

        /// <summary>
        /// Setting SearchText to empty reruns the listing with no name filter, which restores the
        /// full list for the stored type.
        /// </summary>
        public void OnSearchClearPressed() {
            SearchText = "";
            OnPropertyChanged("SearchText");
        }

        private void PerformCompanySearch() {
            GetCompanies(companyType);
        }

        /// <summary>
        /// Clearing the selection after the push lets the same company be chosen again later.
        /// </summary>
        public async void OnItemSelected(CompanyViewModel item) {
            await(Application.Current.MainPage).Navigation.PushAsync(new CompanyDetailPage(item, programSection));
            SelectedItem = null;
        }

        /// <summary>
        /// Lists companies of one type in name order, keeping those whose lowercased name contains
        /// the lowercased search text. A failure is logged and leaves Companies unchanged.
        /// </summary>
        public void GetCompanies(CompanyType companyType) {
            try {
                this.companyType = companyType;

                var appManager = AppManager.GetInstance();
                var models = new ObservableCollection<CompanyViewModel>();

                foreach(var company in appManager.CompanyData.GetCompanies(companyType).OrderBy(c => c.Name)) {
                    bool displayCompany = true;
                    //Filter for Search text
                    if(!string.IsNullOrEmpty(searchText)) {
                        displayCompany = company.Name.ToLower().IndexOf(searchText.ToLower()) >= 0;
                    }

                    if(displayCompany) {
                        CompanyViewModel model = new CompanyViewModel(company, programSection);
                        models.Add(model);
                    }
                }
                Companies = models;
                OnPropertyChanged("Companies");

            } catch(Exception ex) {
                Debug.LogException(ex);
            }
        }
    }
}
