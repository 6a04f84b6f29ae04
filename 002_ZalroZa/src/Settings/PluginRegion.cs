/*
 * Two plugin regions: RU and EU.
 */
using Newtonsoft.Json;

namespace ZalroZa.Settings
{
    public enum PluginRegion
    {
        RU,
        EU
    }
}
