/*
 * Holds a list of company view models for a popup; it has no other behaviour.
 */
using System.Collections.ObjectModel;

namespace GaldeVia.ViewModels
{
    public class DashboardCompanyPopupViewModel : BaseViewModel
    {
        public ObservableCollection<CompanyViewModel> Companies { get; set; }
        public DashboardCompanyPopupViewModel() { }
    }
}
