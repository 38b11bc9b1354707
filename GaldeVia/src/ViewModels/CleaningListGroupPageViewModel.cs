/*
 * Builds the cleaning checklist overview. SetupViewModel turns each category from CompanyData into
 * a CleaningListGroup with a task count, a completion fraction and status text. It then pools all
 * categories into an overall percentage and formats how long ago the cleaning data was last
 * updated. Items marked NA are left out of every count. Picking a group logs the choice and opens
 * that group's checklist page.
 */
using GaldeVia.Helpers;
using GaldeVia.Models;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using GaldeVia.Views;
using System.Collections.Generic;
using GaldeVia.Data;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
	public class CleaningListGroupPageViewModel : BaseViewModel
	{
		AppManager appManager;

		public ObservableCollection<CleaningListGroup> CleaningListGroups { get; set; }

		private CleaningListGroup selectedItem;
		/// <summary>
		/// A non-null pick starts ProcessItem, which returns at its first await. The change is
		/// therefore raised for the pick, and raised again later when ProcessItem clears the
		/// selection after navigation, so the same group can be tapped again.
		/// </summary>
		public CleaningListGroup SelectedItem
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

		public int PercentageCompleteInt
		{
			get
			{
				// Turns the 0–1 fraction into a whole percent; for example 0.75 gives 75.
				return (int)Math.Round(PercentageComplete * 100, 0);
			}
		}
		public decimal PercentageComplete { get; set; }

		public string LastUpdated { get; set; }

		async void ProcessItem(CleaningListGroup selectedItem)
		{
			appManager.SaveUserActivity(Models.Enums.ProgramSection.Prepare.ToString(), Models.Enums.ActivityActionType.CleaningListGroupSelected, 0, 0, "", selectedItem.Title);

			await Application.Current.MainPage.Navigation.PushAsync(new CleaningListPage(selectedItem));

			SelectedItem = null;
		}

		public CleaningListGroupPageViewModel()
		{
			Title = "Cleaning Checklist";

			appManager = AppManager.GetInstance();
		}

		/// <summary>
		/// Must be called before the page shows data, because the constructor only sets the title
		/// and appManager. Any failure is logged and swallowed, and the CleaningListGroups change
		/// is raised only when every step succeeded.
		/// </summary>
		public void SetupViewModel()
		{
			try
			{
				CleaningListGroups = new ObservableCollection<CleaningListGroup>();

				cleaningDatas = appManager.CompanyData.GetCleaningData();

				foreach (var category in cleaningDatas)
				{
					var cleaningListGroup = new CleaningListGroup()
					{
						Title = category.CategoryName,
						BackgroundColor = category.CategoryColor,
						ImageSource = category.ImageSource,
						Category = category.Category
					};

					cleaningListGroup.CleaningItems = category.CleaningItems;

					// A failure while counting one category is logged, and the group is still
					// added with whatever fields were already set.
					try
					{
						// Example: 3 Yes items, 1 other non-NA item and 2 NA items give "3/4
						// Tasks", PercentageComplete 0.75 and "NOT COMPLETED".
						int taskCompleteCount = category.CleaningItems.FindAll(item => item.Complete == Models.Enums.Tristate.Yes).Count;
						cleaningListGroup.TasksComplete = (taskCompleteCount).ToString() + "/" + (category.CleaningItems.FindAll(item => item.Complete != Models.Enums.Tristate.NA).Count).ToString() + " Tasks";

						int itemCount = category.CleaningItems.FindAll(item => item.Complete != Models.Enums.Tristate.NA).Count;

						if (itemCount != 0)
						{
							cleaningListGroup.PercentageComplete = Math.Round((decimal)taskCompleteCount / category.CleaningItems.FindAll(item => item.Complete != Models.Enums.Tristate.NA).Count, 2);
						}
						else
						{
							// A category with only NA items counts as fully done, so its fraction
							// is 1 and its comment reads NOT APPLICABLE instead of dividing by
							// zero.
							cleaningListGroup.PercentageComplete = 1;
						}

						if(itemCount == 0)
						{
							cleaningListGroup.CompletedComment = "NOT APPLICABLE";
						}
						else
						{
							cleaningListGroup.CompletedComment = taskCompleteCount == itemCount ? "COMPLETED" : "NOT COMPLETED";
						}
					}
					catch (Exception exc)
					{
						Helpers.Debug.LogException(exc);
					}

					CleaningListGroups.Add(cleaningListGroup);
				}

				CalculatePercentageCompleted();
				FormatLastUpdatedLabel();

				OnPropertyChanged("CleaningListGroups");
			}
			catch (Exception exc)
			{
				Helpers.Debug.LogException(exc);
			}
		}

		/// <summary>
		/// Set by SetupViewModel; CalculatePercentageCompleted reads it and returns without changes
		/// while it is null.
		/// </summary>
		List<CleaningCategoryData> cleaningDatas;
		/// <summary>
		/// Pools items across all categories instead of averaging per-group fractions, so a large
		/// category weighs more. Decimal Math.Round rounds halves to even: 5 done of 8 gives 0.625,
		/// stored as 0.62 and shown as 62. When there are no countable items, the result is 1.
		/// </summary>
		void CalculatePercentageCompleted()
		{
			if (cleaningDatas == null)
			{
				return;
			}

			int taskCompleteCount = 0;
			int taskTotal = 0;

			foreach (var category in cleaningDatas)
			{
				taskTotal += category.CleaningItems.FindAll(item => item.Complete != Models.Enums.Tristate.NA).Count;
				taskCompleteCount += category.CleaningItems.FindAll(item => item.Complete == Models.Enums.Tristate.Yes).Count;
			}

			if (taskTotal > 0)
			{
				PercentageComplete = Math.Round((decimal)taskCompleteCount / taskTotal, 2);
			}
			else
			{
				PercentageComplete = 1;
			}

			OnPropertyChanged("PercentageComplete");
			OnPropertyChanged("PercentageCompleteInt");
		}

		/// <summary>
		/// The setting holds a tick count that is compared with DateTime.UtcNow, so it is read as
		/// UTC ticks. The default "0" means never updated and gives an empty label, and a
		/// non-numeric value throws into SetupViewModel's catch. Units are truncated: 90 minutes
		/// fails the minute branch and shows "Last updated 1 hour ago", singular because the whole
		/// hours equal exactly 1.
		/// </summary>
		void FormatLastUpdatedLabel()
		{
			var lastCleanTime = long.Parse(Settings.GetString(SettingsKey.LastCleaningTime, "0"));

			string lastUpdatedText;

			if (lastCleanTime > 0)
			{
				var elapsedTime = new TimeSpan(DateTime.UtcNow.Ticks - lastCleanTime);

				if (elapsedTime.TotalSeconds < 60)
				{
					lastUpdatedText = (int)elapsedTime.TotalSeconds == 1 ? "Last updated " + ((int)elapsedTime.TotalSeconds).ToString() + " second ago" : "Last updated " + ((int)elapsedTime.TotalSeconds).ToString() + " seconds ago";
				}
				else if (elapsedTime.TotalMinutes < 60)
				{
					lastUpdatedText = (int)elapsedTime.TotalMinutes == 1 ? "Last updated " + ((int)elapsedTime.TotalMinutes).ToString() + " minute ago" : "Last updated " + ((int)elapsedTime.TotalMinutes).ToString() + " minutes ago";
				}
				else if (elapsedTime.TotalHours < 24)
				{
					lastUpdatedText = (int)elapsedTime.TotalHours == 1 ? "Last updated " + ((int)elapsedTime.TotalHours).ToString() + " hour ago" : "Last updated " + ((int)elapsedTime.TotalHours).ToString() + " hours ago";
				}
				else
				{
					lastUpdatedText = (int)elapsedTime.TotalDays == 1 ? "Last updated " + ((int)elapsedTime.TotalDays).ToString() + " day ago" : "Last updated " + ((int)elapsedTime.TotalDays).ToString() + " days ago";
				}

				LastUpdated = lastUpdatedText;
			}
			else
			{
				LastUpdated = "";
			}

			OnPropertyChanged("LastUpdated");
		}
	}
}
