/*
 * Turns a place picked in the search bar into a flat address record. The place's raw JSON is
 * deserialized as place details, and each field takes the first address component tagged with the
 * matching type. The parameterless constructor leaves every field null so it can be filled by
 * hand.
 */
using DurianCode.PlacesSearchBar;
using GaldeVia.Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace GaldeVia.Models
{
    public class Address
    {
        public Address()
        {

        }
        public Address(Place place)
        {
            PlaceDetails details = JsonConvert.DeserializeObject<PlaceDetails>(place.Raw);

            FullAddress = details.result.formatted_address;
            // Each lookup gives null when no component carries the tag. Every field uses the short
            // name except Country, which takes the long name.
            StreetNo = details.result.address_components.Where(c => c.types.Contains("street_number")).Select(c => c.short_name).FirstOrDefault();

            Street = details.result.address_components.Where(c => c.types.Contains("route")).Select(c => c.short_name).FirstOrDefault();

            Suburb = details.result.address_components.Where(c => c.types.Contains("locality")).Select(c => c.short_name).FirstOrDefault();

            State = details.result.address_components.Where(c => c.types.Contains("administrative_area_level_1")).Select(c => c.short_name).FirstOrDefault();

            PostCode = details.result.address_components.Where(c => c.types.Contains("postal_code")).Select(c => c.short_name).FirstOrDefault();

            Country = details.result.address_components.Where(c => c.types.Contains("country")).Select(c => c.long_name).FirstOrDefault();
        }

        public string FullAddress { get; set; }
        public string ShortAddress
        {
            // Null parts concatenate as empty text, so StreetNo "12" and Street "Main St" give "12
            // Main St".
            get => StreetNo + " " + Street;
        }
        public string StreetNo { get; set; }
        public string Street { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
    }
}
