/*
 * Backs one category heading in the cleaning list: its title, image, colour, progress text and
 * items. Its command logs the visit as user activity and opens the category's cleaning videos
 * page. Video availability is read live from AppManager's CleaningVideos on each access.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using GaldeVia.Data;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.Models
{
  public class CleaningListGroup 
  {
    public string Title { get; set; }
    public string ImageSource { get; set; }
    public Color BackgroundColor { get; set; }
    public string TasksComplete { get; set; }
    public string CompletedComment { get; set; }
	/// <summary>
	/// Hides the percentage only when CompletedComment is exactly "NOT APPLICABLE"; any other
	/// value, including null, shows it.
	/// </summary>
	public bool IsPercentageVisible { get { return this.CompletedComment != "NOT APPLICABLE"; } }
    public decimal PercentageComplete { get; set; }
    /// <summary>
    /// Truncates rather than rounds: 0.756 becomes 75.6, then 75, shown as "75%".
    /// </summary>
    public string PercentageCompleteLabel => ((int) (PercentageComplete * 100)) + "%";
    public List<CleaningItemData> CleaningItems { get; set; }

    public CleaningCategory Category { get; set; }
    public bool CleaningVideosExist { get { return AppManager.GetInstance().CleaningVideos.FindAll(c => c.Category == Category).Count > 0; } }
    public ICommand OpenCleaningVideos { get; set; }

    public CleaningListGroup()
    {
      this.OpenCleaningVideos = new Command(OnOpenCleaningVideosPressed);
    }

    /// <summary>
    /// Runs as async void from the command, so exceptions are caught and logged here because none
    /// can reach a caller.
    /// </summary>
    private async void OnOpenCleaningVideosPressed(object obj)
    {
      try
      {
        AppManager.GetInstance().SaveUserActivity(Enums.ProgramSection.Prepare.ToString(), Enums.ActivityActionType.SubsectionSelected, 0, 0, string.Empty, "Cleaning videos opened for category: " + this.Category.GetDescription());
        await Application.Current.MainPage.Navigation.PushAsync(new CleaningListVideosPage(this));
      }
      catch (System.Exception x)
      {
        GaldeVia.Helpers.Debug.LogException(x);
      }
    }
  }
}
