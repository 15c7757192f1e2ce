/*
 * A list of arcs that converts to and from a single space-separated string, with each point
 * written as its index in Root.MeshPointList. Root must be set before ToString or FromString is
 * called; MeshEditData sets it in its constructor. FromString rebuilds the links in both
 * directions, from each arc to its points and from each point to the arc.
 */
using System.Collections.Generic;
using System.Text;

namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshArcList : List<MeshArc>
    {
        public MeshEditData Root { get; set; }

        /// <summary>
        /// Two lists are equal only if they hold the same arc objects, compared by reference, in
        /// the same order. Two separately built lists with identical content are therefore not
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeshArcList objList = obj as MeshArcList;
            if (objList == null)
                return false;
            if (Count != objList.Count)
                return false;
            for (int i = 0; i < Count; i++)
            {
                if (!object.ReferenceEquals(this[i], objList[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the arc count, then for each arc: its position, first index, last index, vertex
        /// count, each vertex index, and a. For example, one arc from point 0 to point 3 through
        /// point 5 with a = 7 gives "1 0 0 3 1 5 7".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Count);
            for (int i = 0; i < Count; i++)
            {
                MeshArc arc = this[i];
                // The number written here is later used by FromString as an index into
                // Root.MeshPointList, so the points must be saved and loaded in the same order.
                int from = MeshTriangles.RefrenceIndexOf(Root.MeshPointList, arc.first);
                int to = MeshTriangles.RefrenceIndexOf(Root.MeshPointList, arc.last);
                int nVerticies = arc.verticies.Count;

                sb.Append(string.Format(" {0} {1} {2} {3}", i, from, to, nVerticies));
                if (nVerticies > 0)
                {
                    foreach (MeshPoint vertex in arc.verticies)
                    {
                        sb.Append(" " + MeshTriangles.RefrenceIndexOf(Root.MeshPointList, vertex));
                    }
                }

                sb.Append(" " + arc.a);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads tokens in the order ToString wrote them and appends the arcs to the current
        /// contents without clearing them. A string that is empty or contains no space, such as
        /// "0", changes nothing.
        /// </summary>
        public void FromString(string csMeshArcList)
        {
            if (csMeshArcList.Length <= 0 || !csMeshArcList.Contains(" "))
                return;
            string[] ds = csMeshArcList.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            int ind = 0;
            int arcCount = int.Parse(ds[ind++]);
            for (int i = 0; i < arcCount; i++)
            {
                // The stored position is read only to advance past it; arcs are numbered by the
                // order in which they are added.
                int index = int.Parse(ds[ind++]);
                int from = int.Parse(ds[ind++]);
                int to = int.Parse(ds[ind++]);
                int nVerticies = int.Parse(ds[ind++]);

                MeshArc arc = new MeshArc();
                this.Add(arc);
                // The points must already be in Root.MeshPointList; LoadDataAsString loads POINTS
                // before ARCS for this reason.
                arc.first = Root.MeshPointList[from];
                arc.first.arcs.Add(arc);
                arc.last = Root.MeshPointList[to];
                arc.last.arcs.Add(arc);
                for (int verIndex = 0; verIndex < nVerticies; verIndex++)
                {
                    MeshPoint vertex = Root.MeshPointList[int.Parse(ds[ind++])];
                    // A null entry is skipped, but its token has already been read, so parsing
                    // stays aligned.
                    if (vertex != null)
                    {
                        arc.verticies.Add(vertex);
                        vertex.arcs.Add(arc);
                    }
                }
                arc.a = int.Parse(ds[ind++]);
            }
        }

    }
}
