/*
 * A mesh vertex with x and y coordinates, a float z, the integer a, a node flag, two double
 * fields, and lists of arcs. Equality, hashing and ordering use only x and y.
 */
using System;
using System.Collections.Generic;

namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshPoint : IComparable<MeshPoint>
    {
        public double x { get; set; }
        public double y { get; set; }
        public float z { get; set; }
        public int a { get; set; }
        public bool node { get; set; }
        public double m_dSieta { get; set; }
        public double m_dLenda { get; set; }
        /// <summary>
        /// MeshArcList.FromString adds an arc here once for each role the point plays. For example,
        /// a closed arc whose first and last are the same point is added to that point's list
        /// twice.
        /// </summary>
        public List<MeshArc> arcs { get; private set; }
        public List<MeshArc> ConnectedArcs { get; private set; }

        public MeshPoint()
        {
            arcs = new List<MeshArc>();
            ConnectedArcs = new List<MeshArc>();
        }

        #region compare mesh points

        /// <summary>
        /// Uses exact double comparison and ignores z and a. Points (1, 2) with z = 0 and (1, 2)
        /// with z = 9 are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeshPoint otherPoint = obj as MeshPoint;
            if (otherPoint == null)
                return false;
            else
                return (x == otherPoint.x && y == otherPoint.y);
        }

        /// <summary>
        /// Uses the same two fields as Equals, so equal points always produce equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode();
        }

        /// <summary>
        /// Orders by x, then by y when x is equal. For example, (1, 5) comes before (2, 0), and (1,
        /// 3) comes before (1, 5).
        /// </summary>
        public int CompareTo(MeshPoint other)
        {
            if (x == other.x)
                return y.CompareTo(other.y);
            return x.CompareTo(other.x);
        }

        #endregion
    }
}
