/*
 * Builds and holds the add-in's cloud parameters. CloudParameterData carries a name, type, raw
 * string value, formula flag and optional code. CreateParameter resolves that data to a dictionary
 * entry by code, else an OSFCloudParameter, else a plain CloudParameter, and parses the string by
 * the value kind that ValueTypeByParameterType gives. AttachParameter then binds the result to
 * whichever element, Revit parameter or family manager it is given. CloudParameterValue is a
 * tagged value: each setter also sets ValueType, and each getter throws unless the tag matches.
 * DictCloudParameter takes its name from the resources by its code and starts from the default
 * value for its type.
 */
using Autodesk.Revit.DB;
using ZalroZa.Utils;
using System;
using System.Text;
using ZalroZa.Logging;

namespace ZalroZa.Parameters
{
    /// <summary>
    /// Input to CreateParameter; Value stays a string until CreateParameter parses it.
    /// </summary>
    public class CloudParameterData
    {
        public string Name;

        public CloudParameterTypes Type;

        public string Value;

        /// <summary>
        /// HCP_NONE means no code: CreateParameter then skips the dictionary lookup, and its plain
        /// CloudParameter fallback gets false as the last constructor argument.
        /// </summary>
        public CloudParameters Code;

        public bool IsFormula;

        public CloudParameterData(string name, CloudParameterTypes type, string value, bool isFormula, CloudParameters code = CloudParameters.HCP_NONE)
        {
            this.Name = name;
            this.Type = type;
            this.Value = value;
            this.IsFormula = isFormula;
            this.Code = code;
        }
    }

    public static class CloudParameterUtils
    {
        // returns internal dotnet parameter value type by cloud parameter type
        public static CloudParameterValueTypes ValueTypeByParameterType(CloudParameterTypes parameterType)
        {
            // Every unit-bearing type and plain double map to DOUBLE; any enum member not listed
            // here throws, and both CreateParameter and the DictCloudParameter constructor call
            // this, so each type they meet must appear here.
            switch (parameterType)
            {
                case CloudParameterTypes.length:
                case CloudParameterTypes.flow:
                case CloudParameterTypes.power:
                case CloudParameterTypes.powerDensity:
                case CloudParameterTypes.airFlowDensity:
                case CloudParameterTypes.pressure:
                case CloudParameterTypes.friction:
                case CloudParameterTypes.voltage:
                case CloudParameterTypes.temperature:
                case CloudParameterTypes.angle:
                case CloudParameterTypes.velocity:
                case CloudParameterTypes.mass:
                case CloudParameterTypes.@double:
                    return CloudParameterValueTypes.DOUBLE;
                case CloudParameterTypes.@int:
                    return CloudParameterValueTypes.INT;
                case CloudParameterTypes.@bool:
                    return CloudParameterValueTypes.BOOL;
                case CloudParameterTypes.text:
                    return CloudParameterValueTypes.TEXT;
                default:
                    throw new Exception("Parameter type to value type conversion error.");
            }
        }

        /// <summary>
        /// The unit a type's numeric value is expressed in, such as millimetres for length or cubic
        /// metres per hour for flow; int, bool, text, double and any unlisted type get General.
        /// </summary>
        public static ForgeTypeId RevitInternalUnitsByParameterType(CloudParameterTypes parameterType)
        {
            switch (parameterType)
            {
                case CloudParameterTypes.length:
                    return UnitTypeId.Millimeters;
                case CloudParameterTypes.flow:
                    return UnitTypeId.CubicMetersPerHour;
                case CloudParameterTypes.power:
                    return UnitTypeId.Watts;
                case CloudParameterTypes.powerDensity:
                    return UnitTypeId.WattsPerSquareMeter;
                case CloudParameterTypes.airFlowDensity:
                    return UnitTypeId.LitersPerSecondSquareMeter;
                case CloudParameterTypes.pressure:
                    return UnitTypeId.Pascals;
                case CloudParameterTypes.friction:
                    return UnitTypeId.PascalsPerMeter;
                case CloudParameterTypes.voltage:
                    return UnitTypeId.Volts;
                case CloudParameterTypes.temperature:
                    return UnitTypeId.Celsius;
                case CloudParameterTypes.angle:
                    return UnitTypeId.DegreesMinutes;
                case CloudParameterTypes.velocity:
                    return UnitTypeId.MetersPerSecond;
                case CloudParameterTypes.mass:
                    return UnitTypeId.Kilograms;
                default:
                    return UnitTypeId.General;
            }
        }

        /// <summary>
        /// Packs the loose arguments into CloudParameterData; the result is the same as calling the
        /// data overload.
        /// </summary>
        public static CloudParameter AttachParameter(string name, CloudParameterTypes type, string value, bool isFormula, CloudParameters code = CloudParameters.HCP_NONE, Element element = null, Parameter parameter = null, FamilyManager familyManager = null, FamilyParameter familyParameter = null)
        {
            return AttachParameter(new CloudParameterData(name, type, value, isFormula, code), element, parameter, familyManager, familyParameter);
        }

