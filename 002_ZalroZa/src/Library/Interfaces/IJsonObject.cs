/*
 * Contract for types that serialize themselves to a Newtonsoft JObject.
 */
using Newtonsoft.Json.Linq;

namespace ZalroZa.Library.Interfaces
{
    internal interface IJsonObject
    {
        JObject ToJsonObject();
    }
}
