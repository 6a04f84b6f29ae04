/*
 * Declares four enums for the architecture code: how much of the building to collect (full, one
 * floor, selected floors, base floors), whether spatial elements are rooms or spaces, a column
 * shape, and a creation mode. Only CreationType is marked Serializable.
 */
using Autodesk.Revit.DB;
using System;
using ZalroZa.DB;
using ZalroZa.Library;
using Room = Autodesk.Revit.DB.Architecture.Room;
using ZalroZa.Utils;
using ZalroZa.Parameters;
using ZalroZa.Interface.Forms;
using ZalroZa.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Element = Autodesk.Revit.DB.Element;
using Autodesk.Revit.DB.Architecture;
using ZalroZa.Building.EnergyAnalysis;

namespace ZalroZa.Building.Architecture
{
    public enum ArchitectureCollectType
    {
        COLLECT_FULL_ARCHITECTURE,
        COLLECT_SINGLE_FLOOR,
        COLLECT_SELECTED_FLOORS,
        COLLECT_BASE_FLOORS
    }

    public enum ArchitectureSpatialElementType
    {
        Rooms,
        Spaces,
    }

    internal enum ColumnShape
    {
        circle,
        rectangle,
        ISLAND,
    }

    [Serializable]
    public enum CreationType
    {
        BY_ROOMS,
        BY_CONTOURS,
        ON_TYPICAL_FLOORS,
    }
}
