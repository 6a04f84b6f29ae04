/*
 * Accepts browser events as JSON, maps each event name to a handler type, and runs that handler
 * later from the application's idle callback. Handle stores one pending event under a lock.
 * Application_OnIdling takes and clears it under the same lock, then creates and runs the handler
 * outside it. A second Handle before the next idle replaces the first.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using ZalroZa.CloudService.EventsHandlers;

namespace ZalroZa.CloudService
{
    internal class EventHandler
    {
        private static EventHandler _Instance;
        /// <summary>
        /// The three pending-event fields are only read or written inside _Lock.
        /// </summary>
        private bool _EventOccured = false;
        private Type _EventHandlerType;
        private object _EventData;
        private readonly object _Lock = new object();
        public static EventHandler Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new EventHandler();
                }
                return _Instance;
            }
        }
        /// <summary>
        /// Each mapped type needs a public parameterless constructor and must implement IEvent,
        /// since Application_OnIdling uses Activator.CreateInstance and a cast.
        /// </summary>
        Dictionary<Events, Type> _Events = new Dictionary<Events, Type>();
        private EventHandler()
        {
            _Events[Events.EVT_HEATING_LOAD_BUILD_MODEL] = typeof(HeatingLoadExportDataEvent);
            _Events[Events.EVT_HEATING_LOAD_RUN_DATA_EXPORT] = typeof(HeatingLoadRunDataExportEvent);
            _Events[Events.EVT_COOLING_LOAD_RUN_DATA_EXPORT] = typeof(CoolingLoadRunDataExport);
            _Events[Events.EVT_BROWSER_IS_READY] = typeof(BrowserIsReadyEvent);
            _Events[Events.EVT_CLOSE_BROWSER] = typeof(CloseBrowserEvent);
            _Events[Events.EVT_BUILD_ENERGY_MODEL] = typeof(BuildEnergyModelEvent);
        }

        public void Application_OnIdling()
        {
            Type eventHandlerType = null;
            object eventData = null;
            lock (_Lock)
            {
                if (_EventOccured)
                {
                    eventHandlerType = _EventHandlerType;
                    eventData = _EventData;
                    _EventOccured = false;
                    _EventHandlerType = null;
                    _EventData = null;
                }
            }
            if (eventHandlerType != null)
            {
                Serilog.Log.Information("Handling queued browser event on Idling. EventHandler: {EventHandler}. Data: {Data}",
                    eventHandlerType?.Name, eventData?.ToString());

                // The handler runs outside the lock, so a long handler does not block Handle.
                IEvent handler = (IEvent)Activator.CreateInstance(eventHandlerType);

                handler.Handle(eventData);

            }

        }

        public void Handle(string JSON)
        {

            dynamic obj = Newtonsoft.Json.Linq.JObject.Parse(JSON);

            lock (_Lock)
            {
                // An unknown name or an unmapped value throws here, before any field changes,
                // leaving any earlier pending event intact.
                _EventHandlerType = _Events[(Events)Enum.Parse(typeof(Events), (string)obj.@event)];
                _EventData = obj.data;
                _EventOccured = true;
                Serilog.Log.Information("Queued browser event for Revit handling. Event: {EventName}. Handler: {Handler}. Data: {Data}",
                    (string)obj.@event, _EventHandlerType?.Name, _EventData?.ToString());
            }
        }
    }
}
