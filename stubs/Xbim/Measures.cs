// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: the IFC4
// value types — labels, numbers and measures, in the model's own units — and the global id.
using System.Globalization;
using Xbim.Ifc4.Interfaces;
using Xbim.IO.Step21;

namespace Xbim.Ifc4.UtilityResource
{
    public readonly struct IfcGloballyUniqueId
    {
        private readonly string _Value;

        internal IfcGloballyUniqueId(string value)
        {
            _Value = value;
        }

        public override string ToString() => _Value;
    }
}

namespace Xbim.Ifc4.MeasureResource
{
    public readonly struct IfcLabel : IIfcValue
    {
        private readonly string _Value;

        /// <summary>
        /// The constructors of these value types are internal here, so only this stub builds them;
        /// Xbim's are public and also convert implicitly from string or double.
        /// </summary>
        internal IfcLabel(string value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value;

        public static implicit operator string(IfcLabel value) => value._Value;
    }

    public readonly struct IfcText : IIfcValue
    {
        private readonly string _Value;

        internal IfcText(string value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value;

        public static implicit operator string(IfcText value) => value._Value;
    }

    public readonly struct IfcIdentifier : IIfcValue
    {
        private readonly string _Value;

        internal IfcIdentifier(string value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value;

        public static implicit operator string(IfcIdentifier value) => value._Value;
    }

    /// <summary>
    /// Unlike Xbim's, this IfcInteger has no implicit conversion to long; its number is reached
    /// through Value or ToString.
    /// </summary>
    public readonly struct IfcInteger : IIfcValue
    {
        private readonly long _Value;

        internal IfcInteger(long value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcReal : IIfcValue
    {
        private readonly double _Value;

        internal IfcReal(double value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);

        public static implicit operator double(IfcReal value) => value._Value;
    }

    public readonly struct IfcBoolean : IIfcValue
    {
        private readonly bool _Value;

        internal IfcBoolean(bool value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value ? "true" : "false";
    }

    public readonly struct IfcLengthMeasure : IIfcValue
    {
        private readonly double _Value;

        internal IfcLengthMeasure(double value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);

        public static implicit operator double(IfcLengthMeasure value) => value._Value;
    }

    public readonly struct IfcPositiveLengthMeasure : IIfcValue
    {
        private readonly double _Value;

        internal IfcPositiveLengthMeasure(double value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);

        public static implicit operator double(IfcPositiveLengthMeasure value) => value._Value;
    }

    public readonly struct IfcAreaMeasure : IIfcValue
    {
        private readonly double _Value;

        internal IfcAreaMeasure(double value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);

        public static implicit operator double(IfcAreaMeasure value) => value._Value;
    }

    public readonly struct IfcVolumeMeasure : IIfcValue
    {
        private readonly double _Value;

        internal IfcVolumeMeasure(double value)
        {
            _Value = value;
        }

        public object Value => _Value;

        public override string ToString() => _Value.ToString(CultureInfo.InvariantCulture);

        public static implicit operator double(IfcVolumeMeasure value) => value._Value;
    }

    /// <summary>Turns a typed value of the file, such as IFCLABEL('x'), into its value type.</summary>
    internal static class IfcValues
    {
        /// <summary>Null for $ and for types not listed here.</summary>
        public static IIfcValue Create(object parameter)
        {
            var typed = parameter as StepTypedValue;
            if (typed == null) return null;

            string text = typed.Value as string;
            double number = typed.Value is double d ? d : 0;
            switch (typed.TypeName)
            {
                case "IFCLABEL": return new IfcLabel(text);
                case "IFCTEXT": return new IfcText(text);
                case "IFCIDENTIFIER": return new IfcIdentifier(text);
                case "IFCINTEGER": return new IfcInteger((long)number);
                case "IFCREAL": return new IfcReal(number);
                case "IFCBOOLEAN": return new IfcBoolean((typed.Value as StepEnum)?.Value == "T");
                case "IFCLENGTHMEASURE": return new IfcLengthMeasure(number);
                case "IFCPOSITIVELENGTHMEASURE": return new IfcPositiveLengthMeasure(number);
                case "IFCAREAMEASURE": return new IfcAreaMeasure(number);
                case "IFCVOLUMEMEASURE": return new IfcVolumeMeasure(number);
                default: return null;
            }
        }
    }
}
