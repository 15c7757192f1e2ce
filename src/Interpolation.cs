/*
 * Drives the external MEInterpolation.exe engine, which sets mesh node z values from scatter data.
 * WriteInputFile writes the engine's PFS input file from the mesh edit data and the interpolation
 * options. InterpolateMesh launches the engine on the matching .input file, and the launcher's
 * SimEnd callback makes ReadOutput copy the .output file back into the node z values. The option
 * fields, the target mesh and the output path are all static, so each new call overwrites them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
	public static class Interpolation
	{
		/// <summary>
		/// Option codes used by the first WriteInputFile. Interpolation: 0 natural neighbour, 1
		/// linear, 2 IDW. Boundary: 0 triangle, 1 quadrangle, 2 linear. Any other value keeps the
		/// natural neighbour or triangle default.
		/// </summary>
		private static int m_interpolationType = 0;
		private static int m_nSetValues = 0;
		private static double m_maxDistance = 100;
		private static double m_extrapolationValue = 0; //extrapolate beyond convex hull
		private static int m_nExtrapolateBeyondConvexHull = 1;
		private static double m_boundingWindowSize = 1000;
		private static int m_nIDWPvalue = 2;
		private static int m_nBoundaryInterpolationType = 0;
		private static MeshTriangles mesh;
		
		public static void WriteInputFile(string filename, MeshEditData data)
		{
			InterpolationOptionDef iOptionDef = new InterpolationOptionDef();

			iOptionDef.Method = InterpolationOptionDef.InterpolationMethodEnum.NATURAL_NEIGHBOUR_INTERPOLATION;
			if (m_interpolationType == 1) iOptionDef.Method = InterpolationOptionDef.InterpolationMethodEnum.LINEAR_INTERPOLATION;
            if (m_interpolationType == 2) iOptionDef.Method = InterpolationOptionDef.InterpolationMethodEnum.IDW_INTERPOLATION;

			iOptionDef.SetTruncate(true, -1e33f, 1e33f);
			// Value copying is on for any nonzero m_nSetValues and uses m_maxDistance.
			iOptionDef.SetCopyValue(m_nSetValues != 0, m_maxDistance);
			iOptionDef.Extrapolate = m_extrapolationValue;
			iOptionDef.SetNaturalNeighborOptions(m_nExtrapolateBeyondConvexHull==1, m_boundingWindowSize);

			iOptionDef.BoundaryMethod = InterpolationOptionDef.BoundaryMethodEnum.BELONG_TRIANGLE;
            if (m_nBoundaryInterpolationType == 1) iOptionDef.BoundaryMethod = InterpolationOptionDef.BoundaryMethodEnum.BELONG_QUADRANGLE;
            if (m_nBoundaryInterpolationType == 2) iOptionDef.BoundaryMethod = InterpolationOptionDef.BoundaryMethodEnum.BELONG_LINEAR;

			iOptionDef.InverseDistanceWeightedP = m_nIDWPvalue;

			WriteInputFile(filename, data, iOptionDef);
		}
		
		public static void WriteInputFile(string filename, MeshEditData data, InterpolationOptionDef iOptionDef)
		{
			proj = data.MapProj;
			
			// Three targets are written in order: the scatter data file settings, the mesh output,
			// and the interpolation data.
			IntPtr hFile = PFSDllWrapper.pfsCreate();
			PFSDllWrapper.pfsAddTarget(hFile, "MESH_EDITOR_SCATTERDATAFILE_SETTINGS");
			PFSDllWrapper.pfsAddSection(hFile, "MESH_EDITOR_SCATTERDATAFILE");

            for (int i = 0; i < data.ScatterDataFileList.Count; i++ )
			{
				var sd = data.ScatterDataFileList[i];

				// Each scatter file becomes one SCATTER_DATA_I keyword whose parameters are its
				// path, projection, XY unit and Z unit, in that order.
				PFSDllWrapper.pfsAddKeyword(hFile, "SCATTER_DATA_I");
				PFSDllWrapper.pfsAddFilename(hFile, sd.GetPath());
				PFSDllWrapper.pfsAddString(hFile, sd.GetProjection(false));
				PFSDllWrapper.pfsAddInt(hFile, sd.XYUnit);
				PFSDllWrapper.pfsAddInt(hFile, sd.ZUnit);
			}

			// The first call closes the section and the second closes the settings target.
			PFSDllWrapper.pfsEndSection(hFile);
			PFSDllWrapper.pfsEndSection(hFile);

			PFSDllWrapper.pfsAddTarget(hFile, "MESH_OUTPUT");
			PFSDllWrapper.pfsAddKeyword(hFile, "Write_Mesh_File", 1);
			PFSDllWrapper.pfsAddKeyword(hFile, "Mesh_Filename", "MEInterpolation.mesh");
			PFSDllWrapper.pfsEndSection(hFile);
			
			PFSDllWrapper.pfsAddTarget(hFile, "MEINTERPOLATION_DATA");
			// Version 600 goes with input that also carries breaklines, triangles and, when a mesh
			// is loaded, polygons; version 500 goes with the area and options alone.
			if (data.InterpolateUsingStringData == false)
			  PFSDllWrapper.pfsAddKeyword(hFile, "version", 500);
			else
			  PFSDllWrapper.pfsAddKeyword(hFile, "version", 600);

			PFSDllWrapper.pfsAddSection(hFile, "DATA_AREA");
			PFSDllWrapper.pfsAddKeyword(hFile, "x0", data.m_x0);
			PFSDllWrapper.pfsAddKeyword(hFile, "y0", data.m_y0);
			PFSDllWrapper.pfsAddKeyword(hFile, "x1", data.m_x1);
			PFSDllWrapper.pfsAddKeyword(hFile, "y1", data.m_y1);
			PFSDllWrapper.pfsAddKeyword(hFile, "UTMZone", data.MapProj);
			PFSDllWrapper.pfsEndSection(hFile);

			data.PrioritizedDataOptions.Save(hFile);			
			iOptionDef.Save(hFile);

			if (data.InterpolateUsingStringData)
			{
				PFSDllWrapper.pfsAddSection(hFile, "BREAKER_LINES");
				PFSDllWrapper.pfsAddKeyword(hFile, "Data", data.BreakerLineList.ToString());
				PFSDllWrapper.pfsEndSection(hFile);
				
				if (data.IsMeshLoaded)
				{
					PFSDllWrapper.pfsAddSection(hFile, "POLYGONS");
					PFSDllWrapper.pfsAddKeyword(hFile, "Data", data.MeshPolygonList.InterpolationToString());
					PFSDllWrapper.pfsEndSection(hFile);
				}
				// An exception while writing the triangles is passed on, and no file is written.
				try
				{
					data.MeshTriangles.ToString(hFile);
				}
				catch
				{
					PFSDllWrapper.pfsClose(ref hFile);
					throw;
				}
			}			
			// Closes MEINTERPOLATION_DATA, and only then is the whole file written to filename.
			PFSDllWrapper.pfsEndSection(hFile);
			PFSDllWrapper.pfsWrite(hFile, filename);
			PFSDllWrapper.pfsClose(ref hFile);
		}
		
		private static string proj = string.Empty;
		private static string output = null;
		
		public static void InterpolateMesh(string input, MeshTriangles triangles)
		{
			// The engine runs on the .input sibling of the given path, which need not be a file
			// WriteInputFile wrote. Results are read from the .output sibling.
			string EngineExe = "MEInterpolation.exe";
			LannolorEngineSimpleLauncher launcher = new LannolorEngineSimpleLauncher(Path.ChangeExtension(input, "input"), EngineExe);
			output = Path.ChangeExtension(input, "output");
			
			// Start runs nothing without the input file, and then no output would release the mesh.
			triangles.IsInUse = File.Exists(launcher.SetupFilePath);
			// This is the mesh ReadOutput fills. It is set before Start because the SimEnd
			// callback can arrive from the worker thread at any time after Start.
			mesh = triangles;
			
			launcher.EngineRTInfoCB += new LannolorEngineSimpleLauncher.EngineRTInfoCBDelegate(LogMessageCB);
			launcher.EngineStatusCB += new LannolorEngineSimpleLauncher.EngineStatusCBDelegate(StatusCB);
			// Start returns at once; the engine's callbacks, and so ReadOutput, run on the
			// launcher's worker thread.
			launcher.Start();
		}
		
		/// <summary>
		/// Log and progress updates from the engine are ignored here.
		/// </summary>
		public static void LogMessageCB(LannolorEngineSimpleLauncher.EngineRTInfoType type, string[] sa)
		{
		}
		
		public static void StatusCB(LannolorEngineSimpleLauncher.EngineStatusType type)
		{
			switch(type)
			{
				// Only the end of a run is handled; SimStart does nothing.
				case LannolorEngineSimpleLauncher.EngineStatusType.SimEnd:
					ReadOutput();
					break;
			}
		}
		
		private static void ReadOutput()
		{
			IntPtr hFile = IntPtr.Zero;
			try
			{
				hFile = PFSDllWrapper.pfsLoadFile(output, true);
				IntPtr hTarget = PFSDllWrapper.pfsTargetByNameNum(hFile, "MEINTERPOLATION_DATA", 1);
				if (hTarget != IntPtr.Zero)
				{
					IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "MESH", 1);
					if (hSection != IntPtr.Zero)
					{
						// Node values sit in the keywords Nodes_1, Nodes_2 and so on, with at most
						// Max_Node_Count values each. i starts at that maximum so the first pass
						// loads Nodes_1. For example, with Node_Count 5 and Max_Node_Count 2,
						// nodes 0–1 come from Nodes_1, nodes 2–3 from Nodes_2 and node 4 from
						// Nodes_3.
						int nNodeCount = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "Node_Count", 1, 1, 0);
						int nMaxNodeCount = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "Max_Node_Count", 1, 1, 0);
						int ptr = 0;
						int i = nMaxNodeCount;
						int j = 0;
						string sKW;
						string data;
						string[] strData = null;
						// ZValues is replaced before reading, so an interrupted read leaves it
						// shorter than the node list.
						mesh.ZValues = new List<float>();
						for(int k=0; k<nNodeCount; k++)
						{
							if (i == nMaxNodeCount)
							{
								ptr++;
								sKW = "Nodes_" + ptr.ToString();
								data = PFSDllWrapper.pfsGetKeywordParam<string>(hSection, sKW, 1, 1, "");
								i = 0;
								strData = data.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
								j = 0;
							}
							i++;
							float dZ = 0;
							// A failed parse sets the node's z to 0 and still adds dZ, which
							// TryParse sets to 0 on failure, so ZValues stays aligned with the
							// nodes.
							bool bSuc = float.TryParse(strData[j], NumberStyles.Any, CultureInfo.InvariantCulture, out dZ);
							j++;
							if (bSuc)
							{
								mesh.Nodes[k].z = dZ;
							}
							else
							{
								mesh.Nodes[k].z = 0;
							}
							mesh.ZValues.Add(dZ);
						}
					}
				}
			}
			catch
			{
				// A malformed output, or one that does not fit the mesh, ends the reading; the nodes
				// read so far keep their new z.
			}
			finally
			{
				if (hFile != IntPtr.Zero)
					PFSDllWrapper.pfsClose(ref hFile);
				// A missing target or section leaves every z unchanged.
				mesh.IsInUse = false;
			}
		}
	}
}
