/*
 * Abstract base for architecture elements: each keeps the CloudArchitecture it belongs to and a
 * transform that starts as identity, while subclasses supply their own JSON form.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Building.Architecture
{
    abstract class CloudArchitectureElement : IJsonObject
    {
        protected CloudArchitecture _Architecture;
        protected Transform ElementTransform = Transform.Identity;

        public CloudArchitectureElement(CloudArchitecture architecture)
        {
            _Architecture = architecture;
        }

        public abstract JObject ToJsonObject();
    }
}
