/*
 * Spatial index contracts. ISpatialIndex searches all items or only those within an Envelope.
 * ISpatialDatabase adds inserting, deleting, clearing and bulk loading. ISpatialData exposes an
 * item's Envelope by read-only reference.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZalroZa.Library;

namespace RBush
{
    public interface ISpatialDatabase<T> : ISpatialIndex<T>
    {
        void Insert(T item);

        void Delete(T item);

        void Clear();

        void BulkLoad(IEnumerable<T> items);
    }

    public interface ISpatialData
    {
        ref readonly Envelope Envelope { get; }
    }
    
    public interface ISpatialIndex<out T>
    {
        IReadOnlyList<T> Search();

        /// <summary>
        /// The in modifier passes the envelope by read-only reference instead of copying the
        /// struct.
        /// </summary>
        IReadOnlyList<T> Search(in Envelope boundingBox);
    }
}
