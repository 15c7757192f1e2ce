/*
 * Turns the polygon list into one space-separated text and rebuilds it from that text, with arcs
 * stored as positions in Root.MeshArcList rather than as arc data. Root must be set, and its arc
 * list loaded in the same order, before either direction runs. ToString and FromString walk the
 * fields in one fixed order, so a field added to one must go to the same place in the other.
 * FromString also resolves each polygon's start and end arcs from their stored ids.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshPolygonList : List<MeshPolygon>
    {
        /// <summary>
        /// Owner whose MeshArcList supplies the arc positions; both ToString and FromString
        /// dereference it.
        /// </summary>
        public MeshEditData Root { get; set; }
        public void FromString(string csMeshPolygonList)
        {
            if (csMeshPolygonList.Length <= 0)
                return;
            string[] aStrings = csMeshPolygonList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            MeshArcList allArcs = Root.MeshArcList;
            int iPos = 0;
            // iPos is one cursor through all tokens and advances once per field, so a single
            // missing or extra token shifts every later field and polygon.
            int iPolygonCount = int.Parse(aStrings[iPos++]);
            for (int i = 0; i < iPolygonCount; i++)
            {
                MeshPolygon po = new MeshPolygon();
                int Namelength = int.Parse(aStrings[iPos++]);
                po.Name = aStrings[iPos++];
                po.x = double.Parse(aStrings[iPos++]);
                po.y = double.Parse(aStrings[iPos++]);
                po.MeshType = int.Parse(aStrings[iPos++]);
                po.ProtectMesh = Convert.ToBoolean(int.Parse(aStrings[iPos++]));
                po.StartArcID = int.Parse(aStrings[iPos++]);
                po.EndArcID = int.Parse(aStrings[iPos++]);
                // Colors are stored as the signed 32-bit ARGB value that ToArgb writes.
                po.ColorOutline = Color.FromArgb(int.Parse(aStrings[iPos++]));
                po.ColorFill = Color.FromArgb(int.Parse(aStrings[iPos++]));
                po.Thickness = int.Parse(aStrings[iPos++]);
                po.LocalMaximumArea = Convert.ToBoolean(int.Parse(aStrings[iPos++]));
                po.MaximumArea = double.Parse(aStrings[iPos++]);
                po.QuadType = int.Parse(aStrings[iPos++]);
                po.QuadConstraint = Convert.ToBoolean(int.Parse(aStrings[iPos++]));
                po.QuadLengthS = double.Parse(aStrings[iPos++]);
                po.QuadLengthT = double.Parse(aStrings[iPos++]); 
                po.PointsCount = int.Parse(aStrings[iPos++]);
                po.ElementsCount = int.Parse(aStrings[iPos++]);
                po.Interval_Nt = int.Parse(aStrings[iPos++]);
                po.IsSeperated = Convert.ToBoolean(int.Parse(aStrings[iPos++]));
                po.Quad_interpolationType = int.Parse(aStrings[iPos++]);
                po.Quad_nExtrapolateBeyondConvexHull = int.Parse(aStrings[iPos++]);
                po.Quad_boundingWindowSize = double.Parse(aStrings[iPos++]);
                po.Quad_nPvalue = int.Parse(aStrings[iPos++]);
                po.Quad_nQvalue = int.Parse(aStrings[iPos++]);
                po.Quad_nSetValues = int.Parse(aStrings[iPos++]);
                po.Quad_maxDistance = double.Parse(aStrings[iPos++]);
                int arcCount = int.Parse(aStrings[iPos++]);
                // set arcs
                for (int j = 0; j < arcCount; j++)
                {
                    // Each token is a position in the shared arc list, so polygons hold the same
                    // MeshArc objects as Root rather than copies.
                    int index = int.Parse(aStrings[iPos++]);
                    po.ArcList.Add(allArcs[index]);
                }

                // An id of -1, or one not below the arc count, leaves StartArc unset; otherwise
                // StartArcIndex records where that arc sits in this polygon's own ArcList and
                // StartArcVers its vertex count.
                if (po.StartArcID != -1 && po.StartArcID < allArcs.Count)
                    po.StartArc = allArcs[po.StartArcID];
                po.StartArcIndex = po.ArcList.IndexOf(po.StartArc);
                if (po.StartArc != null)
                    po.StartArcVers = po.StartArc.verticies.Count;

                if (po.EndArcID != -1 && po.EndArcID < allArcs.Count)
                    po.EndArc = allArcs[po.EndArcID];
                po.EndArcIndex = po.ArcList.IndexOf(po.EndArc);
                if (po.EndArc != null)
                    po.EndArcVers = po.EndArc.verticies.Count;

                this.Add(po);
            }

        }
        public override string ToString()
        {
            StringBuilder csFile = new StringBuilder();
            csFile.Append(this.Count + " ");
            foreach (MeshPolygon po in this)
            {
                // The name follows its length; FromString reads the length and then takes the name
                // as the next token.
                csFile.Append(po.Name.Length + " " + po.Name + " ");
                csFile.Append(po.x + " " + po.y + " ");
                csFile.Append(po.MeshType + " " + Convert.ToInt32(po.ProtectMesh) + " ");
                csFile.Append(po.StartArcID + " " + po.EndArcID + " ");
                csFile.Append(po.ColorOutline.ToArgb() + " " + po.ColorFill.ToArgb() + " ");
                csFile.Append(po.Thickness + " ");
                csFile.Append(Convert.ToInt32(po.LocalMaximumArea) + " " + po.MaximumArea + " ");
                csFile.Append(po.QuadType + " " + Convert.ToInt32(po.QuadConstraint) + " ");
                csFile.Append(po.QuadLengthS + " " + po.QuadLengthT + " ");
                csFile.Append(po.PointsCount + " " + po.ElementsCount + " ");
                csFile.Append(po.Interval_Nt + " " + Convert.ToInt32(po.IsSeperated) + " ");
                csFile.Append(po.Quad_interpolationType + " " + po.Quad_nExtrapolateBeyondConvexHull + " ");
                csFile.Append(po.Quad_boundingWindowSize + " " + po.Quad_nPvalue + " ");
                csFile.Append(po.Quad_nQvalue + " " + po.Quad_nSetValues + " ");
                csFile.Append(po.Quad_maxDistance + " ");
                csFile.Append(po.ArcList.Count + " ");
                foreach (var arc in po.ArcList)
                {
                    csFile.Append(Root.MeshArcList.IndexOf(arc) + " ");
                }

                // Polygons are separated by a newline with none after the last; on reading, the
                // newline stays joined to the next name-length token, which int.Parse accepts as
                // leading white space.
                if (po != this[Count - 1])
                    csFile.Append("\n");
            }
            return csFile.ToString();
        }

        /// <summary>
        /// Produces "0 " for any list, because the count written is the literal 0 and the loop
        /// appends nothing.
        /// </summary>
        public string InterpolationToString()
        {
            StringBuilder csResult = new StringBuilder();
            csResult.Append(0 + " ");
            foreach (MeshPolygon po in this)
            {
            }

            return csResult.ToString();

        }
    }
}
