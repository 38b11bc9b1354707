/*
 * Supplies the settings page title and the app version name from AppManager, raising a change
 * notification for the version. MenuItems is left null by the constructor.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using GaldeVia.Helpers;

namespace GaldeVia.ViewModels
{
    public class SettingsPageViewModel : BaseViewModel
    {
        private string versionName;
        public ObservableCollection<string> MenuItems { get; set; }

        public string VersionName
        {
            get => versionName; set
            {
                versionName = value;
                OnPropertyChanged(nameof(VersionName));
            }
        }

        public SettingsPageViewModel()
        {
            Title = "Settings";
            VersionName = AppManager.GetInstance().VersionName;
        }
    }
}
