/*
 * Models breaklines and converts a whole list to and from one space-separated text. FromString
 * appends the lines it parses. ToString writes the same layout: the line count, then for each line
 * an index, both endpoint coordinates, the vertex count and the vertex x/y pairs. Both use the
 * invariant culture, so the decimal separator is always a point.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace LANNOLOR.TriangleMesh.Data
{
	/// <summary>
	/// Points are kept in verticies, not in the inherited list itself. FromString and ToString use
	/// only verticies and the two endpoints.
	/// </summary>
	public class BreakerLine : List<BreakerLinePoint>
	{
		// first and last is opposite endpooints, not nescesarrily the first and last element of the list;
		public BreakerLinePoint first { get; set; }
		public BreakerLinePoint last { get; set; }
		public List<BreakerLinePoint> verticies { get; set; }
		
		public BreakerLine()
		{
			verticies = new List<BreakerLinePoint>();
			first = new BreakerLinePoint();
			last = new BreakerLinePoint();
		}
	}
	
	public class BreakerLineList: List<BreakerLine>
	{
		public void FromString(string csBreakerLineList)
		{
			// Text with no space, including an empty string, is ignored. A short or non-numeric
			// text throws part-way through parsing, and the lines added before that point stay in
			// the list.
			if (csBreakerLineList.Length > 0 && csBreakerLineList.Contains(" "))
			{
				CultureInfo ci = CultureInfo.InvariantCulture;
				string[] items = csBreakerLineList.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
				int	i = 0;
				// For example, "1 0 0.0 0.0 10.0 5.0 1 2.5 1.0" gives one line from (0,0) to
				// (10,5) with a single vertex at (2.5,1).
				int nLines = int.Parse(items[i++]);
				for(int k=0;k<nLines; k++) 
				{
					int id = int.Parse(items[i++]);
					double x0 = double.Parse(items[i++], ci);
					double y0 = double.Parse(items[i++], ci);
					double x1 = double.Parse(items[i++], ci);
					double y1 = double.Parse(items[i++], ci);
					int nVertex = int.Parse(items[i++]);
					
					BreakerLine oBkline = new BreakerLine();
					
					// The line is added before its endpoints and vertices are filled, so a parse
					// failure can leave a partly filled line in the list.
					this.Add(oBkline);
					oBkline.first.x = x0;
					oBkline.first.y = y0;
					oBkline.last.x = x1;
					oBkline.last.y = y1;
					for(int m=0;m<nVertex;m++)
					{
						BreakerLinePoint oBkl = new BreakerLinePoint();
						oBkl.x = double.Parse(items[i++], ci);
						oBkl.y = double.Parse(items[i++], ci);
						oBkline.verticies.Add(oBkl);
					}
				}
			}
		}
		/// <summary>
		/// z values are not written, so a round trip through FromString keeps only x and y.
		/// </summary>
		public override string ToString()
		{
			StringBuilder oStr = new StringBuilder();
			oStr.Append(Count + " ");
			for(int k=0;k<Count;k++) {
				BreakerLine bline = this[k];
				// for work properly with decimal separator
				CultureInfo ci = CultureInfo.InvariantCulture;
				oStr.Append(String.Format(ci, "{0} {1} {2} ", k, bline.first.x, bline.first.y));
				oStr.Append(String.Format(ci, "{0} {1} {2} ", bline.last.x, bline.last.y, bline.verticies.Count));
				for(int i=0;i<bline.verticies.Count;i++)
				{
					BreakerLinePoint oBkl = bline.verticies[i];
					oStr.Append(String.Format(ci, "{0} {1} ", oBkl.x, oBkl.y));
				}
				// Each line's text already ends in a space, so this adds a second one between
				// lines; FromString drops the empty entry that results.
				if (k != Count -1)
					oStr.Append(" ");
			}
			return oStr.ToString();
		}
	}
}
