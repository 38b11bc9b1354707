/*
 * Shows one cleaning category's checklist. The constructor copies the group's colour, image, title
 * and counts, and wraps each item's data in a CleaningListItem that is given this view model.
 * UpdateTasksComplete recounts from those items, and a command logs the action and then opens the
 * category's cleaning videos.
 */
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Views;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using GaldeVia.Extensions;

namespace GaldeVia.ViewModels
{
	public class CleaningListPageViewModel : BaseViewModel
	{
		private CleaningListItem selectedItem;

		public Color BackgroundColor { get; set; }
		public string ImageSource { get; set; }
		public string TasksComplete { get; set; }
		public Color TasksCompleteColor { get; set; }

		public ObservableCollection<CleaningListItem> CleaningListItems { get; set; }
		CleaningListGroup cleaningListGroup;
		/// <summary>
		/// Filtered from AppManager's video list on every read; it is false when no video has this
		/// group's category.
		/// </summary>
		public bool CleaningVideosExist
		{
			get
			{
				var appManager = AppManager.GetInstance();
				var cleaningVideos = appManager.CleaningVideos.FindAll(c => c.Category == cleaningListGroup.Category);

				return cleaningVideos.Count > 0;
			}
		}
		public ICommand OpenCleaningVideos { get; set; }

		public CleaningListItem SelectedItem
		{
			get
			{
				return selectedItem;
			}
			set
			{
				selectedItem = value;

				if (value != null)
				{
					ProcessItem(value);
				}

				OnPropertyChanged("SelectedItem");
			}
		}

		public CleaningListPageViewModel(CleaningListGroup cleaningListGroup)
		{
			this.cleaningListGroup = cleaningListGroup;

			BackgroundColor = cleaningListGroup.BackgroundColor;
			ImageSource = cleaningListGroup.ImageSource;
			TasksComplete = cleaningListGroup.TasksComplete + " Completed";
			// Xamarin.Forms WithLuminosity keeps the hue and saturation and sets luminosity to
			// 0.95, giving a pale tint of the group colour.
			TasksCompleteColor = cleaningListGroup.BackgroundColor.WithLuminosity(0.95);
			Title = cleaningListGroup.Title;

			OpenCleaningVideos = new Command(OnOpenCleaningVideosPressed);

			CleaningListItems = new ObservableCollection<CleaningListItem>();

			foreach (var cleaningItem in cleaningListGroup.CleaningItems)
			{
				var cleaningListItem = new CleaningListItem(this)
				{
					Id = cleaningItem.Id,
					Description = cleaningItem.Description,
					Complete = cleaningItem.Complete,
					CleaningItemData = cleaningItem
				};

				CleaningListItems.Add(cleaningListItem);
			}
		}

		/// <summary>
		/// Clears the pick at once so rows are not left highlighted; tapping a row does nothing
		/// else here.
		/// </summary>
		void ProcessItem(CleaningListItem selectedItem)
		{
			SelectedItem = null;
		}

		/// <summary>
		/// Counts Yes items over all non-NA items, as the group page does. The constructor produces
		/// the same wording by appending " Completed" to the group's "x/y Tasks".
		/// </summary>
		public void UpdateTasksComplete()
		{
			int taskCompleteCount = CleaningListItems.Where(i => i.Complete == Models.Enums.Tristate.Yes).Count();

			TasksComplete = (taskCompleteCount).ToString() + "/" + CleaningListItems.ToList().FindAll(a => a.Complete != Models.Enums.Tristate.NA).Count.ToString() + " Tasks Completed";

			OnPropertyChanged("TasksComplete");
		}

		/// <summary>
		/// This is async void, so any failure from logging or navigation is caught and logged here
		/// instead of escaping.
		/// </summary>
		async void OnOpenCleaningVideosPressed(object obj)
		{
			try
			{
				AppManager.GetInstance().SaveUserActivity(Models.Enums.ProgramSection.Prepare.ToString(), Models.Enums.ActivityActionType.SubsectionSelected, 0, 0, "", "Cleaning videos opened for category: " + cleaningListGroup.Category.GetDescription());

				await Application.Current.MainPage.Navigation.PushAsync(new Views.CleaningListVideosPage(cleaningListGroup));
			}
			catch (System.Exception exc)
			{
				Helpers.Debug.LogException(exc);
			}
		}
	}
}
