/*
 * A Node used as a breakline point and compared by value: two points are equal when x, y and z all
 * match exactly.
 */
namespace LANNOLOR.TriangleMesh.Data
{
	public class BreakerLinePoint : Node
	{
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			var bp = obj as BreakerLinePoint;
			if (bp == null)
				return false;
			if ((this.x == bp.x) && (this.y == bp.y) && (this.z == bp.z))
				return true;
			else
				return false;
		}
		public override int GetHashCode()
		{
			// The hash leaves out z, yet it still agrees with Equals, because equal points share x
			// and y.
			return x.GetHashCode()^y.GetHashCode();
		}

	}
}
