/*
 * Sets the page title to the description text of the given program section.
 */
using GaldeVia.Extensions;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class RecommendedCompanyPageViewModel : BaseViewModel
    {
        public RecommendedCompanyPageViewModel(ProgramSection programSection)
        {
            Title = programSection.GetDescription();
        }
    }
}
