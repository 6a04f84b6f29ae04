/*
 * Holds the architectural model's floors, rooms, spaces, walls, slabs, openings, columns and their
 * types in keyed dictionaries that other code fills. ToJsonObject writes most of them as batched
 * JSON files in a temporary folder and returns only the zones and settings in the JObject. The
 * constructor fixes MoveTransform from the document base point elevation. The Add* methods fill
 * the type registries and keep the first entry per unique id. Serialization drains each dictionary
 * it writes, so afterwards those dictionaries, including the document's Phases, are empty, and a
 * second call writes no item files for them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using MoreLinq;
using Newtonsoft.Json.Linq;
using Serilog;
using ZalroZa.DB;
using ZalroZa.Interface;
using ZalroZa.Library;
using ZalroZa.Library.Interfaces;
using ZalroZa.Parameters;
using ZalroZa.Settings;
using ElementId = Autodesk.Revit.DB.ElementId;
using Transform = Autodesk.Revit.DB.Transform;

namespace ZalroZa.Building.Architecture;

internal class CloudArchitecture : IJsonObject
{
    //Построение сцены
    public CloudArchitecture(CloudDocument cloudDocument, CloudArchitectureSettings settings)
    {
        CloudDocument = cloudDocument;
        _Settings = settings;

        //Вычисление смещения
        XYZ? documentLocation = cloudDocument.GetDocumentBasePoint(
            cloudDocument.RevitDocument);
        if (documentLocation != null)
        {
            // With a base point, the scene is shifted down by its elevation; for example, base
            // point Z = 10 gives a translation of (0, 0, -10). Only Z moves, and X and Y stay
            // unchanged.
            MoveTransform
                = Transform.CreateTranslation(
                    new XYZ(0, 0, -documentLocation.Z));
        }
        else
        {
            // Without a base point, the shift uses the Z of the origin of the inverse total
            // transform of the active project location.
            MoveTransform
                = Transform.CreateTranslation(
                    new XYZ(0, 0, cloudDocument.RevitDocument.ActiveProjectLocation.GetTotalTransform().Inverse.Origin.Z));
        }
    }

    public CloudDocument CloudDocument;

    public InternalDefinition WallTypeDefinition;
    public InternalDefinition WallMaterialDefinition;

    private CloudArchitectureSettings _Settings;

    public CloudArchitectureSettings Settings
    {
        get { return _Settings; }
    }

    public Dictionary<string, CloudFloor> ArchitectureFloors = new();
    public Dictionary<string, CloudRoom> Spaces = new();
    public Dictionary<string, CloudRoom> Rooms = new();
    public List<CloudElement> Zones = new();

    public Dictionary<string, Autodesk.Revit.DB.WallType> ExistingWallTypes = new();
    public Dictionary<string, HostObjAttributes> ExistingSlabTypes = new();

    public Dictionary<string, CloudElement> GenericWalls = new();
    public Dictionary<string, CloudElement> GenericSlabs = new();
    public Dictionary<string, CloudElement> GenericWindows = new();
    public Dictionary<string, CloudElement> GenericDoors = new();
    public Dictionary<string, CloudElement> GenericColumns = new();


    public Transform RotationTransform = Transform.Identity;
    public Transform MoveTransform = Transform.Identity;


    private int _TypeId;

    /// <summary>
    /// The counter starts at zero and is incremented before it is returned, so the first call
    /// yields 1 and the next 2; each instance counts on its own.
    /// </summary>
    public int GetNextTypeId()
    {
        _TypeId++;
        return _TypeId;
    }

    private Autodesk.Revit.DB.BasePoint _BasePoint;

    public Autodesk.Revit.DB.BasePoint BasePoint
    {
        get
        {
            // The project base point is looked up on first access and cached, and later reads
            // reuse the cached element.
            if (_BasePoint == null)
            {
                _BasePoint = Autodesk.Revit.DB.BasePoint.GetProjectBasePoint(CloudDocument.RevitDocument);
            }
            return _BasePoint;
        }
    }

    private CloudFloors _Floors;

    public CloudFloors Floors
    {
        get { return _Floors; }
    }

    private Dictionary<string, CloudWallMaterial> _WallTypes = new();

    public Dictionary<string, CloudWallMaterial> WallTypes
    {
        get { return _WallTypes; }
    }

    public void AddWallType(Autodesk.Revit.DB.WallType wallType)
    {
        // The key is the Revit UniqueId, and a type already present is ignored, so the first
        // registration wins.
        if (_WallTypes.ContainsKey(wallType.UniqueId))
        {
            return;
        }

        _WallTypes[wallType.UniqueId] = new CloudWallMaterial(wallType);
    }
    public void AddWallType(string name, double? uValue, double thickness, string kind, string guid)
    {
        // Here the caller-supplied guid is the key, in the same dictionary as the UniqueId keys of
        // the other overload; a repeated guid is ignored.
        if (_WallTypes.ContainsKey(guid))
        {
            return;
        }

        _WallTypes[guid] = new CloudWallMaterial(name, uValue, thickness, kind, guid);
    }
    public Dictionary<string, SlopedElement> SlopedElements = new();
    public Dictionary<string, CloudWall> Walls = new();
    public Dictionary<string, CloudColumn> Columns = new();

    public MessagesList Warnings = new MessagesList();

    public Dictionary<string, CloudRoomSeparationLine> RoomSeparationLines = new();

    public Dictionary<string, CloudWindow> Windows = new();
    public Dictionary<string, CloudDoor> Doors = new();

    private Dictionary<string, CloudSlabType> _SlabTypes = new();
    public Dictionary<string, CloudSlabType> SlabTypes
    {
        get { return _SlabTypes; }
    }

    private Dictionary<string, CloudSlabType> _SlopedElementTypes = new();

    public Dictionary<string, CloudSlabType> SlopedElementTypes
    {
        get { return _SlopedElementTypes; }
    }

    public void AddSlabType(Autodesk.Revit.DB.HostObjAttributes slabType)
    {
        // The same first-wins rule as for wall types, keyed by UniqueId.
        if (_SlabTypes.ContainsKey(slabType.UniqueId))
        {
            return;
        }

        _SlabTypes[slabType.UniqueId] = new CloudSlabType(slabType);
    }
    public void AddSlopedElementType(Autodesk.Revit.DB.HostObjAttributes slopedElementType)
    {
        // Sloped element types have their own dictionary, so one UniqueId can also appear among
        // the slab types.
        if (_SlopedElementTypes.ContainsKey(slopedElementType.UniqueId))
        {
            return;
        }

        _SlopedElementTypes[slopedElementType.UniqueId] = new CloudSlabType(slopedElementType);
    }
    public Dictionary<string, CloudSlab> Slabs = new();

    public Dictionary<string, CloudGenericModel> GenericElements = new();

    //Конвертация данные в Json из свойств класса
    public JObject ToJsonObject()
    {
        JObject exchangeObject = new JObject();

        Log.Debug("Сбор элементов в Json.");
        Stopwatch itemsStopWatch = new Stopwatch();
        Stopwatch operationsStopWatch = new Stopwatch();

        itemsStopWatch.Start();
        // The folder lives under the executing directory. Only files directly inside it are
        // deleted and subfolders are left, so each run starts without batch files from an earlier
        // run.
        string tempItemsPath = Path.Combine(RuntimeSettings.GetExecutingDirectory(), "Files/Tmp/Architecture/CreationData");
        #region Очистка от старых файлов

        if (!Directory.Exists(tempItemsPath))
        {
            Directory.CreateDirectory(tempItemsPath);
        }
        else
        {
            foreach (string someFileFullName in Directory.EnumerateFiles(tempItemsPath))
            {
                File.Delete(someFileFullName);
            }
        }

        #endregion
        #region Обработка коллекций в файлы

        // Обработка небольших коллекций
        ProcessCollection(Walls, x => x.Value.ToJsonObject(), "walls", tempItemsPath, operationsStopWatch, 500);
        // Walls are written in batches of 500 and every other collection in the default 1000. Each
        // call empties the dictionary it writes, including CloudDocument.Phases, whose entries
        // become objects with only guid and name.
        ProcessCollection(WallTypes, x => x.Value.ToJsonObject(), "wallTypes", tempItemsPath, operationsStopWatch);
        ProcessCollection(RoomSeparationLines, x => x.Value.ToJsonObject(), "separationLines", tempItemsPath,
            operationsStopWatch);
        ProcessCollection(CloudDocument.Phases, x => new JObject() { { "guid", x.Key }, { "name", x.Value.Name } },
            "phases", tempItemsPath, operationsStopWatch);
        ProcessCollection(Columns, x => x.Value.ToJsonObject(), "columns", tempItemsPath, operationsStopWatch);
        ProcessCollection(Slabs, x => x.Value.ToJsonObject(), "slabs", tempItemsPath, operationsStopWatch);
        ProcessCollection(SlabTypes, x => x.Value.ToJsonObject(), "slabTypes", tempItemsPath, operationsStopWatch);
        ProcessCollection(SlopedElements, x => x.Value.ToJsonObject(), "slopedElements", tempItemsPath,
            operationsStopWatch);
        ProcessCollection(SlopedElementTypes, x => x.Value.ToJsonObject(), "slopedElementTypes", tempItemsPath,
            operationsStopWatch);
        ProcessCollection(ArchitectureFloors, x => x.Value.ToJsonObject(), "floors", tempItemsPath, operationsStopWatch);
        ProcessCollection(Windows, x => x.Value.ToJsonObject(), "windows", tempItemsPath, operationsStopWatch);
        ProcessCollection(Doors, x => x.Value.ToJsonObject(), "doors", tempItemsPath, operationsStopWatch);
        ProcessCollection(Spaces, x => x.Value.ToJsonObject(), "spaces", tempItemsPath, operationsStopWatch);
        ProcessCollection(Rooms, x => x.Value.ToJsonObject(), "rooms", tempItemsPath, operationsStopWatch);

        #region Обобщённые модели

        // Generic elements are grouped by Name into one object of arrays and written to a single
        // genericElements.json, not to batched files. The set records which names already have an
        // array.
        HashSet<string> checkForUnique = new();
        Log.Debug("Сбор обобщённых моделей в Json.");
        JObject genericElementsObj = new JObject();
        // The step i++, i-- leaves i at 0, and each pass removes the entry it just wrote, so the
        // loop keeps taking the first remaining entry until Count reaches 0. For example, entries
        // named A, B and A give {"A":[x,y],"B":[z]} and leave GenericElements empty.
        for (int i = 0; i < GenericElements.Count; i++, i--)
        {
            if (!checkForUnique.Contains(GenericElements.ElementAt(i).Value.Name))
            {
                genericElementsObj[GenericElements.ElementAt(i).Value.Name] = new JArray();
                checkForUnique.Add(GenericElements.ElementAt(i).Value.Name);
            }
            (genericElementsObj[GenericElements.ElementAt(i).Value.Name] as JArray).Add(
                GenericElements.ElementAt(i).Value.ToJsonObject());
            GenericElements.Remove(GenericElements.ElementAt(i).Key);
        }

        File.WriteAllText(
            Path.Combine(tempItemsPath, "genericElements.json"),
            genericElementsObj.ToString(Newtonsoft.Json.Formatting.None));

        #endregion

        #region Зоны

        // Unlike the collections above, zones are not removed from their list, and they go
        // straight into the returned object.
        JArray zonesObj = new JArray();

        foreach (CloudElement someFloorZoneElement in Zones)
        {
            // Each zone element is cast to Area, so an element of any other type throws here and
            // ends serialization.
            FlatPolygon contourToAdd =
                new FlatPolygon((Area)someFloorZoneElement.Element);

            // If the underground zone number parameter is missing or its lookup throws, the number
            // is written as null.
            int? paramValue = null;
            try
            {
                paramValue = someFloorZoneElement.GetParameter(CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER).Value
                    .AsInt;
            }
            catch
            {
            }

            var levelElement = someFloorZoneElement.Element.Document.GetElement(someFloorZoneElement.Element.LevelId) as Level;
            // The level guid is the level UniqueId followed by the document id, the same form
            // CloudFloor uses for its GUID. A zone whose level cannot be resolved gets an empty
            // string.
            string levelGuid = levelElement == null ? string.Empty : levelElement.UniqueId  + CloudDocument.GetDocId(levelElement.Document);

            JObject zoneObj = new JObject()
            {
                {
                    "polygon", contourToAdd.ToJsonObject()
                },
                {
                    "number", paramValue
                },
                {
                    "levelGuid", levelGuid
                }
            };
            zonesObj.Add(
                zoneObj
            );
        }

        exchangeObject.Add("zones", zonesObj);

        #endregion

        #endregion

        // The returned object holds only zones and settings, and all other data is in the
        // temporary files.
        exchangeObject.Add("architectureSettings", Settings.ToJsonObject());

        itemsStopWatch.Stop();
        Log.Debug("Сериализация модели за {Time} ms", itemsStopWatch.ElapsedMilliseconds);
        return exchangeObject;
    }
    /// <summary>
    /// Добавляет элементы коллекции в один или несколько JSON-файлов.
    /// База делит обрабатку коллекции по 1000 элементов, что больше 2 мегабайт.
    /// Пришлось разделить сериализацию коллекции также.
    /// </summary>
    private static void ProcessCollection<TKey, TValue>(
        IDictionary<TKey, TValue> collection,
        Func<KeyValuePair<TKey, TValue>, JObject> itemSerializer,
        string filePrefix,
        string tempPath,
        Stopwatch operationTimer,
        int batchSize = 1000)
    {
        //Перевод элементов коллекции в JSON
        Log.Debug("Сериализация {Type} в Json", filePrefix);
        // Restart resets and starts the shared stopwatch, so each call times only its own
        // collection. A null timer skips the timing and the closing log.
        operationTimer?.Restart();
        // The count is taken before the removals below, so the log reports the original number of
        // items.
        int collectionCount = collection.Count;

        // An empty collection writes no file for its prefix.
        if (collectionCount > 0)
        {
            // MoreLinq Batch splits the entries into chunks of batchSize, with a shorter last
            // chunk; for example, 1200 walls at 500 become walls_0 (500), walls_1 (500) and
            // walls_2 (200). ToArray materializes every batch before any key is removed, so the
            // removals below do not disturb the dictionary enumeration.
            var batches = collection.Batch(batchSize).ToArray();
            for (int i = 0; i < batches.Length; i++)
            {
                var batch = batches[i];
                var jsonArray = new JArray();
                var processedKeys = new List<TKey>();

                foreach (var item in batch)
                {
                    jsonArray.Add(itemSerializer(item));
                    processedKeys.Add(item.Key);
                }

                // The file index is the batch index, so names run prefix_0, prefix_1 and so on
                // without gaps, and the JSON is unindented.
                File.WriteAllText(
                    Path.Combine(tempPath, $"{filePrefix}_{i}.json"),
                    jsonArray.ToString(Newtonsoft.Json.Formatting.None));

                // Удаляем обработанные элементы
                foreach (var key in processedKeys)
                {
                    // Keys are removed only after their file is written, so if the write throws,
                    // that batch's entries stay in the collection.
                    collection.Remove(key);
                }
            }
        }
        if (operationTimer == null)
        {
            return;
        }
        operationTimer.Stop();
        Log.Debug("Сериализовано {Number} элементов {Type} за {Time} ms", collectionCount, filePrefix, operationTimer.ElapsedMilliseconds);
    }
}