        public static CloudParameter AttachParameter(CloudParameters code, string value,
            Element element = null, Parameter parameter = null, FamilyManager familyManager = null, FamilyParameter familyParameter = null)
        {
            // A coded parameter built with an empty name and text type; the value is parsed by the
            // type of the parameter actually built, so a dictionary entry of another type still
            // parses it by its own type.
            return AttachParameter(new CloudParameterData(
                    "",
                    CloudParameterTypes.text,
                    value,
                    false,
                    code),
                element,
                parameter,
                familyManager,
                familyParameter
            );
        }

        public static CloudParameter AttachParameter(CloudParameterData parameterData, Element element = null, Parameter parameter = null, FamilyManager familyManager = null, FamilyParameter familyParameter = null)
        {
            CloudParameter parameterToAttach = CreateParameter(parameterData);

            if (element != null)
            {
                parameterToAttach.AttachToElement(element);
            }
            if (parameter != null)
            {
                parameterToAttach.AttachToParameter(parameter);
            }
            // Every target given is used, in the order element, parameter, family; a family
            // manager with a family parameter binds to that parameter, one without binds to the
            // manager alone, and a family parameter without a manager is ignored.
            if (familyManager != null && familyParameter != null)
            {
                parameterToAttach.AttachToFamilyParameter(familyManager, familyParameter);
            }
            else if (familyManager != null)
            {
                parameterToAttach.AttachToFamilyManager(familyManager);
            }

            return parameterToAttach;
        }


        public static CloudParameter CreateParameter(string name, CloudParameterTypes type, string value, bool isFormula, CloudParameters code = CloudParameters.HCP_NONE)
        {
            return CreateParameter(new CloudParameterData(name, type, value, isFormula, code));
        }
        
        /// <summary>
        /// Same as the coded AttachParameter overload but binds to nothing.
        /// </summary>
        public static CloudParameter CreateParameter(CloudParameters code, string value)
        {
            return CreateParameter(new CloudParameterData(
                    "",
                    CloudParameterTypes.text,
                    value,
                    false,
                    code)
            );
        }

        public static CloudParameter CreateParameter(CloudParameterData parameterData)
        {
            CloudParameter parameterToAttach = null;

            // A null from the dictionary for this code falls through to the next step.
            if (parameterData.Code != CloudParameters.HCP_NONE)
            {
                parameterToAttach = CloudParametersDictionary.Instance[parameterData.Code];
            }

            if (parameterToAttach == null)
            {
                // If this constructor throws, the exception is swallowed and the plain
                // CloudParameter below is built instead.
                try
                {
                    parameterToAttach = new OSFCloudParameter(parameterData.Name, parameterData.Type, parameterData.IsFormula);
                }
                catch { }
            }

            if (parameterToAttach == null)
            {
                // The last argument is true exactly when the data had a code but the dictionary
                // returned null for it.
                if (parameterData.Code == CloudParameters.HCP_NONE)
                {
                    parameterToAttach = new CloudParameter(parameterData.Name, parameterData.Type, parameterData.IsFormula, false);
                }
                else
                {
                    parameterToAttach = new CloudParameter(parameterData.Name, parameterData.Type, parameterData.IsFormula, true);
                }
            }

            // Parsing follows the built parameter's own ParameterType, which for a dictionary
            // entry may differ from parameterData.Type; for example an entry of type int runs
            // int.Parse on the value even when the data said text.
            switch (ValueTypeByParameterType(parameterToAttach.ParameterType))
            {
                case CloudParameterValueTypes.INT:
                    // int.Parse throws on anything but an integer, for example "2.5" or an empty
                    // string.
                    parameterToAttach.Set(int.Parse(parameterData.Value));
                    break;
                case CloudParameterValueTypes.BOOL:
                    // Only "1" or "true" in any letter case give true; "0", "yes" and "" give
                    // false, and a null value throws on ToLower.
                    parameterToAttach.Set(parameterData.Value == "1" || parameterData.Value.ToLower() == "true");
                    break;
                case CloudParameterValueTypes.DOUBLE:
                    parameterToAttach.Set(ScalarValueUtils.ConvertToDouble(parameterData.Value));
                    break;
                case CloudParameterValueTypes.TEXT:
                    parameterToAttach.Set(parameterData.Value);
                    break;
            }
            return parameterToAttach;
        }

        /// <summary>
        /// The zero of each value kind, which DictCloudParameter starts from; any other kind
        /// throws.
        /// </summary>
        public static CloudParameterValue GetDefaultParameterValueByValueType(CloudParameterValueTypes valueType)
        {
            switch (valueType)
            {
                case CloudParameterValueTypes.DOUBLE:
                    return new CloudParameterValue(0.0);
                case CloudParameterValueTypes.INT:
                    return new CloudParameterValue(0);
                case CloudParameterValueTypes.BOOL:
                    return new CloudParameterValue(false);
                case CloudParameterValueTypes.TEXT:
                    return new CloudParameterValue("");
                default:
                    throw new Exception("Can not create default parameter value by value type.");
            }
        }
    }

