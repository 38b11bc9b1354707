/*
 * Holds a calendar entry's start and end times, title, location, description and an all-day flag.
 */
using System;

namespace GaldeVia.Models
{
    public class Appointment
    {
        public DateTime DateTimeStart { get; set; }
        public DateTime DateTimeEnd { get; set; }
        public string Title { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public bool AllDay { get; set; }
    }
}
