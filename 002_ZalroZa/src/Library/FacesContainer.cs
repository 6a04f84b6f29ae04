/*
 * Sorts TCFace objects into top, bottom and side sets. GetAllFaces merges them into a new set, and
 * Absorb copies another container's faces into the matching sets.
 */
using System.Collections.Generic;

namespace ZalroZa.Library
{
    internal class FacesContainer
    {
        public HashSet<TCFace> TopFaces = new HashSet<TCFace>();
        public HashSet<TCFace> BottomFaces = new HashSet<TCFace>();
        public HashSet<TCFace> SideFaces = new HashSet<TCFace>();

        public HashSet<TCFace> GetAllFaces()
        {
            var allfaces = new HashSet<TCFace>();
            foreach (var face in TopFaces)
            {
                allfaces.Add(face);
            }
            foreach (var face in BottomFaces)
            {
                allfaces.Add(face);
            }
            foreach (var face in SideFaces)
            {
                allfaces.Add(face);
            }
            return allfaces;
        }

        /// <summary>
        /// The source container is left unchanged. TCFace defines no equality of its own, so a set
        /// skips only an instance it already holds.
        /// </summary>
        public void Absorb(FacesContainer container)
        {
            foreach (var face in container.TopFaces)
            {
                TopFaces.Add(face);
            }
            foreach (var face in container.BottomFaces)
            {
                BottomFaces.Add(face);
            }
            foreach (var face in container.SideFaces)
            {
                SideFaces.Add(face);
            }
        }

        /// <summary>
        /// A face held in two sets is counted twice here, but GetAllFaces returns it once.
        /// </summary>
        public int Count { get { return TopFaces.Count + BottomFaces.Count + SideFaces.Count; } }
    }
}
