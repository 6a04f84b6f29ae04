/*
 * A door opening that adds nothing of its own: the constructor passes every argument, including
 * the void flag that defaults to false, on to CloudOpening.
 */
using ZalroZa.DB;
using ZalroZa.Library;
using Newtonsoft.Json.Linq;
using MoreLinq;

namespace ZalroZa.Building.Architecture
{
    class CloudDoor : CloudOpening
    {
        public CloudDoor(CloudElement linkedElement, CloudArchitecture architecture, FacesContainer facesContainer, bool isVoidElement = false)
            : base(linkedElement, architecture, facesContainer, isVoidElement)
        {

        }
    }
}
