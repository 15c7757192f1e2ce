// Stand-in for the maker's interpolation engine MEInterpolation.exe: it gives each mesh node the
// inverse-distance-weighted mean of the scatter points, and writes the elevations where
// Interpolation.ReadOutput reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using LANNOLOR.PFS;

CultureInfo ci = CultureInfo.InvariantCulture;
string setup = args[args.Length - 1];
string log = Path.ChangeExtension(setup, ".log");
string progress = Path.ChangeExtension(setup, "._spi_");
IntPtr hFile = PFSDllWrapper.pfsLoadFile(setup, true);
if (hFile == IntPtr.Zero)
{
    File.AppendAllText(log, "Setup file " + setup + " not found\n");
    return 1;
}
File.AppendAllText(log, "Reading " + setup + "\n");

// Scatter points: text files of "x y z" lines.
List<double[]> points = new List<double[]>();
IntPtr hSettings = PFSDllWrapper.pfsTargetByNameNum(hFile, "MESH_EDITOR_SCATTERDATAFILE_SETTINGS", 1);
IntPtr hScatter = PFSDllWrapper.pfsSectionByNameNum(hSettings, "MESH_EDITOR_SCATTERDATAFILE", 1);
string scatterFile;
for (int i = 1; (scatterFile = PFSDllWrapper.pfsGetKeywordFilename(hScatter, "SCATTER_DATA_I", i, 1, null)) != null; i++)
{
    foreach (string line in File.ReadLines(scatterFile))
    {
        string[] f = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (f.Length >= 3)
            points.Add(new[] { double.Parse(f[0], ci), double.Parse(f[1], ci), double.Parse(f[2], ci) });
    }
}
File.AppendAllText(log, points.Count + " scatter points\n");

IntPtr hData = PFSDllWrapper.pfsTargetByNameNum(hFile, "MEINTERPOLATION_DATA", 1);
IntPtr hOption = PFSDllWrapper.pfsSectionByNameNum(hData, "INTERPOLATION_OPTION", 1);
int power = PFSDllWrapper.pfsGetKeywordParam<int>(hOption, "InverseDistanceWeightedP", 1, 1, 2);
IntPtr hMesh = PFSDllWrapper.pfsSectionByNameNum(hData, "MESH", 1);
int nodeCount = PFSDllWrapper.pfsGetKeywordParam<int>(hMesh, "Node_Count", 1, 1, 0);
int maxNodeCount = PFSDllWrapper.pfsGetKeywordParam<int>(hMesh, "Max_Node_Count", 1, 1, 500000);

// Node records are five tokens each: index, x, y, z and code.
double[] z = new double[nodeCount];
string[] tokens = new string[0];
for (int n = 0, m = 0; n < nodeCount; n++, m += 5)
{
    if (n % maxNodeCount == 0)
    {
        string data = PFSDllWrapper.pfsGetKeywordParam<string>(hMesh, "Nodes_" + (n / maxNodeCount + 1), 1, 1, "");
        tokens = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        m = 0;
    }
    double x = double.Parse(tokens[m + 1], ci);
    double y = double.Parse(tokens[m + 2], ci);
    z[n] = double.Parse(tokens[m + 3], ci);
    double sumWeights = 0, sum = 0;
    foreach (double[] p in points)
    {
        double d = Math.Sqrt((p[0] - x) * (p[0] - x) + (p[1] - y) * (p[1] - y));
        if (d == 0)
        {
            sumWeights = 1;
            sum = p[2];
            break;
        }
        double w = 1 / Math.Pow(d, power);
        sumWeights += w;
        sum += w * p[2];
    }
    if (sumWeights > 0)
        z[n] = sum / sumWeights;
    if ((n + 1) % 1000 == 0 || n == nodeCount - 1)
        File.AppendAllText(progress, (100 * (n + 1) / nodeCount) + "\n");
}
PFSDllWrapper.pfsClose(ref hFile);

// Output: one z per node in Nodes_1, Nodes_2, ... of section MESH.
IntPtr hOut = PFSDllWrapper.pfsCreate();
PFSDllWrapper.pfsAddTarget(hOut, "MEINTERPOLATION_DATA");
PFSDllWrapper.pfsAddSection(hOut, "MESH");
PFSDllWrapper.pfsAddKeyword(hOut, "Node_Count", nodeCount);
PFSDllWrapper.pfsAddKeyword(hOut, "Max_Node_Count", maxNodeCount);
StringBuilder values = new StringBuilder();
for (int n = 0; n < nodeCount; n++)
{
    values.Append(((float)z[n]).ToString("R", ci)).Append(' ');
    if ((n + 1) % maxNodeCount == 0 || n == nodeCount - 1)
    {
        PFSDllWrapper.pfsAddKeyword(hOut, "Nodes_" + (n / maxNodeCount + 1), values.ToString());
        values.Clear();
    }
}
PFSDllWrapper.pfsEndSection(hOut);
PFSDllWrapper.pfsEndSection(hOut);
PFSDllWrapper.pfsWrite(hOut, Path.ChangeExtension(setup, ".output"));
PFSDllWrapper.pfsClose(ref hOut);
File.AppendAllText(log, "Interpolated " + nodeCount + " nodes\n");
return 0;
