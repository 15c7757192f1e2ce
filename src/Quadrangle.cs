using System;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Quadrangle
    /// </summary>
    public class Quadrangle : VertexElement
    {
        /// <summary>
        /// Raw statistics quadrangle coefficient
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
        /// Get quadrangle area
        /// </summary>
        /// <returns>Area</returns>
        public override double GetArea()
        { 
            // Shoelace formula for nodes taken in order 0-1-2-3; it is exact only when the nodes
            // run round the outline without crossing. A 2 by 3 rectangle gives 6.
            double dblQuadrangleArea = 0.5 * (m_pNodes[0].x * (m_pNodes[1].y - m_pNodes[3].y) 
                                          + m_pNodes[1].x * (m_pNodes[2].y - m_pNodes[0].y) 
                                          + m_pNodes[2].x * (m_pNodes[3].y - m_pNodes[1].y) 
                                          + m_pNodes[3].x * (m_pNodes[0].y - m_pNodes[2].y));

            return Math.Abs(dblQuadrangleArea);
        }

        public Quadrangle() 
        {
            // GetArea reads m_pNodes 0 to 3, so four nodes must be present.
            this.VerticesCount = 4;
        }
    }
}
