/*
 * Captures the current bond's key-return date, formatted as day, full month name and four-digit
 * year, together with the agent office address, once at construction.
 */
using GaldeVia.Helpers;

namespace GaldeVia.ViewModels
{
    public class KeyReturnPageViewModel : BaseViewModel
    {
        public string KeyReturnDateString { get; set; }

        public string KeyReturnAddress { get; set; }

        public KeyReturnPageViewModel()
        {
            Title = "Key Return";
            AppManager appManager = AppManager.GetInstance();
            KeyReturnDateString = appManager.CurrentBond.KeyReturnDate.ToString("dd MMMM yyyy");
            KeyReturnAddress = appManager.CurrentBond.AgentOfficeAddress;
        }
    }
}
