/*
 * Describes how a level is classified: a type string that defaults to "Original", a location kind,
 * a parent GUID and a base-level flag. ToJsonObject serializes all four.
 */
using Newtonsoft.Json.Linq;

namespace ZalroZa.Library
{
	public class LevelType
	{
        private string _Type = "Original";
        public string ParentGuid = "";
        public bool IsBaseLevel;

        public string Type { get{return _Type;}}

        private LocationType _LevelLocationType;
        public LocationType LevelLocationType
        {
            get
            {
                return _LevelLocationType;
            }
        }

        public enum LocationType
        {
            BOTTOM, TOP, BOTTOM_TOP, MIDDLE, FIRST_MIDDLE
        }

        public LevelType(string type = "Original", LocationType levelLocationType = LocationType.BOTTOM)
        {
            _Type= type;
            _LevelLocationType= levelLocationType;
        }

        /// <summary>
        /// After construction, only the location kind can change. Type stays as the constructor set
        /// it.
        /// </summary>
        public void SetLocationType(LocationType locationType)
        {
            _LevelLocationType = locationType;
        }

        /// <summary>
        /// The location is written by its enum name, so LocationType.BOTTOM_TOP is written as
        /// "BOTTOM_TOP", and IsBaseLevel as a JSON boolean.
        /// </summary>
        public JObject ToJsonObject()
        {
            var jObj = new JObject
            {
                { "type", this._Type },
                { "levelLocationType", this._LevelLocationType.ToString() },
                { "parentGuid", this.ParentGuid },
                { "isBaseLevel", this.IsBaseLevel}
            };
            return jObj;
        }
    }
	
}
