/*
 * Moves sample description and irradiation-condition values between a RAS-style header dictionary
 * and ten string properties, keeping each as raw text. ImportRasDataHeader reads the *FILE_SAMPLE,
 * *SAMPLE_ and *MEAS_COND_ keys it knows and removes each from the dictionary it is given, while
 * ExportRasDataHeader writes non-null properties back under the same keys. Copy merges another
 * instance into this one. Missing or null values are skipped throughout, except that Copy lets a
 * null XRSSample clear the target.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// A null property means no value was imported or set for it.
    /// </summary>
    public class SampleInfo
    {
        public String Name { get; set; }
        public String IndexH { get; set; }
        public String IndexK { get; set; }
        public String IndexL { get; set; }
        public String Mu { get; set; }
        public String Thickness { get; set; }
        public String IrradiationMode { get; set; }
        public String IrradiationWidth { get; set; }
        /// <summary>
        /// AsymmetricMode pairs with the header key *MEAS_COND_UNSYMMETRIC_MODE and Name with
        /// *FILE_SAMPLE, so property names do not follow the keys directly.
        /// </summary>
        public String AsymmetricMode { get; set; }
        public String XRSSample { get; set; }
        
        /// <summary>
        /// For each known key in header, copies the value into its property and removes the entry,
        /// changing the caller's dictionary in place; a missing key leaves its property unchanged.
        /// Nothing is returned, so a caller cannot tell from the call whether any key matched. A
        /// key present with a null value makes String.Copy throw ArgumentNullException.
        /// </summary>
        internal void ImportRasDataHeader(SerializableSortedDictionary<String, String> header)
        {
            if (header.ContainsKey("*FILE_SAMPLE"))
            {
                Name = String.Copy(header["*FILE_SAMPLE"]);
                header.Remove("*FILE_SAMPLE");
            }
            if (header.ContainsKey("*SAMPLE_INDEX_H"))
            {
                IndexH = String.Copy(header["*SAMPLE_INDEX_H"]);
                header.Remove("*SAMPLE_INDEX_H");
            }
            if (header.ContainsKey("*SAMPLE_INDEX_K"))
            {
                IndexK = String.Copy(header["*SAMPLE_INDEX_K"]);
                header.Remove("*SAMPLE_INDEX_K");
            }
            if (header.ContainsKey("*SAMPLE_INDEX_L"))
            {
                IndexL = String.Copy(header["*SAMPLE_INDEX_L"]);
                header.Remove("*SAMPLE_INDEX_L");
            }
            if (header.ContainsKey("*SAMPLE_MU"))
            {
                Mu = String.Copy(header["*SAMPLE_MU"]);
                header.Remove("*SAMPLE_MU");
            }
            if (header.ContainsKey("*SAMPLE_THICKNESS"))
            {
                Thickness = String.Copy(header["*SAMPLE_THICKNESS"]);
                header.Remove("*SAMPLE_THICKNESS");
            }
            if (header.ContainsKey("*MEAS_COND_IRRADIATION_MODE"))
            {
                IrradiationMode = String.Copy(header["*MEAS_COND_IRRADIATION_MODE"]);
                header.Remove("*MEAS_COND_IRRADIATION_MODE");
            }
            if (header.ContainsKey("*MEAS_COND_IRRADIATION_WIDTH"))
            {
                IrradiationWidth = String.Copy(header["*MEAS_COND_IRRADIATION_WIDTH"]);
                header.Remove("*MEAS_COND_IRRADIATION_WIDTH");
            }
            if (header.ContainsKey("*MEAS_COND_UNSYMMETRIC_MODE"))
            {
                AsymmetricMode = String.Copy(header["*MEAS_COND_UNSYMMETRIC_MODE"]);
                header.Remove("*MEAS_COND_UNSYMMETRIC_MODE");
            }
            if (header.ContainsKey("*SAMPLE_XRSSAMPLE_OBJECT"))
            {
                XRSSample = String.Copy(header["*SAMPLE_XRSSAMPLE_OBJECT"]);
                header.Remove("*SAMPLE_XRSSAMPLE_OBJECT");
            }       
        }
        /// <summary>
        /// Writes each non-null property under its key through the indexer, replacing any existing
        /// entry; a null property neither writes nor removes, so a key already in header keeps its
        /// value.
        /// </summary>
        internal void ExportRasDataHeader(SerializableSortedDictionary<String, String> header)
        {
            if (Name != null)
            {
                header["*FILE_SAMPLE"] = String.Copy(Name);
            }
            if (IndexH != null)
            {
                header["*SAMPLE_INDEX_H"] = String.Copy(IndexH);
            }
            if (IndexK != null)
            {
                header["*SAMPLE_INDEX_K"] = String.Copy(IndexK);
            }
            if (IndexL != null)
            {
                header["*SAMPLE_INDEX_L"] = String.Copy(IndexL);
            }
            if (Mu != null)
            {
                header["*SAMPLE_MU"] = String.Copy(Mu);
            }
            if (Thickness != null)
            {
                header["*SAMPLE_THICKNESS"] = String.Copy(Thickness);
            }
            if (IrradiationMode != null)
            {
                header["*MEAS_COND_IRRADIATION_MODE"] = String.Copy(IrradiationMode);
            }
            if (IrradiationWidth != null)
            {
                header["*MEAS_COND_IRRADIATION_WIDTH"] = String.Copy(IrradiationWidth);
            }
            if (AsymmetricMode != null)
            {
                header["*MEAS_COND_UNSYMMETRIC_MODE"] = String.Copy(AsymmetricMode);
            }
            if (XRSSample != null)
            {
                header["*SAMPLE_XRSSAMPLE_OBJECT"] = String.Copy(XRSSample);
            }
        }
        /// <summary>
        /// Merges sampleInfo into this instance, and a null argument changes nothing. Nine of the
        /// fields are copied only when the source value is non-null, so a null there keeps this
        /// object's value.
        /// </summary>
        public void Copy(SampleInfo sampleInfo)
        {
            if (sampleInfo == null)
            {
                return;
            }

            if (sampleInfo.Name != null)
            {
                Name = String.Copy(sampleInfo.Name);
            }
            if (sampleInfo.IndexH != null)
            {
                IndexH = String.Copy(sampleInfo.IndexH);
            }
            if (sampleInfo.IndexK != null)
            {
                IndexK = String.Copy(sampleInfo.IndexK);
            }
            if (sampleInfo.IndexL != null)
            {
                IndexL = String.Copy(sampleInfo.IndexL);
            }
            if (sampleInfo.Mu != null)
            {
                Mu = String.Copy(sampleInfo.Mu);
            }
            if (sampleInfo.Thickness != null)
            {
                Thickness = String.Copy(sampleInfo.Thickness);
            }
            if (sampleInfo.IrradiationMode != null)
            {
                IrradiationMode = String.Copy(sampleInfo.IrradiationMode);
            }
            if (sampleInfo.IrradiationWidth != null)
            {
                IrradiationWidth = String.Copy(sampleInfo.IrradiationWidth);
            }
            if (sampleInfo.AsymmetricMode != null)
            {
                AsymmetricMode = String.Copy(sampleInfo.AsymmetricMode);
            }
            // XRSSample alone follows the source exactly, so a null source value clears this
            // field. For example, with this Name "S1" and XRSSample "obj", and a source whose Name
            // and XRSSample are both null, Copy leaves Name as "S1" but sets XRSSample to null.
            if (sampleInfo.XRSSample != null)
            {
                XRSSample = String.Copy(sampleInfo.XRSSample);
            }
            else
            {
                XRSSample = null;
            }
        }
    }
}
