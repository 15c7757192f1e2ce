/*
 * Keeps the mesh points as a list and moves them in and out of two formats: PFS sections through
 * PFSDllWrapper handles, and one space-separated string. Save and ToString tag each point with its
 * list position as its id. Load turns that stored id into a key in the caller's map. Every point
 * takes six fields in one order: id, x, y, z, a, node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// all points in polygon
    /// </summary>
    public class MeshPointList : List<MeshPoint>
    {
        /// <summary>
        /// Writes one POINTS section, which pfsEndSection closes after the last keyword; ids are
        /// the 0-based list indices that Load later keys its map on.
        /// </summary>
        public void Save(IntPtr hFile)
        {
            PFSDllWrapper.pfsAddSection(hFile, "POINTS");
            for (int i = 0; i < Count; i++)
            {
                MeshPoint p = this[i];
                PFSDllWrapper.pfsAddKeyword(hFile, "POINT",
                    i, p.x, p.y, p.z, p.a, p.node);
            }
            PFSDllWrapper.pfsEndSection(hFile);
        }


        public void Load(IntPtr hTarget, Dictionary<int, MeshPoint> Map)
        {
            IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "POINTS", 1);
            if (hSection == IntPtr.Zero)
                return;

            int iPointCount = PFSDllWrapper.pfsGetNoKeywords(hSection);

            // Keywords are counted from 1, so the loop runs 1..count; a missing parameter falls
            // back to the last argument, so x, y and z keep the new point's values, a becomes 0
            // and node false.
            for (int i = 1; i <= iPointCount; i++)
            {
                MeshPoint p = new MeshPoint();
                int id = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "POINT", i, 1, 0);
                p.x = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "POINT", i, 2, p.x);
                p.y = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "POINT", i, 3, p.y);
                p.z = PFSDllWrapper.pfsGetKeywordParam<float>(hSection, "POINT", i, 4, p.z);
                p.a = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "POINT", i, 5, 0);
                p.node = PFSDllWrapper.pfsGetKeywordParam<bool>(hSection, "POINT", i, 6, false);
                Add(p);
                // Dictionary.Add throws on a repeated id, and the point is already in the list by
                // then.
                Map.Add(id, p);
            }
        }
        public override string ToString()
        {
            StringBuilder csFile = new StringBuilder();
            csFile.Append(Count);
            for (int i = 0; i < Count; i++)
            {
                MeshPoint p = this[i];
                // node is written as 0 or 1, and G20 keeps the coordinates at full precision.
                csFile.Append(String.Format(" {0} {1:G20} {2:G20} {3:G20} {4} {5}", i, p.x, p.y, p.z, p.a, Convert.ToInt32(p.node)));
            }
            return csFile.ToString();
        }
        public void FromString(string csMeshPointList)
        {
            if (csMeshPointList.Length <= 0)
                return;

            if (!csMeshPointList.Contains(" "))
                return;

            string[] aStrings = csMeshPointList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int iTotalPointCount = int.Parse(aStrings[0]);
            for (int i = 0; i < iTotalPointCount; i++)
            {
                this.Add(new MeshPoint() );
            }
            // Blank points are appended first and then filled, so existing entries stay in front;
            // point i uses tokens 6i+1 to 6i+6, e.g. i = 1 reads tokens 7 to 12.
            for (int i = 0; i < iTotalPointCount; i++)
            {
                MeshPoint p = this[Count - iTotalPointCount + i];
                int id = int.Parse(aStrings[i * 6 + 1]);
                p.x = double.Parse(aStrings[i * 6 + 2]);
                p.y = double.Parse(aStrings[i * 6 + 3]);
                p.z = float.Parse(aStrings[i * 6 + 4]);
                p.a = int.Parse(aStrings[i * 6 + 5]);
                p.node = Convert.ToBoolean(int.Parse(aStrings[i * 6 + 6]));
            }

        }

    }

}
