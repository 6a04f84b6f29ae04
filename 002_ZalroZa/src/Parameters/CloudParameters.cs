/*
 * Declares three enums. CloudParameterTypes gives each kind of quantity or plain value an explicit
 * number from 0 to 15. CloudParameterValueTypes gives the four stored value types the numbers 0 to
 * 3. CloudParameters names the plugin's parameters and starts with HCP_NONE, which has value 0.
 */
using Autodesk.Revit.DB;
using ZalroZa.DB;
using ZalroZa.Resources;
using Messages = ZalroZa.Resources.Messages;

namespace ZalroZa.Parameters
{
    public enum CloudParameterTypes
    {
        length = 0,
        flow = 1,
        power = 2,
        powerDensity = 3,
        airFlowDensity = 4,
        pressure = 5,
        friction = 6,
        voltage = 7,
        temperature = 8,
        angle = 9,
        velocity = 10,
        mass = 11,
        text = 12,
        /// <summary>
        /// The @ prefix lets the C# keywords int, double and bool be used as member names.
        /// </summary>
        @int = 13,
        @double = 14,
        @bool = 15,
    }

    public enum CloudParameterValueTypes
    {
        INT = 0,
        DOUBLE = 1,
        TEXT = 2,
        BOOL = 3,
    }

    public enum CloudParameters
    {
        HCP_NONE,
        HCP_ENERGY_ANALYSIS_OUTER_SPACE,
        HCP_ENERGY_ANALYSIS_SPACES_LEVEL,
        HCP_ENERGY_ANALYSIS_GET_SPACE_VOLUME,
        HCP_ENERGY_ANALYSIS_SPACE_TOP_FIXED,
        /// <summary>
        /// The architecture code reads this as an int and accepts only the values 1 to 4.
        /// </summary>
        HCP_UNDERGROUND_ZONE_NUMBER,
        HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS,
        HCP_OUTSIDE_AIR_INTAKE,
        HCP_ADDITIONAL_HEATING_LOAD,
        HCP_ADDITIONAL_COOLING_LOAD,
        HCP_SPATIAL_ELEMENT_SUMMER_TEMPERATURE,
        HCP_SPATIAL_ELEMENT_WINTER_TEMPERATURE,
        HCP_SENSIBLE_COOLING_LOAD_PER_PERSON,
        HCP_LATENT_COOLING_LOAD_PER_PERSON,
        HCP_LIGHTING_LOAD,
        HCP_ELECTRIC_EQUIPMENT_LOAD,
        HCP_SPATIAL_ELEMENT_DISTRIBUTE_LOAD_AMONG_NEIGHBOURS,
        HCP_SPATIAL_ELEMENT_SECTION_NAME,
        HCP_SPACE_GROUPING,
        HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_COOLING_LOAD,
        HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_INFILTRATION,
        HCP_NUMBER_OF_PEOPLE,
        HCP_LOADS_DISTRIBUTION_SPACES
    }
}
