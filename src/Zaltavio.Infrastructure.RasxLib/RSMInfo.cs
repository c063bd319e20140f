/*
 * Moves ten reciprocal space map conditions between a RAS header and string properties, keeping
 * each value as the header's text without parsing it. ImportRasDataHeader takes every *MEAS_3DE_
 * key it finds into the matching property and removes that key from the header.
 * ExportRasDataHeader writes the properties back under the same keys. Copy merges another
 * instance's values into this one. In all three methods a null property means the condition is
 * absent: it is never written to a header and never copied over an existing value.
 */
using System;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// Conditions of a reciprocal space map measurement.
    /// </summary>
    public class RSMInfo
    {
        /// <summary>
        /// Each property pairs with exactly one header key, the same in import and export; StepAxis
        /// alone maps to a key ending in _INTERNAL.
        /// </summary>
        public String StepAxis { get; set; }
        public String StepStart { get; set; }
        public String StepStop { get; set; }
        public String StepStep { get; set; }
        public String ScanStart { get; set; }
        public String ScanStop { get; set; }
        public String ScanStep { get; set; }
        public String OmegaOrigin { get; set; }
        public String ChiOrigin { get; set; }
        public String PhiOrigin { get; set; }

        /// <summary>
        /// Takes the reciprocal space map keys out of a RAS header.
        /// </summary>
        /// <param name="header">RAS header; the keys taken are removed.</param>
        /// <returns>Whether any of the keys was there.</returns>
        internal Boolean ImportRasDataHeader(SerializableSortedDictionary<String, String> header)
        {
            // Any one of the ten keys makes the result true. With none of them present the header
            // is untouched, the result is false, and the properties keep whatever values they had
            // before the call.
            Boolean existsKey = false;

            if (header.ContainsKey("*MEAS_3DE_STEP_AXIS_INTERNAL"))
            {
                existsKey = true;

                StepAxis = String.Copy(header["*MEAS_3DE_STEP_AXIS_INTERNAL"]);
                // Removing each key once read leaves in the header only the keys this class does
                // not handle, so a second call on the same header finds nothing and returns false.
                header.Remove("*MEAS_3DE_STEP_AXIS_INTERNAL");
            }
            if (header.ContainsKey("*MEAS_3DE_STEP_START"))
            {
                existsKey = true;

                StepStart = String.Copy(header["*MEAS_3DE_STEP_START"]);
                header.Remove("*MEAS_3DE_STEP_START");
            }
            if (header.ContainsKey("*MEAS_3DE_STEP_STOP"))
            {
                existsKey = true;

                StepStop = String.Copy(header["*MEAS_3DE_STEP_STOP"]);
                header.Remove("*MEAS_3DE_STEP_STOP");
            }
            if (header.ContainsKey("*MEAS_3DE_STEP_STEP"))
            {
                existsKey = true;

                StepStep = String.Copy(header["*MEAS_3DE_STEP_STEP"]);
                header.Remove("*MEAS_3DE_STEP_STEP");
            }
            if (header.ContainsKey("*MEAS_3DE_SCAN_START"))
            {
                existsKey = true;

                ScanStart = String.Copy(header["*MEAS_3DE_SCAN_START"]);
                header.Remove("*MEAS_3DE_SCAN_START");
            }
            if (header.ContainsKey("*MEAS_3DE_SCAN_STOP"))
            {
                existsKey = true;

                ScanStop = String.Copy(header["*MEAS_3DE_SCAN_STOP"]);
                header.Remove("*MEAS_3DE_SCAN_STOP");
            }
            if (header.ContainsKey("*MEAS_3DE_SCAN_STEP"))
            {
                existsKey = true;

                ScanStep = String.Copy(header["*MEAS_3DE_SCAN_STEP"]);
                header.Remove("*MEAS_3DE_SCAN_STEP");
            }
            if (header.ContainsKey("*MEAS_3DE_OMEGA_ORIGIN"))
            {
                existsKey = true;

                OmegaOrigin = String.Copy(header["*MEAS_3DE_OMEGA_ORIGIN"]);
                header.Remove("*MEAS_3DE_OMEGA_ORIGIN");
            }
            if (header.ContainsKey("*MEAS_3DE_CHI_ORIGIN"))
            {
                existsKey = true;

                ChiOrigin = String.Copy(header["*MEAS_3DE_CHI_ORIGIN"]);
                header.Remove("*MEAS_3DE_CHI_ORIGIN");
            }
            if (header.ContainsKey("*MEAS_3DE_PHI_ORIGIN"))
            {
                existsKey = true;

                PhiOrigin = String.Copy(header["*MEAS_3DE_PHI_ORIGIN"]);
                header.Remove("*MEAS_3DE_PHI_ORIGIN");
            }

            // A true result does not mean all ten properties were set; properties whose keys were
            // absent keep their earlier values, possibly null.
            return existsKey;
        }

        /// <summary>
        /// Copies the conditions of another RSMInfo.
        /// </summary>
        /// <param name="rsmInfo">RSMInfo to be copied.</param>
        public void Copy(RSMInfo rsmInfo)
        {
            // A null source leaves every property unchanged instead of throwing.
            if (rsmInfo == null)
            {
                return;
            }

            // Only non-null source values overwrite, so Copy merges rather than replaces: with
            // StepStart "10" here and null in rsmInfo, StepStart stays "10".
            if (rsmInfo.StepAxis != null)
            {
                StepAxis = String.Copy(rsmInfo.StepAxis);
            }
            if (rsmInfo.StepStart != null)
            {
                StepStart = String.Copy(rsmInfo.StepStart);
            }
            if (rsmInfo.StepStop != null)
            {
                StepStop = String.Copy(rsmInfo.StepStop);
            }
            if (rsmInfo.StepStep != null)
            {
                StepStep = String.Copy(rsmInfo.StepStep);
            }
            if (rsmInfo.ScanStart != null)
            {
                ScanStart = String.Copy(rsmInfo.ScanStart);
            }
            if (rsmInfo.ScanStop != null)
            {
                ScanStop = String.Copy(rsmInfo.ScanStop);
            }
            if (rsmInfo.ScanStep != null)
            {
                ScanStep = String.Copy(rsmInfo.ScanStep);
            }
            if (rsmInfo.OmegaOrigin != null)
            {
                OmegaOrigin = String.Copy(rsmInfo.OmegaOrigin);
            }
            if (rsmInfo.ChiOrigin != null)
            {
                ChiOrigin = String.Copy(rsmInfo.ChiOrigin);
            }
            if (rsmInfo.PhiOrigin != null)
            {
                PhiOrigin = String.Copy(rsmInfo.PhiOrigin);
            }
        }

        /// <summary>
        /// Writes the conditions into a RAS header.
        /// </summary>
        /// <param name="header">RAS header.</param>
        internal void ExportRasDataHeader(SerializableSortedDictionary<String, String> header)
        {
            // A null property writes nothing and removes nothing, so a value already under that
            // key in the header survives. A non-null property overwrites any value already there,
            // so exporting after importing from the same header restores the removed keys with
            // their original text.
            if (StepAxis != null)
            {
                header["*MEAS_3DE_STEP_AXIS_INTERNAL"] = String.Copy(StepAxis);
            }
            if (StepStart != null)
            {
                header["*MEAS_3DE_STEP_START"] = String.Copy(StepStart);
            }
            if (StepStop != null)
            {
                header["*MEAS_3DE_STEP_STOP"] = String.Copy(StepStop);
            }
            if (StepStep != null)
            {
                header["*MEAS_3DE_STEP_STEP"] = String.Copy(StepStep);
            }
            if (ScanStart != null)
            {
                header["*MEAS_3DE_SCAN_START"] = String.Copy(ScanStart);
            }
            if (ScanStop != null)
            {
                header["*MEAS_3DE_SCAN_STOP"] = String.Copy(ScanStop);
            }
            if (ScanStep != null)
            {
                header["*MEAS_3DE_SCAN_STEP"] = String.Copy(ScanStep);
            }
            if (OmegaOrigin != null)
            {
                header["*MEAS_3DE_OMEGA_ORIGIN"] = String.Copy(OmegaOrigin);
            }
            if (ChiOrigin != null)
            {
                header["*MEAS_3DE_CHI_ORIGIN"] = String.Copy(ChiOrigin);
            }
            if (PhiOrigin != null)
            {
                header["*MEAS_3DE_PHI_ORIGIN"] = String.Copy(PhiOrigin);
            }
        }
    }
}
