/*
 * Holds the interpolation settings of a mesh and stores them in a PFS handle through
 * PFSDllWrapper. The constructor gives every property a default value. Save writes an
 * INTERPOLATION_OPTION section with a NATURAL_NEIGHBOUR_OPTION section nested inside it. Load
 * looks for the same two sections under a target and reads them back. Save adds sections to
 * whatever target the caller has open, as MeshEditData.SaveMesh does inside MESH_DATA. The Set
 * methods assign groups of related properties together.
 */
using System;
using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    public class InterpolationOptionDef
    {
        /// <summary>
        /// Save writes these numeric values as plain ints and Load casts them back, so renumbering
        /// a member changes how files already stored are read.
        /// </summary>
        public enum InterpolationMethodEnum
        {
            NATURAL_NEIGHBOUR_INTERPOLATION = 0,
            LINEAR_INTERPOLATION = 1,
            IDW_INTERPOLATION = 2,
        };

        /// <summary>
        /// Stored as an int under the keyword BoundaryMethod, in the same way as
        /// InterpolationMethodEnum.
        /// </summary>
        public enum BoundaryMethodEnum
        {
            BELONG_TRIANGLE = 0,
            BELONG_QUADRANGLE = 1,
            BELONG_LINEAR = 2,
        };

        public InterpolationMethodEnum Method { get; set; }
        public bool Truncate { get; set; }
        public double TruncateMin { get; set; }
        public double TruncateMax { get; set; }
        public double Extrapolate { get; set; }
        public bool CopyValue { get; set; }
        public double MaxDistance { get; set; }
        public bool NaturalNeighborExtrapolation { get; set; }
        public double NaturalNeighborBoundingWindowSize { get; set; }
        public BoundaryMethodEnum BoundaryMethod { get; set; }
        public int InverseDistanceWeightedP { get; set; }

        /// <summary>
        /// These defaults remain in place for any keyword that Load does not find, because Load
        /// passes each current value as the default argument. For example, Truncate starts false,
        /// with a range of -1E+30 to 1E+30.
        /// </summary>
        public InterpolationOptionDef()
        {
            Method = InterpolationMethodEnum.NATURAL_NEIGHBOUR_INTERPOLATION;
            Truncate = false;
            TruncateMin = -1E+30;
            TruncateMax = 1E+30;
            Extrapolate = 0.0;
            CopyValue = false;
            MaxDistance = 100.0;
            NaturalNeighborExtrapolation = true;
            NaturalNeighborBoundingWindowSize = 1000.0;
            BoundaryMethod = BoundaryMethodEnum.BELONG_TRIANGLE;
            InverseDistanceWeightedP = 2;
        }

        /// <summary>
        /// The nested section is added before either section is ended. The two pfsEndSection calls
        /// at the end therefore close NATURAL_NEIGHBOUR_OPTION first and INTERPOLATION_OPTION
        /// second.
        /// </summary>
        public void Save(IntPtr hFile)
        {
            PFSDllWrapper.pfsAddSection(hFile, "INTERPOLATION_OPTION");
            PFSDllWrapper.pfsAddKeyword(hFile, "Method", (int)Method);
            PFSDllWrapper.pfsAddKeyword(hFile, "Truncate", Truncate);
            PFSDllWrapper.pfsAddKeyword(hFile, "Truncate_Min", TruncateMin);
            PFSDllWrapper.pfsAddKeyword(hFile, "Truncate_Max", TruncateMax);
            PFSDllWrapper.pfsAddKeyword(hFile, "Extrapolate", Extrapolate);
            PFSDllWrapper.pfsAddKeyword(hFile, "CopyValue", CopyValue);
            PFSDllWrapper.pfsAddKeyword(hFile, "MaxDistance", MaxDistance);
            PFSDllWrapper.pfsAddKeyword(hFile, "InverseDistanceWeightedP", InverseDistanceWeightedP);
            PFSDllWrapper.pfsAddKeyword(hFile, "BoundaryMethod", (int)BoundaryMethod);
            // The keyword Extrapolate appears in both sections: as a double in the outer section
            // and as a 0/1 int in this one. Load tells them apart only by which section it reads.
            PFSDllWrapper.pfsAddSection(hFile, "NATURAL_NEIGHBOUR_OPTION");
            PFSDllWrapper.pfsAddKeyword(hFile, "Extrapolate", Convert.ToInt32(NaturalNeighborExtrapolation));
            PFSDllWrapper.pfsAddKeyword(hFile, "Bounding_Window_Size", NaturalNeighborBoundingWindowSize);
            PFSDllWrapper.pfsEndSection(hFile);
            PFSDllWrapper.pfsEndSection(hFile);
        }
        
        /// <summary>
        /// Each read passes the property's current value as the default argument, so defaults or
        /// earlier values fill any gaps in the file.
        /// </summary>
        public void Load(IntPtr hTarget)
        {
            IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "INTERPOLATION_OPTION", 1);
            if (hSection != IntPtr.Zero)
            {
                Method = PFSDllWrapper.pfsGetKeywordParam<InterpolationMethodEnum>(hSection, "Method", 1, 1, Method);
                Truncate = PFSDllWrapper.pfsGetKeywordParam<bool>(hSection, "Truncate", 1, 1, Truncate);
                TruncateMin = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "Truncate_Min", 1, 1, TruncateMin);
                TruncateMax = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "Truncate_Max", 1, 1, TruncateMax);
                Extrapolate = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "Extrapolate", 1, 1, Extrapolate);
                CopyValue = PFSDllWrapper.pfsGetKeywordParam<bool>(hSection, "CopyValue", 1, 1, CopyValue);
                MaxDistance = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "MaxDistance", 1, 1, MaxDistance);
                InverseDistanceWeightedP = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "InverseDistanceWeightedP", 1, 1, InverseDistanceWeightedP);
                BoundaryMethod = PFSDllWrapper.pfsGetKeywordParam<BoundaryMethodEnum>(hSection, "BoundaryMethod", 1, 1, BoundaryMethod);
            }
            hSection = PFSDllWrapper.pfsSectionByNameNum(hSection, "NATURAL_NEIGHBOUR_OPTION", 1);
            if (hSection != IntPtr.Zero)
            {
                // The stored int is converted back to bool: 0 gives false and any other value
                // gives true.
                NaturalNeighborExtrapolation = Convert.ToBoolean(PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "Extrapolate", 1, 1, Convert.ToInt32(NaturalNeighborExtrapolation)));
                NaturalNeighborBoundingWindowSize = PFSDllWrapper.pfsGetKeywordParam<double>(hSection, "Bounding_Window_Size", 1, 1, NaturalNeighborBoundingWindowSize);
            }
        }

        /// <summary>
        /// Sets the flag and both limits in one call. The values are assigned exactly as given.
        /// </summary>
        public void SetTruncate(bool bTruncate, double fMin, double fMax)
        {
            Truncate = bTruncate;
            TruncateMin = fMin;
            TruncateMax = fMax;
        }
        /// <summary>
        /// The flag and its distance are assigned together, and both are stored as separate
        /// keywords.
        /// </summary>
        public void SetCopyValue(bool bCopyValue, double maxDistance)
        {
            CopyValue = bCopyValue;
            MaxDistance = maxDistance;
        }
        /// <summary>
        /// The natural-neighbour flag and window size are grouped here; Save writes both into the
        /// nested section.
        /// </summary>
        public void SetNaturalNeighborOptions(bool bNaturalNeighborExtrapolation, double naturalNeighborBoundingWindowSize)
        {
            NaturalNeighborExtrapolation = bNaturalNeighborExtrapolation;
            NaturalNeighborBoundingWindowSize = naturalNeighborBoundingWindowSize;

        }
    }
}
