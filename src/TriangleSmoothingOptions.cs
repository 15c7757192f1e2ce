/*
 * Holds smoothing settings, defaulting to 10 iterations, unconstrained smoothing and fixed arc
 * nodes. It saves and loads them as a PFS section whose name carries a numeric suffix, so one file
 * can hold several sets.
 */
using System;

using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Smoothing options.
    /// </summary>
    public class TriangleSmoothingOptions
    {
        /// <summary>
        /// Iterations.
        /// </summary>
        public int Iterations { get; set; }

        /// <summary>
        /// Constrained smoothing.
        /// </summary>
        public bool ConstrainedSmoothing { get; set; }

        /// <summary>
        /// Arc nodes fixed.
        /// </summary>
        public bool ArcNodesFixed { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TriangleSmoothingOptions()
        {
            this.Iterations = 10;
            this.ConstrainedSmoothing = false;
            this.ArcNodesFixed = true;
        }

        /// <summary>
        /// Save options to PFS file.
        /// </summary>
        public void Save(IntPtr hFile, int iPostFix = 1)
        {
            // iPostFix 2 gives "SMOOTHING_OPTIONS_2"; Load must use the same suffix to find what
            // Save wrote.
            string strSecName = string.Format("SMOOTHING_OPTIONS_{0}", iPostFix);
            PFSDllWrapper.pfsAddSection(hFile, strSecName);
            PFSDllWrapper.pfsAddKeyword(hFile, "Iterations", new object[] { this.Iterations });
            // Booleans are stored as integers, true as 1 and false as 0.
            PFSDllWrapper.pfsAddKeyword(hFile, "ConstrainedSmoothing", new object[] { Convert.ToInt32(this.ConstrainedSmoothing) });
            PFSDllWrapper.pfsAddKeyword(hFile, "ArcNodesFixed", new object[] { Convert.ToInt32(this.ArcNodesFixed) });
            PFSDllWrapper.pfsEndSection(hFile);
        }

        /// <summary>
        /// Load options from PFS file.
        /// </summary>
        public void Load(IntPtr hTarget, int iPostFix = 1)
        {
            string strSecName = string.Format("SMOOTHING_OPTIONS_{0}", iPostFix);
            // The section is looked up by name with number 1; if none is found, all three values
            // keep their current settings.
            IntPtr hSect = PFSDllWrapper.pfsSectionByNameNum(hTarget, strSecName, 1);
            if (hSect != IntPtr.Zero)
            {
                this.Iterations = PFSDllWrapper.pfsGetKeywordParam<int>(hSect, "Iterations", 1, 1, this.Iterations);
                // A missing keyword keeps the current value.
                this.ConstrainedSmoothing = Convert.ToBoolean(PFSDllWrapper.pfsGetKeywordParam<int>(hSect, "ConstrainedSmoothing", 1, 1, Convert.ToInt32(this.ConstrainedSmoothing)));
                // Convert.ToBoolean turns any nonzero stored integer into true, so a stored 2 also
                // loads as true.
                this.ArcNodesFixed = Convert.ToBoolean(PFSDllWrapper.pfsGetKeywordParam<int>(hSect, "ArcNodesFixed", 1, 1, Convert.ToInt32(this.ArcNodesFixed)));               
            }
        }
    }
}
