/*
 * Declares IEvent, whose Handle method takes untyped data, and the Events ids. Every event has an
 * explicit number from 1 to 9, so existing ids stay the same if members are reordered.
 */
using ZalroZa.Utils;

namespace ZalroZa.CloudService
{
    internal interface IEvent
    {
        void Handle(object data);
    }

    internal enum Events
    {
        EVT_HEATING_LOAD_RUN_DATA_IMPORT = 1,
        EVT_HEATING_LOAD_RUN_DATA_EXPORT = 2,
        EVT_BROWSER_IS_READY = 3,
        EVT_CLOSE_BROWSER = 4,
        EVT_HEATING_LOAD_BUILD_MODEL = 5,
        EVT_HEATING_LOAD_BUILD_ONE_FLOOR_MODEL = 6,
        EVT_HEATING_LOAD_EXPORT_DATA_FROM_MODEL = 7,
        EVT_COOLING_LOAD_RUN_DATA_EXPORT = 8,
        EVT_BUILD_ENERGY_MODEL = 9
    }
}
