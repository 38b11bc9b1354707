/*
 * Backs one tickable cleaning task with three states: Yes, No and NA. A press advances the state
 * and stores it on the item data. On a background thread it then writes the state to Settings,
 * saves the list and logs an activity. After that it raises change notifications and asks the
 * owning page view model to recount completed tasks.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVia.Data;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;
using Xamarin.Forms;

namespace GaldeVia.Models
{
  public class CleaningListItem : BaseViewModel
  {
    private CleaningListPageViewModel cleaningListPageViewModel;
    public string Description { get; set; }
    public Enums.Tristate Complete { get; set; }

    public string TickboxImageSource 
    {
      get 
      { 
        if (this.Complete == Enums.Tristate.Yes)
          return "TickboxTicked.png";
        else if (this.Complete == Enums.Tristate.No)
          return "TickboxEmpty.png";
        else
          return "TickboxNA.png";
      } 
    }

    /// <summary>
    /// The three opacity properties are 1 for exactly one state and 0 for the others, so
    /// overlapping tick images show one at a time.
    /// </summary>
    public int TickedOpacity
    {
      get { if (this.Complete == Enums.Tristate.Yes) { return 1; } else { return 0; } }
    }
    public int UntickedOpacity
    {
      get { if (this.Complete == Enums.Tristate.No) { return 1; } else { return 0; } }
    }
    public int NAOpacity
    {
      get { if (this.Complete == Enums.Tristate.NA) { return 1; } else { return 0; } }
    }

    public ICommand CompleteCommand { get; set; }

    public int Id { get; internal set; }
    public CleaningItemData CleaningItemData { get; set; }

    public CleaningListItem(CleaningListPageViewModel cleaningListPageViewModel)
    {
      this.cleaningListPageViewModel = cleaningListPageViewModel;
      this.CompleteCommand = new Command(OnCompletePressed);
    }

    /// <summary>
    /// The notifications and the recount run only after UpdateData has finished on its background
    /// thread.
    /// </summary>
    public async void OnCompletePressed(object source)
    {
      this.Complete = this.Complete.Next();
      this.CleaningItemData.Complete = this.Complete;
      await Task.Run(() => this.UpdateData());
      this.OnPropertyChanged("Complete");
      this.OnPropertyChanged("TickedOpacity");
      this.OnPropertyChanged("UntickedOpacity");
      this.OnPropertyChanged("NAOpacity");
      this.cleaningListPageViewModel.UpdateTasksComplete();
    }

    private void UpdateData()
    {
      // Stores the state as its integer value keyed by item Id: NA is -1, No 0, Yes 1.
      Settings.SetInt(SettingsKey.CleaningItemData, Id.ToString(), (int)Complete);
      // Records the current UTC time as a tick-count string.
      Settings.SetString(SettingsKey.LastCleaningTime, DateTime.UtcNow.Ticks.ToString());
      AppManager appManager = AppManager.GetInstance();
      appManager.SaveCleaningList();
      // Starts as Ticked, then each Tristate value picks its own activity type.
      Enums.ActivityActionType activityType = Enums.ActivityActionType.CleaningListItemTicked;
      if (this.Complete == Enums.Tristate.Yes)
        activityType = Enums.ActivityActionType.CleaningListItemTicked;
      else if (this.Complete == Enums.Tristate.No)
        activityType = Enums.ActivityActionType.CleaningListItemUnticked;
      else if (this.Complete == Enums.Tristate.NA)
        activityType = Enums.ActivityActionType.CleaningListItemNA;
      appManager.SaveUserActivity(Enums.ProgramSection.Prepare.ToString(), activityType, 0, 0, string.Empty, this.Description);
    }
  }
}
