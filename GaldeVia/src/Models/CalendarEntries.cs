/*
 * Keeps a list of CalendarEntry records that mirror events the app has written to the device
 * calendar, and syncs them through the Plugin.Calendars API. AddStandardEventsAsync and
 * AddCompanyEventsAsync build CalendarEvent values from AppManager's current bond and hired
 * services. They pass each one to AddOrUpdateAsync, which matches an existing record by entry type
 * plus company ID, writes the event, then updates or appends the record. The delete methods remove
 * device events and drop records. Each change to the list is followed by
 * AppManager.SaveCalendarEntries, and every public method logs and swallows its exceptions, so
 * callers never see a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace GaldeVia.Models
{
  public class CalendarEntries
  {
    /// <summary>
    /// Backing list; AddOrUpdateAsync appends a record only when no record with the same
    /// CalendarEntryType and CompanyID pair is already present.
    /// </summary>
    private List<CalendarEntry> entries;
    public List<CalendarEntry> Entries
    {
      get { return entries; }
      set { entries = value; }
    }

    public CalendarEntries()
    {
      entries = new List<CalendarEntry>();
    }

    /// <summary>
    /// Upserts one event. The lookup key is type plus company ID, so standard bond events (company
    /// 0) get one record per type and company events one per type per provider. When a match
    /// exists, its ExternalID and CalendarID replace those on the incoming entry, so the same
    /// device event is edited rather than duplicated.
    /// </summary>
    public async Task AddOrUpdateAsync(CalendarEntry calendarEntry)
    {
      try
      {
        // This only checks the status and never requests permission; without it the call logs and
        // returns with the list unchanged.
        if (!await this.CalendarPermissionGranted())
        {
          Debug.LogError("Calendar access attempted but permission not granted");
          return;
        }

        CalendarEntry entry = entries.Where(c => c.CalendarEntryType == calendarEntry.CalendarEntryType && c.CompanyID == calendarEntry.CompanyID).FirstOrDefault();

        Calendar calendar = await CrossCalendars.Current.GetCalendarByIdAsync(calendarEntry.CalendarID);
        bool isNewEvent = entry == null;
        if (!isNewEvent)
        {
          calendarEntry.ExternalID = entry.ExternalID;
          calendarEntry.CalendarID = entry.CalendarID;
        }

        CalendarEvent calendarEvent;

        // If the stored ExternalID no longer resolves to a device event, for example because the
        // user deleted it, a fresh event is created and saved instead, and its new ID replaces the
        // old one below.
        if (!string.IsNullOrEmpty(calendarEntry.ExternalID))
        {
          calendarEvent = await CrossCalendars.Current.GetEventByIdAsync(calendarEntry.ExternalID);
          if (calendarEvent == null)
            calendarEvent = new CalendarEvent();
        }
        else
          calendarEvent = new CalendarEvent();

        calendarEvent.Name = calendarEntry.Name;
        calendarEvent.Start = calendarEntry.Start;
        calendarEvent.End = calendarEntry.End;
        calendarEvent.Location = calendarEntry.Location;
        calendarEvent.AllDay = calendarEntry.AllDay;
        calendarEvent.Description = calendarEntry.Description;
        await CrossCalendars.Current.AddOrUpdateEventAsync(calendar, calendarEvent);

        // Read after the save so that a newly created event's ID is recorded; later updates and
        // deletes look events up by this value.
        calendarEntry.ExternalID = calendarEvent.ExternalID;
        if (isNewEvent)
          this.entries.Add(calendarEntry);
        else
          entry.UpdateFromEntry(calendarEntry);

        // Persists after every upsert, so a batch of N events saves N times.
        AppManager.GetInstance().SaveCalendarEntries();
        Debug.Log("Calendar entries tracked: " + this.entries.Count);
      }
      catch (Exception x)
      {
        Debug.LogException(x);
      }
    }

    /// <summary>
    /// Adds move-out, key-return and, when allowed, final-inspection events for the current bond to
    /// the user's chosen calendar, all-day, each ending an hour after it starts. Each goes through
    /// AddOrUpdateAsync, which catches its own errors, so one failed event does not stop the next.
    /// Calling this again updates the same records rather than adding new ones.
    /// </summary>
    public async Task AddStandardEventsAsync()
    {
      try
      {
        Debug.Log("Before adding standard calendar events");
        AppManager appManager = AppManager.GetInstance();
        Calendar calendar = await CrossCalendars.Current.GetCalendarByIdAsync(appManager.CurrentUser.CalendarID);
        CalendarEvent calendarEvent = new CalendarEvent
        {
          Start = appManager.CurrentBond.MoveOutDate,
          End = appManager.CurrentBond.MoveOutDate.AddHours(1),
          Name = "Move Out",
          Description = "You move out of " + appManager.CurrentBond.PropertyAddressShort,
          Location = appManager.CurrentBond.PropertyAddress,
          AllDay = true
        };

        await this.AddOrUpdateAsync(new CalendarEntry(calendar.ExternalID, calendarEvent, Enums.CalendarEntryType.MoveOut));
        calendarEvent = new CalendarEvent
        {
          Start = appManager.CurrentBond.KeyReturnDate,
          End = appManager.CurrentBond.KeyReturnDate.AddHours(1),
          Name = "Key Return",
          Description = "You return the keys for " + appManager.CurrentBond.PropertyAddressShort,
          Location = appManager.CurrentBond.AgentOfficeAddress,
          AllDay = true
        };
        await this.AddOrUpdateAsync(new CalendarEntry(calendar.ExternalID, calendarEvent, Enums.CalendarEntryType.KeyReturn));
        // The inspection event is added only when InspectionDate differs from the fixed DateTime
        // compared here and the bond allows sharing it; otherwise any earlier inspection record is
        // left as it is.
        if (appManager.CurrentBond.InspectionDate != new DateTime(2000,1,1) && appManager.CurrentBond.ShareInspectionDate)
        {
          calendarEvent = new CalendarEvent
          {
            Start = appManager.CurrentBond.InspectionDate,
            End = appManager.CurrentBond.InspectionDate.AddHours(1),
            Name = "Final Inspection",
            Description = "Your final inspection for " + appManager.CurrentBond.PropertyAddressShort,
            Location = appManager.CurrentBond.PropertyAddress,
            AllDay = true
          };
          await this.AddOrUpdateAsync(new CalendarEntry(calendar.ExternalID, calendarEvent, Enums.CalendarEntryType.FinalInspection));
        }
        Debug.Log("After adding calendar events");
      }
      catch (Exception x)
      {
        Debug.LogException(x);
      }
    }

    /// <summary>
    /// Adds one event per hired service loaded by ServiceHireManager, skipping Change Of Address
    /// hires, and only while the current user has AddToCalendar set.
    /// </summary>
    public async Task AddCompanyEventsAsync()
    {
      try
      {
        Debug.Log("Before adding company calendar events");
        AppManager appManager = AppManager.GetInstance();
        ServiceHireManager serviceHireManager = ServiceHireManager.Load();
        foreach (ServiceHireModel serviceHireModel in serviceHireManager.servicesHired)
        {
          ServiceProvider serviceProvider = serviceHireModel.serviceProvider;
          if (serviceHireModel.programSection != Enums.ProgramSection.ChangeAddress && appManager.CurrentUser.AddToCalendar)
          {
            // Name is the provider name, a dash and the lower-cased company type description, with
            // " disconnection" appended in the Disconnections section. Description appends two
            // spaces and the cost: cost 120 gives notes + "  $120", while cost 0 adds nothing.
            CalendarEvent calendarEvent = new CalendarEvent
            {
              Start = serviceHireModel.dateHired,
              End = serviceHireModel.dateHired.AddHours(1),
              Name = serviceProvider.Name + " - " + serviceProvider.CompanyType.GetDescription().ToLower() + (serviceHireModel.programSection == Enums.ProgramSection.Disconnections ? " disconnection" : string.Empty),
              Description = serviceHireModel.notes + (serviceHireModel.cost > 0 ? "  $" + serviceHireModel.cost : string.Empty),
              Location = appManager.CurrentBond.PropertyAddress,
              AllDay = true
            };
            // The cast keeps the numeric value, so ProgramSection.Disconnections (2) becomes
            // CalendarEntryType.Disconnections (2). Using the provider ID as company ID keeps one
            // record per provider and section.
            await this.AddOrUpdateAsync(new CalendarEntry(appManager.CurrentUser.CalendarID, calendarEvent, (Enums.CalendarEntryType)serviceHireModel.programSection, serviceProvider.ID));
          }
        }
        Debug.Log("After adding company calendar events");
      }
      catch (Exception x)
      {
        Debug.LogException(x);
      }
    }

    /// <summary>
    /// Deletes each tracked event that still exists on the device, then replaces the list with an
    /// empty one and saves. If any call throws, the exception is logged and the list is neither
    /// cleared nor saved.
    /// </summary>
    public async Task DeleteAllEventsAsync()
    {
      try
      {
        if (!await this.CalendarPermissionGranted())
        {
          Debug.LogError("Calendar access attempted but permission not granted");
          return;
        }

        foreach (CalendarEntry calendarEntry in this.entries)
        {
          Calendar calendar = await CrossCalendars.Current.GetCalendarByIdAsync(calendarEntry.CalendarID);
          CalendarEvent calendarEvent = await CrossCalendars.Current.GetEventByIdAsync(calendarEntry.ExternalID);
          if (calendarEvent != null)
            await CrossCalendars.Current.DeleteEventAsync(calendar, calendarEvent);
        }

        this.entries = new List<CalendarEntry>();
        Debug.Log("Calendar entries tracked: " + this.entries.Count);
        AppManager.GetInstance().SaveCalendarEntries();
      }
      catch (Exception x)
      {
        Debug.LogException(x);
      }
    }

    /// <summary>
    /// Removes the record matching type and company ID; if none matches, nothing is deleted or
    /// saved.
    /// </summary>
    public async Task DeleteEventAsync(Enums.CalendarEntryType calendarEntryType, int companyID)
    {
      try
      {
        if (!await this.CalendarPermissionGranted())
        {
          Debug.LogError("Calendar access attempted but permission not granted");
          return;
        }

        CalendarEntry entry = entries.Where(c => c.CalendarEntryType == calendarEntryType && c.CompanyID == companyID).FirstOrDefault();

        if (entry != null)
        {
          Calendar calendar = await CrossCalendars.Current.GetCalendarByIdAsync(entry.CalendarID);
          CalendarEvent calendarEvent = await CrossCalendars.Current.GetEventByIdAsync(entry.ExternalID);
          // An event already gone from the device calendar is skipped, but its entry is still
          // dropped.
          if (calendarEvent != null)
            await CrossCalendars.Current.DeleteEventAsync(calendar, calendarEvent);
          this.entries.Remove(entry);
          Debug.Log("Calendar entries tracked: " + this.entries.Count);
          AppManager.GetInstance().SaveCalendarEntries();
        }
      }
      catch (Exception x)
      {
        Debug.LogException(x);
      }
    }

    /// <summary>
    /// True only when the calendar permission status is Granted; any other status yields false.
    /// </summary>
    public async Task<bool> CalendarPermissionGranted()
    {
      return (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar) == PermissionStatus.Granted);
    }
  }
}
