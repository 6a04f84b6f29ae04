/*
 * The static Create method builds a private instance that holds the given element type, then
 * returns whatever that instance's own Create method produces.
 */
using Autodesk.Revit.DB;
using ZalroZa.DB;
using ZalroZa.Library;

namespace ZalroZa.Building.Architecture
{
    class CloudMaterialCreator
    {
        ElementType _ElementType;

        CloudMaterialCreator(ElementType elementType)
        {
            _ElementType = elementType;
        }

        public static CloudMaterial Create(ElementType elementType)
        {
            CloudMaterialCreator creator = new CloudMaterialCreator(elementType);
            return creator.Create();
        }

        CloudMaterial Create() {
            return null;
        }
    }
}
