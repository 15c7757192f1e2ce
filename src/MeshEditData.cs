/*
 * The root of the mesh editor's state: scatter data files, points, arcs, breaker lines, polygons,
 * triangles and several option objects. SaveMdf creates a PFS handle, writes three targets
 * (scatter file settings, background settings and MESH_DATA), then writes the file. LoadMdf reads
 * back only the scatter files and MESH_DATA. Inside MESH_DATA, the option objects write their own
 * sections, and the geometry is stored as text strings when m_SaveDataAsString is set. In both
 * directions the handle is closed in a finally block, even when an exception is thrown.
 */
using System;
using System.Collections.Generic;
using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshEditData
	{
		// mesh editor data
		public ScatterDataFileList ScatterDataFileList { get; set; }
		
		// mesh data
		private TriangulationOptions m_TriangulationOptions = new TriangulationOptions();
		/// <summary>
		/// The option objects start with their own defaults, so LoadMesh only replaces what the
		/// file contains.
		/// </summary>
		private TriangleSmoothingOptions m_TriangleSmoothingOptions = new TriangleSmoothingOptions();
		private InterpolationOptionDef m_InterpolationOptionDef = new InterpolationOptionDef();
		private TriangleAreaRefinmentOptions m_TriangleAreaRefinmentOptions = new TriangleAreaRefinmentOptions();
		private MeshEditingOptions m_MeshEditingOptions = new MeshEditingOptions();
        /// <summary>
        /// Arcs refer to points by their index in this list, so any reordering changes how saved
        /// arc text resolves.
        /// </summary>
        public MeshPointList MeshPointList { get; set; }
        public MeshArcList MeshArcList { get; set; }
        public BreakerLineList BreakerLineList { get; set; }
        public MeshPolygonList MeshPolygonList { get; set; }
        public MeshTriangles MeshTriangles { get; set; }
        /// <summary>
        /// Selects the format SaveMesh writes: version 600 with geometry strings when true, or
        /// version 500 without geometry when false.
        /// </summary>
        public bool m_SaveDataAsString { get; set; }
        public bool InterpolateUsingStringData { get; set; }
        /// <summary>
        /// These four bounds are stored in the DATA_AREA section under the keywords x0, y0, x1 and
        /// y1.
        /// </summary>
        public double m_x0 { get; set; }
        public double m_y0 { get; set; }
        public double m_x1 { get; set; }
        public double m_y1 { get; set; }
        /// <summary>
        /// Stored under the keyword UTMZone in DATA_AREA.
        /// </summary>
        public string MapProj { get; set; }

        AnalyseMeshOptions m_AnalyseMeshOptions = new AnalyseMeshOptions();
		public PrioritizeDataOptions PrioritizedDataOptions { get; set; }
        /// <summary>
        /// These three codes are stored in SHORELINE_DATA. Their defaults are set in the
        /// constructor.
        /// </summary>
        public int BaselineArcAttribute { get; set; }
        public int CoastlineArcAttribute { get; set; }
        public int EdgemaplineArcAttribute { get; set; }

		/// <summary>
		/// LoadMesh sets this to true as its last step, even when no geometry was read.
		/// </summary>
		public bool IsMeshLoaded { get; set; }

		/// <summary>
		/// The arc list receives Root = this because its text form turns point indices into objects
		/// through Root.MeshPointList.
		/// </summary>
		public MeshEditData()
		{
            m_SaveDataAsString = true;
            InterpolateUsingStringData = true;
			MapProj = "";
            // These defaults are 100, 110 and 120. LoadMesh keeps them when SHORELINE_DATA is
            // missing.
            BaselineArcAttribute = 100;
            CoastlineArcAttribute = 110;
            EdgemaplineArcAttribute = 120;
			ScatterDataFileList = new ScatterDataFileList();
			PrioritizedDataOptions = new PrioritizeDataOptions();
			MeshPointList = new MeshPointList();
			MeshArcList = new MeshArcList() { Root = this };
			BreakerLineList = new BreakerLineList();
			MeshPolygonList = new MeshPolygonList() { Root = this };
			MeshTriangles = new MeshTriangles();
		}

		/// <summary>
		/// The sections are written to the handle in memory; pfsWrite is reached only if every save
		/// step completes without throwing.
		/// </summary>
		public void SaveMdf(string filename)
		{
            IntPtr hPfs = IntPtr.Zero;
            try
            {
                hPfs = PFSDllWrapper.pfsCreate();
                SaveScatterDataFileList(hPfs);
                SaveParameterFile(hPfs);
                SaveMesh(hPfs);
                PFSDllWrapper.pfsWrite(hPfs, filename);
            }
            finally
            {
                if (hPfs != IntPtr.Zero)
                    PFSDllWrapper.pfsClose(ref hPfs);
            }
		}

		/// <summary>
		/// Loads into the current object without clearing it: scatter files and arcs are appended
		/// to the ones already held. MESH_EDITOR_BACKGROUND_SETTINGS is not read, and the result
		/// code of LoadMesh is discarded.
		/// </summary>
		public void LoadMdf(string filename)
		{
            IntPtr hPfs = IntPtr.Zero;
            try
            {
                hPfs = PFSDllWrapper.pfsLoadFile(filename, true);
                LoadScatterDataFileList(hPfs);
                LoadMesh(hPfs);
            }
            finally
            {
                if (hPfs != IntPtr.Zero)
                    PFSDllWrapper.pfsClose(ref hPfs);
            }
		}

        /// <summary>
        /// If the target or the outer section is missing, this returns without adding anything.
        /// </summary>
        private void LoadScatterDataFileList(IntPtr hPfs)
        {
            IntPtr hTarget = PFSDllWrapper.pfsTargetByNameNum(hPfs, "MESH_EDITOR_SCATTERDATAFILE_SETTINGS", 1);
            if (hTarget == IntPtr.Zero)
                return;
            IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "MESH_EDITOR_SCATTERDATAFILE", 1);
            if (hSection == IntPtr.Zero)
                return;

            int i = 1;
            IntPtr hSection1 = IntPtr.Zero;
            // i++ is a post-increment, so the first lookup uses number 1 and the loop stops at the
            // first number that has no section.
            while ((hSection1 = PFSDllWrapper.pfsSectionByNameNum(hSection, "SCATTER_DATA_I", i++)) != IntPtr.Zero)
            {
                string file_name = PFSDllWrapper.pfsGetKeywordFilename(hSection1, "File_name", 1, 1, "");
                string projection = PFSDllWrapper.pfsGetKeywordParam<string>(hSection1, "Projection", 1, 1, "");
                bool displayOption = PFSDllWrapper.pfsGetKeywordParam<bool>(hSection1, "Display", 1, 1, false);
                bool encrypted = PFSDllWrapper.pfsGetKeywordParam<bool>(hSection1, "Encrypted", 1, 1, false);
                int xyUnit = PFSDllWrapper.pfsGetKeywordParam<int>(hSection1, "Eum_Unit_XY", 1, 1, 0);
                int zUnit = PFSDllWrapper.pfsGetKeywordParam<int>(hSection1, "Eum_Unit_Z", 1, 1, 0);
                // Encrypted is set only when an object is returned, but the result of the call is
                // added to the list in either case.
                ScatterDataFile dataFile = ScatterDataFile.LoadScatterDataFile(file_name, projection, xyUnit, zUnit, displayOption);
                if (dataFile != null)
                    dataFile.Encrypted = encrypted;
                this.ScatterDataFileList.Add(dataFile);
            }
        }

        /// <summary>
        /// The keyword names must match those read in LoadScatterDataFileList. Display is written
        /// from Selected and read back as the display option.
        /// </summary>
        private void SaveScatterDataFileList(IntPtr hPfs)
        {
            PFSDllWrapper.pfsAddTarget(hPfs, "MESH_EDITOR_SCATTERDATAFILE_SETTINGS");
            PFSDllWrapper.pfsAddSection(hPfs, "MESH_EDITOR_SCATTERDATAFILE");
            for (int i = 0; i < this.ScatterDataFileList.Count; i++)
            {
                ScatterDataFile scatterFile = this.ScatterDataFileList[i];
                // Each file gets its own section, which is closed before the next file's section
                // starts.
                PFSDllWrapper.pfsAddSection(hPfs, "SCATTER_DATA_I");
                PFSDllWrapper.pfsAddKeywordFilename(hPfs, "File_name", scatterFile.GetPath());
                PFSDllWrapper.pfsAddKeyword(hPfs, "Projection", scatterFile.GetProjection(false));
                PFSDllWrapper.pfsAddKeyword(hPfs, "Display", scatterFile.Selected);
                PFSDllWrapper.pfsAddKeyword(hPfs, "Encrypted", scatterFile.Encrypted);
                PFSDllWrapper.pfsAddKeyword(hPfs, "Eum_Unit_XY", scatterFile.XYUnit);
                PFSDllWrapper.pfsAddKeyword(hPfs, "Eum_Unit_Z", scatterFile.ZUnit);
                PFSDllWrapper.pfsEndSection(hPfs);
            }
            PFSDllWrapper.pfsEndSection(hPfs);//MESH_EDITOR_SCATTERDATAFILE
            PFSDllWrapper.pfsEndSection(hPfs);//MESH_EDITOR_SCATTERDATAFILE_SETTINGS
        }
        /// <summary>
        /// Writes an empty IMAGE_FILES section under a background settings target; LoadMdf does not
        /// read it back.
        /// </summary>
        private void SaveParameterFile(IntPtr hPfs)
        {
            PFSDllWrapper.pfsAddTarget(hPfs, "MESH_EDITOR_BACKGROUND_SETTINGS");
            PFSDllWrapper.pfsAddSection(hPfs, "IMAGE_FILES");
            PFSDllWrapper.pfsEndSection(hPfs);//"IMAGE_FILES"
            PFSDllWrapper.pfsEndSection(hPfs);//"MESH_EDITOR_BACKGROUND_SETTINGS"
        }

		// mesh section save
		private void SaveMesh(IntPtr hFile)
		{
			// This target stays open through every section below it and is closed by the last
			// pfsEndSection, after SHORELINE_DATA has been closed.
			PFSDllWrapper.pfsAddTarget(hFile, "MESH_DATA");
            if (m_SaveDataAsString) // version
            {
                PFSDllWrapper.pfsAddKeyword(hFile, "Save_Data_As_String");//must be the first of 600 version mdf
                PFSDllWrapper.pfsAddBool(hFile, m_SaveDataAsString);
                // The keyword and its value are added by separate calls: pfsAddKeyword opens the
                // keyword and pfsAddInt adds its parameter.
                PFSDllWrapper.pfsAddKeyword(hFile, "version");
                PFSDllWrapper.pfsAddInt(hFile, 600);
            }
            else // older version
            {
                PFSDllWrapper.pfsAddKeyword(hFile, "version");
                PFSDllWrapper.pfsAddInt(hFile, 500);
            }

			// Written only when true; LoadMesh reads it with a default of false, so a missing
			// keyword means false.
			if (InterpolateUsingStringData)
			{
                PFSDllWrapper.pfsAddKeyword(hFile, "Interpolate_Using_String_Data");
                PFSDllWrapper.pfsAddBool(hFile, true);
			}

			PFSDllWrapper.pfsAddSection(hFile, "DATA_AREA");
            PFSDllWrapper.pfsAddKeyword(hFile, "x0");
            PFSDllWrapper.pfsAddDouble(hFile, m_x0);
            PFSDllWrapper.pfsAddKeyword(hFile, "y0");
            PFSDllWrapper.pfsAddDouble(hFile, m_y0);
            PFSDllWrapper.pfsAddKeyword(hFile, "x1");
            PFSDllWrapper.pfsAddDouble(hFile, m_x1);
            PFSDllWrapper.pfsAddKeyword(hFile, "y1");
            PFSDllWrapper.pfsAddDouble(hFile, m_y1);
            PFSDllWrapper.pfsAddKeyword(hFile, "UTMZone");
            PFSDllWrapper.pfsAddString(hFile, MapProj);
            PFSDllWrapper.pfsEndSection(hFile);

            // Use_Fast_Point_Read is always written as true.
            PFSDllWrapper.pfsAddSection(hFile, "INTERNAL");
            PFSDllWrapper.pfsAddKeyword(hFile, "Use_Fast_Point_Read");
            PFSDllWrapper.pfsAddBool(hFile, true);
            PFSDllWrapper.pfsEndSection(hFile);

			// Each option object adds its own section or sections to the open MESH_DATA target.
			// LoadMesh finds them again by name, in the same sequence.
			m_TriangulationOptions.Save(hFile);
            m_TriangleSmoothingOptions.Save(hFile, 1);
            m_InterpolationOptionDef.Save(hFile);
			m_TriangleAreaRefinmentOptions.Save(hFile);
			m_MeshEditingOptions.Save(hFile);
			m_AnalyseMeshOptions.Save(hFile);
			PrioritizedDataOptions.Save(hFile);
            // Geometry is stored only in the version 600 string format. A version 500 save keeps
            // options but no points, arcs or triangles.
            if (m_SaveDataAsString)
                SaveDataAsString(hFile);

			PFSDllWrapper.pfsAddSection(hFile, "SHORELINE_DATA");
			PFSDllWrapper.pfsAddKeyword(hFile, "Baseline_code");
            PFSDllWrapper.pfsAddInt(hFile, BaselineArcAttribute);
			PFSDllWrapper.pfsAddKeyword(hFile, "Coastline_code");
			PFSDllWrapper.pfsAddInt(hFile, CoastlineArcAttribute);
			PFSDllWrapper.pfsAddKeyword(hFile, "Edge_map_code");
			PFSDllWrapper.pfsAddInt(hFile, EdgemaplineArcAttribute);
			PFSDllWrapper.pfsEndSection(hFile);
			PFSDllWrapper.pfsEndSection(hFile);
		}

		/// <summary>
		/// When a keyword or section is missing, the current value is kept. Missing version and
		/// Save_Data_As_String keywords default to 500 and false. The method always returns 0.
		/// </summary>
		private int LoadMesh(IntPtr hFile)
		{
            int backCode = 0;

            IntPtr hTarget = PFSDllWrapper.pfsTargetByNameNum(hFile, "MESH_DATA", 1);
            int version = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "version", 1, 1, 500);
            m_SaveDataAsString = PFSDllWrapper.pfsGetKeywordParam<bool>(hTarget, "Save_Data_As_String", 1, 1, false);
            this.InterpolateUsingStringData = PFSDllWrapper.pfsGetKeywordParam<bool>(hTarget, "Interpolate_Using_String_Data", 1, 1, false);

			// Load ShoreLine Codes
			IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "SHORELINE_DATA", 1);
			if (hSection != IntPtr.Zero)
			{
				BaselineArcAttribute = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "Baseline_code", 1, 1, BaselineArcAttribute);
				CoastlineArcAttribute = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "Coastline_code", 1, 1, CoastlineArcAttribute);
				EdgemaplineArcAttribute = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "Edge_map_code", 1, 1, EdgemaplineArcAttribute);
			}
			// Get UTM Coverage
			hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "DATA_AREA", 1);
			if (hSection != IntPtr.Zero)
			{
                m_x0 = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "x0", 1, 1, m_x0);
                m_y0 = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "y0", 1, 1, m_y0);
                m_x1 = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "x1", 1, 1, m_x1);
                m_y1 = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "y1", 1, 1, m_y1);
				MapProj = PFSDllWrapper.pfsGetKeywordParam<string>(hSection, "UTMZone", 1, 1, MapProj);
			}

			bool bUseFastPointRead = false;
            hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "INTERNAL", 1);
			if (hSection != IntPtr.Zero)
			{
                bUseFastPointRead = PFSDllWrapper.pfsGetKeywordParam<bool>(hSection, "Use_Fast_Point_Read", 1, 1, bUseFastPointRead);
			}

			// Each option object finds its own section under hTarget.
			m_TriangulationOptions.Load(hTarget);
            m_TriangleSmoothingOptions.Load(hTarget, 1);
			m_InterpolationOptionDef.Load(hTarget);
			m_TriangleAreaRefinmentOptions.Load(hTarget);
			m_MeshEditingOptions.Load(hTarget);
			m_AnalyseMeshOptions.Load(hTarget);
			PrioritizedDataOptions.Load(hTarget);

            Dictionary<int, MeshPoint> Map = new Dictionary<int, MeshPoint>();
            int loadmeshtriangles = 0;
			// Geometry is restored only when both conditions hold. SaveMesh writes version 600
			// only when Save_Data_As_String is true, so files from this code have both or neither.
			if (version == 600 && m_SaveDataAsString)
			{
                LoadDataAsString(hTarget, ref loadmeshtriangles, Map);
			}

			IsMeshLoaded = true;
			return backCode;
		}

        /// <summary>
        /// Each list's ToString output is stored as one Data keyword in its own section, and the
        /// triangles write themselves directly to the handle. Always returns 0.
        /// </summary>
        private int SaveDataAsString(IntPtr hFile)
        {
            int backCode = 0;

            PFSDllWrapper.pfsAddSection(hFile, "POINTS");
            PFSDllWrapper.pfsAddKeyword(hFile, "Data", this.MeshPointList.ToString());
            PFSDllWrapper.pfsEndSection(hFile);
            PFSDllWrapper.pfsAddSection(hFile, "ARCS");
            PFSDllWrapper.pfsAddKeyword(hFile, "Data", this.MeshArcList.ToString());
            PFSDllWrapper.pfsEndSection(hFile);
            PFSDllWrapper.pfsAddSection(hFile, "BREAKER_LINES");
            PFSDllWrapper.pfsAddKeyword(hFile, "Data", this.BreakerLineList.ToString());
            PFSDllWrapper.pfsEndSection(hFile);
            PFSDllWrapper.pfsAddSection(hFile, "POLYGONS");
            PFSDllWrapper.pfsAddKeyword(hFile, "Data", this.MeshPolygonList.ToString());
            PFSDllWrapper.pfsEndSection(hFile);
            this.MeshTriangles.ToString(hFile);

            return backCode;
        }

        /// <summary>
        /// Loads in the order points, arcs, breaker lines, polygons, then triangles, because arc
        /// text refers to points that must already exist. A missing section is skipped. A missing
        /// Data keyword yields "", which MeshArcList.FromString ignores.
        /// </summary>
        private int LoadDataAsString(IntPtr hFile, ref int loadmeshtriangles, Dictionary<int, MeshPoint> Map)
        {
            int backCode = 0;
            IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hFile, "POINTS", 1);
            if (hSection != IntPtr.Zero)
            {
                string csPointData = PFSDllWrapper.pfsGetKeywordParam<string>(hSection, "Data", 1, 1, "");
                this.MeshPointList.FromString(csPointData);
            }
            hSection = PFSDllWrapper.pfsSectionByNameNum(hFile, "ARCS", 1);
            if (hSection != IntPtr.Zero)
            {
                string csArcData = PFSDllWrapper.pfsGetKeywordParam<string>(hSection, "Data", 1, 1, "");
                this.MeshArcList.FromString(csArcData);
            }
            hSection = PFSDllWrapper.pfsSectionByNameNum(hFile, "BREAKER_LINES", 1);
            if (hSection != IntPtr.Zero)
            {
                string csBreakerLineData = PFSDllWrapper.pfsGetKeywordParam<string>(hSection, "Data", 1, 1, "");
                this.BreakerLineList.FromString(csBreakerLineData);
            }
            hSection = PFSDllWrapper.pfsSectionByNameNum(hFile, "POLYGONS", 1);
            if (hSection != IntPtr.Zero)
            {
                string csPolygonData = PFSDllWrapper.pfsGetKeywordParam<string>(hSection, "Data", 1, 1, "");
                this.MeshPolygonList.FromString(csPolygonData);
            }
            // The count of triangles loaded is returned to the caller through the ref parameter.
            loadmeshtriangles = this.MeshTriangles.FromString(hFile, true);
            return backCode;
        }
    }
}
