/*
 * Orders objects by comparing a key taken from each one, using a supplied key comparer or the
 * default comparer for the key type.
 */
using System;
using System.Collections.Generic;

namespace RBush
{
    public class ProjectionComparer<TSource, TKey> : IComparer<TSource>
    {
        private readonly Func<TSource, TKey> projection;
        private readonly IComparer<TKey> comparer;

        public ProjectionComparer(Func<TSource, TKey> projection)
            : this(projection, null)
        {
        }

        public ProjectionComparer(Func<TSource, TKey> projection, IComparer<TKey> comparer)
        {
            // A null comparer falls back to Comparer<TKey>.Default.
            this.comparer = comparer ?? Comparer<TKey>.Default;
            this.projection = projection;
        }

        public int Compare(TSource x, TSource y)
        {
            // Nulls sort before any non-null item and two nulls are equal, so the projection never
            // receives null.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            return comparer.Compare(projection(x), projection(y));
        }
    }
}
