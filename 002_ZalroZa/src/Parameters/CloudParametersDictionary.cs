/*
 * Keeps one shared registry that maps each CloudParameters code to a DictCloudParameter describing
 * its value type, parameter group, whether it is an instance parameter and whether it is a
 * formula. The registry is created lazily on the first Instance access, and its constructor fills
 * it once; every entry registered there uses the Identity Data group as an instance parameter
 * without a formula. Lookups go through the indexer, which hands out the result of Clone instead
 * of the stored object, and a static helper turns a code string into the matching enum value.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;

namespace ZalroZa.Parameters
{
    internal class CloudParametersDictionary
    {
        private static CloudParametersDictionary _Instance;

        public static CloudParametersDictionary Instance
        {
            get
            {
                // Creates the registry on first use and returns that same object on every later
                // call.
                _Instance ??= new CloudParametersDictionary();
                return _Instance;
            }
        }

        /// <summary>
        /// Filled only by the private constructor; a code with no entry makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<CloudParameters, DictCloudParameter> _Dictionary;

        private CloudParametersDictionary()
        {
            _Dictionary = new Dictionary<CloudParameters, DictCloudParameter>();

            AddParameter(CloudParameters.HCP_ENERGY_ANALYSIS_OUTER_SPACE, GroupTypeId.IdentityData, true, CloudParameterTypes.@bool);
            AddParameter(CloudParameters.HCP_ENERGY_ANALYSIS_SPACES_LEVEL, GroupTypeId.IdentityData, true, CloudParameterTypes.@bool);
            AddParameter(CloudParameters.HCP_ENERGY_ANALYSIS_GET_SPACE_VOLUME, GroupTypeId.IdentityData, true, CloudParameterTypes.@bool);
            AddParameter(CloudParameters.HCP_ENERGY_ANALYSIS_SPACE_TOP_FIXED, GroupTypeId.IdentityData, true, CloudParameterTypes.@bool);
            AddParameter(CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER, GroupTypeId.IdentityData, true, CloudParameterTypes.@int);
            AddParameter(CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS, GroupTypeId.IdentityData, true, CloudParameterTypes.text);
            AddParameter(CloudParameters.HCP_OUTSIDE_AIR_INTAKE, GroupTypeId.IdentityData, true, CloudParameterTypes.flow);
            AddParameter(CloudParameters.HCP_ADDITIONAL_HEATING_LOAD, GroupTypeId.IdentityData, true, CloudParameterTypes.power);
            AddParameter(CloudParameters.HCP_ADDITIONAL_COOLING_LOAD, GroupTypeId.IdentityData, true, CloudParameterTypes.power);
            AddParameter(CloudParameters.HCP_SPATIAL_ELEMENT_SUMMER_TEMPERATURE, GroupTypeId.IdentityData, true, CloudParameterTypes.temperature);
            AddParameter(CloudParameters.HCP_SPATIAL_ELEMENT_WINTER_TEMPERATURE, GroupTypeId.IdentityData, true, CloudParameterTypes.temperature);
            AddParameter(CloudParameters.HCP_SENSIBLE_COOLING_LOAD_PER_PERSON, GroupTypeId.IdentityData, true, CloudParameterTypes.power);
            AddParameter(CloudParameters.HCP_LATENT_COOLING_LOAD_PER_PERSON, GroupTypeId.IdentityData, true, CloudParameterTypes.power);
            AddParameter(CloudParameters.HCP_LIGHTING_LOAD, GroupTypeId.IdentityData, true, CloudParameterTypes.powerDensity);
            AddParameter(CloudParameters.HCP_ELECTRIC_EQUIPMENT_LOAD, GroupTypeId.IdentityData, true, CloudParameterTypes.power);
            AddParameter(CloudParameters.HCP_SPATIAL_ELEMENT_DISTRIBUTE_LOAD_AMONG_NEIGHBOURS, GroupTypeId.IdentityData, true, CloudParameterTypes.@bool);
            AddParameter(CloudParameters.HCP_SPATIAL_ELEMENT_SECTION_NAME, GroupTypeId.IdentityData, true, CloudParameterTypes.text);
            AddParameter(CloudParameters.HCP_SPACE_GROUPING, GroupTypeId.IdentityData, true, CloudParameterTypes.text);
            AddParameter(CloudParameters.HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_COOLING_LOAD, GroupTypeId.IdentityData, true, CloudParameterTypes.@bool);
            AddParameter(CloudParameters.HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_INFILTRATION, GroupTypeId.IdentityData, true, CloudParameterTypes.@bool);
            AddParameter(CloudParameters.HCP_NUMBER_OF_PEOPLE, GroupTypeId.IdentityData, true, CloudParameterTypes.@int);
            AddParameter(CloudParameters.HCP_LOADS_DISTRIBUTION_SPACES, GroupTypeId.IdentityData, true, CloudParameterTypes.text);
        }

        private void AddParameter(CloudParameters code, ForgeTypeId group, bool isInstanceParameter, CloudParameterTypes parameterType, bool isFormula = false)
        {
            // Indexer assignment overwrites, so registering a code twice keeps the last
            // description rather than throwing.
            _Dictionary[code] = new DictCloudParameter(code, parameterType, group, isInstanceParameter, isFormula);
        }

        public DictCloudParameter this[CloudParameters parameter]
        {
            get
            {
                // The caller gets the result of Clone instead of the stored entry, and the cast
                // assumes Clone returns a DictCloudParameter.
                return (DictCloudParameter)_Dictionary[parameter].Clone();
            }
        }

        /// <summary>
        /// Null or empty input maps to HCP_NONE. Any other string goes to Enum.Parse, which matches
        /// names case-sensitively, also accepts numeric strings and throws ArgumentException for an
        /// unknown name.
        /// </summary>
        public static CloudParameters GetCloudParameterEnumByString(string code)
        {
            if (code == null || code == "")
            {
                return CloudParameters.HCP_NONE;
            }

            return (CloudParameters)Enum.Parse(typeof(CloudParameters), code);
        }
    }
}
