/*
 * Plain list of scatter data files; it adds no members.
 */
using System.Collections.Generic;

namespace LANNOLOR.TriangleMesh.Data
{
    public class ScatterDataFileList : List<ScatterDataFile> 
    {
    }
}
