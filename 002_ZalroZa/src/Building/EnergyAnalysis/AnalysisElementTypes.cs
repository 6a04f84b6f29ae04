/*
 * Names three element kinds: window, door and construction. Their default values are 0, 1 and 2.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Building.SplitArchitecture;
using ZalroZa.DB;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Building.EnergyAnalysis
{
    internal enum AnalysisElementTypes
    {
        Window,
        Door,
        Construction
    }
}
