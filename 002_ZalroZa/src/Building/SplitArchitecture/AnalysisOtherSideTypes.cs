/*
 * Fixes explicit values: Space is 0, and Underground, Outdoors and HaveToBeDetermined are -1, -2
 * and -4.
 */
using System;
using Autodesk.Revit.DB;
using ZalroZa.Building.EnergyAnalysis;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Library.Interfaces;
using ZalroZa.Parameters;
using ZalroZa.Utils;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace ZalroZa.Building.SplitArchitecture
{
    internal enum AnalysisOtherSideTypes
    {
        Underground = -1,
        Outdoors = -2,
        Space = 0,
        HaveToBeDetermined = -4,
    }
}
