// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: the
// model, opened from an IFC (STEP) file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc2x3.MeasureResource;
using Xbim.IO.Step21;

namespace Xbim.Ifc
{
    /// <summary>
    /// An IFC model read whole into memory: the instances of the types the add-in reaches, and the
    /// factor of its length unit. Closing it releases nothing; it is disposable as Xbim's is.
    /// </summary>
    public sealed class IfcStore : IDisposable
    {
        private IfcStore(List<IPersistEntity> entities)
        {
            Instances = new EntityCollection(entities);
            ModelFactors = new Factors(GetLengthToMetres(entities));
        }

        public IEntityCollection Instances { get; }

        public IModelFactors ModelFactors { get; }

        /// <summary>Reads the file; a file that is not STEP throws InvalidDataException.</summary>
        public static IfcStore Open(string path)
        {
            return new IfcStore(ModelReader.Read(StepReader.Read(File.ReadAllText(path))));
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The SI length unit of the unit assignment (or of the file, if it has no assignment) with
        /// its prefix; metres when the file names none. Conversion-based units (feet) are not read.
        /// </summary>
        private static double GetLengthToMetres(List<IPersistEntity> entities)
        {
            IEnumerable<IfcSIUnit> units = entities.OfType<IfcUnitAssignment>().FirstOrDefault()?.Units
                ?? entities.OfType<IfcSIUnit>();
            IfcSIUnit length = units.FirstOrDefault(unit => unit.UnitType == "LENGTHUNIT" && unit.Name == "METRE");
            switch (length?.Prefix)
            {
                case "KILO": return 1000;
                case "DECI": return 0.1;
                case "CENTI": return 0.01;
                case "MILLI": return 0.001;
                case "MICRO": return 1e-6;
                default: return 1;
            }
        }

        private sealed class EntityCollection : IEntityCollection
        {
            private readonly List<IPersistEntity> _Entities;

            public EntityCollection(List<IPersistEntity> entities)
            {
                _Entities = entities;
            }

            public IEnumerator<IPersistEntity> GetEnumerator() => _Entities.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private sealed class Factors : IModelFactors
        {
            public Factors(double lengthToMetres)
            {
                LengthToMetresConversionFactor = lengthToMetres;
            }

            public double LengthToMetresConversionFactor { get; }
        }
    }
}
