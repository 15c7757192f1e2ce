// Meshes a square domain, interpolates node elevations from a scatter file with the engine, and
// saves the project and the mesh into the folder given as the argument.
using System.Globalization;
using LANNOLOR.TriangleMesh.Data;

// The folder comes from the first argument or defaults to example-output under the current folder;
// it is made absolute, and CreateDirectory leaves an existing folder as it is.
string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "example-output");
Directory.CreateDirectory(folder);

MeshEditData data = new MeshEditData { MapProj = "UTM-33", m_x1 = 100, m_y1 = 100 };
foreach (var (x, y) in new[] { (0.0, 0.0), (100.0, 0.0), (100.0, 100.0), (0.0, 100.0) })
    data.MeshPointList.Add(new MeshPoint { x = x, y = y, a = 1 });
// The arc is closed by starting and ending at corner (0,0); GetRange(1, 3) then adds the other
// three corners, indices 1 to 3, as its vertices.
MeshArc arc = new MeshArc { first = data.MeshPointList[0], last = data.MeshPointList[0], a = 1 };
arc.verticies.AddRange(data.MeshPointList.GetRange(1, 3));
data.MeshArcList.Add(arc);
// (50, 50) lies inside the 100 m square.
MeshPolygon domain = new MeshPolygon { Name = "Domain", x = 50, y = 50 };
domain.ArcList.Add(arc);
data.MeshPolygonList.Add(domain);

string msg = "";
Tesselation.SetParameters(26, 50, 10000);
data.MeshTriangles.FromTriangulateIOStruct(data.MeshPointList, data.MeshArcList, data.MeshPolygonList, ref msg);

// A sloping sea bed sampled every 10 m.
string xyz = Path.Combine(folder, "bathymetry.xyz");
using (StreamWriter writer = new StreamWriter(xyz))
    for (int i = 0; i <= 10; i++)
        for (int j = 0; j <= 10; j++)
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", i * 10, j * 10, -2 - 0.1 * i * 10 - 0.02 * j * 10));
data.ScatterDataFileList.Add(ScatterDataFile.LoadScatterDataFile(xyz, "UTM-33", 0, 0, true));

Interpolation.WriteInputFile(Path.Combine(folder, "example.input"), data);
Interpolation.InterpolateMesh(Path.Combine(folder, "example.mesh"), data.MeshTriangles);
// Polls every 100 ms until the mesh is no longer flagged as in use.
while (data.MeshTriangles.IsInUse)
    Thread.Sleep(100);

Console.WriteLine("Nodes: {0}, elements: {1}", data.MeshTriangles.Nodes.Count, data.MeshTriangles.Elements.Count);
Console.WriteLine("z from {0:F3} to {1:F3}", data.MeshTriangles.ZValues.Min(), data.MeshTriangles.ZValues.Max());

string mdf = Path.Combine(folder, "example.mdf");
data.SaveMdf(mdf);
// Same path as was passed to InterpolateMesh above.
data.MeshTriangles.ExportToMesh(Path.Combine(folder, "example.mesh"), data.MapProj, 1);
MeshEditData loaded = new MeshEditData();
loaded.LoadMdf(mdf);
Console.WriteLine("Saved {0}; it loads back with {1} points and {2} elements", mdf, loaded.MeshPointList.Count, loaded.MeshTriangles.Elements.Count);
