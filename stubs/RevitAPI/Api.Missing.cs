// Stand-in for the Revit API (the host program, which is not to be had here): base and helper
// types that the members the project calls are declared on.
namespace Autodesk.Revit.DB
{
    public class MEPConnectorInfo
    {
    }

    public class CopyPasteOptions
    {
    }

    public class FailureMessageAccessor
    {
    }

    public class Family : Element
    {
    }
}
