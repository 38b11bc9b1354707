/*
 * A cleaning item record: an id, its description and a Tristate completion value.
 */
using GaldeVia.Models.Enums;

namespace GaldeVia.Data
{
	public class CleaningItemData
	{
		public int Id { get; set; }
		public string Description { get; set; }
		public Tristate Complete { get; set; }
	}
}
