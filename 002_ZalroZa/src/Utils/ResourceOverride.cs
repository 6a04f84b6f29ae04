/*
 * Points seven resource classes at managers chosen by the current plugin region, so their strings
 * come from region-specific embedded resources. Apply builds one ResourceManager per class through
 * GetRegionManager, then Override writes it by reflection into that class's private static
 * resourceMan field. The region is read only while Apply runs, so it must be set before the call,
 * and a later region change needs another call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using ZalroZa.Resources;
using ZalroZa.Settings;

namespace ZalroZa.Utils
{
    public static class ResourceOverride
    {
        public static void Apply()
        {
            // All seven managers are built before any field is written, so an unsupported region
            // throws before any class is changed.
            var resources = new Dictionary<Type, ResourceManager>()
            {
                {typeof(KnownErrors), GetRegionManager(nameof(KnownErrors))},
                {typeof(Labels), GetRegionManager(nameof(Labels))},
                {typeof(MainMenu), GetRegionManager(nameof(MainMenu))},
                {typeof(Messages), GetRegionManager(nameof(Messages))},
                {typeof(Resources.Parameters), GetRegionManager(nameof(Resources.Parameters))},
                {typeof(UnknownErrors), GetRegionManager(nameof(UnknownErrors))},
                {typeof(Warnings), GetRegionManager(nameof(Warnings))}
            };

            foreach (var resource in resources)
                Override(resource.Key, resource.Value);
        }


        private static ResourceManager GetRegionManager(string name)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Region selects the resource base name; EU resources sit under the Dalnotix folder,
            // and any other region throws.
            return RuntimeSettings.RegionConfig.Region switch
            {
                PluginRegion.RU => new ResourceManager($"{nameof(ZalroZa)}.{nameof(Resources)}.{name}", assembly),
                PluginRegion.EU => new ResourceManager($"{nameof(ZalroZa)}.{nameof(Resources)}.Dalnotix.{name}", assembly),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private static void Override(Type resourceType, ResourceManager manager)
        {
            // A type without this private static field is skipped; the null target in SetValue
            // addresses the static field.
            var resourceManager = resourceType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
            resourceManager?.SetValue(null, null);
            if (resourceManager == null) return;
            resourceManager.SetValue(null, manager);
        }
    }
}
