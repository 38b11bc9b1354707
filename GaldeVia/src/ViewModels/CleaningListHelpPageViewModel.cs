/*
 * Only sets the title shown on the cleaning checklist help page.
 */
namespace GaldeVia.ViewModels
{
	public class CleaningListHelpPageViewModel : BaseViewModel
	{
		public CleaningListHelpPageViewModel()
		{
			Title = "Cleaning Checklist";
		}
	}
}
