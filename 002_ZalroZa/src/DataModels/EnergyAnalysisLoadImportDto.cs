/*
 * JSON data object for imported energy analysis loads, mapping camelCase JSON keys to properties.
 * Every value type is nullable, so a key missing from the JSON stays null instead of becoming 0 or
 * false, and consumers can tell an unset value from an explicit one. SpaceGroup,
 * LoadsDistributionSpaces and SectionNumber are kept as raw strings.
 */
using Newtonsoft.Json;

namespace ZalroZa.DataModels
{
    public class EnergyAnalysisLoadImportDto
    {
        /// <summary>
        /// Json.NET calls this parameterless constructor and then sets each property by its
        /// JsonProperty key.
        /// </summary>
        [JsonConstructor]
        public EnergyAnalysisLoadImportDto() { }

        [JsonProperty("winterTemperature")]
        public double? WinterTemperature { get; set; }

        [JsonProperty("summerTemperature")]
        public double? SummerTemperature { get; set; }

        [JsonProperty("load")]
        public double? Load { get; set; }

        [JsonProperty("spaceGroup")]
        public string SpaceGroup { get; set; }

        [JsonProperty("outsideAirIntake")]
        public double? OutsideAirIntake { get; set; }

        [JsonProperty("loadsDistributionSpaces")]
        public string LoadsDistributionSpaces { get; set; }

        [JsonProperty("sectionNumber")]
        public string SectionNumber { get; set; }

        [JsonProperty("distributeLoad")]
        public bool? DistributeLoad { get; set; }

        [JsonProperty("doNotCalculateInfiltration")]
        public bool? DoNotCalculateInfiltration { get; set; }

        [JsonProperty("additionalHeatingLoad")]
        public double? AdditionalHeatingLoad { get; set; }

        [JsonProperty("doNotCalculateCoolingLoad")]
        public bool? DoNotCalculateCoolingLoad { get; set; }

        [JsonProperty("additionalCoolingLoad")]
        public double? AdditionalCoolingLoad { get; set; }

        [JsonProperty("numberOfPeople")]
        public int? NumberOfPeople { get; set; }
    }
}
