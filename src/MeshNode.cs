using System;
using System.Collections.Generic;


namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// MeshNode
    /// </summary>
    public class MeshNode : TriNode
    {
        /// <summary>
        /// Index does not need to be unique, it is connected to the Connectivity Table types
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Elements that use this node; starts empty and is filled by whoever builds the
        /// connectivity.
        /// </summary>
        public List<VertexElement> ConnectElemt { get; private set; }

        private bool m_bOnConstraintEdge;

        public MeshNode(double x, double y, float z, int id)
            : base(x, y, z, id)
        {
            // The list is created here, so ConnectElemt is never null after construction.
            this.ConnectElemt = new List<VertexElement>();
        }
    }
}
