using System;
using System.Collections.Generic;
using System.Drawing;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// use for mesh genertion
    /// 
    /// </summary>
    public class MeshPolygon : IComparable<MeshPolygon>
    {
        /// <summary>
        /// Declared here but not read or written anywhere in this class.
        /// </summary>
        protected bool m_bRefine = false;

        #region Property and filed 

        /// <summary>
        /// seed point always inside polygon
        /// </summary>
        public double x { get; set; }

        /// <summary>
        /// seed point always inside polygon
        /// </summary>
        public double y { get; set; }

        /// <summary>
        /// true : use defined max area in local area
        /// fasle : use defined max area in whole domain
        /// </summary>
        public bool LocalMaximumArea { get; set; }

        /// <summary>
        /// Limit applied to the local area or the whole domain depending on LocalMaximumArea.
        /// </summary>
        public double MaximumArea { get; set; }


        /// <summary>
        /// 0 : normal mesh
        /// 1 : Quad mesh
        /// </summary>
        public int MeshType { get; set; }

        /// <summary>
        /// true : mesh if protected,recover old mesh
        /// false: remesh
        /// </summary>
        public bool ProtectMesh { get; set; }

        // quad meshing parameter
        public int QuadType { get; set; }
        public bool QuadConstraint { get; set; }
        public double QuadLengthS { get; set; }
        public double QuadLengthT { get; set; }

        /// <summary>
        /// visualization
        /// </summary>
        public Color ColorOutline { get; set; }

        public Color ColorFill { get; set; }

        public int Thickness { get; set; }

        // just for file version 1.6.0.0 or later
        public int StartArcIndex { get; set; }

        public int EndArcIndex { get; set; }

        public int StartArcID { get; set; }

        public int EndArcID { get; set; }

        public MeshArc StartArc { get; set; }
        public MeshArc EndArc { get; set; }

        public int StartArcVers { get; set; }

        public int EndArcVers { get; set; }

        public int Quad_interpolationType { get; set; }
        public int Quad_nSetValues { get; set; }
        public double Quad_maxDistance { get; set; }
        public int Quad_nExtrapolateBeyondConvexHull { get; set; }
        public double Quad_boundingWindowSize { get; set; }
        public int Quad_nPvalue { get; set; }
        public int Quad_nQvalue { get; set; }
        

        public MeshArcList ArcList { get; private set; }

        public List<MeshBox> Boxes { get; private set; }

        public List<MeshBox> InvalidBoxList { get; private set; }

        public int PointsCount
        {
            get;
            set;
        }

        public int ElementsCount
        {
            get;
            set;
        }

        public int Interval_Nt { get; set; } /*interval path segements in Nt*/
        
        /// <summary>
        /// 跟矩形关联的几个 临时变量
        /// </summary>
        public bool IsSeperated { get; set; }

        public MeshArc NewArc
        {
            get;
            set;
        }

        public List<MeshArc> NewArcs { get; private set; }
        public List<MeshPoint> SouthPolyline { get; private set; }
        public List<MeshPoint> NorthPolyline { get; private set; }
        public List<MeshPoint> WestPolyline { get; private set; }
        public List<MeshPoint> EastPolyline { get; private set; }

        public SortedSet<MeshPoint> DisposePoints { get; private set; }

        public bool IsGenerated { get; set; }
        /// <summary>
        /// only valid while is Generated
        /// </summary>
        public int InternalPointsCount { get; set; }

        public List<MeshPoint> Points { get; private set; }

        public List<int> Elements { get; private set; }


        public List<int> NewArcPointIdList { get; private set; }

        /// <summary>
        /// use flag whether mesh is protected
        /// </summary>
        public bool IsProtected { get; set; }

        public List<VertexElement> TriElements { get; set; }
        public int NoTriElements { get; set; }

        public string Name { get; set; }


        #endregion

        #region ctr
        /// <summary>
        /// Only ArcList is created; the other list properties stay null until something else
        /// assigns them.
        /// </summary>
        public MeshPolygon()
        {
            ArcList = new MeshArcList();
        }

        #endregion

        /// <summary>
        /// Two polygons count as equal when their seed points match exactly, whatever their arcs or
        /// settings.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeshPolygon p = obj as MeshPolygon;
            if (p == null)
                return false;

            return x == p.x && y == p.y;
        }

        /// <summary>
        /// Agrees with Equals because only the seed coordinates feed the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode();
        }

        /// <summary>
        /// Orders by seed x, then by seed y when x values are equal, matching Equals; a null
        /// argument throws.
        /// </summary>
        public int CompareTo(MeshPolygon other)
        {
            if (this.x == other.x)
                return this.y.CompareTo(other.y);

            return this.x.CompareTo(other.x);
        }




    }

}
