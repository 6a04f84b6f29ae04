// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: what
// every instance and the model have in common.
using System.Collections.Generic;

namespace Xbim.Common
{
    /// <summary>An instance of the file, known by its STEP number ("#12" is 12).</summary>
    public interface IPersistEntity
    {
        int EntityLabel { get; }
    }

    /// <summary>The instances of a model, in the order of the file.</summary>
    public interface IEntityCollection : IEnumerable<IPersistEntity>
    {
    }

    public interface IModelFactors
    {
        /// <summary>Metres per length unit of the model (0.001 for a file in millimetres).</summary>
        double LengthToMetresConversionFactor { get; }
    }
}
