/*
 * Maps pole-figure measurement settings between a RAS-style header dictionary, whose keys start
 * with *MEAS_3DE_, and seventeen string properties, keeping each value as the raw text it had in
 * the header. ImportRasDataHeader pulls each known key into its property and deletes it from the
 * dictionary, so afterwards the dictionary holds only keys this class did not claim; its Boolean
 * result says whether any pole-figure key was found. ExportRasDataHeader writes the properties
 * back under the same keys, and Copy merges another instance into this one. All three skip absent
 * or null values rather than clearing anything, so a property only changes when a value is
 * actually present.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// Holds the settings as unparsed strings; a null property means the value was never imported
    /// or set, and both export and copy treat null as nothing to write.
    /// </summary>
    public class PoleFigureInfo
    {
        /// <summary>
        /// Each property pairs with one header key in the import and export methods:
        /// RolingDirection with *MEAS_3DE_ROLE_DIRECTION, TwoTheta with *MEAS_3DE_TWOTHETA_ANGLE,
        /// Alpha with *MEAS_3DE_ALPHA_ANGLE and the intensity properties with the _INT keys, so
        /// renaming either side means updating both methods.
        /// </summary>
        public String Method { get; set; }
        public String RolingDirection { get; set; }
        public String TwoTheta { get; set; }
        public String AlphaStart { get; set; }
        public String AlphaStop { get; set; }
        public String AlphaStep { get; set; }
        public String Alpha { get; set; }
        public String BGMethod { get; set; }
        public String BGMode { get; set; }
        public String BGLowExec { get; set; }
        public String BGLowAngle { get; set; }
        public String BGLowIntensity { get; set; }
        public String BGLowTime { get; set; }
        public String BGHighExec { get; set; }
        public String BGHighAngle { get; set; }
        public String BGHighIntensity { get; set; }
        public String BGHighTime { get; set; }

        /// <summary>
        /// Consumes the pole-figure keys from header. Each key found has its value copied into the
        /// matching property and is then removed, so the caller's dictionary is changed in place,
        /// while a property whose key is missing keeps its previous value. For example, a header
        /// holding only *MEAS_3DE_ALPHA_STEP = "5" sets AlphaStep to "5", loses that entry and
        /// yields true; a header with none of the keys leaves the object untouched and yields
        /// false. A key present with a null value makes String.Copy throw ArgumentNullException.
        /// </summary>
        internal Boolean ImportRasDataHeader(SerializableSortedDictionary<String, String> header)
        {
            // Set by any matching key and never reset, so the result is an OR over all seventeen
            // checks.
            Boolean existsKey = false;

            if (header.ContainsKey("*MEAS_3DE_METHOD"))
            {
                existsKey = true;

                Method = String.Copy(header["*MEAS_3DE_METHOD"]);
                // Removing the entry after copying it is what leaves header with only unclaimed
                // keys once the method returns.
                header.Remove("*MEAS_3DE_METHOD");
            }
            if (header.ContainsKey("*MEAS_3DE_ROLE_DIRECTION"))
            {
                existsKey = true;

                RolingDirection = String.Copy(header["*MEAS_3DE_ROLE_DIRECTION"]);
                header.Remove("*MEAS_3DE_ROLE_DIRECTION");
            }
            if (header.ContainsKey("*MEAS_3DE_TWOTHETA_ANGLE"))
            {
                existsKey = true;

                TwoTheta = String.Copy(header["*MEAS_3DE_TWOTHETA_ANGLE"]);
                header.Remove("*MEAS_3DE_TWOTHETA_ANGLE");
            }
            if (header.ContainsKey("*MEAS_3DE_ALPHA_START"))
            {
                existsKey = true;

                AlphaStart = String.Copy(header["*MEAS_3DE_ALPHA_START"]);
                header.Remove("*MEAS_3DE_ALPHA_START");
            }
            if (header.ContainsKey("*MEAS_3DE_ALPHA_STOP"))
            {
                existsKey = true;

                AlphaStop = String.Copy(header["*MEAS_3DE_ALPHA_STOP"]);
                header.Remove("*MEAS_3DE_ALPHA_STOP");
            }
            if (header.ContainsKey("*MEAS_3DE_ALPHA_STEP"))
            {
                existsKey = true;

                AlphaStep = String.Copy(header["*MEAS_3DE_ALPHA_STEP"]);
                header.Remove("*MEAS_3DE_ALPHA_STEP");
            }
            if (header.ContainsKey("*MEAS_3DE_ALPHA_ANGLE"))
            {
                existsKey = true;

                Alpha = String.Copy(header["*MEAS_3DE_ALPHA_ANGLE"]);
                header.Remove("*MEAS_3DE_ALPHA_ANGLE");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_METHOD"))
            {
                existsKey = true;

                BGMethod = String.Copy(header["*MEAS_3DE_BG_METHOD"]);
                header.Remove("*MEAS_3DE_BG_METHOD");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_MODE"))
            {
                existsKey = true;

                BGMode = String.Copy(header["*MEAS_3DE_BG_MODE"]);
                header.Remove("*MEAS_3DE_BG_MODE");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_LOW_EXEC"))
            {
                existsKey = true;

                BGLowExec = String.Copy(header["*MEAS_3DE_BG_LOW_EXEC"]);
                header.Remove("*MEAS_3DE_BG_LOW_EXEC");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_LOW_ANGLE"))
            {
                existsKey = true;

                BGLowAngle = String.Copy(header["*MEAS_3DE_BG_LOW_ANGLE"]);
                header.Remove("*MEAS_3DE_BG_LOW_ANGLE");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_LOW_INT"))
            {
                existsKey = true;

                BGLowIntensity = String.Copy(header["*MEAS_3DE_BG_LOW_INT"]);
                header.Remove("*MEAS_3DE_BG_LOW_INT");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_LOW_TIME"))
            {
                existsKey = true;

                BGLowTime = String.Copy(header["*MEAS_3DE_BG_LOW_TIME"]);
                header.Remove("*MEAS_3DE_BG_LOW_TIME");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_HIGH_EXEC"))
            {
                existsKey = true;

                BGHighExec = String.Copy(header["*MEAS_3DE_BG_HIGH_EXEC"]);
                header.Remove("*MEAS_3DE_BG_HIGH_EXEC");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_HIGH_ANGLE"))
            {
                existsKey = true;

                BGHighAngle = String.Copy(header["*MEAS_3DE_BG_HIGH_ANGLE"]);
                header.Remove("*MEAS_3DE_BG_HIGH_ANGLE");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_HIGH_INT"))
            {
                existsKey = true;

                BGHighIntensity = String.Copy(header["*MEAS_3DE_BG_HIGH_INT"]);
                header.Remove("*MEAS_3DE_BG_HIGH_INT");
            }
            if (header.ContainsKey("*MEAS_3DE_BG_HIGH_TIME"))
            {
                existsKey = true;

                BGHighTime = String.Copy(header["*MEAS_3DE_BG_HIGH_TIME"]);
                header.Remove("*MEAS_3DE_BG_HIGH_TIME");
            }

            return existsKey;
        }

        /// <summary>
        /// Merges poleFigureInfo into this instance field by field. A null argument does nothing,
        /// and a null source property leaves the target's value as it was, so the result is the
        /// source's non-null values laid over this object's existing ones. For example, a target
        /// with Method "A" and TwoTheta "20", copied from a source with Method null and TwoTheta
        /// "30", ends with Method "A" and TwoTheta "30".
        /// </summary>
        public void Copy(PoleFigureInfo poleFigureInfo)
        {
            if (poleFigureInfo == null)
            {
                return;
            }

            if (poleFigureInfo.Method != null)
            {
                // String.Copy gives this field its own string instance instead of sharing the
                // source's reference.
                Method = String.Copy(poleFigureInfo.Method);
            }
            if (poleFigureInfo.RolingDirection != null)
            {
                RolingDirection = String.Copy(poleFigureInfo.RolingDirection);
            }
            if (poleFigureInfo.TwoTheta != null)
            {
                TwoTheta = String.Copy(poleFigureInfo.TwoTheta);
            }
            if (poleFigureInfo.AlphaStart != null)
            {
                AlphaStart = String.Copy(poleFigureInfo.AlphaStart);
            }
            if (poleFigureInfo.AlphaStop != null)
            {
                AlphaStop = String.Copy(poleFigureInfo.AlphaStop);
            }
            if (poleFigureInfo.AlphaStep != null)
            {
                AlphaStep = String.Copy(poleFigureInfo.AlphaStep);
            }
            if (poleFigureInfo.Alpha != null)
            {
                Alpha = String.Copy(poleFigureInfo.Alpha);
            }
            if (poleFigureInfo.BGMethod != null)
            {
                BGMethod = String.Copy(poleFigureInfo.BGMethod);
            }
            if (poleFigureInfo.BGMode != null)
            {
                BGMode = String.Copy(poleFigureInfo.BGMode);
            }
            if (poleFigureInfo.BGLowExec != null)
            {
                BGLowExec = String.Copy(poleFigureInfo.BGLowExec);
            }
            if (poleFigureInfo.BGLowAngle != null)
            {
                BGLowAngle = String.Copy(poleFigureInfo.BGLowAngle);
            }
            if (poleFigureInfo.BGLowIntensity != null)
            {
                BGLowIntensity = String.Copy(poleFigureInfo.BGLowIntensity);
            }
            if (poleFigureInfo.BGLowTime != null)
            {
                BGLowTime = String.Copy(poleFigureInfo.BGLowTime);
            }
            if (poleFigureInfo.BGHighExec != null)
            {
                BGHighExec = String.Copy(poleFigureInfo.BGHighExec);
            }
            if (poleFigureInfo.BGHighAngle != null)
            {
                BGHighAngle = String.Copy(poleFigureInfo.BGHighAngle);
            }
            if (poleFigureInfo.BGHighIntensity != null)
            {
                BGHighIntensity = String.Copy(poleFigureInfo.BGHighIntensity);
            }
            if (poleFigureInfo.BGHighTime != null)
            {
                BGHighTime = String.Copy(poleFigureInfo.BGHighTime);
            }
        }

        /// <summary>
        /// Writes every non-null property into header under its *MEAS_3DE_ key through the indexer,
        /// so an existing entry with that key is overwritten instead of raising a duplicate-key
        /// error. A null property writes nothing and does not remove a key already in the
        /// dictionary, so any existing value for that key stays in place. The keys match
        /// ImportRasDataHeader one for one, so importing a header and then exporting into an empty
        /// dictionary reproduces the pole-figure entries that were consumed.
        /// </summary>
        internal void ExportRasDataHeader(SerializableSortedDictionary<String, String> header)
        {
            if (Method != null)
            {
                header["*MEAS_3DE_METHOD"] = String.Copy(Method);
            }
            if (RolingDirection != null)
            {
                header["*MEAS_3DE_ROLE_DIRECTION"] = String.Copy(RolingDirection);
            }
            if (TwoTheta != null)
            {
                header["*MEAS_3DE_TWOTHETA_ANGLE"] = String.Copy(TwoTheta);
            }
            if (AlphaStart != null)
            {
                header["*MEAS_3DE_ALPHA_START"] = String.Copy(AlphaStart);
            }
            if (AlphaStop != null)
            {
                header["*MEAS_3DE_ALPHA_STOP"] = String.Copy(AlphaStop);
            }
            if (AlphaStep != null)
            {
                header["*MEAS_3DE_ALPHA_STEP"] = String.Copy(AlphaStep);
            }
            if (Alpha != null)
            {
                header["*MEAS_3DE_ALPHA_ANGLE"] = String.Copy(Alpha);
            }
            if (BGMethod != null)
            {
                header["*MEAS_3DE_BG_METHOD"] = String.Copy(BGMethod);
            }
            if (BGMode != null)
            {
                header["*MEAS_3DE_BG_MODE"] = String.Copy(BGMode);
            }
            if (BGLowExec != null)
            {
                header["*MEAS_3DE_BG_LOW_EXEC"] = String.Copy(BGLowExec);
            }
            if (BGLowAngle != null)
            {
                header["*MEAS_3DE_BG_LOW_ANGLE"] = String.Copy(BGLowAngle);
            }
            if (BGLowIntensity != null)
            {
                header["*MEAS_3DE_BG_LOW_INT"] = String.Copy(BGLowIntensity);
            }
            if (BGLowTime != null)
            {
                header["*MEAS_3DE_BG_LOW_TIME"] = String.Copy(BGLowTime);
            }
            if (BGHighExec != null)
            {
                header["*MEAS_3DE_BG_HIGH_EXEC"] = String.Copy(BGHighExec);
            }
            if (BGHighAngle != null)
            {
                header["*MEAS_3DE_BG_HIGH_ANGLE"] = String.Copy(BGHighAngle);
            }
            if (BGHighIntensity != null)
            {
                header["*MEAS_3DE_BG_HIGH_INT"] = String.Copy(BGHighIntensity);
            }
            if (BGHighTime != null)
            {
                header["*MEAS_3DE_BG_HIGH_TIME"] = String.Copy(BGHighTime);
            }
        }
    }
}
