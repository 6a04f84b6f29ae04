/*
 * Builds a CloudArchitecture for a document with the given settings. The static BuildArchitecture
 * creates a builder and runs the instance method, which creates the architecture, waits for
 * ElementsCollector to collect the main elements and then collects areas into the architecture's
 * zones. Areas are keyed by their underground zone number, and only numbers 1 to 4 are kept. Zones
 * are added in ascending zone number, one area per number.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using RBush;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ZalroZa.Building.EnergyAnalysis;
using ZalroZa.Building.SplitArchitecture;
using ZalroZa.DB;
using ZalroZa.Interface.Forms;
using ZalroZa.Library;
using ZalroZa.Library.Interfaces;
using ZalroZa.Parameters;
using ZalroZa.Resources;
using ZalroZa.Utils;
using CloudElement = ZalroZa.DB.CloudElement;
using Comparers = ZalroZa.Utils.Comparers;

namespace ZalroZa.Building.Architecture
{
    internal class CloudArchitectureBuilder
    {
        private CloudDocument _Document;
        private CloudArchitectureSettings _Settings;
        private CloudArchitecture _Architecture;

        /// <summary>
        /// Only entry point, since the constructor is private; each call uses a fresh builder, so
        /// no state carries over between builds.
        /// </summary>
        public static Task<CloudArchitecture> BuildArchitecture(
            CloudDocument document,
            CloudArchitectureSettings settings)
        {
            CloudArchitectureBuilder builder = new CloudArchitectureBuilder(document, settings);
            return builder.BuildArchitecture();
        }


        public Dictionary<int, CloudElement> GenericWalls = new Dictionary<int, CloudElement>();
        public JObject ElementsData = new JObject();

        private CloudArchitectureBuilder(CloudDocument document, CloudArchitectureSettings settings)
        {
            _Document = document;
            _Settings = settings;
        }

        /// <summary>
        /// Zones are collected only after ElementsCollector has finished, because CollectAreas runs
        /// after the awaited Collect call.
        /// </summary>
        private async Task<CloudArchitecture> BuildArchitecture()
        {
            _Architecture = new CloudArchitecture(_Document, _Settings);
            ProgressBar.Instance.SetText(Messages.EnergyAnalysisCollectingMainElements);

            var elementsCollector = new ElementsCollector(_Architecture);
            await elementsCollector.Collect();

            await CollectAreas();
            return _Architecture;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task, so it fits the awaited call in
        /// BuildArchitecture.
        /// </summary>
        private Task CollectAreas()
        {
            ProgressBar.Instance.SetText(Messages.CollectStep11);
            var areas = new FilteredElementCollector(_Architecture.CloudDocument.RevitDocument)
                .OfCategory(BuiltInCategory.OST_Areas)
                .Cast<Area>()
                .Where(a => a != null)
                .ToArray();

            // A SortedDictionary keyed by zone number makes the later loop add zones in ascending
            // order, for example zone 1 before zone 3, whatever order Revit returns the areas in.
            var sortedAreas = new SortedDictionary<int , CloudElement>();
            foreach (var area in areas)
            {
                // Any exception while reading one area, such as a failing parameter read, skips
                // that area only.
                try
                {
                    var cloudArea = new CloudElement(area, null);
                    // Areas without a level are skipped before any other check.
                    if (area.Level?.UniqueId == null)
                    {
                        continue;
                    }

                    // Areas of zero or negative size are dropped, using the tolerant comparison
                    // from Comparers.
                    if (Comparers.IsLessOrEqual(((Area) cloudArea.Element).Area, 0.0))
                    {
                        continue;
                    }

                    var areaZoneNumber = cloudArea.GetParameter(CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER).Value.AsInt;
                    // Zone numbers outside 1..4 are rejected, for example 0 or 5.
                    if (areaZoneNumber < 1 || areaZoneNumber > 4)
                    {
                        continue;
                    }

                    // When two areas share a zone number, the first one found is kept and later
                    // ones are ignored.
                    if (!sortedAreas.ContainsKey(areaZoneNumber))
                    {
                        sortedAreas.Add(areaZoneNumber, cloudArea);
                    }
                }

                catch
                {
                    // ignored
                }
            }

            foreach (var sortedArea in sortedAreas)
            {
                _Architecture.Zones.Add(sortedArea.Value);
            }

            return Task.CompletedTask;
        }
    }
}
