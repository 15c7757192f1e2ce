/*
 * Holds a refinement factor and an iteration count, defaulting to 1.5 and 5. It writes them to and
 * reads them from the REFINEMENT_OPTIONS section of a PFS file through PFSDllWrapper.
 */
using System;

using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Refinment options.
    /// </summary>
    public class TriangleAreaRefinmentOptions
    {
        /// <summary>
        /// Factor.
        /// </summary>
        public double Factor { get; set; }

        /// <summary>
        /// Iterations.
        /// </summary>
        public int Iterations { get; set; }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public TriangleAreaRefinmentOptions()
        {
            this.Factor = 1.5;
            this.Iterations = 5;
        }

        /// <summary>
        /// Save options to PFS file.
        /// </summary>
        public void Save(IntPtr hFile)
        {
            // Both keywords are written between pfsAddSection and pfsEndSection, so the end call
            // must follow the last keyword.
            PFSDllWrapper.pfsAddSection(hFile, "REFINEMENT_OPTIONS");
            PFSDllWrapper.pfsAddKeyword(hFile, "Factor", new object[] { this.Factor });
            PFSDllWrapper.pfsAddKeyword(hFile, "Iterations", new object[] { this.Iterations });
            PFSDllWrapper.pfsEndSection(hFile);
        }

        /// <summary>
        /// Load options from PFS file.
        /// </summary>
        public void Load(IntPtr hTarget)
        {
            IntPtr hSect = PFSDllWrapper.pfsSectionByNameNum(hTarget, "REFINEMENT_OPTIONS", 1);
            // With no such section, the current values, such as the constructor defaults, stay
            // unchanged. Each read passes the current value as its last argument.
            if (hSect != IntPtr.Zero)
            {
                this.Factor = PFSDllWrapper.pfsGetKeywordParam<double>(hSect, "Factor", 1, 1, this.Factor);
                this.Iterations = PFSDllWrapper.pfsGetKeywordParam<int>(hSect, "Iterations", 1, 1, this.Iterations);
            }
        }
    }
}
