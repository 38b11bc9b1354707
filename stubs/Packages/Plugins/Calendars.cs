// Stand-in for the Plugin.Calendars package (not served by NuGet here): the device calendar. It has
// "Home" and "Work" (writable) and "Holidays" (read-only); events are kept as copies in the device's
// file (DeviceState.cs), so they outlast a restart of the app, and get a new ExternalID when first saved.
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
        const string StateKey = "Calendars";
        readonly object locker = new object();

        public CalendarsImplementation()
        {
            AddDefaultCalendars();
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
                lock (locker)
                    return DeviceState.Read<StoredEvents>(StateKey).Events.Select(e => (e.CalendarID, e.Event)).ToList();
            }
        }

        /// <summary>
        /// The default calendars, and no event stored.
        /// </summary>
        public void Reset()
        {
            lock (locker)
            {
                AddDefaultCalendars();
                DeviceState.Write(StateKey, null);
            }
        }

        void AddDefaultCalendars()
        {
            Calendars.Clear();
            Calendars.Add(new Calendar { Name = "Home", ExternalID = "1", CanEditEvents = true });
            Calendars.Add(new Calendar { Name = "Work", ExternalID = "2", CanEditEvents = true });
            Calendars.Add(new Calendar { Name = "Holidays", ExternalID = "3", CanEditEvents = false });
        }

        public Task<IList<Calendar>> GetCalendarsAsync()
        {
            lock (locker)
                return Task.FromResult<IList<Calendar>>(Calendars.ToList());
        }

        /// <summary>
        /// Null when no calendar has that id.
        /// </summary>
        public Task<Calendar> GetCalendarByIdAsync(string externalId)
        {
            lock (locker)
                return Task.FromResult(Calendars.FirstOrDefault(c => c.ExternalID == externalId));
        }

        /// <summary>
        /// A copy of the stored event, or null when no event has that id.
        /// </summary>
        public Task<CalendarEvent> GetEventByIdAsync(string externalId)
        {
            lock (locker)
                return Task.FromResult(DeviceState.Read<StoredEvents>(StateKey).Events.Where(e => e.Event.ExternalID == externalId).Select(e => e.Event).FirstOrDefault());
        }

        /// <summary>
        /// Saves the event in the calendar: an event without ExternalID is added and given one, an
        /// event with one replaces the stored event of that id.
        /// </summary>
        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            lock (locker)
            {
                if (!calendar.CanEditEvents)
                    throw new ArgumentException("Calendar " + calendar.Name + " is read-only", nameof(calendar));
                var stored = DeviceState.Read<StoredEvents>(StateKey);
                if (string.IsNullOrEmpty(calendarEvent.ExternalID))
                    calendarEvent.ExternalID = (++stored.LastEventID).ToString();
                else
                    stored.Events.RemoveAll(e => e.Event.ExternalID == calendarEvent.ExternalID);
                stored.Events.Add(new StoredEvent { CalendarID = calendar.ExternalID, Event = calendarEvent });
                DeviceState.Write(StateKey, stored);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Whether the event was in that calendar and is now removed.
        /// </summary>
        public Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            lock (locker)
            {
                var stored = DeviceState.Read<StoredEvents>(StateKey);
                bool removed = stored.Events.RemoveAll(e => e.CalendarID == calendar.ExternalID && e.Event.ExternalID == calendarEvent.ExternalID) > 0;
                DeviceState.Write(StateKey, stored);
                return Task.FromResult(removed);
            }
        }

        /// <summary>
        /// What the device keeps: the events with their calendar, and the last id given.
        /// </summary>
        class StoredEvents
        {
            public List<StoredEvent> Events { get; set; } = new List<StoredEvent>();
            public int LastEventID { get; set; }
        }

        class StoredEvent
        {
            public string CalendarID { get; set; }
            public CalendarEvent Event { get; set; }
        }
    }
}