    /// <summary>
    /// Int and bool share _AsInt, with bool stored as 1 or 0, so only the tag tells them apart;
    /// fields written under an earlier kind are kept and just become unreadable through the
    /// getters.
    /// </summary>
    public class CloudParameterValue
    {
        protected CloudParameterValueTypes _ValueType;
        public CloudParameterValueTypes ValueType
        {
            get { return _ValueType; }
        }

        protected int _AsInt;
        public int AsInt
        {
            get
            {
                // Throws for a bool too, even though its 1 or 0 sits in the same field.
                if (ValueType != CloudParameterValueTypes.INT)
                {
                    throw new Exception("Can not get parameter value as integer.");
                }
                return _AsInt;
            }
            set
            {
                _ValueType = CloudParameterValueTypes.INT;
                _AsInt = value;
            }
        }

        public CloudParameterValue(int value)
        {
            AsInt = value;
        }
        public void Set(int value)
        {
            AsInt = value;
        }

        public bool AsBool
        {
            get
            {
                if (ValueType != CloudParameterValueTypes.BOOL)
                {
                    throw new Exception("Can not get parameter value as bool.");
                }
                // Any nonzero counts as true, though the setter only ever writes 1 or 0.
                return _AsInt != 0;
            }
            set
            {
                _ValueType = CloudParameterValueTypes.BOOL;
                _AsInt = value ? 1 : 0;
            }
        }

        public CloudParameterValue(bool value)
        {
            AsBool = value;
        }

        public void Set(bool value)
        {
            AsBool = value;
        }

        protected double _AsDouble;
        public double AsDouble
        {
            get
            {
                if (ValueType != CloudParameterValueTypes.DOUBLE)
                {
                    throw new Exception("Can not get parameter value as double.");
                }
                return _AsDouble;
            }
            set
            {
                _ValueType = CloudParameterValueTypes.DOUBLE;
                _AsDouble = value;
            }
        }

        public CloudParameterValue(double value)
        {
            AsDouble = value;
        }

        public void Set(double value)
        {
            AsDouble = value;
        }

        protected string _AsText = "";
        public string AsText
        {
            get
            {
                if (ValueType != CloudParameterValueTypes.TEXT)
                {
                    throw new Exception("Can not get parameter value as text.");
                }
                // The setter may store null, so a null text reads back as "".
                if (_AsText == null)
                {
                    return "";
                }
                return _AsText;
            }
            set
            {
                _ValueType = CloudParameterValueTypes.TEXT;
                _AsText = value;
            }
        }

        public CloudParameterValue(string value)
        {
            AsText = value;
        }
        public void Set(string value)
        {
            AsText = value;
        }


        /// <summary>
        /// Copies by the source's tag, so this value takes the source's kind: a DOUBLE value set
        /// from INT 5 becomes INT 5.
        /// </summary>
        public void Set(CloudParameterValue value)
        {
            switch (value.ValueType)
            {
                case CloudParameterValueTypes.INT:
                    AsInt = value.AsInt;
                    break;
                case CloudParameterValueTypes.DOUBLE:
                    AsDouble = value.AsDouble;
                    break;
                case CloudParameterValueTypes.TEXT:
                    AsText = value.AsText;
                    break;
                case CloudParameterValueTypes.BOOL:
                    AsBool = value.AsBool;
                    break;
            }
        }

        /// <summary>
        /// Reads the fields directly rather than through the getters, so no tag check runs and text
        /// is passed without AsText's null-to-empty step.
        /// </summary>
        public void SetRevitParameterValue(Autodesk.Revit.DB.Parameter param)
        {
            switch (ValueType)
            {
                case CloudParameterValueTypes.INT:
                    param.Set(_AsInt);
                    break;
                case CloudParameterValueTypes.DOUBLE:
                    param.Set(_AsDouble);
                    break;
                case CloudParameterValueTypes.TEXT:
                    param.Set(_AsText);
                    break;
                case CloudParameterValueTypes.BOOL:
                    // A bool goes to Revit as the integer 1 or 0.
                    param.Set(_AsInt);
                    break;
            }
        }
    }

    /// <summary>
    /// A parameter whose display name is read from the Parameters resources under the code's enum
    /// name; its value starts at the default zero of its type's value kind.
    /// </summary>
    public class DictCloudParameter : OSFCloudParameter
    {
        public DictCloudParameter(
            CloudParameters code,
            CloudParameterTypes parameterType,
            ForgeTypeId group,
            bool isInstanceParam,
            bool isFormula = false)
            : base(global::ZalroZa.Resources.Parameters.ResourceManager.GetString(code.ToString()), parameterType, isFormula)
        {
            _Code = code;
            _Group = group;
            _IsInstanceParam = isInstanceParam;
            // ValueTypeByParameterType throws for an unlisted type, so the constructor fails for
            // such a type.
            _Value = CloudParameterUtils.GetDefaultParameterValueByValueType(CloudParameterUtils.ValueTypeByParameterType(parameterType));
        }

        /// <summary>
        /// Rebuilds from code, type, group, instance flag and formula flag only, so the copy starts
        /// from the type's default value rather than the current one.
        /// </summary>
        public override object Clone()
        {
            return new DictCloudParameter(_Code, _ParameterType, _Group, _IsInstanceParam, _IsFormula);
        }
    }
}
