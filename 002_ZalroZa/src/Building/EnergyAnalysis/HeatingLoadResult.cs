/*
 * Writes a heating-load calculation result given as JSON into the Revit model. It hands the data
 * to the shared load importer with its transaction and message texts, targeting the built-in room
 * design heating load parameter.
 */
#region Usings
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using ZalroZa.DB;
using ZalroZa.Library.Services;
using ZalroZa.Parameters;
#endregion

namespace ZalroZa.Building.EnergyAnalysis
{
    public static class HeatingLoadResult
    {
        public static void Import(UIApplication revit, string calcResultJSON)
        {
            EnergyAnalysisImportHelpers.ImportLoads(revit, calcResultJSON, "Importing energy analysis result.", "Нет элементов для записи результата расчета тепловой нагрузки.", "Запись результата расчета тепловой нагрузки.", BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM);
        }
    }
}
