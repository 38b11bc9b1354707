namespace GaldeVia.Data
{
	/// <summary>
	/// One checklist task as the server's GetChecklist sends it; Category is a CleaningCategory
	/// member name such as "Kitchen".
	/// </summary>
	public class ChecklistModel
	{
		public int Id { get; set; }
		public string Category { get; set; }
		public string Description { get; set; }
	}
}
