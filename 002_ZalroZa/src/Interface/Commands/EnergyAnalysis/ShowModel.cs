/*
 * Revit command that opens the local page Files/ThreeJSBuilding/index.html under the executing
 * directory through the shell. It first checks that the page's ArchitectureData.js and
 * Files/Tmp/architecture.json both exist; if either is missing it shows a known error and returns
 * Failed.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Serilog;

using Newtonsoft.Json;
using System.IO;
using System.Diagnostics;
using ZalroZa.Settings;
using ZalroZa.Resources;

namespace ZalroZa.Interface.Commands.EnergyAnalysis
{
	[Transaction(TransactionMode.Manual)]
	public class ShowModel : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData,
			ref string message, ElementSet elements)
		{
			try
			{
				// Парамети
				string dir = System.IO.Path.Combine(RuntimeSettings.GetExecutingDirectory(), @"Files/ThreeJSBuilding");
				string url = System.IO.Path.Combine("file:///" + dir, "index.html");

				string localArchitectureBasePath = System.IO.Path.Combine(System.IO.Path.Combine(dir, @"js/app/data/"), "ArchitectureData.js");

				string localArchitectureLocalBasePath = System.IO.Path.Combine(RuntimeSettings.GetExecutingDirectory(), @"Files/Tmp");
				localArchitectureLocalBasePath = System.IO.Path.Combine(localArchitectureLocalBasePath, "architecture.json");

				if (!System.IO.File.Exists(localArchitectureBasePath) || !System.IO.File.Exists(localArchitectureLocalBasePath))
				{
					MessageWindow.KnownError(KnownErrors.EnergyAnalysisModelIsNotCollectedTitle, KnownErrors.EnergyAnalysisModelIsNotCollected);
					return Result.Failed;
				}

				// Run browser
				Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
			}

			catch (OperationCanceledException)
			{
				// Cancellation maps to Cancelled; any other exception is logged, passed to
				// ErrorHandler and returns Failed.
				return Result.Cancelled;
			}

			catch (Exception e)
			{
				Log.Logger.Debug("Exception occured, stack trace: " + e.StackTrace);

				ZalroZa.Library.Errors.ErrorHandler.Instance.Handle(e);
				return Result.Failed;
			}
			return Result.Succeeded;
		}
	}
}
