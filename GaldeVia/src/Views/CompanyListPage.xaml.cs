/*
 * Shows a list of companies with a horizontal tab strip that is built in code, one tab for each
 * company type. The constructor stores its arguments and creates the view model, then makes it the
 * binding context. It also registers a handler for "ChangeCompanyListTab" messages sent by the
 * shared AppManager. Each time the page appears, it awaits the view model's message load, rebuilds
 * the tabs and loads the companies for the selected type. Tapping a tab restyles the tabs, logs
 * the choice and reloads the companies. Each tab is a StackLayout with a Label at child 0 and a
 * BoxView at child 1, and the tap handling depends on that layout.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using GaldeVia.Models.Enums;
using GaldeVia.Models;
using GaldeVia.Helpers;
using FFImageLoading.Forms;
using GaldeVia.Extensions;
using GaldeVia.ViewModels;

namespace GaldeVia.Views
{
    /// <summary>
    /// CompanyListPage
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyListPage : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Created in the parameterized constructor and used as the BindingContext; it fetches the
        /// companies for one type at a time.
        /// </summary>
        private GaldeVia.ViewModels.CompanyListPageViewModel companyListViewModel;
        /// <summary>
        /// Gives the order of the tabs and is also used to decide whether to hide the strip.
        /// </summary>
        private System.Collections.Generic.List<GaldeVia.Models.Enums.CompanyType> companyTypes;
        /// <summary>
        /// Highlighted when tabs are built and reloaded on appearing; OnTabSelected writes this
        /// field directly, while SelectTab goes through the property.
        /// </summary>
        private GaldeVia.Models.Enums.CompanyType selectedCompanyType;
        private GaldeVia.Models.Enums.ProgramSection programSection;
        /// <summary>
        /// The AppManager singleton; its CompanyData decides which tabs appear, and it is the
        /// subscriber key for the tab-change message.
        /// </summary>
        private GaldeVia.Helpers.AppManager appManager;
        private string companyGroupTitle;
        /// <summary>
        /// Rebuilt on every SetupTabs; types that got no tab are absent from it.
        /// </summary>
        private System.Collections.Generic.Dictionary<GaldeVia.Models.Enums.CompanyType, Xamarin.Forms.StackLayout> tabstripItems;
        
        /// <summary>
        /// Only loads the XAML, so the fields above stay unset.
        /// </summary>
        public CompanyListPage()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        ///  Type
        /// </summary>
        public GaldeVia.Models.Enums.CompanyType SelectedCompanyType
        {
            get
            {
                return this.selectedCompanyType;
            }
            set
            {
                // Raises PropertyChanged only when the value really changes.
                if ((this.selectedCompanyType != value))
                {
                    this.selectedCompanyType = value;
                    this.OnPropertyChanged("SelectedCompanyType");
                }
            }
        }
        
        /// <summary>
        /// CompanyListPage
        /// </summary>
        public CompanyListPage(System.Collections.Generic.List<GaldeVia.Models.Enums.CompanyType> companyTypes, GaldeVia.Models.Enums.CompanyType selectedCompanyType, GaldeVia.Models.Enums.ProgramSection programSection, string companyGroupTitle = "")
        {
            this.companyTypes = companyTypes;
            this.selectedCompanyType = selectedCompanyType;
            this.programSection = programSection;
            this.companyGroupTitle = companyGroupTitle;
            this.appManager = GaldeVia.Helpers.AppManager.GetInstance();
            NavigationPage.SetHasNavigationBar(this, false);
            
            // MessagingCenter keys subscriptions by subscriber, which is appManager here and not
            // the page. Removing first means a handler registered earlier under the same key, for
            // example by another instance of this page, is replaced instead of kept.
            Xamarin.Forms.MessagingCenter.Unsubscribe<GaldeVia.Helpers.AppManager, GaldeVia.Models.Enums.CompanyType>(appManager, "ChangeCompanyListTab");
            
            Xamarin.Forms.MessagingCenter.Subscribe<GaldeVia.Helpers.AppManager, GaldeVia.Models.Enums.CompanyType>(appManager, "ChangeCompanyListTab", (sender, companyType) => {                
            	// The message may arrive off the UI thread, so the handler moves to the main
            	// thread before it touches the page.
            	Xamarin.Forms.Device.BeginInvokeOnMainThread(()=> 
            	{
            		SelectTab(companyType);
            	});             
            }, null);
            this.InitializeComponent();
            this.companyListViewModel = new CompanyListPageViewModel(companyTypes, selectedCompanyType, programSection, companyGroupTitle);
            this.BindingContext = this.companyListViewModel;
            // Tabs declared in XAML are dropped; the real tabs are only built in SetupTabs once
            // the page appears.
            TabStrip.Children.Clear();
        }
        
        private void SetupTabs()
        {
            // SetupTabs runs on every OnAppearing, so the old tabs are removed first to avoid
            // duplicates.
            TabStrip.Children.Clear();
            tabstripItems = new Dictionary<CompanyType, StackLayout>();
            
            foreach (var companyType in companyTypes)
            {
                // A type gets a tab only if it has companies, except in the Companies section. For
                // example, with types A and B where B has none, a section other than Companies
                // shows only tab A.
                if (appManager.CompanyData.GetCompanies(companyType).Count > 0 || programSection == ProgramSection.Companies)
                {
                    var tabstripItem = new StackLayout();
                    
                    var tabstripItemLabel = new Label();
                    tabstripItemLabel.Text = companyType.GetDescription();
                    tabstripItemLabel.Style = (Style)Resources["TabLabelNormal"];
                    
                    if (companyType == selectedCompanyType)
                    {
                        tabstripItemLabel.Style = (Style)Resources["TabLabelHighlight"];
                    }
                    
                    tabstripItem.Children.Add(tabstripItemLabel);
                    
                    var boxView = new BoxView();
                    boxView.Style = (Style)Resources["TabBoxViewNormal"];
                    
                    if (companyType == selectedCompanyType)
                    {
                        boxView.Style = (Style)Resources["TabBoxViewHighlight"];
                    }
                    
                    tabstripItem.Children.Add(boxView);
                    
                    // The lambda captures this iteration's tab and type, so each tap reports its
                    // own pair.
                    tabstripItem.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnTabSelected(tabstripItem, companyType)) });
                    
                    TabStrip.Children.Add(tabstripItem);
                    // Dictionary.Add throws if companyTypes lists the same type twice.
                    tabstripItems.Add(companyType, tabstripItem);
                }
            }
            
            // Outside the Companies section, one type with at most one tab hides the strip. For
            // example, a single type that has companies gives one tab, so the strip is hidden.
            if (TabStrip.Children.Count <= 1 && companyTypes.Count == 1 && this.programSection != ProgramSection.Companies)
            {
                TabStripScrollView.IsVisible = false;
            }
        }
        public void OnTabSelected(StackLayout tabstripItem, CompanyType companyType)
        {
            
            // Every other tab is compared by reference; the casts below rely on the child layout
            // that SetupTabs builds.
            var otherTabstripItems = TabStrip.Children.Where(i => !i.Equals(tabstripItem));
            
            foreach (var tabstripItemToUnHighlight in otherTabstripItems)
            {
                ((Label)((StackLayout)tabstripItemToUnHighlight).Children.ElementAt(0)).Style = (Style)Resources["TabLabelNormal"];
                ((BoxView)((StackLayout)tabstripItemToUnHighlight).Children.ElementAt(1)).Style = (Style)Resources["TabBoxViewNormal"];
            }
            
            ((Label)tabstripItem.Children.ElementAt(0)).Style = (Style)Resources["TabLabelHighlight"];
            ((BoxView)tabstripItem.Children.ElementAt(1)).Style = (Style)Resources["TabBoxViewHighlight"];
            
            selectedCompanyType = companyType;
            // Records the tab choice with the type's numeric value and its name.
            GaldeVia.Helpers.AppManager.GetInstance().SaveUserActivity(programSection.ToString(), ActivityActionType.TabSelected, (int)companyType, 0, "", companyType.ToString());
            this.companyListViewModel.GetCompanies(companyType);
        }
        public void SelectTab(CompanyType companyType)
        {
            // Only updates the property and raises its change notification; the tabs and the list
            // are left as they are.
            if (companyType != selectedCompanyType)
            {
                this.SelectedCompanyType = companyType;
            }
        }
        
        /// <summary>
        /// OnAppearing
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            
               // Awaited before the tabs are built, so SetupTabs runs only after the messages have
               // loaded.
               await this.companyListViewModel.LoadMessagesAsync();
            
               SetupTabs();
            
               // Loads the selected type, which comes from the constructor or from the last tapped
               // tab.
               this.companyListViewModel.GetCompanies(selectedCompanyType);
        }
    }
}
