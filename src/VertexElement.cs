/*
 * Base part of a mesh element: a fixed four-slot vertex array that loaders fill in place through
 * GetRawData, with VerticesCount saying how many slots are used and ID carrying the element
 * attribute. MeshTriangles calls GetArea and UpdateDerivedData on every element when it refreshes
 * its internals.
 */
namespace LANNOLOR.TriangleMesh.Data
{
    public partial class VertexElement
    {
        /// <summary>
        /// Always four slots; elements with VerticesCount 3 use only the first three.
        /// </summary>
        protected TriNode[] m_pNodes = new TriNode[4];
        protected TriNode[] m_MassCenter;
        protected double m_dXmin;
        protected double m_dXmax;
        protected double m_dYmin;
        protected double m_dYmax;
        protected double m_dZmin;
        protected double m_dZmax;
        protected int m_xpmin;
        protected int m_xpmax;
        protected int m_ypmin;
        protected int m_ypmax;
        protected int m_xres;
        protected int m_yres;
        protected int m_nDeleteValues;
        protected bool m_bCenterNode;
        /// <summary>
        /// 顶点数量
        /// </summary>
        public int VerticesCount { get; protected set; }
        /// <summary>
        /// 标识
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 返回数据成员基本类型
        /// </summary>
        /// <returns></returns>
        public TriNode[] GetRawData()
        {
            // Returns the array itself, so writes made by callers change this element's vertices.
            return m_pNodes;
        }
        /// <summary>
        /// Triangle and Quadrangle give their area; a plain element has none.
        /// </summary>
        public virtual double GetArea()
        {
            return 0;
        }
        /// <summary>
        /// Called by MeshTriangles.UpdateInternals for each element after its area is read.
        /// </summary>
        internal void UpdateDerivedData()
        {
            
        }

    }
}
