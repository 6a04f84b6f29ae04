/*
 * Builds a CloudArchitecture from the active Revit document and its settings while a progress bar
 * is shown, then writes each top-level property of its JSON form to its own file under
 * Files/Tmp/Architecture/CreationData. That folder is then zipped to Files/Tmp/Architecture.zip,
 * replacing any older archive.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

using System.IO;

namespace ZalroZa.Interface.Commands.EnergyAnalysis
{
	using ZalroZa.Settings;
	using ZalroZa.DB;
	using ZalroZa.Building.Architecture;
	using System.Windows.Forms;

	internal class CollectModel
	{
		public static async Task CollectProject(ExternalCommandData commandData)
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;

			CloudDocument cloudDocument = new CloudDocument(doc);
			CloudArchitectureSettings cloudArchitectureSettings = new CloudArchitectureSettings(doc);

			Interface.Forms.ProgressBar.Instance.Start(Resources.Messages.EnergyAnalysisRunDataCollection);
				CloudArchitecture cloudArchitecture = await CloudArchitectureBuilder.BuildArchitecture(cloudDocument, cloudArchitectureSettings);
			Interface.Forms.ProgressBar.Instance.Hide();

			string execdir = RuntimeSettings.GetExecutingDirectory();
			string architecturePath = System.IO.Path.Combine(execdir, @"Files/Tmp/Architecture/CreationData");
			if (!System.IO.Directory.Exists(architecturePath))
			{
				System.IO.Directory.CreateDirectory(architecturePath);
			}

			var modelJson = cloudArchitecture.ToJsonObject();

			// A key such as "rooms" becomes rooms.json; same-named files are overwritten, but
			// files from earlier runs under other keys stay and go into the zip.
			foreach (KeyValuePair<string, JToken> kvp in modelJson)
			{
				string file = kvp.Key;

				System.IO.File.WriteAllText(System.IO.Path.Combine(architecturePath, file + ".json"), kvp.Value.ToString());
			}

			string zipPath = System.IO.Path.Combine(execdir, @"Files/Tmp/Architecture.zip");
			// CreateFromDirectory throws if the archive already exists, hence the delete.
			if (System.IO.File.Exists(zipPath)) System.IO.File.Delete(zipPath);

			// With includeBaseDirectory false the JSON files sit at the archive root.
			System.IO.Compression.ZipFile.CreateFromDirectory(architecturePath, zipPath, System.IO.Compression.CompressionLevel.Fastest, false);

		}
	}
}
