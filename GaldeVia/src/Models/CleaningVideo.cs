/*
 * Plain data linking a video source and description to a cleaning category.
 */
using GaldeVia.Data;

namespace GaldeVia.Models
{
  public class CleaningVideo
  {
    public CleaningCategory Category { get; set; }
    public string Description { get; set; }
    public string Source { get; set; }
  }
}
