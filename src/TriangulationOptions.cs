/*
 * Holds the user's triangulation settings and persists them in the TRIANGULATION_OPTIONS section
 * of a PFS file. It also turns a meshing mode plus an angle, area and element limit into the
 * switch string passed to the native triangulator. The static Switches takes its numbers as
 * arguments and is the one Tesselation calls. The instance Switches reads this object's properties
 * and can be replaced by a fixed command line. Both hold the same mode table, so a change to one
 * does not reach the other.
 */
using System;
using System.Globalization;

using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// Triangulation options.
    /// </summary>
    public class TriangulationOptions
    {
        /// <summary>
        /// Members take values 0 to 7 in declaration order. Both Switches methods have a case for
        /// each; any other cast integer hits the default and yields an empty string.
        /// </summary>
        public enum MODE : int
        {
            TRIANGULATION_MODE,
            REFINE_MODE,
            REFINENOSTEINER_MODE,
            REFINENOINNERSTEINER_MODE,
            TRIANGULATIONNOSTEINER_MODE,
            TRIANGULATIONNOINNERSTEINER_MODE,
            TRIANGULATIONWITHOUTSTEINER_MODE,
            TEST_MODE
        };

        /// <summary>
        /// Gets and sets a value indicating whether using defaults.
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// Gets and sets maximum triangle area.
        /// </summary>
        public double MaximumTriangleArea { get; set; }

        /// <summary>
        /// Gets and sets minumum angle.
        /// </summary>
        public float MinimumAngle { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether there is limitation of number of elements.
        /// </summary>
        public bool LimitNumElements { get; set; }

        /// <summary>
        /// Gets and sets maximum number of elements.
        /// </summary>
        public int MaxNumElements { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether using command line.
        /// </summary>
        public bool UseCommandLine { get; set; }

        /// <summary>
        /// Gets and sets command line.
        /// </summary>
        public string CommandLine { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TriangulationOptions()
        {
            // Default and LimitNumElements are only saved and loaded in this class. Neither
            // Switches method reads them, so the element limit is written into the switches either
            // way.
            this.Default = true;
            this.MaximumTriangleArea = 100;
            this.MinimumAngle = 26;
            this.UseCommandLine = false;
            // CommandLine is a fixed string kept apart from the other properties; changing
            // MinimumAngle or MaximumTriangleArea does not update it.
            this.CommandLine = "pzAenq26a100";
            this.LimitNumElements = true;
            this.MaxNumElements = 100000;
        }

        /// <summary>
        /// Save options to PFS file.
        /// </summary>
        public void Save(IntPtr hFile)
        {
            PFSDllWrapper.pfsAddSection(hFile, "TRIANGULATION_OPTIONS");
            // Booleans are written as bool values, not as 0/1 integers. Keyword names differ from
            // property names, so Load must use exactly these names.
            PFSDllWrapper.pfsAddKeyword(hFile, "DefaultIsSet", new object[] { this.Default });
            PFSDllWrapper.pfsAddKeyword(hFile, "Maximum_Area", new object[] { this.MaximumTriangleArea });
            PFSDllWrapper.pfsAddKeyword(hFile, "Minimum_Angle", new object[] { this.MinimumAngle });
            PFSDllWrapper.pfsAddKeyword(hFile, "Limit_Num_Elements", new object[] { this.LimitNumElements });
            PFSDllWrapper.pfsAddKeyword(hFile, "Max_Num_Elements", new object[] { this.MaxNumElements });
            PFSDllWrapper.pfsAddKeyword(hFile, "Use_Command_Line", new object[] { this.UseCommandLine });
            PFSDllWrapper.pfsAddKeyword(hFile, "Command_Line", new object[] { this.CommandLine });
            PFSDllWrapper.pfsEndSection(hFile);
        }

        /// <summary>
        /// Load options from PFS file.
        /// </summary>
        public void Load(IntPtr hTarget)
        {
            IntPtr hSect = PFSDllWrapper.pfsSectionByNameNum(hTarget, "TRIANGULATION_OPTIONS", 1);
            // If the section is missing, nothing changes. Each read passes the current property
            // value as its last argument, and its generic type must match the property's type.
            if (hSect != IntPtr.Zero)
            {
                this.Default = PFSDllWrapper.pfsGetKeywordParam<bool>(hSect, "DefaultIsSet", 1, 1, this.Default);
                this.MaximumTriangleArea = PFSDllWrapper.pfsGetKeywordParam<double>(hSect, "Maximum_Area", 1, 1, this.MaximumTriangleArea);
                this.MinimumAngle = PFSDllWrapper.pfsGetKeywordParam<float>(hSect, "Minimum_Angle", 1, 1, this.MinimumAngle);
                this.LimitNumElements = PFSDllWrapper.pfsGetKeywordParam<bool>(hSect, "Limit_Num_Elements", 1, 1, this.LimitNumElements);
                this.MaxNumElements = PFSDllWrapper.pfsGetKeywordParam<int>(hSect, "Max_Num_Elements", 1, 1, this.MaxNumElements);
                this.UseCommandLine = PFSDllWrapper.pfsGetKeywordParam<bool>(hSect, "Use_Command_Line", 1, 1, this.UseCommandLine);
                this.CommandLine = PFSDllWrapper.pfsGetKeywordParam<string>(hSect, "Command_Line", 1, 1, this.CommandLine);
            }
        }

        /// <summary>
        /// Builds the switch string for a mode from explicit values, formatted with the invariant
        /// culture so the decimal separator is a point on any machine locale. For
        /// TRIANGULATION_MODE with 26, 50 and 10000, {0:F} gives two decimals and {1:F9} gives
        /// nine, producing "pzAaenq26.00a50.000000000VS10000".
        /// </summary>
        public static string Switches(MODE mode, float MinimumAngle, double MaximumTriangleArea, int MaxNumElements)
        {
            string strSwitches = string.Empty;

            switch (mode)
            {
                case MODE.TRIANGULATION_MODE:
                    strSwitches = string.Format(CultureInfo.InvariantCulture, "pzAaenq{0:F}a{1:F9}VS{2:D}", 
                                    MinimumAngle, MaximumTriangleArea, MaxNumElements);
                    break;
                case MODE.TRIANGULATIONNOSTEINER_MODE:
                    strSwitches = string.Format(CultureInfo.InvariantCulture, "pzAaenYq{0:F}a{1:F9}VS{2:D}", 
                                    MinimumAngle, MaximumTriangleArea, MaxNumElements);
                    break;
                case MODE.TRIANGULATIONNOINNERSTEINER_MODE:
                    strSwitches = string.Format(CultureInfo.InvariantCulture, "pzAaenYYq{0:F}a{1:F9}VS{2:D}", 
                                    MinimumAngle, MaximumTriangleArea, MaxNumElements);
                    break;
                // This mode returns a fixed string and ignores all three numeric arguments.
                case MODE.TRIANGULATIONWITHOUTSTEINER_MODE:
                    strSwitches = "pzAaenS0V";
                    break;

                // Refine modes insert only the minimum angle and element limit;
                // MaximumTriangleArea is not written into the string.
                case MODE.REFINE_MODE:
                    strSwitches = string.Format(CultureInfo.InvariantCulture, "pzdAenq{0:F}fraVS{1:D}", MinimumAngle, MaxNumElements);
                    break;
                case MODE.REFINENOSTEINER_MODE:
                    strSwitches = string.Format(CultureInfo.InvariantCulture, "YpzdAenq{0:F}fraVS{1:D}", MinimumAngle, MaxNumElements);
                    break;
                case MODE.REFINENOINNERSTEINER_MODE:
                    strSwitches = string.Format(CultureInfo.InvariantCulture, "pzdAenqYY{0:F}fraVS{1:D}", MinimumAngle, MaxNumElements);
                    break;

                // TEST_MODE likewise ignores every argument.
                case MODE.TEST_MODE:
                    strSwitches = "znc";
                    break;
                default: break;
            }

            return strSwitches;
        }

        /// <summary>
        /// Same table as the static overload, but reading this object's properties. When
        /// UseCommandLine is set, CommandLine is returned verbatim for every mode, with no check of
        /// its content. With constructor defaults, REFINE_MODE gives "pzdAenq26.00fraVS100000".
        /// </summary>
        public string Switches(MODE mode)
        {
            string strSwitches = string.Empty;

            if (this.UseCommandLine)
            {
                strSwitches = this.CommandLine;
            }
            else
            {
                switch (mode)
                {
                    case MODE.TRIANGULATION_MODE:
                        strSwitches = string.Format(CultureInfo.InvariantCulture, "pzAaenq{0:F}a{1:F9}VS{2:D}",
                                        this.MinimumAngle, this.MaximumTriangleArea, this.MaxNumElements);
                        break;
                    case MODE.TRIANGULATIONNOSTEINER_MODE:
                        strSwitches = string.Format(CultureInfo.InvariantCulture, "pzAaenYq{0:F}a{1:F9}VS{2:D}",
                                        this.MinimumAngle, this.MaximumTriangleArea, this.MaxNumElements);
                        break;
                    case MODE.TRIANGULATIONNOINNERSTEINER_MODE:
                        strSwitches = string.Format(CultureInfo.InvariantCulture, "pzAaenYYq{0:F}a{1:F9}VS{2:D}",
                                        this.MinimumAngle, this.MaximumTriangleArea, this.MaxNumElements);
                        break;
                    case MODE.TRIANGULATIONWITHOUTSTEINER_MODE:
                        strSwitches = "pzAaenS0V";
                        break;

                    case MODE.REFINE_MODE:
                        strSwitches = string.Format(CultureInfo.InvariantCulture, "pzdAenq{0:F}fraVS{1:D}", this.MinimumAngle, this.MaxNumElements);
                        break;
                    case MODE.REFINENOSTEINER_MODE:
                        strSwitches = string.Format(CultureInfo.InvariantCulture, "YpzdAenq{0:F}fraVS{1:D}", this.MinimumAngle, this.MaxNumElements);
                        break;
                    case MODE.REFINENOINNERSTEINER_MODE:
                        strSwitches = string.Format(CultureInfo.InvariantCulture, "pzdAenqYY{0:F}fraVS{1:D}", this.MinimumAngle, this.MaxNumElements);
                        break;

                    case MODE.TEST_MODE:
                        strSwitches = "znc";
                        break;
                    default: break;
                }
            }
            
            return strSwitches;
        }
    }
}
