/*
 * Enumerates the kinds of mesh arcs as fixed integer codes, 0 through 6.
 */
namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Arc type
    /// </summary>
    public enum ArcType : int
    {
        ARC_BOUNDARY = 0,
        ARC_BASELINE = 1,
        ARC_COASTLINE = 2,
        ARC_EDGEMAPLINE = 3,
        ARC_BOUNDARY_ISOLINE = 4,
        ARC_ISOLINE = 5,
        ARC_ACTIVE_ISOLINE = 6
    }
}
