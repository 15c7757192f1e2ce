// Stand-in for the maker's binding of J. R. Shewchuk's Triangle
// (LANNOLOR.TriangleMesh.TriangleMeshTesselation): it hands the work on to Triangle 1.6 from
// Debian's package libtriangle-1.6 through P/Invoke.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LANNOLOR.TriangleMesh.TriangleMeshTesselation
{
    /// <summary>
    /// Triangle's input and output, with the lists as managed arrays.
    /// </summary>
    public class TriangulateIOStruct
    {
        public double[] pointlist;
        public double[] pointattributelist;
        public int[] pointmarkerlist;
        public int numberofpoints;
        public int[] trianglelist;
        public double[] triangleattributelist;
        public int numberoftriangles;
        public int[] segmentlist;
        public int[] segmentmarkerlist;
        public int numberofsegments;
        public double[] holelist;
        public int numberofholes;
        public double[] regionlist;
        public int numberofregions;
        public int[] edgelist;
        public int[] edgemarkerlist;
        public int numberofedges;
    }

    public static class TesselationWrapper
    {
        /// <summary>
        /// struct triangulateio of triangle.h, built with REAL = double.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct triangulateio
        {
            public IntPtr pointlist, pointattributelist, pointmarkerlist;
            public int numberofpoints, numberofpointattributes;
            public IntPtr trianglelist, triangleattributelist, trianglearealist, neighborlist;
            public int numberoftriangles, numberofcorners, numberoftriangleattributes;
            public IntPtr segmentlist, segmentmarkerlist;
            public int numberofsegments;
            public IntPtr holelist;
            public int numberofholes;
            public IntPtr regionlist;
            public int numberofregions;
            public IntPtr edgelist, edgemarkerlist, normlist;
            public int numberofedges;
        }

        [DllImport("libtriangle-1.6.so")]
        private static extern void triangulate(string switches, ref triangulateio input, ref triangulateio output, IntPtr vorout);

        [DllImport("libtriangle-1.6.so")]
        private static extern void trifree(IntPtr memptr);

        private static string m_LastErrorMessage = "No error";

        public static string GetLastErrorMessage()
        {
            return m_LastErrorMessage;
        }

        /// <summary>
        /// Triangle ends the whole process on input it refuses, so fewer than three input points
        /// are refused here, with Triangle's message, and Out is left as it is.
        /// </summary>
        public static void Triangulate(string switches, TriangulateIOStruct In, TriangulateIOStruct Out, TriangulateIOStruct vorOut, int flags)
        {
            if (In.numberofpoints < 3)
            {
                m_LastErrorMessage = "Input must have at least three input vertices.";
                return;
            }
            List<GCHandle> pins = new List<GCHandle>();
            try
            {
                triangulateio input = new triangulateio();
                input.numberofpoints = In.numberofpoints;
                input.pointlist = Pin(In.pointlist, pins);
                input.pointattributelist = Pin(In.pointattributelist, pins);
                if (In.pointattributelist != null)
                    input.numberofpointattributes = In.pointattributelist.Length / In.numberofpoints;
                input.pointmarkerlist = Pin(In.pointmarkerlist, pins);
                input.numberofsegments = In.numberofsegments;
                input.segmentlist = Pin(In.segmentlist, pins);
                input.segmentmarkerlist = Pin(In.segmentmarkerlist, pins);
                input.numberofholes = In.numberofholes;
                input.holelist = Pin(In.holelist, pins);
                input.numberofregions = In.numberofregions;
                input.regionlist = Pin(In.regionlist, pins);

                triangulateio output = new triangulateio();
                triangulate(switches, ref input, ref output, IntPtr.Zero);

                Out.numberofpoints = output.numberofpoints;
                Out.pointlist = ToDoubles(output.pointlist, output.numberofpoints * 2);
                Out.pointattributelist = ToDoubles(output.pointattributelist, output.numberofpoints * output.numberofpointattributes);
                Out.pointmarkerlist = ToInts(output.pointmarkerlist, output.numberofpoints);
                Out.numberoftriangles = output.numberoftriangles;
                Out.trianglelist = ToInts(output.trianglelist, output.numberoftriangles * output.numberofcorners);
                Out.triangleattributelist = ToDoubles(output.triangleattributelist, output.numberoftriangles * output.numberoftriangleattributes);
                Out.numberofedges = output.numberofedges;
                Out.edgelist = ToInts(output.edgelist, output.numberofedges * 2);
                Out.edgemarkerlist = ToInts(output.edgemarkerlist, output.numberofedges);

                // holelist and regionlist of output are the input's own pinned arrays.
                foreach (IntPtr p in new[] { output.pointlist, output.pointattributelist, output.pointmarkerlist,
                    output.trianglelist, output.triangleattributelist, output.neighborlist, output.segmentlist,
                    output.segmentmarkerlist, output.edgelist, output.edgemarkerlist, output.normlist })
                {
                    if (p != IntPtr.Zero)
                        trifree(p);
                }
                m_LastErrorMessage = "No error";
            }
            finally
            {
                foreach (GCHandle pin in pins)
                    pin.Free();
            }
        }

        private static IntPtr Pin(Array array, List<GCHandle> pins)
        {
            if (array == null || array.Length == 0)
                return IntPtr.Zero;
            GCHandle pin = GCHandle.Alloc(array, GCHandleType.Pinned);
            pins.Add(pin);
            return pin.AddrOfPinnedObject();
        }

        private static double[] ToDoubles(IntPtr p, int count)
        {
            double[] result = new double[count];
            if (p != IntPtr.Zero && count > 0)
                Marshal.Copy(p, result, 0, count);
            return result;
        }

        private static int[] ToInts(IntPtr p, int count)
        {
            int[] result = new int[count];
            if (p != IntPtr.Zero && count > 0)
                Marshal.Copy(p, result, 0, count);
            return result;
        }
    }
}
