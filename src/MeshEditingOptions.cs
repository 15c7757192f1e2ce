/*
 * Holds four integer mesh-editing settings and stores them as a MESHEDITING_OPTIONS section in a
 * PFS handle. Load keeps the current values for missing keywords and raises CodeValue to at least
 * 1.
 */
using System;
using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshEditingOptions
    {
        public int DeleteMeshNodeAction { get; set; }
        public int CodeValueSetting { get; set; }
        public int CodeValue { get; set; }
        public int ReTriangulateAddNode { get; set; }

        /// <summary>
        /// CodeValue starts at 1, which already meets the minimum that Load enforces.
        /// </summary>
        public MeshEditingOptions()
        {
            DeleteMeshNodeAction = 0;
            CodeValueSetting = 0;
            CodeValue = 1;
            ReTriangulateAddNode = 0;
        }

        /// <summary>
        /// The keyword names must match those read in Load.
        /// </summary>
        public void Save(IntPtr hFile)
        {
            PFSDllWrapper.pfsAddSection(hFile, "MESHEDITING_OPTIONS");
            PFSDllWrapper.pfsAddKeyword(hFile, "DeleteMeshNodeAction", DeleteMeshNodeAction);
            PFSDllWrapper.pfsAddKeyword(hFile, "CodeValueSetting", CodeValueSetting);
            PFSDllWrapper.pfsAddKeyword(hFile, "CodeValue", CodeValue);
            PFSDllWrapper.pfsAddKeyword(hFile, "ReTriangulateAddNode", ReTriangulateAddNode);
            PFSDllWrapper.pfsEndSection(hFile);
        }
        
        /// <summary>
        /// Each read passes the current value as the default argument. If the section is missing,
        /// nothing changes, including the CodeValue check.
        /// </summary>
        public void Load(IntPtr hTarget)
        {
            IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "MESHEDITING_OPTIONS", 1);
            if (hSection != IntPtr.Zero)
            {
                DeleteMeshNodeAction = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "DeleteMeshNodeAction", 1, 1, DeleteMeshNodeAction);
                CodeValueSetting = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "CodeValueSetting", 1, 1, CodeValueSetting);
                CodeValue = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "CodeValue", 1, 1, CodeValue);
                ReTriangulateAddNode = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "ReTriangulateAddNode", 1, 1, ReTriangulateAddNode);
                // A stored CodeValue of 0 or -3 becomes 1, while a value of 5 is kept.
                if (CodeValue < 1)
                {
                    CodeValue = 1;
                }
            }
        }
    }
}
