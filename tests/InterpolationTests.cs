/*
 * Runs the interpolation on a meshed 10 m square whose four corners have scatter elevations 1 to
 * 4, then checks the node elevations. A second test reads a written input file back through the
 * parameter-file reader. InterpolateMesh can return while the mesh is still flagged IsInUse, so
 * the tests poll that flag with a 30 s limit before checking anything.
 */
using LANNOLOR.PFS;
using LANNOLOR.TriangleMesh.Data;
using Xunit;

namespace LANNOLOR.TriangleMesh.Data.Tests
{
    public class InterpolationTests
    {
        static MeshEditData MeshedSquare(string folder)
        {
            var data = new MeshEditData();
            var square = Domain.AddPolygon(data, "Square", 5, 5, Domain.AddSquare(data, 0, 0, 10));
            Tesselation.SetParameters(26, 5, 10000);
            data.MeshTriangles.FromTriangulateIOStruct(square, new List<MeshPoint>());
            string xyz = Path.Combine(folder, "corners.xyz");
            // Nodes on the corners must get these values exactly, and every node must get a value
            // from 1 to 4, as the asserts below require.
            File.WriteAllLines(xyz, new[] { "0 0 1", "10 0 2", "10 10 3", "0 10 4" });
            data.ScatterDataFileList.Add(ScatterDataFile.LoadScatterDataFile(xyz, "UTM-33", 0, 0, true));
            return data;
        }

        [Fact]
        public void EngineGivesTheNodesTheirElevations()
        {
            string folder = Domain.TempFolder();
            var data = MeshedSquare(folder);
            var mesh = data.MeshTriangles;
            Interpolation.WriteInputFile(Path.Combine(folder, "square.input"), data);
            // The program may run from any folder; the engine is found in the installation's bin.
            Directory.SetCurrentDirectory(folder);
            Interpolation.InterpolateMesh(Path.Combine(folder, "square.mesh"), mesh);
            // The deadline makes a stalled engine fail the test instead of hanging it; the assert
            // after the loop catches that case.
            var until = DateTime.Now.AddSeconds(30);
            while (mesh.IsInUse && DateTime.Now < until)
                Thread.Sleep(50);

            Assert.False(mesh.IsInUse);
            Assert.Equal(mesh.Nodes.Select(n => n.z), mesh.ZValues);
            var corners = new[] { (0, 0, 1f), (10, 0, 2f), (10, 10, 3f), (0, 10, 4f) };
            foreach (var (x, y, z) in corners)
                Assert.Equal(z, mesh.Nodes.Single(n => n.x == x && n.y == y).z);
            Assert.All(mesh.Nodes, n => Assert.InRange(n.z, 1, 4));
            Assert.Contains(mesh.Nodes, n => n.z > 1 && n.z < 4);

            // The output holds more nodes than an empty mesh: the mesh is released all the same.
            var empty = new MeshTriangles();
            Interpolation.InterpolateMesh(Path.Combine(folder, "square.mesh"), empty);
            // SpinUntil returns false if the flag is still set after 30 s.
            Assert.True(SpinWait.SpinUntil(() => !empty.IsInUse, 30000));
            // There is no wait here: for a file name nothing was written under, the flag must
            // already be clear when the call returns.
            Interpolation.InterpolateMesh(Path.Combine(folder, "unwritten.mesh"), empty);
            Assert.False(empty.IsInUse);
        }

        [Fact]
        public void InputWithoutStringDataHasVersion500AndNoMesh()
        {
            string folder = Domain.TempFolder();
            var data = MeshedSquare(folder);
            data.InterpolateUsingStringData = false;
            string input = Path.Combine(folder, "plain.input");
            Interpolation.WriteInputFile(input, data);

            IntPtr hFile = PFSDllWrapper.pfsLoadFile(input, true);
            IntPtr hTarget = PFSDllWrapper.pfsTargetByNameNum(hFile, "MEINTERPOLATION_DATA", 1);
            Assert.Equal(500, PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "version", 1, 1, 0));
            // pfsSectionByNameNum gives IntPtr.Zero when there is no such section.
            Assert.Equal(IntPtr.Zero, PFSDllWrapper.pfsSectionByNameNum(hTarget, "MESH", 1));
            IntPtr hScatter = PFSDllWrapper.pfsSectionByNameNum(PFSDllWrapper.pfsTargetByNameNum(hFile, "MESH_EDITOR_SCATTERDATAFILE_SETTINGS", 1), "MESH_EDITOR_SCATTERDATAFILE", 1);
            // The stored name is the full path given to LoadScatterDataFile.
            Assert.Equal(Path.Combine(folder, "corners.xyz"), PFSDllWrapper.pfsGetKeywordFilename(hScatter, "SCATTER_DATA_I", 1, 1, ""));
            PFSDllWrapper.pfsClose(ref hFile);
        }
    }
}
