/*
 * Builds the input structure for the native triangulator from mesh arcs, hole seeds and region
 * seeds, runs TesselationWrapper.Triangulate and returns the filled output structure. Both
 * overloads lay out points and boundary segments the same way: each arc adds its first node and
 * its inner vertices, with one segment per point. The switch string comes from the static
 * TriangulationOptions.Switches, using the angle, area and element limit held in static fields.
 * SetParameters therefore changes those values for every later call in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNOLOR.TriangleMesh.TriangleMeshTesselation;

namespace LANNOLOR.TriangleMesh.Data
{
    public static class Tesselation
    {
        /// <summary>
        /// Read by both Triangulate overloads; set by the static constructor and replaced only
        /// through SetParameters.
        /// </summary>
        private static float m_MinimumAngle;
        private static double m_MaximumTriangleArea;
        private static int m_MaxNumElements;

        /// <summary>
        /// Defaults are a 26 degree minimum angle, area 50 and 10000 elements, which differ from
        /// the TriangulationOptions constructor defaults.
        /// </summary>
        static Tesselation()
        {
            m_MinimumAngle = 26.0f;
            m_MaximumTriangleArea = 50.0;
            m_MaxNumElements = 10000;
        }

        /// <summary>
        /// Overwrites all three values at once with no range checks.
        /// </summary>
        public static void SetParameters(float minAngle, double maxTriangleArea, int maxNumElements)
        {
            m_MinimumAngle = minAngle;
            m_MaximumTriangleArea = maxTriangleArea;
            m_MaxNumElements = maxNumElements;
        }

        /// <summary>
        /// Meshes one boundary polygon whose arcs must come in ring order, since consecutive point
        /// indices are joined by segments. Each arc's end node is not added; it is taken to be the
        /// next arc's first node. No error message is read after the native call.
        /// </summary>
        public static TriangulateIOStruct Triangulate(TriangulationOptions.MODE option, MeshPolygon polyBnds, List<MeshPoint> holes)
        {
            TriangulateIOStruct In = new TriangulateIOStruct();
            TriangulateIOStruct Out = new TriangulateIOStruct();

            // Arcs with 2 and 0 inner vertices give 3 + 1 = 4 points, and the same number of
            // segments.
            int point_number = Enumerable.Sum(polyBnds.ArcList, arc => arc.verticies.Count + 1);
            int index = 0;
            In.numberofpoints = point_number;
            In.pointlist = new double[In.numberofpoints * 2];
            In.pointattributelist = new double[In.numberofpoints];
            In.pointmarkerlist = new int[In.numberofpoints];
            In.numberofsegments = point_number;
            In.segmentlist = new int[In.numberofsegments * 2];
            // Segment markers are never filled below, so every entry stays 0.
            In.segmentmarkerlist = new int[In.numberofsegments];

            In.numberofregions = 1;      //  1 region
            In.regionlist = new double[4];    // each region has four member, x, y, attribute, maximum area constraint.
            In.regionlist[0] = polyBnds.x;        // x of the region.
            In.regionlist[1] = polyBnds.y;    // y of the region.
            In.regionlist[2] = 0;       //  Attribute index is 0
            // The polygon's own MaximumArea is used only when LocalMaximumArea is set; otherwise
            // -1 is passed.
            In.regionlist[3] = polyBnds.LocalMaximumArea ? polyBnds.MaximumArea : -1;      //  Maximum triangle area at each point in the region.

            // point_number is reused here as the index of the current arc's first point.
            point_number = 0;
            for (int i=0; i<polyBnds.ArcList.Count; i++)
            {
                MeshArc arc = polyBnds.ArcList[i];
                int count = arc.verticies.Count + 1;

                //push back the first node
                In.pointlist[2 * index] = arc.first.x;
                In.pointlist[2 * index + 1] = arc.first.y;
                In.pointattributelist[index] = 0;
                In.pointmarkerlist[index] = arc.first.a;

                In.segmentlist[index * 2] = index;
                // The first node links to the next point; with no inner vertices this points at
                // the following arc's first point, and the last arc's at the first arc's.
                In.segmentlist[index * 2 + 1] = (point_number + 1) % In.numberofpoints;

                index++;

                //inner nodes
                for (int j = 0; j < arc.verticies.Count; j++)
                {
                    In.pointlist[index * 2] = arc.verticies[j].x;
                    In.pointlist[index * 2 + 1] = arc.verticies[j].y;
                    In.pointattributelist[index] = 0;
                    In.pointmarkerlist[index] = arc.verticies[j].a;

                    In.segmentlist[index * 2] = index;
                    // For an arc starting at index 0 with 2 inner vertices (count 3), the links
                    // are 0→1, 1→2 and 2→(0 + 3 % 3) = 0. The arc's last inner vertex is therefore
                    // joined back to that arc's first point.
                    In.segmentlist[index * 2 + 1] = point_number + ((j + 2) % count);
                    index++;
                }

                point_number += count;
            }
            
            #region Holes

            // Holes are given as seed points only; with null or empty holes the hole fields are
            // not set.
            if (holes != null && holes.Count > 0)
            {
                In.numberofholes = holes.Count;
                In.holelist = new double[In.numberofholes * 2];

                for (int i = 0; i < In.numberofholes; i++)
                {
                    In.holelist[i * 2] = holes[i].x;
                    In.holelist[i * 2 + 1] = holes[i].y;
                }
            }

            #endregion

            // Uses the static Switches, so a command line stored in a TriangulationOptions object
            // never applies here.
            string strSwitches = TriangulationOptions.Switches(option, m_MinimumAngle, m_MaximumTriangleArea, m_MaxNumElements);

            #region Triangulate

            TesselationWrapper.Triangulate(strSwitches, In, Out, null, 0);
            return Out;

            #endregion
        }

        /// <summary>
        /// Meshes all arcs together, treating polygons with MeshType 1 as hole seeds and every
        /// other polygon as a region seed. Only the count of pointList is read, and it sizes the
        /// point and segment arrays. The arcs' total of first nodes plus inner vertices must not
        /// exceed that count, or the array writes go out of range.
        /// </summary>
        public static TriangulateIOStruct Triangulate(TriangulationOptions.MODE option, MeshPointList pointList,
            MeshArcList arcList, MeshPolygonList polyList, ref string msg)
        {
            TriangulateIOStruct In = new TriangulateIOStruct();
            TriangulateIOStruct Out = new TriangulateIOStruct();

            //First set the input points
            In.numberofpoints = pointList.Count;
            In.pointlist = new double[In.numberofpoints * 2];
            In.pointattributelist = new double[In.numberofpoints];
            In.pointmarkerlist = new int[In.numberofpoints];

            int point_number = pointList.Count();
            In.numberofsegments = point_number;

            In.segmentlist = new int[In.numberofsegments * 2];
            In.segmentmarkerlist = new int[In.numberofsegments];

            int index = 0;
            int pointnumber = 0;
            //create segmentlist and pointlist
            for (int i = 0; i < arcList.Count; i++)
            {
                MeshArc thisarc = arcList[i];
                int count = thisarc.verticies.Count + 1;

                In.pointlist[2 * index] = thisarc.first.x;
                In.pointlist[2 * index + 1] = thisarc.first.y;
                In.pointattributelist[index] = 0;
                In.pointmarkerlist[index] = thisarc.first.a;

                In.segmentlist[2 * index] = index;
                // Same linking rule as the single-polygon overload; the index after the last point
                // wraps to 0.
                In.segmentlist[index * 2 + 1] = (pointnumber + 1) % In.numberofpoints;

                index++;

                //inner nodes
                for (int j = 0; j < thisarc.verticies.Count; j++)
                {
                    In.pointlist[index * 2] = thisarc.verticies[j].x;
                    In.pointlist[index * 2 + 1] = thisarc.verticies[j].y;
                    In.pointattributelist[index] = 0;
                    In.pointmarkerlist[index] = thisarc.verticies[j].a;

                    In.segmentlist[index * 2] = index;

                    In.segmentlist[index * 2 + 1] = pointnumber + ((j + 2) % count);
                    index++;
                }

                pointnumber += count;

            }

            //First solve holes, be sure do this before regions
            List<MeshPolygon> holes = polyList.FindAll(p => p.MeshType == 1);
            if (holes != null && holes.Count > 0)
            {
                In.numberofholes = holes.Count;
                In.holelist = new double[In.numberofholes * 2];

                for (int i = 0; i < holes.Count; i++)
                {
                    In.holelist[i * 2] = holes[i].x;
                    In.holelist[i * 2 + 1] = holes[i].y;
                }
            }

            //Then solve regions
            List<MeshPolygon> regions = polyList.FindAll(p => p.MeshType != 1);
            if (regions != null && regions.Count > 0)
            {
                In.numberofregions = regions.Count;

                In.regionlist = new double[In.numberofregions * 4];
                for (int i = 0; i < regions.Count; i++)
                {
                    In.regionlist[i * 4] = regions[i].x;        // x  of the region.
                    In.regionlist[i * 4 + 1] = regions[i].y;    // y  of the region.
                    // The attribute is the region's position among non-hole polygons, not its
                    // place in polyList: [A, hole, B] gives A 0 and B 1.
                    In.regionlist[i * 4 + 2] = i;               // attirbute index of the region.
                    In.regionlist[i * 4 + 3] = regions[i].LocalMaximumArea ? regions[i].MaximumArea : -1;
                    //Maximum triangle area at each point in the region.
                }
            }

            string strSwitches = TriangulationOptions.Switches(option, m_MinimumAngle, m_MaximumTriangleArea, m_MaxNumElements);

            #region Triangulate

            TesselationWrapper.Triangulate(strSwitches, In, Out, null, 0);

            string lastError = TesselationWrapper.GetLastErrorMessage();
            // An empty message, or "no error" in any letter case, counts as success and leaves msg
            // as the caller passed it.
            if (!string.IsNullOrEmpty(lastError) && lastError.ToLowerInvariant() != "no error")
            {
                msg = lastError;
            }

            return Out;

            #endregion
        }
    }
}
