/*
 * Describes one building floor made from a level element, holding its elevation, height, neighbour
 * floor ids and the rooms and zones on it, and serializes a short record for export. The
 * level-based constructor derives GUID, elevation and name from the linked level. The height-based
 * one sets only bottom height, id and the level reference, leaving GUID, LinkedElement and
 * elevation null. Name and Level read the level through _LinkedElement, so floors from either
 * constructor can give a level-based name.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Parameters;

namespace ZalroZa.Building.Architecture;

internal class CloudFloor
{
    /// <summary>
    /// GUID плоского этажа
    /// </summary>
    public readonly string GUID;

    private double? _Elevation;

    public double? Elevation
    {
        get
        {
            if (_Elevation == null)
            {
                return null;
            }

            return _Elevation;
        }
    }

    public const int FLOOR_ID_UNDEFINED = -1;
    public const int FLOOR_ID_NULL = -2;

    public double BottomLevelHeight;

    /// <summary>
    /// Высота этажа
    /// </summary>
    public double Height;

    /// <summary>
    /// ID этажа
    /// </summary>
    public int Id;

    /// <summary>
    /// Neighbour ids start at FLOOR_ID_UNDEFINED (-1) until assigned, and FLOOR_ID_NULL (-2) is a
    /// distinct value.
    /// </summary>
    public int PreviousFloorId = FLOOR_ID_UNDEFINED;

    public int NextFloorId = FLOOR_ID_UNDEFINED;

    private string? _Name;

    public readonly CloudElement LinkedElement;

    public readonly bool IsSpaceFloor;

    public List<CloudRoom> Rooms = new List<CloudRoom>();

    public List<CloudElement> Zones = new List<CloudElement>();

    public bool Visible = true;

    public JObject ToJsonObject()
    {
        // The elevation is divided by 3.281 before output, so 32.81 becomes 10, and a null
        // elevation stays null. The name is the raw level name, not the Name property.
        return new JObject()
        {
            {
                "guid", GUID
            },
            {
                "elevation", Elevation / 3.281
            },
            {
                "name", _Name
            },
            {
                "isSpaceFloor", IsSpaceFloor
            }
        };
    }


    public double TopLevelHeight
    {
        get { return BottomLevelHeight + Height; }
    }

    public string Name
    {
        get
        {
            if (Level != null)
            {
                // BottomLevelHeight is converted from internal units to meters and rounded to two
                // places; for example, level L2 at 3.4567 m reads "L2 (3.46 m)".
                return
                    $"{Level.Name} ({Math.Round(UnitUtils.ConvertFromInternalUnits(BottomLevelHeight, UnitTypeId.Meters), 2)} m)";
            }
            else
            {
                return $"{Math.Round(UnitUtils.ConvertFromInternalUnits(BottomLevelHeight, UnitTypeId.Meters), 2)} m";
            }
        }
    }

    private CloudElement _LinkedElement;

    public Level Level
    {
        get
        {
            Level level = null;
            try
            {
                // If _LinkedElement is null, this throws and the catch returns null.
                level = _LinkedElement.Element as Level;
            }
            catch
            {
                return null;
            }

            return level;
        }
    }


    public CloudFloor(double height, int id, CloudElement level, CloudArchitecture architecture)
    {
        //Для тех уровней,что не удалось найти и не присутствуют в словаре уровней архитектурной модели
        BottomLevelHeight = height;
        Id = id;
        _LinkedElement = level;
    }

    public CloudFloor(CloudElement linkedElement, CloudArchitecture architecture)
    {
        // The GUID joins the level UniqueId with the document id of the linked element's document.
        GUID = linkedElement.Element.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
        _Elevation = architecture.CloudDocument.GetLevelElevation(linkedElement.Element as Level);
        _Name = linkedElement.Element.Name;
        LinkedElement = linkedElement;
        _LinkedElement = linkedElement;
        // If the energy analysis parameter is missing or its lookup throws, IsSpaceFloor keeps its
        // default of false.
        try
        {
            IsSpaceFloor = linkedElement.GetParameter(CloudParameters.HCP_ENERGY_ANALYSIS_SPACES_LEVEL).Value
                .AsBool;
        }
        catch
        {
        }
    }
}
