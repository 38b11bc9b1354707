// Stand-in for the Plugin.Calendars package (not served by NuGet here): the device calendar, held
// in memory. It starts with "Home" and "Work" (writable) and "Holidays" (read-only); events are
// kept as copies, as a device keeps its own, and get a new ExternalID when first saved.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        public string ExternalID { get; set; }
        public bool CanEditEvents { get; set; }
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public string Location { get; set; }
        public string ExternalID { get; set; }

        internal CalendarEvent Copy() => (CalendarEvent)MemberwiseClone();
    }
}

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        public static CalendarsImplementation Current { get; } = new CalendarsImplementation();
    }

    public class CalendarsImplementation
    {
        readonly List<(string CalendarID, CalendarEvent Event)> events = new List<(string CalendarID, CalendarEvent Event)>();
        int lastEventID;

        public CalendarsImplementation()
        {
            Reset();
        }

        /// <summary>
        /// The device's calendars; a test may change them.
        /// </summary>
        public List<Calendar> Calendars { get; } = new List<Calendar>();

        /// <summary>
        /// Copies of every stored event with the ExternalID of its calendar.
        /// </summary>
        public IReadOnlyList<(string CalendarID, CalendarEvent Event)> Events
        {
            get
            {
                lock (events)
                    return events.Select(e => (e.CalendarID, e.Event.Copy())).ToList();
            }
        }

        public void Reset()
        {
            lock (events)
            {
                Calendars.Clear();
                Calendars.Add(new Calendar { Name = "Home", ExternalID = "1", CanEditEvents = true });
                Calendars.Add(new Calendar { Name = "Work", ExternalID = "2", CanEditEvents = true });
                Calendars.Add(new Calendar { Name = "Holidays", ExternalID = "3", CanEditEvents = false });
                events.Clear();
            }
        }

        public Task<IList<Calendar>> GetCalendarsAsync()
        {
            lock (events)
                return Task.FromResult<IList<Calendar>>(Calendars.ToList());
        }

        /// <summary>
        /// Null when no calendar has that id.
        /// </summary>
        public Task<Calendar> GetCalendarByIdAsync(string externalId)
        {
            lock (events)
                return Task.FromResult(Calendars.FirstOrDefault(c => c.ExternalID == externalId));
        }

        /// <summary>
        /// A copy of the stored event, or null when no event has that id.
        /// </summary>
        public Task<CalendarEvent> GetEventByIdAsync(string externalId)
        {
            lock (events)
                return Task.FromResult(events.Where(e => e.Event.ExternalID == externalId).Select(e => e.Event.Copy()).FirstOrDefault());
        }

        /// <summary>
        /// Saves the event in the calendar: an event without ExternalID is added and given one, an
        /// event with one replaces the stored event of that id.
        /// </summary>
        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            lock (events)
            {
                if (!calendar.CanEditEvents)
                    throw new ArgumentException("Calendar " + calendar.Name + " is read-only", nameof(calendar));
                if (string.IsNullOrEmpty(calendarEvent.ExternalID))
                    calendarEvent.ExternalID = (++lastEventID).ToString();
                else
                    events.RemoveAll(e => e.Event.ExternalID == calendarEvent.ExternalID);
                events.Add((calendar.ExternalID, calendarEvent.Copy()));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Whether the event was in that calendar and is now removed.
        /// </summary>
        public Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            lock (events)
                return Task.FromResult(events.RemoveAll(e => e.CalendarID == calendar.ExternalID && e.Event.ExternalID == calendarEvent.ExternalID) > 0);
        }
    }
}
