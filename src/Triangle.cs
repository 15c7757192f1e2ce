using System;
using LANNOLOR.TriangleMesh.Data;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Triangle element
    /// </summary>
    public class Triangle : VertexElement
    {
        /// <summary>
        /// Raw statistics triangle and coefficient
        /// </summary>
        protected double m_dA;
        protected double m_dB;
        protected double m_dC;

        /// <summary>
        /// Erase data flags
        /// </summary>
        protected int m_DeleteValueMask;

        /// <summary>
        /// Finite element node additional information, used to extract node
        /// </summary>
        protected TriNode m_pExtraNodes;

        /// <summary>
        /// Get triangle area
        /// </summary>
        /// <returns>Area</returns>
        public override double GetArea()
        {
            // Shoelace formula over the three nodes; the sign depends on winding order, hence the
            // absolute value. Nodes (0,0), (4,0), (0,3) give area 6.
            double dblTriangleArea = 0.5 * (m_pNodes[0].x * (m_pNodes[1].y - m_pNodes[2].y)
                                          + m_pNodes[1].x * (m_pNodes[2].y - m_pNodes[0].y)
                                          + m_pNodes[2].x * (m_pNodes[0].y - m_pNodes[1].y));

            return Math.Abs(dblTriangleArea);
        }

        public Triangle() 
        {
            // Subclasses expect exactly three entries in m_pNodes, as GetArea indexes 0 to 2.
            this.VerticesCount = 3;
        }
    }
}
