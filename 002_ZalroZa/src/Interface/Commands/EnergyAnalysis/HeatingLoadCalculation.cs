/*
 * Revit command whose only override sets the given URL's path to ea/calculator/open and returns
 * that same object.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ZalroZa.Utils;

using Serilog;

namespace ZalroZa.Interface.Commands.EnergyAnalysis
{
	[Transaction(TransactionMode.Manual)]
	public class HeatingLoadCalculation : ServiceWindowCommand
	{
		protected override URL URL(URL URL)
		{
			URL.Path = "ea/calculator/open";
			return URL;
		}
	}
}
