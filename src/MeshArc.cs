/*
 * A mesh arc made of start and end MeshPoints, the intermediate vertices, the integer a and
 * related arcs. MeshArcList converts it to and from text.
 */
using System.Collections.Generic;

namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshArc
    {
        protected ArcType m_ArcType;
        protected double m_IsoValue;

        public MeshPoint first { get; set; }
        public MeshPoint last { get; set; }
        public List<MeshPoint> verticies { get; private set; }
        public int a { get; set; }
        public List<MeshArc> aindex { get; private set; }

        /// <summary>
        /// Both lists start empty, so MeshArcList.FromString can add vertices without checking for
        /// null.
        /// </summary>
        public MeshArc()
        {
            verticies = new List<MeshPoint>();
            aindex = new List<MeshArc>();
        }
    }
}
