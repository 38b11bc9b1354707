/*
 * Classes that mirror the JSON of a place-details response, with lower-case, underscored property
 * names that match the JSON keys directly. PlaceDetails is the root, and its result holds the
 * address components, the formatted address and the geometry. The geometry holds a point location
 * plus a viewport box.
 */
using System.Collections.Generic;

namespace GaldeVia.Models
{
  /// <summary>
  /// One part of the address in long and short forms, with types naming what kind of part it is.
  /// </summary>
  public class AddressComponent
  {
    public string long_name { get; set; }
    public string short_name { get; set; }
    public List<string> types { get; set; }
  }

  public class Location
  {
    public double lat { get; set; }
    public double lng { get; set; }
  }

  public class Northeast
  {
    public double lat { get; set; }
    public double lng { get; set; }
  }

  public class Southwest
  {
    public double lat { get; set; }
    public double lng { get; set; }
  }

  /// <summary>
  /// The box corners use separate Northeast and Southwest classes of identical shape, one for each
  /// JSON key.
  /// </summary>
  public class Viewport
  {
    public Northeast northeast { get; set; }
    public Southwest southwest { get; set; }
  }

  public class Geometry
  {
    public Location location { get; set; }
    public Viewport viewport { get; set; }
  }

  public class Result
  {
    public List<AddressComponent> address_components { get; set; }
    public string adr_address { get; set; }
    public string formatted_address { get; set; }
    public Geometry geometry { get; set; }
    public string icon { get; set; }
    public string id { get; set; }
    public string name { get; set; }
    public string place_id { get; set; }
    public string reference { get; set; }
    public string scope { get; set; }
    public List<string> types { get; set; }
    public string url { get; set; }
    public int utc_offset { get; set; }
    public string vicinity { get; set; }
  }

  public class PlaceDetails
  {
    public List<object> html_attributions { get; set; }
    public Result result { get; set; }
    public string status { get; set; }    
  }
}
