using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZalroZa.Library.Services;

namespace ZalroZa.Building.EnergyAnalysis
{
    public static class CoolingLoadResult
    {
        public static void Import(UIApplication revit, string calcResultJSON)
        {
            // Writes each space's cooling load from the JSON result into the space's design cooling
            // load parameter.
            EnergyAnalysisImportHelpers.ImportLoads(revit, calcResultJSON, "Importing cooling load result.", "Нет элементов для записи результата расчета холодильной нагрузки.", "Запись результата расчета холодильной нагрузки.", BuiltInParameter.ROOM_DESIGN_COOLING_LOAD_PARAM);
        }
    }
}
