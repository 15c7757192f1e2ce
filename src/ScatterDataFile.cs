using System;
using System.IO;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Scatter type
    /// </summary>
    public enum ScatterDataType 
    {		
        /// <summary>
        /// Values are implicit from 0, so inserting a member shifts every later value.
        /// </summary>
        dfs2_t = 0,     //dfs2
        dfsu_t,         //dfsu
        mesh_t,         //m3 mesh file,just exist in model calculate.
        xyz_t           //txt file
    };

    /// <summary>
    /// Scatter data class is the base class of all scatter file 
    /// </summary>
    public abstract class ScatterDataFile 
    {
        /// <summary>
        /// Enable the unit change 
        /// </summary>
        protected bool m_bEnableUBG;
        /// <summary>
        /// Sign if the scatter data is modified
        /// </summary>
        private bool m_bModified ;
        private long m_OriginalCount ;
        
        /// <summary>
        /// Read file head 
        /// </summary>
        /// <param name="path">Path</param>
        public abstract bool ReadHeader(string path);

        /// <summary>
        /// Read file data
        /// </summary>
        /// <param name="path">Path</param>
        public abstract bool ReadData(string path);

        /// <summary>
        /// Write file data
        /// </summary>
        /// <param name="path">Destination path</param>
        public abstract bool WriteData(string path, string csTargetProj);

        /// <summary>
        /// Remove file data
        /// </summary>
        public abstract void RemoveData();

        /// <summary>
        /// Converts the file to the given target.
        /// </summary>
        public abstract bool Convert(string to);

        /// <summary>
        /// Enables unit change
        /// </summary>
        /// <param name="bEnable">Enable</param>
        public abstract void EnableUBG(bool bEnable, int XYUnit = 0, int ZUnit = 0);

        /// <summary>
        /// Check if unit change enabled
        /// </summary>
        public abstract bool IsUBGEnabled();

        /// <summary>
        /// Get file path
        /// </summary>
        public abstract string GetPath();

        /// <summary>
        /// Set file path
        /// </summary>
        public abstract void SetPath(string path);

        /// <summary>
        /// Gets projection name
        /// </summary>
        /// <param name="bInMemoryData">Select if the data are the output or input data according to the dfs head projection</param>
        public abstract string GetProjection(bool bInMemoryData);

        /// <summary>
        /// Gets the error message
        /// </summary>
        public abstract string GetErrorMsg();

        /// <summary>
        /// Gets and sets a value indicating whether is selected or not.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether is encrypted or not.
        /// </summary>
        public bool Encrypted { get; set; }

        /// <summary>
        /// Gets and sets XY unit.
        /// </summary>
        public int XYUnit { get; set; }

        /// <summary>
        /// Gets and sets Z unit.
        /// </summary>
        public int ZUnit { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        protected ScatterDataFile()
        {
        }

        /// <summary>
        /// Functions of OpenScatterFile calls this function to create the ScatterDataFile object
        /// </summary>
        public static ScatterDataFile LoadScatterDataFile(string path, string proj, int XYUnit, int ZUnit, bool bReadData) 
        {
            // Only text scatter files are created here; dfs2, dfsu and mesh types return null, so
            // callers must check the result.
            ScatterDataFile pScatter = null;
            ScatterDataType nType = GetScatterFileType(path);

            if (nType == ScatterDataType.xyz_t)
            {
                pScatter = new XYZFile();
            }
            else
            {
                return null;
            }

            // Selected records whether the caller asked for the data to be read; no data is read
            // at this point.
            pScatter.Selected = bReadData;
            // Unit change is always enabled for a newly loaded file, with the caller's units.
            pScatter.EnableUBG(true, XYUnit, ZUnit);

            // The cast keeps the projection and path setup limited to text files.
            XYZFile pRawXyz = pScatter as XYZFile;
            if (pRawXyz != null)
            {
                pRawXyz.SetProjection(proj, "");
                pRawXyz.SetPath(path);
            }
            
            return pScatter;
        }

        /// <summary>
        /// Get scatter file type by its extension name
        /// </summary>
        public static ScatterDataType GetScatterFileType(string lpszPath)
        {
            // The path is lowercased first, so ".DFS2" and ".dfs2" match alike. Any other
            // extension, or none, falls through to text.
            string ext = System.IO.Path.GetExtension(lpszPath.ToLower());

            if (ext == ".dfs2") return ScatterDataType.dfs2_t;
            if (ext == ".dfsu") return ScatterDataType.dfsu_t;
            if (ext == ".mesh") return ScatterDataType.mesh_t;

            return ScatterDataType.xyz_t;
        }

        //Operations
        public virtual void RemoveAt(int i)
        {
        }

        public virtual void SetX(int i, double value)
        {
        }

        public virtual void SetY(int i, double value)
        {
        }

        public virtual void SetZ(int i, double value)
        {
        }

        public virtual void AddZ(int i, double value)
        {
        }
    }
}
