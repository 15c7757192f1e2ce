/*
 * Holds a mesh of shared nodes and triangle or quadrangle elements, and moves it between a DFS
 * mesh file, triangulation results, a PFS MESH section, a regular rotated grid, and a text mesh
 * file. Every loader fills Nodes and Elements through PureAddElemt, which also records on each
 * vertex the elements that use it, and then calls UpdateInternals. UpdateInternals sets each
 * node's Index to its list position. Both writers emit vertex references from Index, so it has to
 * run after Nodes changes and before writing. PolygonIndex, when present, runs parallel to
 * Elements, and EdgeConstraint holds boundary segments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LANNOLOR.PFS;
using LANNOLOR.TriangleMesh.TriangleMeshTesselation;
using LANNOLOR.Generic.MikeZero.DFS.mesh;
using System.Globalization;
namespace LANNOLOR.TriangleMesh.Data
{
    public class MeshTriangles
    {
        /// <summary>
        /// Largest number of records written into one Nodes_k, Elements_k or Segments_k keyword by
        /// ToString; FromString uses these only when the file has no Max_*_Count keyword of its
        /// own.
        /// </summary>
        private const int MaxNNodesInFile = 500000;
        private const int MaxNElementsInFile = 500000;
        private const int MaxNSegmentsInFile = 500000; // 最大segments数量

        /// <summary>
        /// Counters read from and written to the PFS section and increased by each triangulation;
        /// nothing here recomputes them from Nodes or Elements.
        /// </summary>
        public int NoTriElements { get; set; }

        public int NoTriPoints { get; set; }
        /// <summary>
        /// Bounding box of all node coordinates, recomputed by UpdateInternals.
        /// </summary>
        private double m_dXmax;
        private double m_dXmin;
        private double m_dYmax;
        private double m_dYmin;
        private double m_dZmax;
        private double m_dZmin;
        private bool m_bHasZValues;
        /// <summary>
        /// Smallest and largest element area, recomputed by UpdateInternals.
        /// </summary>
        private double m_fMinArea;
        private double m_fMaxArea;
        public bool IsInUse = false;

        public List<MeshNode> Nodes { get; set; }
        public List<VertexElement> Elements { get; set; }

        public List<MeshTriangleSegment> EdgeConstraint { get; private set; }

        /// <summary>
        /// One region number per element, in the same order as Elements; null until a loader
        /// creates it, and HasEnclosingPolygon tests only for null.
        /// </summary>
        public List<int> PolygonIndex { get; set; }


        /// <summary>
        /// Filled only by LoadMesh, with the file's Z values converted to float.
        /// </summary>
        public List<float> ZValues { get; set; }

        public MeshTriangles()
        {
            Nodes = new List<MeshNode>();
            Elements = new List<VertexElement>();
            EdgeConstraint = new List<MeshTriangleSegment>();
            ZValues = new List<float>();
        }

        /// <summary>
        /// 从mike dfs 文件中读取三角网格
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadMesh(string fileName)
        {
            MeshFile meshFile =new MeshFile();
            meshFile.Read (fileName);
            foreach (var z in meshFile.Z)
            {
                this.ZValues.Add((float)z);
            }
            List<MeshNode> lstNodes = new List<MeshNode>();
            // Each node takes the file's x, y and z, and i+1 as its last constructor argument.
            this.NoTriPoints = meshFile.NodeIds.Count();
            for (int i = 0; i < meshFile.NodeIds.Count();i++ )
            {
                MeshNode pNode = new MeshNode(meshFile.X[i], meshFile.Y[i],Convert.ToSingle ( meshFile.Z[i]), i+1);
                lstNodes.Add(pNode);
            }
            this.Nodes = lstNodes;
            // This is the full element table row count, which includes rows skipped below.
            this.NoTriElements = meshFile.ElementTable.Count();
            this.PolygonIndex = new List<int>();
            for (int i = 0; i < meshFile.ElementTable.Count(); i++)
            {
                VertexElement pElement;

                // Rows with three entries become triangles and rows with four become quadrangles.
                int nVertexCount = meshFile.ElementTable[i].Count();
                if (nVertexCount ==3)
                {
                    pElement = new Triangle();
                }
                else if (nVertexCount ==4)
                {
                    pElement = new Quadrangle();
                }
                else
                {
                    // A skipped row adds no element and no PolygonIndex entry, so both lists stay
                    // the same length.
                    continue;
                }
                TriNode[] vertexNodes = pElement.GetRawData();
                for (int k = 0; k < nVertexCount; k++)
                {
                    // Element table entries count nodes from 1, while Nodes counts from 0, hence
                    // the -1.
                    vertexNodes[k] = Nodes[meshFile.ElementTable[i][k]-1];

                }
                PureAddElemt(pElement);
                // Every element read from the mesh file gets region 0.
                this.PolygonIndex.Add(0);
                
            
               
            }
            meshFile.X.Min();
            meshFile.X.Max();
            meshFile.Y.Min();
            meshFile.Y.Max();
            UpdateInternals();
        }




        /// <summary>
        /// 将当前三角网格输出为msh格式
        /// </summary>
        /// <param name="filename"></param>
        public void ExportToMesh(string filename,string utmZone,int nBase)
        {
            var fileStream = System.IO.File.Create(filename);
            StreamWriter writer = new StreamWriter(fileStream);
            
            
            // The header line holds the node count and the zone text, followed by one line per
            // node: number (i+nBase), x, y, z and node ID, formatted with the invariant culture so
            // decimals use a point.
            writer.WriteLine("{0} {1}", Nodes.Count,utmZone);
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            for (int i = 0; i < Nodes.Count; i++)
            {
                MeshNode pNode = Nodes[i];
                writer.WriteLine(string.Format(invariantCulture, "{0} {1} {2} {3} {4}", i + nBase, pNode.x, pNode.y, pNode.z, pNode.ID));
            }
            // The element header is followed by one line per element: number, then four node
            // numbers, each being Index+nBase.
            writer.WriteLine("{0} 4 1", Elements.Count);
         
            for (int i = 0; i < Elements.Count;i++ )
            {
                
                var pEle = Elements[i];
                // Node numbers come from Index, which only matches the node's position after
                // UpdateInternals has run; this method does not call it.
                var pNode1 = (MeshNode)pEle.GetRawData()[0];
                var nIndex1 = pNode1.Index + nBase;
                var pNode2 = (MeshNode)pEle.GetRawData()[1];
                var nIndex2 = pNode2.Index + nBase;
                var pNode3 = (MeshNode)pEle.GetRawData()[2];
                var nIndex3 = pNode3.Index + nBase;
                var pNode4 = (MeshNode)pEle.GetRawData()[3];
                // A three-vertex element writes 0 as its fourth node; with nBase 1, a triangle on
                // nodes 0, 1, 2 is written as "1 1 2 3 0" for the first element.
                int nIndex4 = 0;
                if (Elements[i].VerticesCount == 4)
                {
                    nIndex4 = pNode4.Index + nBase;
                }
                
                
                
                
                writer.WriteLine("{0} {1} {2} {3} {4}", i + nBase,
                    nIndex1,                 
                    nIndex2,
                   nIndex3,
                   nIndex4);
            
                
                
            }
            // Closing the writer flushes the buffered text to the stream.
            writer.Close();

            fileStream.Close();
            
        }




        /// <summary>
        /// 对多边形和点进行三角剖分，并将结果加入当前网格
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="lstPoint"></param>
        public void FromTriangulateIOStruct(MeshPolygon poly, List<MeshPoint> lstPoint)
        {
            // pointlist holds x,y pairs, trianglelist three point indices per triangle, edgelist
            // two point indices per edge.
            TriangulateIOStruct pST = Tesselation.Triangulate(TriangulationOptions.MODE.TRIANGULATION_MODE, poly, lstPoint);
            // The result numbers its points from 0; they follow the nodes already in the mesh.
            int nFirstNode = this.Nodes.Count;
            this.NoTriPoints += pST.numberofpoints;
            for (int i = 0; i < pST.numberofpoints; i++ )
            {
                // The first point attribute becomes z and the point marker becomes the node ID.
                MeshNode pNode = new MeshNode(pST.pointlist[i * 2], pST.pointlist[i * 2 + 1], 
                    (float)pST.pointattributelist[i], pST.pointmarkerlist[i]);
                this.Nodes.Add(pNode);
            }
            this.NoTriElements += pST.numberoftriangles;
            // Creates the list only if absent, so region numbers of earlier elements are kept and
            // new ones appended after them.
            if (this.PolygonIndex == null)
                this.PolygonIndex = new List<int>();
            for (int i = 0; i < pST.numberoftriangles; i++)
            {
                Triangle pTriangle = new Triangle();
                TriNode[] pNodes = pTriangle.GetRawData();
                // Offsetting by nFirstNode maps point 0 of the result to the first node added
                // above; with 10 existing nodes, point 2 becomes Nodes[12].
                pNodes[0] = this.Nodes[pST.trianglelist[i * 3] + nFirstNode];
                pNodes[1] = Nodes[pST.trianglelist[i * 3 + 1] + nFirstNode];
                pNodes[2] = Nodes[pST.trianglelist[i * 3 + 2] + nFirstNode];
                PureAddElemt(pTriangle);
                // The triangle attribute is the region number for the triangle and is truncated to
                // int.
                this.PolygonIndex.Add((int)pST.triangleattributelist[i]);
            }
            for (int i = 0; i < pST.numberofedges; i++)
            {
                // First and Last are assigned directly, so unlike the three-argument constructor
                // the two ends are not put in CompareTo order.
                MeshTriangleSegment pSegment = new MeshTriangleSegment();
                pSegment.First = this.Nodes[pST.edgelist[i * 2] + nFirstNode];
                pSegment.Last = this.Nodes[pST.edgelist[i * 2 + 1] + nFirstNode];
                // The edge marker is kept as the segment ID.
                pSegment.ID = pST.edgemarkerlist[i];
                this.EdgeConstraint.Add(pSegment);
            }

            UpdateInternals();
        }
        /// <summary>
        /// 对点、弧线和多边形列表进行三角剖分，并将结果加入当前网格
        /// </summary>
        /// <param name="pointList"></param>
        /// <param name="arcList"></param>
        /// <param name="polyList"></param>
        /// <param name="msg"></param>
        public void FromTriangulateIOStruct(MeshPointList pointList,MeshArcList arcList,MeshPolygonList polyList,ref string msg)
        {
            // Builds the same node, triangle and segment records as the polygon overload; msg is
            // passed by reference to Triangulate and returns whatever text it sets.
            TriangulateIOStruct pST = Tesselation.Triangulate(TriangulationOptions.MODE.TRIANGULATION_MODE, pointList,arcList,polyList,ref msg);
            // The result numbers its points from 0; they follow the nodes already in the mesh.
            int nFirstNode = this.Nodes.Count;
            this.NoTriPoints += pST.numberofpoints;
            for (int i = 0; i < pST.numberofpoints; i++)
            {
                MeshNode pNode = new MeshNode(pST.pointlist[i * 2], pST.pointlist[i * 2 + 1],
                    (float)pST.pointattributelist[i], pST.pointmarkerlist[i]);
                this.Nodes.Add(pNode);
            }
            this.NoTriElements += pST.numberoftriangles;
            if (this.PolygonIndex == null)
                this.PolygonIndex = new List<int>();
            for (int i = 0; i < pST.numberoftriangles; i++)
            {
                Triangle pTriangle = new Triangle();
                TriNode[] pNodes = pTriangle.GetRawData();
                pNodes[0] = this.Nodes[pST.trianglelist[i * 3] + nFirstNode];
                pNodes[1] = Nodes[pST.trianglelist[i * 3 + 1] + nFirstNode];
                pNodes[2] = Nodes[pST.trianglelist[i * 3 + 2] + nFirstNode];
                PureAddElemt(pTriangle);
                this.PolygonIndex.Add((int)pST.triangleattributelist[i]);
            }
            for (int i = 0; i < pST.numberofedges; i++)
            {
                MeshTriangleSegment pSegment = new MeshTriangleSegment();
                pSegment.First = this.Nodes[pST.edgelist[i * 2] + nFirstNode];
                pSegment.Last = this.Nodes[pST.edgelist[i * 2 + 1] + nFirstNode];
                pSegment.ID = pST.edgemarkerlist[i];
                this.EdgeConstraint.Add(pSegment);
            }

            UpdateInternals();
        }



        /// <summary>
        /// 从pfs文件中读取三角网格数据
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="IsInterpolation"></param>
        /// <returns></returns>
        public int FromString(IntPtr hFile, bool IsInterpolation)
        {
            string strParamValue = string.Empty;
            // Returns 1 when the file has no MESH section, -1 when counts or vertex indices do not
            // match, and 0 on success.
            IntPtr hTarget = PFSDllWrapper.pfsSectionByNameNum(hFile, "MESH", 1);
            if (hTarget == IntPtr.Zero)
            {
                return 1;
            }
            int nNodeCount = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Node_Count", 1, 1, 0);
            // Record counts per chunk keyword fall back to the class maxima when the file omits
            // them.
            int nMaxNodeCount = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Max_Node_Count", 1, 1, MaxNNodesInFile);
            int nElementCount = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Element_Count", 1, 1, 0);
            int nMaxElementCount = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Max_Element_Count", 1, 1, MaxNElementsInFile);
            int nSegmentCount = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Segment_Count", 1, 1, 0);
            int nMaxSegmentCount = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Max_Segment_Count", 1, 1, MaxNSegmentsInFile);
            NoTriPoints = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Tri_Point_Count", 1, 1, 0);
            NoTriElements = PFSDllWrapper.pfsGetKeywordParam<int>(hTarget, "Tri_Element_Count", 1, 1, 0);
            string strNodeList = string.Empty;
            int k = 0;
            // Starting the counter at the chunk size makes the first loop pass load Nodes_1; each
            // further chunk loads once the counter reaches the size again, so with a chunk size of
            // 500000 and 1200000 nodes, Nodes_1 and Nodes_2 hold 500000 each and Nodes_3 holds
            // 200000.
            int nCount = nMaxNodeCount;
            int m = 0;
            string[] arr = null;
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            for (int i = 0; i < nNodeCount; i++)
            {
                if (nCount == nMaxNodeCount)
                {
                    ++k;
                    strParamValue = String.Format("Nodes_{0}", k);
                    strNodeList = PFSDllWrapper.pfsGetKeywordParam<string>(hTarget, strParamValue, 1, 1, "");
                    nCount = 0;
                    arr = strNodeList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    m = 0;
                }
                nCount++;
                // Each node takes five tokens: number, x, y, z and attribute. Elements refer to a
                // node by its position in Nodes, not by this number.
                int nCurrNodeID = int.Parse(arr[m++]);
                double dXcoord = double.Parse(arr[m++], invariantCulture);
                double dYcoord = double.Parse(arr[m++], invariantCulture);
                float fZValue = float.Parse(arr[m++], invariantCulture);
                // The attribute becomes the node ID through the MeshNode constructor.
                int nAttValue = int.Parse(arr[m++]);
                MeshNode pCurrNode = new MeshNode(dXcoord, dYcoord, fZValue, nAttValue);
                this.Nodes.Add(pCurrNode);

            }
            // Nodes are appended, so if the mesh already had nodes the count differs and the
            // method returns -1; it expects an empty mesh.
            if (nNodeCount != Nodes.Count)
            {
                return -1;
            }
            // Every slot starts at -1 and is overwritten with the region of the element whose
            // number matches the slot.
            List<int> lstPolygonIndex = new List<int>();
            for (int i = 0; i < nElementCount; i++)
            {
                lstPolygonIndex.Add(-1);
            }
            k = 0;
            nCount = nMaxElementCount;
            m = 0;
            for (int i = 0; i < nElementCount; i++)
            {
                if (nCount == nMaxElementCount)
                {
                    ++k;
                    strParamValue = String.Format("Elements_{0}", k);
                    strNodeList = PFSDllWrapper.pfsGetKeywordParam<string>(hTarget, strParamValue, 1, 1, "");
                    nCount = 0;
                    arr = strNodeList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    m = 0;
                }
                nCount++;

                // Each element record begins with its vertex count, then element number, vertex
                // indices, attribute and region number.
                int nElementSize = int.Parse(arr[m++]);
                switch (nElementSize)
                {
                    case 3:
                        {
                            int nCurrEleID = int.Parse(arr[m++]);
                            int nIndexVertex1 = int.Parse(arr[m++]);
                            int nIndexVertex2 = int.Parse(arr[m++]);
                            int nIndexVertex3 = int.Parse(arr[m++]);
                            int nAttValue = int.Parse(arr[m++]);
                            int nPolygonIndex = int.Parse(arr[m++]);

                            // Vertex indices are checked against Node_Count before use so a bad
                            // file gives -1 instead of an index exception.
                            if (nIndexVertex1 < 0 || nIndexVertex2 < 0 || nIndexVertex3 < 0
                                || nIndexVertex1 >= nNodeCount
                                || nIndexVertex2 >= nNodeCount
                                || nIndexVertex3 >= nNodeCount)
                            {
                                return -1;
                            }
                            Triangle pCurrEle = new Triangle();
                            TriNode[] pNodes = pCurrEle.GetRawData();

                            pNodes[0] = this.Nodes[nIndexVertex1];
                            pNodes[1] = this.Nodes[nIndexVertex2];
                            pNodes[2] = this.Nodes[nIndexVertex3];
                            this.PureAddElemt(pCurrEle);
                            // The attribute is stored as the element ID after the element is
                            // registered.
                            pCurrEle.ID = nAttValue;
                            lstPolygonIndex[nCurrEleID] = nPolygonIndex;
                        }
                        break;
                    case 4:
                        {
                            int nCurrEleID = int.Parse(arr[m++]);
                            int nIndexVertex1 = int.Parse(arr[m++]);
                            int nIndexVertex2 = int.Parse(arr[m++]);
                            int nIndexVertex3 = int.Parse(arr[m++]);
                            int nIndexVertex4 = int.Parse(arr[m++]);
                            int nAttValue = int.Parse(arr[m++]);
                            int nPolygonIndex = int.Parse(arr[m++]);
                            if (nIndexVertex1 < 0 || nIndexVertex2 < 0 || nIndexVertex3 < 0
                                || nIndexVertex4 < 0
                                || nIndexVertex1 >= nNodeCount
                                || nIndexVertex2 >= nNodeCount
                                || nIndexVertex3 >= nNodeCount
                                || nIndexVertex4 >= nNodeCount)
                            {
                                return -1;
                            }
                            Quadrangle pCurrEle = new Quadrangle();
                            TriNode[] pNodes = pCurrEle.GetRawData();

                            pNodes[0] = this.Nodes[nIndexVertex1];
                            pNodes[1] = this.Nodes[nIndexVertex2];
                            pNodes[2] = this.Nodes[nIndexVertex3];
                            pNodes[3] = this.Nodes[nIndexVertex4];
                            this.PureAddElemt(pCurrEle);
                            pCurrEle.ID = nAttValue;
                            lstPolygonIndex[nCurrEleID] = nPolygonIndex;
                        }
                        break;
                }

            }
            // Fails unless every declared element produced an element.
            if (nElementCount != Elements.Count)
            {
                return -1;
            }
            // Regions are kept only when all elements carry one other than -1. ToString writes -1
            // for every element when the mesh has no regions, so such a mesh round-trips without
            // PolygonIndex.
            bool bHasPolygon = !lstPolygonIndex.Contains(-1);
            if (bHasPolygon)
            {
                this.SetEnclosingPolygon(lstPolygonIndex);
            }
            k = 0;
            nCount = nMaxSegmentCount;
            m = 0;

            for (int i = 0; i < nSegmentCount; i++)
            {
                if (nCount == nMaxSegmentCount)
                {
                    ++k;
                    strParamValue = String.Format("Segments_{0}", k);
                    strNodeList = PFSDllWrapper.pfsGetKeywordParam<string>(hTarget, strParamValue, 1, 1, "");
                    nCount = 0;
                    arr = strNodeList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    m = 0;
                }
                nCount++;

                // Each segment takes three tokens: two vertex indices and an attribute stored as
                // the segment ID.
                int nIndexVertex1 = int.Parse(arr[m++]);
                int nIndexVertex2 = int.Parse(arr[m++]);
                int nAttValue = int.Parse(arr[m++]);

                if (nIndexVertex1 < 0 || nIndexVertex2 < 0
                    || nIndexVertex1 >= nNodeCount
                    || nIndexVertex2 >= nNodeCount)
                {
                    return -1;
                }
                MeshTriangleSegment pCurrSeg = new MeshTriangleSegment();
                pCurrSeg.First = Nodes[nIndexVertex1];
                pCurrSeg.Last = Nodes[nIndexVertex2];
                pCurrSeg.ID = nAttValue;
                EdgeConstraint.Add(pCurrSeg);
            }
            if (nSegmentCount != EdgeConstraint.Count)
            {
                return -1;
            }
            UpdateInternals();
            return 0;

        }
        /// <summary>
        /// 增加一个新的
        /// </summary>
        /// <param name="pEle"></param>
        public void PureAddElemt(VertexElement pEle)
        {

            // Casting each vertex to MeshNode requires that all vertex slots up to VerticesCount
            // hold MeshNode instances; each such node gets this element added to its ConnectElemt
            // list.
            TriNode[] pNodeArr = pEle.GetRawData();
            for (int i = 0; i < pEle.VerticesCount; i++)
            {
                ((MeshNode)pNodeArr[i]).ConnectElemt.Add(pEle);
            }
            this.Elements.Add(pEle);
        }
        private void SetEnclosingPolygon(List<int> polygonIndex)
        {
            // Copies into a fresh list so later changes to the caller's list do not alter
            // PolygonIndex.
            PolygonIndex = new List<int>();
            PolygonIndex.AddRange(polygonIndex);
        }
        /// <summary>
        /// 输出到pfs文件中
        /// </summary>
        /// <param name="hFile"></param>
        public void ToString(IntPtr hFile)
        {
            StringBuilder oStrBuilder = new StringBuilder();
            string strParamValue = string.Empty;
            // An empty mesh still gets a MESH section, with zero-valued Data, Nodes, Elements and
            // Segments keywords plus the chunk maxima, and no count keywords; FromString reading
            // it falls back to counts of 0.
            if (this.Nodes.Count == 0)
            {
                PFSDllWrapper.pfsAddSection(hFile, "MESH");
                PFSDllWrapper.pfsAddKeyword(hFile, "Data", 0);
                PFSDllWrapper.pfsAddKeyword(hFile, "Nodes", 0);

                PFSDllWrapper.pfsAddKeyword(hFile, "Max_Node_Count", MaxNNodesInFile);
                PFSDllWrapper.pfsAddKeyword(hFile, "Elements", 0);

                PFSDllWrapper.pfsAddKeyword(hFile, "Max_Element_Count", MaxNElementsInFile);
                PFSDllWrapper.pfsAddKeyword(hFile, "Segments", 0);
                PFSDllWrapper.pfsAddKeyword(hFile, "Max_Segment_Count", MaxNSegmentsInFile);
                PFSDllWrapper.pfsEndSection(hFile);

                return;
            }
            PFSDllWrapper.pfsAddSection(hFile, "MESH");
            // Renumbers Index before the element and segment records are written from it.
            UpdateInternals();
            PFSDllWrapper.pfsAddKeyword(hFile, "Node_Count", this.Nodes.Count);
            PFSDllWrapper.pfsAddKeyword(hFile, "Max_Node_Count", MaxNNodesInFile);
            PFSDllWrapper.pfsAddKeyword(hFile, "Element_Count", this.Elements.Count);
            PFSDllWrapper.pfsAddKeyword(hFile, "Max_Element_Count", MaxNElementsInFile);
            PFSDllWrapper.pfsAddKeyword(hFile, "Segment_Count", EdgeConstraint.Count);
            PFSDllWrapper.pfsAddKeyword(hFile, "Max_Segment_Count", MaxNSegmentsInFile);
            PFSDllWrapper.pfsAddKeyword(hFile, "Tri_Point_Count", this.NoTriPoints);
            PFSDllWrapper.pfsAddKeyword(hFile, "Tri_Element_Count", this.NoTriElements);
            int nJ = 0; int nCount = 0;
            CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                MeshNode pNode = Nodes[i];
                // Node records use the same five-token layout FromString reads, with the list
                // position as the node number.
                oStrBuilder.AppendFormat(invariantCulture,"{0} {1} {2} {3} {4} ", 
                    i,                     
                    pNode.x,
                    pNode.y,
                    pNode.z,
                     pNode.ID);

                nCount++;
                // A chunk keyword is flushed when it reaches the maximum or at the last node, so
                // the final chunk can be shorter.
                if (nCount == MaxNNodesInFile || i == Nodes.Count - 1)
                {
                    nJ++;
                    strParamValue = String.Format("Nodes_{0}", nJ);
                    PFSDllWrapper.pfsAddKeyword(hFile, strParamValue, oStrBuilder.ToString());
                    oStrBuilder.Clear();
                    nCount = 0;
                }
            }

            bool bHasPolygon = this.HasEnclosingPolygon();
            nJ = 0;
            nCount = 0;
            for (int i = 0; i < this.Elements.Count; i++)
            {

                VertexElement pEle = Elements[i];
                TriNode[] pNodes = pEle.GetRawData();
                int nVertices = pEle.VerticesCount;
                // The element's list position is written as its number, which FromString uses as
                // the PolygonIndex slot.
                oStrBuilder.Append(nVertices + " " + i + " ");
                for (int k = 0; k < nVertices; k++)
                {
                    oStrBuilder.Append(((MeshNode)pNodes[k]).Index + " ");
                }
                // Without regions, -1 is written so FromString leaves PolygonIndex unset on
                // reload.
                oStrBuilder.Append(pEle.ID + " " +
                                    (bHasPolygon ? PolygonIndex[i] : -1) + " ");
                nCount++;
                if (nCount == MaxNElementsInFile || i == Elements.Count - 1)
                {
                    nJ++;
                    strParamValue = String.Format("Elements_{0}", nJ);
                    PFSDllWrapper.pfsAddKeyword(hFile, strParamValue, oStrBuilder.ToString());
                    oStrBuilder.Clear();
                    nCount = 0;
                }
            }

            nJ = 0;
            nCount = 0;
            for (int i = 0; i < EdgeConstraint.Count; i++)
            {
                MeshTriangleSegment pSeg = EdgeConstraint[i];


                oStrBuilder.Append(((MeshNode)pSeg.First).Index + " ");
                oStrBuilder.Append(((MeshNode)pSeg.Last).Index + " ");
                oStrBuilder.Append(pSeg.ID);
                // Separates segments with a space but leaves none after the last one.
                if ((i + 1) != EdgeConstraint.Count)
                    oStrBuilder.Append(" ");
                nCount++;
                if (nCount == MaxNSegmentsInFile || i == EdgeConstraint.Count - 1)
                {
                    nJ++;
                    strParamValue = String.Format("Segments_{0}", nJ);
                    PFSDllWrapper.pfsAddKeyword(hFile, strParamValue, oStrBuilder.ToString());
                    oStrBuilder.Clear();
                    nCount = 0;
                }
            }
            PFSDllWrapper.pfsEndSection(hFile);

        }

        private bool HasEnclosingPolygon()
        {
            return !(PolygonIndex == null);
        }
        /// <summary>
        /// Besides bounds, assigns every node its list position as Index, which element and segment
        /// writers depend on.
        /// </summary>
        public void UpdateInternals()
        {
            int nSize = this.Nodes.Count;
            m_dXmax = m_dYmax = m_dZmax = double.MinValue;
            m_dXmin = m_dYmin = m_dZmin = double.MaxValue;
            for (int i = 0; i < nSize; ++i)
            {
                double dX = this.Nodes[i].x;
                double dY = this.Nodes[i].y;
                double dZ = this.Nodes[i].z;
                this.Nodes[i].Index = i;
                m_dXmax = Math.Max(m_dXmax, dX);
                m_dYmax = Math.Max(m_dYmax, dY);
                m_dZmax = Math.Max(m_dZmax, dZ);
                m_dXmin = Math.Min(m_dXmin, dX);
                m_dYmin = Math.Min(m_dYmin, dY);
                m_dZmin = Math.Min(m_dZmin, dZ);
            }
            // True when nodes differ in z. With no nodes, min stays double.MaxValue and max
            // double.MinValue, so this is also true.
            m_bHasZValues = m_dZmin != m_dZmax;

            // With no elements the area bounds stay at their starting extremes.
            m_fMinArea = double.MaxValue;
            m_fMaxArea = double.MinValue;
            foreach (VertexElement pEle in Elements)
            {
                double dArea = pEle.GetArea();
                m_fMinArea = Math.Min(m_fMinArea, dArea);
                m_fMaxArea = Math.Max(m_fMaxArea, dArea);
                // Each element's derived data is refreshed after its area is taken.
                pEle.UpdateDerivedData();
            }

        }

        /// <summary>
        /// Linear search by object identity, ignoring any Equals override; returns the first
        /// matching position or -1.
        /// </summary>
        public static int RefrenceIndexOf<T>(IList<T> list, T item)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (object.ReferenceEquals(item, list[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 从DFS2中的数据反应生成三角网格
        /// </summary>
        /// <param name="lowerLeftPointX"></param>
        /// <param name="lowerLeftPointY"></param>
        /// <param name="nx"></param>
        /// <param name="ny"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="rotation"></param>
        /// <param name="fDelVal"></param>
        /// <param name="Arr"></param>
        public void CreateQuadrangleMeshFromDfs2(double lowerLeftPointX, double lowerLeftPointY, 
            int nx, int ny, double dx,double dy, double rotation,float fDelVal, float[] Arr)
        {
            // Rotation arrives in degrees and is converted to radians for Math.Sin and Math.Cos.
            rotation = rotation*Math.PI/180;
            //创建节点
            for (int j = 0; j <= ny; j++)
            {
                // Nodes are built row by row, (nx+1) per row and (ny+1) rows, so node (i, j) sits
                // at j*(nx+1)+i. This index math assumes Nodes was empty before the call.
                for (int i = 0; i <= nx; i++)
                {
                    double dXpos = i * dx;
                    double dYpos = j * dy;
                    // 将相对坐标转化为绝对坐标
                    double dAbsPointX = dYpos * Math.Sin(rotation)
                                        + dXpos * Math.Cos(rotation)
                                        + lowerLeftPointX;
                    // The offset is turned clockwise by the rotation angle; at 90 degrees a point
                    // at (dx, 0) lands dx below the lower-left corner.
                    double dAbsPointY = dYpos * Math.Cos(rotation)
                                        - dXpos * Math.Sin(rotation)
                                        + lowerLeftPointY;
                    // Starting z is the value of the cell at (i, j), clamped to the last row and
                    // column. Arr holds nx*ny cell values, row by row, with cell (i, j) at j*nx+i.
                    Nodes.Add(new MeshNode(dAbsPointX,dAbsPointY,
                        Arr[Math.Min(j, ny - 1) * nx + Math.Min(i, nx - 1)],
                        (((i % nx != 0) && (j % ny !=0)) ? 0 : 1)));
                }
            }
            List<int> lstPolygonIndex = new List<int>();
            for (int i = 0; i < nx * ny; i++)
            {
                lstPolygonIndex.Add(-1);
            }
            for (int j = 0; j < ny; j++)
            {
                for (int i = 0; i < nx; i++)
                {
                    // The four corners of cell (i, j); with nx=2, cell (1,1) uses nodes 4, 5, 7
                    // and 8.
                    int ll = j * (nx + 1) + i;
                    int lr = j * (nx + 1) + i + 1;
                    int ul = (j + 1) * (nx + 1) + i;
                    int ur = (j + 1) * (nx + 1) + i + 1;
                    Quadrangle pEle = new Quadrangle();
                    TriNode[] pNodes = pEle.GetRawData();
                    // Vertices go lower-left, lower-right, upper-right, upper-left, going around
                    // the cell.
                    pNodes[0] = Nodes[ll];
                    pNodes[1] = Nodes[lr];
                    pNodes[2] = Nodes[ur];
                    pNodes[3] = Nodes[ul];
                    PureAddElemt(pEle);
                    pEle.ID = 0;

                    // Every cell is in region 0, so no -1 remains.
                    lstPolygonIndex[j * nx + i] = 0;

                }
            }
            // Replaces node z with the average of the cells that touch it; with nx=ny=2, the
            // centre node 4 gets the mean of Arr[0] to Arr[3].
            for (int j = 0; j <= ny; j++)
                for (int i = 0; i <= nx; i++)
                {
                    bool jEquaNy = j % ny == 0;
                    bool iEquaNx = i % nx == 0;
                    if (!iEquaNx && !jEquaNy)
                    {
                        float fValue1 = Arr[(j - 1) * nx + i - 1];
                        float fValue2 = Arr[(j - 1) * nx + i];
                        float fValue3 = Arr[j * nx + i - 1];
                        float fValue4 = Arr[j * nx + i];
                        Nodes[j * (nx + 1) + i].z = (fValue1 + fValue2 + fValue3 + fValue4) * 0.25f;
                    }
                    else if (iEquaNx && !jEquaNy)
                    {
                        // Left and right edge nodes average the cell below and the cell above in
                        // the nearest column.
                        float fValue1 = Arr[Math.Min(i, nx - 1) + (j - 1) * nx];
                        float fValue2 = Arr[Math.Min(i, nx - 1) + j * nx];
                        Nodes[j * (nx + 1) + i].z = (fValue1 + fValue2) * 0.5f;

                    }
                    else if (!iEquaNx)
                    {
                        if (jEquaNy)
                        {
                            // Bottom and top edge nodes average the cells to their left and right
                            // in the nearest row; corners match no branch and keep their starting
                            // value.
                            float fValue1 = Arr[(i - 1) + Math.Min(j, ny - 1) * nx];
                            float fValue2 = Arr[(i) + Math.Min(j, ny - 1) * nx];
                            Nodes[j * (nx + 1) + i].z = (fValue1 + fValue2) * 0.5f;
                        }
                    }
                }
            // Each corner is set so that the mean of its cell's four nodes equals the cell value:
            // z = 4*cell - the other three nodes, e.g. cell 2 with neighbours 1, 2, 3 gives 2.
            Nodes[0].z = Arr[0] * 4 - Nodes[1].z - Nodes[1 + nx].z - Nodes[2 + nx].z;//左下
            Nodes[nx].z = Arr[nx - 1] * 4 - Nodes[nx - 1].z - Nodes[2 * nx].z - Nodes[2 * nx + 1].z;//右下
            Nodes[ny * (nx + 1)].z = Arr[(ny - 1) * nx] * 4 - Nodes[ny * (nx + 1) + 1].z - Nodes[(ny - 1) * (nx + 1)].z - Nodes[(ny - 1) * (nx + 1) + 1].z;//左上
            Nodes[(ny + 1) * (nx + 1) - 1].z = Arr[ny * nx - 1] * 4 - Nodes[(ny + 1) * (nx + 1) - 2].z - Nodes[ny * (nx + 1) - 2].z - Nodes[ny * (nx + 1) - 1].z;//右上
            this.SetEnclosingPolygon(lstPolygonIndex);
            this.UpdateInternals();
        }
    }
}
