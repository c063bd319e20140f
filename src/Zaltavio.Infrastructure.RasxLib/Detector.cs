/*
 * Holds detector settings from a RAS measurement header as raw strings and moves them between this
 * object and a sorted string dictionary keyed by header names. ImportRasDataHeader pulls each
 * known key into its property and removes that key from the dictionary, so afterwards the
 * dictionary holds only the entries it did not consume. ExportRasDataHeader writes the properties
 * back under the same keys. No value is parsed or checked: the text goes in and comes out
 * unchanged. Import, export and Copy all skip absent values rather than clearing anything, so each
 * of them merges into existing state.
 */
using System.Collections.Generic;
using System.Linq;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// 検出器情報
    /// </summary>
    public class Detector
    {
        /// <summary>
        /// PHAの単位
        /// </summary>
        public string PHAUnit { get; set; }

        /// <summary>
        /// PHA基準値
        /// </summary>
        public string PHABase { get; set; }
        
        /// <summary>
        /// PHA幅
        /// </summary>
        public string PHAWindow { get; set; }

        /// <summary>
        /// 検出器の積分時間
        /// </summary>
        public string TauInt { get; set; }
        
        /// <summary>
        /// 検出器の不感時間
        /// </summary>
        public string TauDiff { get; set; }
        
        /// <summary>
        /// 計数損失補正の有無
        /// </summary>
        public string CntLossCorr { get; set; }
        
        /// <summary>
        /// HV of counter　(static HV or sampling HV).
        /// </summary>
        public string HV { get; set; }
        
        /// <summary>
        /// unit of HV
        /// </summary>
        public string HVUnit { get; set; }         
        
        /// <summary>         
        /// ピクセルサイズ         
        /// </summary> 
        public string PixelSize { get; set; }

        /// <summary>
        /// Import from SerializableSortedDictionary&lt;string, string&gt; for RAS data
        /// </summary>
        /// <param name="header"></param>
        /// <remarks>
        /// Parameters used in the dictionary will be deleted after the info import is complete.
        /// </remarks>
        internal void ImportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {             
            // Each key is read and then removed. A key missing from the header leaves its property
            // at the value it already had, so importing into an object that is already filled
            // keeps its old values for every key the header lacks.
            if (header.ContainsKey("*MEAS_COND_COUNTER_PHA_UNIT"))
            {                 
                // string.Copy gives the property its own string instance, separate from the
                // dictionary entry that is removed on the next line.
                this.PHAUnit = string.Copy(header["*MEAS_COND_COUNTER_PHA_UNIT"]);                 
                // The removal comes only after the value has been read, because the indexer could
                // not find the key once it was removed.
                header.Remove("*MEAS_COND_COUNTER_PHA_UNIT");             
            }             
            if (header.ContainsKey("*MEAS_COND_COUNTER_PHABASE"))
            {                 
                this.PHABase = string.Copy(header["*MEAS_COND_COUNTER_PHABASE"]);                 
                header.Remove("*MEAS_COND_COUNTER_PHABASE");             
            }             
            if (header.ContainsKey("*MEAS_COND_COUNTER_PHAWINDOW"))
            {                 
                this.PHAWindow = string.Copy(header["*MEAS_COND_COUNTER_PHAWINDOW"]);                 
                header.Remove("*MEAS_COND_COUNTER_PHAWINDOW");             
            }             
            if (header.ContainsKey("*MEAS_COND_COUNTER_TAUINT"))
            {                 
                this.TauInt = string.Copy(header["*MEAS_COND_COUNTER_TAUINT"]);                 
                header.Remove("*MEAS_COND_COUNTER_TAUINT");             
            }             
            if (header.ContainsKey("*MEAS_COND_COUNTER_TAUDIFF"))             
            {                 
                this.TauDiff = string.Copy(header["*MEAS_COND_COUNTER_TAUDIFF"]);                 
                header.Remove("*MEAS_COND_COUNTER_TAUDIFF");             
            }             
            // The count-loss correction flag is kept as the header's text; it is not read as a
            // boolean here.
            if (header.ContainsKey("*MEAS_COND_COUNTER_CNTLOSS_CORR"))             
            {                 
                this.CntLossCorr = string.Copy(header["*MEAS_COND_COUNTER_CNTLOSS_CORR"]);                 
                header.Remove("*MEAS_COND_COUNTER_CNTLOSS_CORR");             
            }             
            // HV and its unit come from hardware keys rather than the measurement-condition keys
            // above, but they follow the same read-then-remove pattern.
            if (header.ContainsKey("*HW_ECP_HV"))             
            {                 
                HV = string.Copy(header["*HW_ECP_HV"]);                 
                header.Remove("*HW_ECP_HV");             
            }             
            if (header.ContainsKey("*HW_ECP_HV_UNIT"))             
            {                 
                HVUnit = string.Copy(header["*HW_ECP_HV_UNIT"]);                 
                header.Remove("*HW_ECP_HV_UNIT");             
            }             
            // Pixel size is the last detector key consumed. Any other keys with a similar prefix
            // stay in the dictionary.
            if (header.ContainsKey("*HW_COUNTER_PIXEL_SIZE"))             
            {                 
                this.PixelSize = string.Copy(header["*HW_COUNTER_PIXEL_SIZE"]);                 
                header.Remove("*HW_COUNTER_PIXEL_SIZE");             
            }         
        }

        /// <summary>
        /// Export to SerializableSortedDictionary&lt;string, string&gt; for RAS data
        /// </summary>
        /// <param name="header"></param>        
        internal void ExportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {             
            // Only non-null properties are written, and each write overwrites any entry already
            // stored under that key. A null property leaves the dictionary's current entry for
            // that key as it is. For example, if PHAUnit is null and the header already holds
            // "*MEAS_COND_COUNTER_PHA_UNIT", that entry is kept unchanged.
            if (this.PHAUnit != null)
            {                 
                header["*MEAS_COND_COUNTER_PHA_UNIT"] = string.Copy(this.PHAUnit);             
            }             
            if (this.PHABase != null)
            {                 
                header["*MEAS_COND_COUNTER_PHABASE"] = string.Copy(this.PHABase);             
            }             
            if (this.PHAWindow != null)
            {                 
                header["*MEAS_COND_COUNTER_PHAWINDOW"] = string.Copy(this.PHAWindow);             
            }             
            if (this.TauInt != null)
            {                 
                header["*MEAS_COND_COUNTER_TAUINT"] = string.Copy(this.TauInt);             
            }             
            if (this.TauDiff != null)             
            {                 
                header["*MEAS_COND_COUNTER_TAUDIFF"] = string.Copy(this.TauDiff);             
            }             
            if (this.CntLossCorr != null)             
            {                 
                header["*MEAS_COND_COUNTER_CNTLOSS_CORR"] = string.Copy(this.CntLossCorr);             
            }             
            // HV and HVUnit are exported independently, so a header can end up with a voltage and
            // no unit, or the reverse.
            if (this.HV != null)             
            {                 
                header["*HW_ECP_HV"] = string.Copy(this.HV);             
            }             
            if (this.HVUnit != null)             
            {                 
                header["*HW_ECP_HV_UNIT"] = string.Copy(this.HVUnit);             
            }             
            if (this.PixelSize != null)
            {                 
                header["*HW_COUNTER_PIXEL_SIZE"] = string.Copy(this.PixelSize);             
            }         
        }

        /// <summary>
        /// 内容をコピーする
        /// </summary>
        /// <param name="detector">コピー元</param>
        public void Copy(Detector detector)         
        {             
            // A null source is ignored and this object is left unchanged.
            if (detector == null)
            {                 
                return;             
            }             
            // Fields that are null in the source keep this object's current values, so Copy merges
            // rather than replaces. Copying a source that has only HV set changes HV and nothing
            // else.
            if (detector.PHAUnit != null)
            {                 
                this.PHAUnit = string.Copy(detector.PHAUnit);             
            }             
            if (detector.PHABase != null)
            {                 
                this.PHABase = string.Copy(detector.PHABase);             
            }             
            if (detector.PHAWindow != null)
            {                 
                this.PHAWindow = string.Copy(detector.PHAWindow);             
            }             
            if (detector.TauInt != null)             
            {                 
                this.TauInt = string.Copy(detector.TauInt);             
            }             
            if (detector.TauDiff != null)
            {                 
                this.TauDiff = string.Copy(detector.TauDiff);             
            }             
            if (detector.CntLossCorr != null)             
            {                 
                this.CntLossCorr = string.Copy(detector.CntLossCorr);             
            }             
            if (detector.HV != null)             
            {                 
                this.HV = string.Copy(detector.HV);             
            }             
            if (detector.HVUnit != null)             
            {                 
                this.HVUnit = string.Copy(detector.HVUnit);             
            }             
            // As with every field above, a null PixelSize in the source does not clear this
            // object's value.
            if (detector.PixelSize != null)             
            {                 
                this.PixelSize = string.Copy(detector.PixelSize);             
            }         
        }     
    }
}
