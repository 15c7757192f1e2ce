/*
 * Holds data-priority settings, a global flag and level plus named lists of weights, and stores
 * them in and restores them from a PFS section. Save writes a PRIORITIZE_DATA_OPTIONS section that
 * nests WEIGHTS with one WEIGHT_i subsection per combination and an empty
 * LOCAL_PRIORITIZATION_POLYGON_LIST section. Load reads the same layout back into the current
 * object.
 */
using System;
using System.Collections.Generic;
using LANNOLOR.PFS;

namespace LANNOLOR.TriangleMesh.Data
{
    /// <summary>
    /// 等值线的优先级选项，方便生成网格   
    /// </summary>
    public class PrioritizeDataOptions
    {
        /// <summary>
        /// 数据优先级的组合列表
        /// </summary>
        public List<WeightCombination> WeightCombinations { get; private set; }
        
        /// <summary>
        /// 是否使用优先级数据
        /// </summary>
        public bool UsePrioritization { get; set; }
        /// <summary>
        /// 全局优先级
        /// </summary>
        public int GlobalPrioritization { get; set; }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public PrioritizeDataOptions()
        {
            WeightCombinations = new List<WeightCombination>();            
        }
        /// <summary>
        /// 将当前状态保存为pfs格式
        /// </summary>
        /// <param name="hFile"></param>
        public void Save(IntPtr hFile)
        {
            // The section is closed at the end, after the nested WEIGHTS and polygon-list sections
            // close.
            PFSDllWrapper.pfsAddSection(hFile, "PRIORITIZE_DATA_OPTIONS");
            PFSDllWrapper.pfsAddKeyword(hFile, "Use_Prioritization", UsePrioritization);
            PFSDllWrapper.pfsAddKeyword(hFile, "Global_Prioritization", GlobalPrioritization);
            PFSDllWrapper.pfsAddSection(hFile, "WEIGHTS");
            for (int i = 0; i < WeightCombinations.Count; i++)
            {
                // Subsections are numbered from 0 in list order; Load stops at the first missing
                // number, so numbering has to stay unbroken.
                string strParamValue = string.Format("WEIGHT_{0}", i);
                PFSDllWrapper.pfsAddSection(hFile, strParamValue);
                PFSDllWrapper.pfsAddKeyword(hFile, "WeightID", WeightCombinations[i].ID);
                for(int k =0;k <WeightCombinations[i].Weights.Count;k++)
                {
                    // Each weight is written as a repeated WeightValue keyword, keeping list
                    // order.
                    PFSDllWrapper.pfsAddKeyword(hFile, "WeightValue", WeightCombinations[i].Weights[k]);
                }
                PFSDllWrapper.pfsEndSection(hFile);
            }
            PFSDllWrapper.pfsEndSection(hFile);
            PFSDllWrapper.pfsAddSection(hFile, "LOCAL_PRIORITIZATION_POLYGON_LIST");           
            PFSDllWrapper.pfsEndSection(hFile);
            PFSDllWrapper.pfsEndSection(hFile);            
        }
        /// <summary>
        /// 从pfs文件中读取数据到当前状态
        /// </summary>
        /// <param name="hTarget"></param>
        public void Load(IntPtr hTarget)
        {            
            // Without the section nothing changes; missing keywords keep the current property
            // values as defaults.
            IntPtr hSection = PFSDllWrapper.pfsSectionByNameNum(hTarget, "PRIORITIZE_DATA_OPTIONS", 1);
            if (hSection == IntPtr.Zero)
            {
                return;
            }
            UsePrioritization = PFSDllWrapper.pfsGetKeywordParam<bool>(hSection, "Use_Prioritization", 1, 1, UsePrioritization);
            GlobalPrioritization = PFSDllWrapper.pfsGetKeywordParam<int>(hSection, "Global_Prioritization", 1, 1, GlobalPrioritization);
            IntPtr sectionWeight = PFSDllWrapper.pfsSectionByNameNum(hSection, "WEIGHTS", 1);
            if (sectionWeight == IntPtr.Zero)
            {
                // With no WEIGHTS section the two flags are loaded and the list is left unchanged.
                return;
            }
            IntPtr pWeightSection = IntPtr.Zero;
            int nSectionIndex = 0;
            string strParamValue = string.Format("WEIGHT_{0}", nSectionIndex);
            while ((pWeightSection = PFSDllWrapper.pfsSectionByNameNum(sectionWeight, strParamValue, 1)) != IntPtr.Zero)
            {
                WeightCombination weight = new WeightCombination();                
                // A missing WeightID leaves the empty string set by the constructor.
                weight.ID = PFSDllWrapper.pfsGetKeywordParam<string>(pWeightSection, "WeightID", 1, 1, weight.ID);
                int nKeywordIndex = 1;
                IntPtr hParamValue = IntPtr.Zero;
                // Keyword occurrences are counted from 1 and read until the PFS call returns a
                // zero handle, so the weights come back in written order.
                while ((hParamValue = PFSDllWrapper.pfsKeywordParam(pWeightSection, "WeightValue", nKeywordIndex++, 1)) != IntPtr.Zero)
                {
                    weight.Weights.Add(PFSDllWrapper.pfsGetDouble(hParamValue));
                }
                // Combinations are appended to the current list, so loading into a non-empty
                // object keeps the earlier entries.
                WeightCombinations.Add(weight);                                                 
                strParamValue = string.Format("WEIGHT_{0}", ++nSectionIndex);
            }
        }    
    }
    /// <summary>
    /// 数据优先级的组合
    /// </summary>
    public class WeightCombination 
    {
        /// <summary>
        /// id名称
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 权值列表
        /// </summary>
        public List<double> Weights { get; private set; }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public WeightCombination()
        {
            // ID starts empty and Weights starts as an empty list, so neither is null.
            ID = String.Empty;
            Weights = new List<double>();
        }
    }
}
