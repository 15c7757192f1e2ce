/*
 * Scatter file type for text point files that keeps a path, unit settings and projection names.
 * Its read, write and convert operations return false, and RemoveData does nothing.
 */
using System;

namespace LANNOLOR.TriangleMesh.Data
{
    public class XYZFile : ScatterDataFile{

        private string m_csProjection;
        private string m_csSourceProjection;
        private string m_csErrorMessage;
        private string m_csPath;

        public string GetProjection()
        {
            return m_csProjection;
        }

        /// <summary>
        /// A non-empty zone is appended after a hyphen, so proj "P" with zone "7" gives "P-7". The
        /// source projection is set to the same result.
        /// </summary>
        public void SetProjection(string proj, string zone="")
        {			
		    m_csProjection = proj;
		    if(!string.IsNullOrEmpty(zone)){
                m_csProjection += '-';
                m_csProjection += zone;
		    }
		    m_csSourceProjection = m_csProjection;
	    }

        public override void EnableUBG(bool bEnable, int xyUnit, int zUnit)
        {
            this.m_bEnableUBG = bEnable;
            if (bEnable)
            {
                // Units are compared before being overwritten below, so RemoveData runs only when
                // enabling with a different unit pair. The new units are stored whether or not
                // bEnable is set.
                if (XYUnit != xyUnit || ZUnit != zUnit)
                {
                    RemoveData();
                }
            }

            XYUnit = xyUnit;
            ZUnit = zUnit;
        }

        public override bool ReadHeader(string path)
        {
            return false;
        }

        public override bool ReadData(string path)
        {
            return false;
        }

        public override bool WriteData(string path, string csTargetProj)
        {
            return false;
        }

        public override void RemoveData()
        {
        }

        public override bool Convert(string to)
        {
            return false;
        }

        public override bool IsUBGEnabled()
        {
            return m_bEnableUBG;
        }

        public override string GetPath()
        {
            return m_csPath;
        }

        public override void SetPath(string path)
        {
            m_csPath = path;
        }

        public override string GetProjection(bool bInMemoryData)
        {
            if (! bInMemoryData) 
                return m_csSourceProjection;
            else
                return m_csProjection;
        }

        /// <summary>
        /// m_csErrorMessage is never assigned in this class, so this returns null.
        /// </summary>
        public override string GetErrorMsg()
        {
            return m_csErrorMessage;
        }

    
    }
}
