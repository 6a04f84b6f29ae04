// Stand-in for the classic Clipper 6 library (ClipperLib), which is not served here; the real
// clipping and offsetting is handed on to Clipper2. This file: the result tree of contours.
using System.Collections.Generic;

namespace ClipperLib
{
    /// <summary>
    /// One contour of a clipping result with the contours nested directly inside it. Outer
    /// contours sit below the PolyTree, their holes below them, islands inside holes below those.
    /// </summary>
    public class PolyNode
    {
        private readonly List<IntPoint> _contour = new List<IntPoint>();
        private readonly List<PolyNode> _childs = new List<PolyNode>();

        public List<IntPoint> Contour { get { return _contour; } }

        /// <summary>
        /// The list itself: adding to it does not set the child's Parent (as in Clipper 6, only
        /// Clipper.Execute links parents).
        /// </summary>
        public List<PolyNode> Childs { get { return _childs; } }

        public int ChildCount { get { return _childs.Count; } }

        /// <summary>Set by Clipper.Execute when it builds the tree; null for nodes made by hand.</summary>
        internal PolyNode Parent { get; set; }

        /// <summary>
        /// Clipper 6 rule: start at true and flip once per ancestor, the PolyTree included. In a
        /// tree from Execute outer contours (one ancestor, the tree) are not holes, their children
        /// are, and so on by depth parity. A node with no parent at all counts as a hole, exactly
        /// as in Clipper 6.
        /// </summary>
        public bool IsHole
        {
            get
            {
                bool result = true;
                for (PolyNode node = Parent; node != null; node = node.Parent)
                    result = !result;
                return result;
            }
        }
    }

    /// <summary>Root of a clipping result; it has no contour of its own.</summary>
    public class PolyTree : PolyNode
    {
    }
}
