using System;
using System.Linq;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// 网格中的线段
    /// </summary>
    public class MeshTriangleSegment : IComparable<MeshTriangleSegment>
    {
        /// <summary>
        /// 起始节点
        /// </summary>
        public TriNode First { get; set; }
        /// <summary>
        /// 终止节点
        /// </summary>
        public TriNode Last { get; set; }
        /// <summary>
        /// 中间节点
        /// </summary>
        public TriNode Middle { get; set; }
        /// <summary>
        /// 标识
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 是否为边额约束
        /// </summary>
        public bool IsEdgeConstraint { get; set; }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MeshTriangleSegment()
        {
        }
        /// <summary>
        /// 含参数的构造函数
        /// </summary>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <param name="middle"></param>
        public MeshTriangleSegment(TriNode n1, TriNode n2, TriNode middle)
        {
            Initialize(n1, n2, middle);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize(TriNode n1, TriNode n2, TriNode middle)
        {
            // Endpoints are stored in ascending node order, so the same edge given either way
            // round compares equal.
            if (n1.CompareTo(n2) > 0)
            {
                First = n2;
                Last = n1;
            }
            else
            {
                First = n1;
                Last = n2;
            }
            Middle = middle;
            IsEdgeConstraint = false;
        }
        /// <summary>
        /// 比较
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(MeshTriangleSegment other)
        {
            // Orders by first node, then by last node.
            int nFirstCompare = First.CompareTo(other.First);
            if (nFirstCompare == 0)
            {
                return Last.CompareTo(other.Last);
            }
            return nFirstCompare;
        }
    }
}
