/*
 * Builds test domains in a MeshEditData. A closed arc's corners become points, and the arc starts
 * and ends at the first corner and keeps the rest as vertices. Polygons group arcs with an inner
 * point, and each test gets its own temporary folder for files.
 */
using LANNOLOR.TriangleMesh.Data;
using Xunit;

// Tesselation's parameters and Interpolation's state are static, as in the library.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANNOLOR.TriangleMesh.Data.Tests
{
    /// <summary>
    /// Builds domains the way a mesh editor does: points, a closed arc through them, polygons.
    /// </summary>
    static class Domain
    {
        public static MeshArc AddClosedArc(MeshEditData data, params (double x, double y)[] corners)
        {
            var points = corners.Select(c => new MeshPoint { x = c.x, y = c.y, a = 1 }).ToList();
            data.MeshPointList.AddRange(points);
            var arc = new MeshArc { first = points[0], last = points[0], a = 1 };
            arc.verticies.AddRange(points.Skip(1));
            // Corners keep a link back to the arc, so points and arc refer to each other.
            points.ForEach(p => p.arcs.Add(arc));
            data.MeshArcList.Add(arc);
            return arc;
        }

        public static MeshArc AddSquare(MeshEditData data, double x0, double y0, double size)
        {
            // Corners go counterclockwise: AddSquare(data, 0, 0, 10) gives (0,0), (10,0), (10,10),
            // (0,10).
            return AddClosedArc(data, (x0, y0), (x0 + size, y0), (x0 + size, y0 + size), (x0, y0 + size));
        }

        public static MeshPolygon AddPolygon(MeshEditData data, string name, double x, double y, params MeshArc[] arcs)
        {
            var polygon = new MeshPolygon { Name = name, x = x, y = y };
            polygon.ArcList.AddRange(arcs);
            data.MeshPolygonList.Add(polygon);
            return polygon;
        }

        public static string TempFolder()
        {
            // Each call makes a new, uniquely named folder, so tests don't share files.
            return Directory.CreateTempSubdirectory("meshdata").FullName;
        }
    }
}
