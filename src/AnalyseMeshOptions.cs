/*
 * Holds the settings for a mesh analysis and stores them as the ANALYSEMESH_OPTIONS section of a
 * PFS file. Save writes every value into a new section on an open file handle. Load looks up the
 * first section of that name under a target and reads each keyword, passing the current value as
 * the fallback.
 */
using System;

using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
	public class AnalyseMeshOptions
	{
		public int AnalyseMethod { get; set; }
		public double WaterLevel { get; set; }
		public double WaterDepth { get; set; }
		public double CFL { get; set; }
		public int RowCount { get; set; }

		/// <summary>
		/// These defaults stay in place when Load finds no section: method 0, water level 0, depth
		/// 1, CFL 0.8 and 10 rows.
		/// </summary>
		public AnalyseMeshOptions()
		{
			AnalyseMethod = 0;
			WaterLevel = 0.0;
			WaterDepth = 1.0;
			CFL = 0.8;
			RowCount = 10;
		}
		/// <summary>
		/// Adds one complete section and closes it again, so any surrounding target is the caller's
		/// to open and close.
		/// </summary>
		public void Save(IntPtr hFile)
		{
			PFSDllWrapper.pfsAddSection(hFile, "ANALYSEMESH_OPTIONS");
			PFSDllWrapper.pfsAddKeyword(hFile, "AnalyseMethod", AnalyseMethod);
			PFSDllWrapper.pfsAddKeyword(hFile, "WaterLevel", WaterLevel);
			PFSDllWrapper.pfsAddKeyword(hFile, "WaterDepth", WaterDepth);
			PFSDllWrapper.pfsAddKeyword(hFile, "CFL", CFL);
			PFSDllWrapper.pfsAddKeyword(hFile, "RowCount", RowCount);
			PFSDllWrapper.pfsEndSection(hFile);
		}
		public void Load(IntPtr hTarget)
		{
			IntPtr hSect = PFSDllWrapper.pfsSectionByNameNum(hTarget, "ANALYSEMESH_OPTIONS", 1);
			// With no such section, every property keeps its current value.
			if (hSect != IntPtr.Zero)
			{
				// Each read passes the property's current value as its last argument, so a fresh
				// object falls back to the constructor defaults.
				AnalyseMethod = PFSDllWrapper.pfsGetKeywordParam<int>(hSect, "AnalyseMethod", 1, 1, AnalyseMethod);
				WaterLevel = PFSDllWrapper.pfsGetKeywordParam<double>(hSect, "WaterLevel", 1, 1, WaterLevel);
				WaterDepth = PFSDllWrapper.pfsGetKeywordParam<double>(hSect, "WaterDepth", 1, 1, WaterDepth);
				CFL = PFSDllWrapper.pfsGetKeywordParam<double>(hSect, "CFL", 1, 1, CFL);
				RowCount = PFSDllWrapper.pfsGetKeywordParam<int>(hSect, "RowCount", 1, 1, RowCount);
			}
		}
	}
}
