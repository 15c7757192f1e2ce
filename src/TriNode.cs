using System;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Triangle node
    /// </summary>
    public class TriNode:IComparable<TriNode>
    {
        /// <summary>
        /// X coordinate
        /// </summary>
        public double x { get; set; }

        /// <summary>
        /// Y coordinate
        /// </summary>
        public double y { get; set; }

        /// <summary>
        /// Z coordinate (triangulation data)
        /// </summary>
        public float z { get; set; }

        /// <summary>
        /// Unique identifier
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TriNode()
        {
        }

        public TriNode(double x, double y, float z, int id)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.ID = id;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TriNode(double x, double y, float z)
            : this(x, y, z, 0)
        {
        }

        /// <summary>
        /// Compare to another node
        /// </summary>
        public int CompareTo(TriNode other)
        {
            // Nodes sort by x, then by y; z and ID play no part, so two nodes at the same point
            // compare equal whatever their depth or ID.
            if (x == other.x) 
                return y.CompareTo(other.y);
            return x.CompareTo(other.x);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TriNode;
            if (other == null)
            {
                return false;
            }
            // Equality uses only x and y, matching CompareTo; a node at (1,2) with z 5 equals one
            // at (1,2) with z 9.
            return this.x == other.x && this.y == other.y;
        }

        public override int GetHashCode()
        {
            // Hash combines only x and y, so it stays consistent with Equals; swapped coordinates
            // such as (1,2) and (2,1) give the same hash.
            return x.GetHashCode() ^ y.GetHashCode();
        }
    }
}
