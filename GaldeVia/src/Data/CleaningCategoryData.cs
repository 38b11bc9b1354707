using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GaldeVia.Data
{
	/// <summary>
	/// One room of the cleaning checklist. CategoryColor and ImageSource are themes set by
	/// CompanyData.SetCleaningCategoryThemes after every load, so the colour is not saved.
	/// </summary>
	public class CleaningCategoryData
	{
		public string CategoryName { get; set; }
		[JsonIgnore]
		public Color CategoryColor { get; set; }
		public string ImageSource { get; set; }
		public CleaningCategory Category { get; set; }
		public List<CleaningItemData> CleaningItems { get; set; }
	}
}
