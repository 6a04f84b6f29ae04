/*
 * Window kind of opening: adds no members and passes every constructor argument unchanged to
 * CloudOpening, which does all geometry and JSON work.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.DB;
using ZalroZa.Library;

namespace ZalroZa.Building.Architecture
{
    internal class CloudWindow : CloudOpening
    {
        public CloudWindow(
            CloudElement linkedElement,
            CloudArchitecture architecture,
            FacesContainer facesContainer,
            bool isVoidElement = false)
            : base(linkedElement, architecture, facesContainer, isVoidElement)
        {
        }
    }
}
