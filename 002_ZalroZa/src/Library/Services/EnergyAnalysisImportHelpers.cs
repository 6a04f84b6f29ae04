using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Serilog;
using ZalroZa.DataModels;
using ZalroZa.Interface;

namespace ZalroZa.Library.Services
{
    public static class EnergyAnalysisImportHelpers
    {
        /// <summary>
        /// Writes each space's load (W) from the results, keyed by the space's unique id, into the
        /// target parameter, in one transaction. When no element of the document takes a result,
        /// the user is told so and nothing is written.
        /// </summary>
        public static void ImportLoads(UIApplication revit, string json, string transactionName, string noElementsMessage, string progressText, BuiltInParameter target)
        {
            Log.Information(progressText);
            var document = revit.ActiveUIDocument.Document;
            var results = JsonConvert.DeserializeObject<Dictionary<string, EnergyAnalysisLoadImportDto>>(json);

            var loads = new Dictionary<Parameter, double>();
            foreach (var result in results)
            {
                var parameter = (document.GetElement(result.Key) as SpatialElement)?.get_Parameter(target);
                if (parameter != null && !parameter.IsReadOnly && result.Value?.Load != null)
                {
                    loads[parameter] = UnitUtils.ConvertToInternalUnits(result.Value.Load.Value, UnitTypeId.Watts);
                }
            }

            if (loads.Count == 0)
            {
                MessageWindow.Warning(noElementsMessage);
                return;
            }

            using (var transaction = new Transaction(document, transactionName))
            {
                transaction.Start();
                foreach (var load in loads)
                {
                    load.Key.Set(load.Value);
                }
                transaction.Commit();
            }
        }
    }
}
