/*
 * Builds a company-adding page with no navigation bar, backed by a view model made from the given
 * section, company types and selected type.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using Plugin.Settings;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyAddPage : ContentPage
    {
		public CompanyAddPage(ProgramSection programSection, List<CompanyType> companyTypes, CompanyType companyType)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            
            InitializeComponent();

            CompanyAddPageViewModel viewModel = new CompanyAddPageViewModel(programSection, companyTypes, companyType);
            BindingContext = viewModel;
            // Runs after BindingContext is assigned, so the page's bindings are already attached
            // when the default company type is set.
            viewModel.SetCompanyTypeDefault();

        }
    }
}
