using LANNOLOR.TriangleMesh.Data;
using Xunit;

namespace LANNOLOR.TriangleMesh.Data.Tests
{
    public class MeshFileTests
    {
        static readonly float[] Cells = { 1, 2, 3, 4, 5, 6 };

        static string[][] Export(MeshTriangles mesh, string file)
        {
            mesh.ExportToMesh(file, "UTM-33", 1);
            return File.ReadAllLines(file).Select(l => l.Split(' ')).ToArray();
        }

        [Fact]
        public void ExportedMeshesLoadBackAsTheyWere()
        {
            string folder = Domain.TempFolder();
            var quads = new MeshTriangles();
            quads.CreateQuadrangleMeshFromDfs2(0, 0, 3, 2, 5, 10, 0, -1, Cells);
            var data = new MeshEditData();
            var square = Domain.AddPolygon(data, "Square", 5, 5, Domain.AddSquare(data, 0, 0, 10));
            Tesselation.SetParameters(26, 5, 10000);
            var triangles = new MeshTriangles();
            triangles.FromTriangulateIOStruct(square, new List<MeshPoint>());

            foreach (var mesh in new[] { quads, triangles })
            {
                string[][] first = Export(mesh, Path.Combine(folder, "first.mesh"));
                var loaded = new MeshTriangles();
                loaded.LoadMesh(Path.Combine(folder, "first.mesh"));
                string[][] second = Export(loaded, Path.Combine(folder, "second.mesh"));

                int nodes = mesh.Nodes.Count;
                Assert.Equal(first.Length, second.Length);
                Assert.Equal(first.Skip(1).Take(nodes).Select(l => string.Join(" ", l.Take(4))), second.Skip(1).Take(nodes).Select(l => string.Join(" ", l.Take(4))));
                Assert.Equal(second.Skip(1).Take(nodes).Select(l => l[0]), second.Skip(1).Take(nodes).Select(l => l[4]));
                Assert.Equal(first.Skip(nodes + 1).Select(l => string.Join(" ", l)), second.Skip(nodes + 1).Select(l => string.Join(" ", l)));
            }
        }

        [Fact]
        public void GridNodesAverageTheirCellsAndFollowTheRotation()
        {
            var mesh = new MeshTriangles();
            mesh.CreateQuadrangleMeshFromDfs2(0, 0, 3, 2, 5, 10, 0, -1, Cells);
            float Z(int i, int j) => mesh.Nodes[j * 4 + i].z;

            Assert.Equal(12, mesh.Nodes.Count);
            Assert.Equal((1 + 2 + 4 + 5) / 4f, Z(1, 1));
            Assert.Equal((2 + 3 + 5 + 6) / 4f, Z(2, 1));
            Assert.Equal((1 + 4) / 2f, Z(0, 1));
            Assert.Equal((3 + 6) / 2f, Z(3, 1));
            Assert.Equal((4 + 5) / 2f, Z(1, 2));
            Assert.Equal((2 + 3) / 2f, Z(2, 0));
            foreach (var (i, j) in new[] { (0, 0), (2, 0), (0, 1), (2, 1) })
                Assert.Equal(Cells[j * 3 + i], (Z(i, j) + Z(i + 1, j) + Z(i, j + 1) + Z(i + 1, j + 1)) / 4, 5);
            Assert.All(mesh.Elements, e => Assert.Equal(50, e.GetArea(), 9));

            var rotated = new MeshTriangles();
            rotated.CreateQuadrangleMeshFromDfs2(100, 200, 3, 2, 5, 10, 90, -1, Cells);
            Assert.Equal(100, rotated.Nodes[1].x, 9);
            Assert.Equal(195, rotated.Nodes[1].y, 9);
            Assert.Equal(110, rotated.Nodes[4].x, 9);
            Assert.Equal(200, rotated.Nodes[4].y, 9);
        }

        [Fact]
        public void ElementAreasFollowTheirNodes()
        {
            var triangle = new Triangle();
            var t = triangle.GetRawData();
            (t[0], t[1], t[2]) = (new TriNode(0, 0, 0), new TriNode(0, 3, 0), new TriNode(4, 0, 0));
            Assert.Equal(6, triangle.GetArea());
            var quadrangle = new Quadrangle();
            var q = quadrangle.GetRawData();
            (q[0], q[1], q[2], q[3]) = (new TriNode(1, 1, 0), new TriNode(3, 1, 0), new TriNode(3, 4, 0), new TriNode(1, 4, 0));
            Assert.Equal(6, quadrangle.GetArea());
        }
    }
}
