/*
 * Keeps a building's floors in three matching indexes: by bottom height (sorted, with a
 * tolerance), by id, and by level GUID. Floors are added while the set is open. FreezeFloors then
 * locks the set, links each floor to its neighbours and sets floor heights, and GetFloorAtHeight
 * works only after that. Lookups throw when nothing matches, so callers check with HasFloor first
 * or expect an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.DB;
using ZalroZa.Library.Interfaces;
using CloudElement = ZalroZa.DB.CloudElement;

namespace ZalroZa.Building.Architecture
{
    internal class CloudFloors : IJsonArray
    {
        /// <summary>
        /// Heights less than 1e-6 apart compare as equal, so 3.0 and 3.0000005 map to the same
        /// dictionary key.
        /// </summary>
        private class FloorsComparer : IComparer<double>
        {
            public int Compare(double x, double y)
            {
                if (Math.Abs(x - y) < 1e-6) return 0;
                return x > y ? 1 : -1;
            }
        }

        private readonly SortedDictionary<double, CloudFloor> _FloorsByHeight =
            new SortedDictionary<double, CloudFloor>(new FloorsComparer());

        private readonly Dictionary<int, CloudFloor> _FloorsById = new Dictionary<int, CloudFloor>();
        private readonly Dictionary<string, CloudFloor> _FloorsByGuid = new Dictionary<string, CloudFloor>();
        private bool _FloorsAreFreezed = false;

        protected CloudArchitecture _Architecture;

        public SortedDictionary<double, CloudFloor> FloorsByHeight => _FloorsByHeight;
        public Dictionary<int, CloudFloor> FloorsById => _FloorsById;
        public Dictionary<string, CloudFloor> FloorsByGuid => _FloorsByGuid;

        public CloudFloors(CloudArchitecture architecture)
        {
            _Architecture = architecture;
        }

        public bool HasFloor(double floor)
        {
            // Matches any floor whose height lies within 0.656168 of the given value; for a floor
            // at 10.0, HasFloor(10.5) is true.
            return _FloorsByHeight.Any(x => Math.Abs(x.Key - floor) < 0.656168);
        }

        public bool HasFloor(int id)
        {
            return _FloorsById.ContainsKey(id);
        }

        public bool HasFloor(string guid)
        {
            return _FloorsByGuid.ContainsKey(guid);
        }

        /// <summary>
        /// Adding is idempotent: a nearby height or an already known level GUID returns the
        /// existing floor instead of creating a second one.
        /// </summary>
        public CloudFloor AddFloor(double height, CloudElement level)
        {
            // After FreezeFloors, the neighbour links and heights would go stale if floors were
            // added, so adding throws.
            if (_FloorsAreFreezed)
            {
                throw new Exception("Can not add floor because floors are freezed.");
            }

            if (HasFloor(height))
            {
                return GetFloor(height);
            }

            if (level != null && HasFloor(level.Element.UniqueId))
            {
                return GetFloor(level.Element.UniqueId);
            }

            // Receives the current floor count, so the first floor created gets 0.
            var floor = new CloudFloor(height, _FloorsByHeight.Count, level, _Architecture);

            _FloorsByHeight.Add(height, floor);
            _FloorsById.Add(floor.Id, floor);
            if (floor.Level != null)
            {
                // Floors without a level are reachable only by height and id.
                _FloorsByGuid.Add(floor.Level.UniqueId, floor);
            }
            return floor;
        }

        /// <summary>
        /// Unknown ids are ignored. The height key is taken from BottomLevelHeight, so all three
        /// indexes stay in step only if that matches the height the floor was added with.
        /// </summary>
        public void RemoveFloor(int id)
        {
            if (!_FloorsById.ContainsKey(id))
            {
                return;
            }

            var floor = _FloorsById[id];
            _FloorsById.Remove(floor.Id);
            _FloorsByHeight.Remove(floor.BottomLevelHeight);
            if (floor.Level != null)
            {
                _FloorsByGuid.Remove(floor.Level.UniqueId);
            }
        }

        public CloudFloor GetFloor(double height)
        {
            if (!HasFloor(height))
            {
                throw new Exception($"There is no floor with height = {height}.");
            }

            // Returns the lowest floor within the tolerance when several qualify.
            return _FloorsByHeight.First(x => Math.Abs(x.Key - height) < 0.656168).Value;
        }

        public CloudFloor GetFloor(int id)
        {
            if (!HasFloor(id))
            {
                throw new Exception($"There is no floor with Id = {id}.");
            }

            return _FloorsById[id];
        }

        public CloudFloor GetFloor(string guid)
        {
            if (!HasFloor(guid))
            {
                throw new Exception($"There is no floor with GUID = {guid}.");
            }

            return _FloorsByGuid[guid];
        }

        public CloudFloor GetNextFloor(int id)
        {
            if (!HasFloor(id))
            {
                throw new Exception($"There is no floor with Id = {id}.");
            }

            // -2 is the "no neighbour" mark that FreezeFloors gives the top floor.
            if (_FloorsById[id].NextFloorId == -2)
            {
                throw new Exception($"There is no next floor to floor Id = {id}.");
            }

            // Any other value except -1 is used directly as the id of the next floor. For -1, the
            // method scans the floors in ascending height and returns the one after this floor.
            if (_FloorsById[id].NextFloorId != -1)
            {
                return _FloorsById[_FloorsById[id].NextFloorId];
            }
            else
            {
                bool gotThisFloor = false;
                foreach (var floor in _FloorsByHeight)
                {
                    if (floor.Value.Id == id)
                    {
                        gotThisFloor = true;
                    }
                    else if (gotThisFloor)
                    {
                        return floor.Value;
                    }
                }
            }

            throw new Exception($"There is no next floor to floor Id = {id}.");
        }

        /// <summary>
        /// Returns the first floor at or above the height, including a floor at that exact height;
        /// with floors at 0, 3 and 6, height 3 gives the floor at 3.
        /// </summary>
        public CloudFloor GetNextFloor(double height)
        {
            foreach (var floor in _FloorsByHeight)
            {
                // The 1e-8 slack lets a floor key very slightly below the height still match.
                if (floor.Key > height - 1e-8)
                {
                    return floor.Value;
                }
            }

            throw new Exception($"There is no next floor to height = {height}.");
        }

        public CloudFloor GetNextFloor(CloudFloor floor)
        {
            return GetNextFloor(floor.Id);
        }

        /// <summary>
        /// Floors are walked in ascending height. Each floor's links are first reset to -2, and
        /// then the previous floor is linked to it.
        /// </summary>
        public void FreezeFloors()
        {
            _FloorsAreFreezed = true;
            CloudFloor lastFloor = null;
            foreach (var floor in _FloorsByHeight)
            {
                floor.Value.PreviousFloorId = -2;
                floor.Value.NextFloorId = -2;
                if (lastFloor != null)
                {
                    lastFloor.NextFloorId = floor.Value.Id;
                    // Each floor's Height becomes the gap to the floor above, so floors at 0, 3
                    // and 6 get 3 and 3. The top floor's Height is left unchanged.
                    lastFloor.Height = floor.Value.BottomLevelHeight - lastFloor.BottomLevelHeight;
                    floor.Value.PreviousFloorId = lastFloor.Id;
                }

                lastFloor = floor.Value;
            }
        }

        /// <summary>
        /// Needs frozen floors, since it relies on the heights set by FreezeFloors.
        /// </summary>
        public CloudFloor GetFloorAtHeight(double height)
        {
            if (!_FloorsAreFreezed)
            {
                throw new Exception("Floors are not freezed yet.");
            }

            foreach (var floor in _FloorsByHeight)
            {
                // Both bounds are inclusive and floors are scanned upward, so a height exactly on
                // a boundary returns the lower floor.
                if (floor.Value.BottomLevelHeight <= height && floor.Value.TopLevelHeight >= height)
                {
                    return floor.Value;
                }
            }

            throw new Exception("There is no floor with given height.");
        }

        /// <summary>
        /// Returns this floor's areas, one per zone number from 1 to 4, in ascending zone order.
        /// </summary>
        private List<CloudElement> CollectAreas(CloudFloor cloudFloor)
        {
            var areas = new FilteredElementCollector(_Architecture.CloudDocument.RevitDocument)
                .OfCategory(BuiltInCategory.OST_Areas)
                .ToElements();

            List<CloudElement> lstNew = new List<CloudElement>();

            SortedDictionary<int, CloudElement> sortedAreas = new SortedDictionary<int, CloudElement>();
            foreach (Element instance in areas)

            {
                // An area belongs to the floor when its level has the same UniqueId or an
                // elevation within 1e-8 of the floor's level.
                if (instance != null && ((Area)instance).Level != null && ((Area)instance).Level.UniqueId != null 
                    && cloudFloor != null && cloudFloor.Level != null)
                   if (((Area)instance).Level.UniqueId == cloudFloor.Level.UniqueId ||
                       Math.Abs(((Area)instance).Level.Elevation - cloudFloor.Level.Elevation) < 1e-8)
                    {
                    CloudElement cloudArea = new CloudElement((Area)instance, null);
                        try
                        {
                        int AreaZoneNumber =
                            cloudArea.GetParameter(ZalroZa.Parameters.CloudParameters
                                .HCP_UNDERGROUND_ZONE_NUMBER).Value.AsInt;
                        // This continue skips to the next area; the first area found for each zone
                        // number is kept.
                        if (AreaZoneNumber < 1 || AreaZoneNumber > 4) continue;
                        if (!sortedAreas.ContainsKey(AreaZoneNumber))
                            {

                                sortedAreas.Add(AreaZoneNumber, cloudArea);
                            }



                        }
                        catch
                        {
                            // ignored
                        }
                    };
            }

            foreach (var entry in sortedAreas)
            {
                lstNew.Add(entry.Value);
            }

            return lstNew;
        }


        /// <summary>
        /// Floors are written to the array in ascending height order.
        /// </summary>
        public JArray ToJsonArray()
        {
            var json = new JArray();
            foreach (var floorByHeight in FloorsByHeight)
            {
                json.Add(floorByHeight.Value.ToJsonObject());
            }

            return json;
        }
    }


}
