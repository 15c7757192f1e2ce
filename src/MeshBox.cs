/*
 * A data holder with four MeshPoint references, the counts Ns and Nt, and two integer attributes;
 * it has no behaviour of its own.
 */
namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshBox
    {
        public MeshPoint Point1 { get; set; }
        public MeshPoint pPoint2 { get; set; }
        public MeshPoint pPoint3 { get; set; }
        public MeshPoint pPoint4 { get; set; }
        public int Ns { get; set; }
        public int Nt { get; set; }
        public int Northattribute { get; set; }
        public int Southattribute { get; set; }
    }
}
