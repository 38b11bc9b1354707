/*
 * Lists the cleaning videos for one category, or every video when the category is Default.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;

namespace GaldeVia.ViewModels
{
	public class CleaningListVideosPageViewModel : BaseViewModel
	{
		public string Contents { get; set; }
		public string ImageSource { get; set; }

		public ObservableCollection<CleaningVideoViewModel> CleaningVideos { get; set; }

		public CleaningListVideosPageViewModel(CleaningListGroup cleaningListGroup)
		{
			Title = "";

			// Default gives the title "Cleaning Videos"; any other category puts its description
			// and a space in front.
			if(cleaningListGroup.Category != Data.CleaningCategory.Default)
			{
				Title += cleaningListGroup.Category.GetDescription() + " ";
			}

			Title += "Cleaning Videos";

			ImageSource = cleaningListGroup.ImageSource;

			// Default keeps AppManager's whole list, while other categories use the filtered list
			// that FindAll returns. Each video is then wrapped in its own CleaningVideoViewModel.
			var cleaningVideos = AppManager.GetInstance().CleaningVideos;

			if (cleaningListGroup.Category != Data.CleaningCategory.Default)
			{
				cleaningVideos = cleaningVideos.FindAll(c => c.Category == cleaningListGroup.Category);
			}

			CleaningVideos = new ObservableCollection<CleaningVideoViewModel>();

			foreach(var cleaningVideo in cleaningVideos)
			{
				CleaningVideos.Add(new CleaningVideoViewModel(cleaningVideo));
			}
		}
	}
}
