using System.Globalization;
using LANNOLOR.TriangleMesh.Data;
using Xunit;

namespace LANNOLOR.TriangleMesh.Data.Tests
{
    public class TriangulationTests
    {
        static double Area(MeshTriangles mesh) => mesh.Elements.Sum(e => e.GetArea());

        static double CentroidX(VertexElement e) => e.GetRawData().Take(e.VerticesCount).Average(n => n.x);

        [Fact]
        public void PolygonIsMeshedWithinTheAreaLimitAndItsIslandLeftOut()
        {
            var data = new MeshEditData();
            var square = Domain.AddPolygon(data, "Square", 5, 5, Domain.AddSquare(data, 0, 0, 10));
            Tesselation.SetParameters(26, 5, 10000);
            var mesh = new MeshTriangles();
            mesh.FromTriangulateIOStruct(square, new List<MeshPoint>());

            Assert.Equal(100, Area(mesh), 6);
            Assert.All(mesh.Elements, e => Assert.True(e.GetArea() <= 5 + 1e-9));
            Assert.All(mesh.Elements, e => Assert.All(e.GetRawData().Take(3), n => Assert.Contains(e, ((MeshNode)n).ConnectElemt)));
            Assert.Equal(mesh.Elements.Count, mesh.PolygonIndex.Count);
            Assert.NotEmpty(mesh.EdgeConstraint);

            var withIsland = Domain.AddPolygon(data, "WithIsland", 1, 1, square.ArcList[0], Domain.AddSquare(data, 3, 3, 4));
            // Added to the same mesh, the new elements use their own nodes.
            mesh.FromTriangulateIOStruct(withIsland, new List<MeshPoint> { new MeshPoint { x = 5, y = 5 } });
            Assert.Equal(100 + 84, Area(mesh), 6);
        }

        [Fact]
        public void ListsGiveRegionAttributesAndCutOutHolePolygons()
        {
            var data = new MeshEditData();
            var outer = Domain.AddSquare(data, 0, 0, 10);
            var island = Domain.AddSquare(data, 3, 3, 4);
            var second = Domain.AddSquare(data, 20, 0, 10);
            Domain.AddPolygon(data, "Outer", 1, 1, outer, island);
            Domain.AddPolygon(data, "Island", 5, 5, island).MeshType = 1;
            Domain.AddPolygon(data, "Second", 25, 5, second);
            Tesselation.SetParameters(26, 5, 10000);
            string msg = "";
            data.MeshTriangles.FromTriangulateIOStruct(data.MeshPointList, data.MeshArcList, data.MeshPolygonList, ref msg);

            var mesh = data.MeshTriangles;
            Assert.Equal("", msg);
            Assert.Equal(184, Area(mesh), 6);
            for (int i = 0; i < mesh.Elements.Count; i++)
                Assert.Equal(CentroidX(mesh.Elements[i]) < 10 ? 0 : 1, mesh.PolygonIndex[i]);
        }

        [Fact]
        public void StraightArcsAtMapCoordinatesCloseOnTheFirstPoint()
        {
            var data = new MeshEditData();
            foreach (var (x, y) in new[] { (0.0, 0.0), (10.0, 0.0), (10.0, 10.0), (0.0, 10.0) })
                data.MeshPointList.Add(new MeshPoint { x = 500000.1 + x, y = 6200000.1 + y, a = 1 });
            for (int i = 0; i < 4; i++)
                data.MeshArcList.Add(new MeshArc { first = data.MeshPointList[i], last = data.MeshPointList[(i + 1) % 4], a = 1 });
            var polygon = Domain.AddPolygon(data, "Map", 500005, 6200005, data.MeshArcList.ToArray());
            Tesselation.SetParameters(26, 5, 10000);
            var mesh = new MeshTriangles();
            mesh.FromTriangulateIOStruct(polygon, new List<MeshPoint>());
            string msg = "";
            data.MeshTriangles.FromTriangulateIOStruct(data.MeshPointList, data.MeshArcList, data.MeshPolygonList, ref msg);

            foreach (var m in new[] { mesh, data.MeshTriangles })
            {
                Assert.Equal(100, Area(m), 6);
                Assert.All(data.MeshPointList, p => Assert.Contains(m.Nodes, n => n.x == p.x && n.y == p.y));
            }
        }

        [Fact]
        public void EmptyPointListReturnsTheErrorAndNoMesh()
        {
            var data = new MeshEditData();
            string msg = "";
            data.MeshTriangles.FromTriangulateIOStruct(data.MeshPointList, data.MeshArcList, data.MeshPolygonList, ref msg);
            Assert.Contains("three input vertices", msg);
            Assert.Empty(data.MeshTriangles.Nodes);
            Assert.Empty(data.MeshTriangles.Elements);
        }

        [Fact]
        public void SwitchesFollowTheCommandLineOrTheMode()
        {
            var options = new TriangulationOptions { UseCommandLine = true, CommandLine = "pq30" };
            foreach (TriangulationOptions.MODE mode in Enum.GetValues(typeof(TriangulationOptions.MODE)))
                Assert.Equal("pq30", options.Switches(mode));
            options.UseCommandLine = false;
            Assert.Equal("", options.Switches((TriangulationOptions.MODE)99));
            Assert.Equal("", TriangulationOptions.Switches((TriangulationOptions.MODE)99, 26, 50, 10000));

            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("pzAaenq26.50a0.500000000VS100", TriangulationOptions.Switches(TriangulationOptions.MODE.TRIANGULATION_MODE, 26.5f, 0.5, 100));
                Assert.Equal("pzAaenq26.00a100.000000000VS100000", options.Switches(TriangulationOptions.MODE.TRIANGULATION_MODE));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
