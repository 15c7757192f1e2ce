/*
 * A mesh point: public x, y and z coordinates, plus a field named a.
 */
namespace LANNOLOR.TriangleMesh.Data
{
	public class Node
	{
		public double x,y,z,a;
	}
}
