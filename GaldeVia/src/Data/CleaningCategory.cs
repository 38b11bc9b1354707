/*
 * Areas a cleaning checklist is grouped by; Description attributes give display text for three
 * members.
 */
using System.ComponentModel;

namespace GaldeVia.Data
{
	public enum CleaningCategory
	{
		Default,
		General,
		Entry,
		Living,
		Kitchen,
		Bedrooms,
		[Description("Bathroom")]
		Bathrooms,
		[Description("Toilet")]
		Toilet,
		Laundry,
		Outdoor,
		Garden,
		[Description("Pool/Spa")]
		PoolSpa
	}
}
