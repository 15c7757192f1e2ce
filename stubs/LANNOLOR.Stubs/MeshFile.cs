// Stand-in for the maker's mesh-file reader (LANNOLOR.Generic.MikeZero.DFS.mesh.MeshFile): it reads
// the .mesh text that MeshTriangles.ExportToMesh writes with 1-based numbering.
using System;
using System.Globalization;
using System.IO;

namespace LANNOLOR.Generic.MikeZero.DFS.mesh
{
    public class MeshFile
    {
        public double[] X { get; private set; }
        public double[] Y { get; private set; }
        public double[] Z { get; private set; }
        public int[] NodeIds { get; private set; }

        /// <summary>
        /// One row of 1-based node numbers per element: three for a triangle, four for a
        /// quadrangle.
        /// </summary>
        public int[][] ElementTable { get; private set; }

        /// <summary>
        /// Header line "node count, projection", a line "number x y z code" per node, a line with
        /// the element count, then "number n1 n2 n3 n4" per element, n4 being 0 for a triangle.
        /// </summary>
        public void Read(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            CultureInfo ci = CultureInfo.InvariantCulture;
            int line = 0;
            int nodeCount = int.Parse(Fields(lines[line++])[0], ci);
            X = new double[nodeCount];
            Y = new double[nodeCount];
            Z = new double[nodeCount];
            NodeIds = new int[nodeCount];
            for (int i = 0; i < nodeCount; i++)
            {
                string[] f = Fields(lines[line++]);
                NodeIds[i] = int.Parse(f[0], ci);
                X[i] = double.Parse(f[1], ci);
                Y[i] = double.Parse(f[2], ci);
                Z[i] = double.Parse(f[3], ci);
            }
            int elementCount = int.Parse(Fields(lines[line++])[0], ci);
            ElementTable = new int[elementCount][];
            for (int i = 0; i < elementCount; i++)
            {
                string[] f = Fields(lines[line++]);
                int count = f.Length > 4 && f[4] != "0" ? 4 : 3;
                ElementTable[i] = new int[count];
                for (int k = 0; k < count; k++)
                    ElementTable[i][k] = int.Parse(f[k + 1], ci);
            }
        }

        private static string[] Fields(string line)
        {
            return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
