/*
 * Stores one tracked calendar event as a flat record. It holds the calendar it lives in, the
 * event's ExternalID, and its entry type and company ID, which together identify it to
 * CalendarEntries, plus a copy of the event's fields. One constructor copies from a CalendarEvent,
 * and UpdateFromEntry later refreshes the copied fields.
 */
using System;
using System.Xml.Serialization;
using GaldeVia.Helpers;
using Plugin.Calendars.Abstractions;

namespace GaldeVia.Models
{
  public class CalendarEntry
  {
    // Identifier of the calendar that holds this event
    public string CalendarID { get; set; }
    public Enums.CalendarEntryType CalendarEntryType { get; set; }
    public int CompanyID { get; set; }
    public string Name { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public string Location { get; set; }
    public bool AllDay { get; set; }
    public string Description { get; set; }
    public string ExternalID { get; set; }

    public CalendarEntry()
    {
    }

    /// <summary>
    /// CompanyID defaults to 0, which is what the standard bond events use.
    /// </summary>
    public CalendarEntry(string calendarID, CalendarEvent calendarEvent, Enums.CalendarEntryType entryType, int CompanyID = 0)
    {
      this.CalendarID = calendarID;
      this.CalendarEntryType = entryType;
      this.CompanyID = CompanyID;

      this.AllDay = calendarEvent.AllDay;
      this.Description = calendarEvent.Description;
      this.End = calendarEvent.End;
      this.ExternalID = calendarEvent.ExternalID;
      this.Location = calendarEvent.Location;
      this.Name = calendarEvent.Name;
      this.Start = calendarEvent.Start;
    }

    /// <summary>
    /// Copies the event fields and ExternalID but keeps CalendarID, CalendarEntryType and
    /// CompanyID, so the record's match key never changes.
    /// </summary>
    internal void UpdateFromEntry(CalendarEntry calendarEntry)
    {
      this.AllDay = calendarEntry.AllDay;
      this.Description = calendarEntry.Description;
      this.End = calendarEntry.End;
      this.Location = calendarEntry.Location;
      this.Name = calendarEntry.Name;
      this.Start = calendarEntry.Start;
      this.ExternalID = calendarEntry.ExternalID;
    }
  }
}
