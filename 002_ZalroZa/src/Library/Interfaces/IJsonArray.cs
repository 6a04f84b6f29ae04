/*
 * Contract for types that serialize themselves to a Newtonsoft JArray.
 */
using Newtonsoft.Json.Linq;

namespace ZalroZa.Library.Interfaces
{
    internal interface IJsonArray
    {
        JArray ToJsonArray();
    }
}
