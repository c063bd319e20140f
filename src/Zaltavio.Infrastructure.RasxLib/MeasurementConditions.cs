/*
 * Models one set of measurement conditions: four core sections, three optional sections and a list
 * of axes. It moves them between flat string-keyed headers and XML. RAS import copies the header
 * into RASHeader and lets each section read it. It keeps the RSM and pole-figure sections only
 * when their own import succeeds, then rebuilds Axes from numbered axis keys and removes those
 * keys from the stored copy. Export works in reverse: it copies RASHeader, lets the sections
 * overwrite their keys, and writes the axes back under their list positions. Dtrek header methods
 * handle the general and image sections and pass XY stage values between ImageInformation.DTHeader
 * and Axes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zaltavio.Infrastructure.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// Aggregates the condition sections; the Name and ContentHashList members come from Node.
    /// </summary>
    public class MeasurementConditions : Node
    {
        public GeneralInfo GeneralInformation { get; set; }
        public HWConfiguration HWConfigurations { get; set; }

        /// <summary>
        /// Filled from the numbered axis keys during RAS import, and turned back into those keys on
        /// RAS export, so the list is the single source for axis data.
        /// </summary>
        public List<Axis> Axes { get; set; }

        public ScanInfo ScanInformation { get; set; }
        public SampleInfo SampleInformation { get; set; }
        public RSMInfo RSMInformation { get; set; }
        public PoleFigureInfo PoleFigureInformation { get; set; }
        public ImageInfo ImageInformation { get; set; }

        /// <summary>
        /// After import this holds every RAS key except the axis keys that AddAxes consumed. Export
        /// copies it first, so keys that no section understands still pass through unchanged.
        /// </summary>
        public SerializableSortedDictionary<string, string> RASHeader { get; set; }

        /// <summary>
        /// The four core sections are always created because Copy calls their Copy methods without
        /// a null check. The optional sections start null, which means absent.
        /// </summary>
        public MeasurementConditions()
        {
            GeneralInformation = new GeneralInfo();
            HWConfigurations = new HWConfiguration();
            ScanInformation = new ScanInfo();
            SampleInformation = new SampleInfo();
            RSMInformation = null;
            PoleFigureInformation = null;
            ImageInformation = null;
            RASHeader = new SerializableSortedDictionary<string, string>();
            Axes = new List<Axis>();
        }

        /// <summary>
        /// The sections read from the stored copy and not from the argument, so the caller's
        /// dictionary is never altered by AddAxes removing keys.
        /// </summary>
        public void ImportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {
            if (RASHeader == null)
            {
                RASHeader = new SerializableSortedDictionary<string, string>();
            }
            RASHeader.Copy(header);

            if (GeneralInformation != null)
            {
                GeneralInformation.ImportRasDataHeader(RASHeader);
            }

            if (HWConfigurations != null)
            {
                HWConfigurations.ImportRasDataHeader(RASHeader);
            }

            if (ScanInformation != null)
            {
                ScanInformation.ImportRasDataHeader(RASHeader);
            }

            if (SampleInformation != null)
            {
                SampleInformation.ImportRasDataHeader(RASHeader);
            }

            // A fresh instance is used on each import, so a failed import leaves the property null
            // instead of holding values from an earlier header.
            RSMInfo rsmInfo = new RSMInfo();
            if (rsmInfo.ImportRasDataHeader(RASHeader))
            {
                RSMInformation = rsmInfo;
            }
            else
            {
                RSMInformation = null;
            }

            PoleFigureInfo pfInfo = new PoleFigureInfo();
            if (pfInfo.ImportRasDataHeader(RASHeader))
            {
                PoleFigureInformation = pfInfo;
            }
            else
            {
                PoleFigureInformation = null;
            }

            // This runs last because it removes the axis keys from RASHeader. Sections that read
            // earlier still see the full header.
            AddAxes(RASHeader);
        }


        /// <summary>
        /// Scans indices upward from 0 and stops at the first missing name key, so axes must be
        /// numbered without gaps. For example, with NAME_INTERNAL-0, -1 and -3, only two axes are
        /// read and the keys for index 3 stay in RASHeader. The scan is capped at 1000 axes.
        /// </summary>
        void AddAxes(SerializableSortedDictionary<string, string> header)
        {
            Axes.Clear();
            for (int i = 0; i < 1000; i++)
            {
                string newKey = string.Format("*MEAS_COND_AXIS_NAME_INTERNAL-{0}", i);
                if (!header.ContainsKey(newKey))
                {
                    break;
                }
                else
                {
                    string axisName = header[newKey];
                    Axis axis = new Axis();
                    axis.Name = RasxAxisNameConverter.ConvertFromRASAxisNameInternal(axisName);
                    // Removing the key stops it being written twice on export, where it is
                    // regenerated from the Axes entry. Edits made to Axes after import therefore
                    // take effect.
                    header.Remove(newKey);

                    // Every attribute key below is optional. A key that is present but holds null
                    // is still removed, and the property stays null, so export writes nothing for
                    // it.
                    newKey = string.Format("*MEAS_COND_AXIS_OFFSET-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.Offset = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_UNIT-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.Unit = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_POSITION-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.Position = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_ENDPOSITION-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.EndPosition = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_OSCILLATION_WIDTH-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.OscillationWidth = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_STATE-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.State = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_RESOLUTION-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.Resolution = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_SPEED-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.Speed = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_SPEED_UNIT-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.SpeedUnit = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }

                    newKey = string.Format("*MEAS_COND_AXIS_SPEED_RESOLUTION-{0}", i);
                    if (header.ContainsKey(newKey))
                    {
                        if (header[newKey] != null)
                        {
                            axis.SpeedResolution = string.Copy(header[newKey]);
                        }
                        header.Remove(newKey);
                    }
                    // The axis is added even when no attribute keys were found; in that case only
                    // its Name is set.
                    Axes.Add(axis);
                }
            }
        }

        /// <summary>
        /// Reads from ImageInformation.DTHeader and does nothing until ImportDtrekHeader has set
        /// ImageInformation. Its X/Y check looks at the Axes built by ImportRasDataHeader, so it
        /// should run after both.
        /// </summary>
        public void ImportDtrekXYStage(SerializableSortedDictionary<string, string> header)
        {
            if (ImageInformation != null)
            {
                if (!ImageInformation.DTHeader.ContainsKey("XY_STAGE_VALUES") ||
                    string.IsNullOrEmpty(ImageInformation.DTHeader["XY_STAGE_VALUES"]))
                {
                    return;
                }

                //See if the X,Y axise are defined in RAS Header already, if yes, 
                //there is no need to translate the X,Y values in DTHeader
                bool bX = false;
                bool bY = false;
                // The comparison is exact and case-sensitive against the converted axis names, and
                // the loop stops once both X and Y have been seen.
                foreach(Axis ax in Axes)
                {
                    if(ax.Name.Equals("X"))
                    {
                        bX = true;
                        if (bY)
                        {
                            break;
                        }
                    }
                    else if (ax.Name.Equals("Y"))
                    {
                        bY = true;
                        if (bX)
                        {
                            break;
                        }
                    }
                }

                if (bX && bY)
                {
                    return;
                }

                string xyValues = ImageInformation.DTHeader["XY_STAGE_VALUES"];
                string units = ImageInformation.DTHeader["XY_STAGE_UNITS"];

                // Splitting on single spaces means "12.5 3.0" gives two parts. "12.5  3.0", with
                // two spaces, gives three parts, so the count check below rejects it and no axis
                // is added.
                string[] values = xyValues.Split(new char[] { ' ' });
                string[] unitsarr = units.Split(new char[] { ' ' }); 

                if (values.Count() != 2 || unitsarr.Count() != 2)
                {
                    return;
                }

                // Only the missing axis is added, so an axis that RAS import already supplied
                // keeps its values. The new axis carries only Unit and Position.
                if(!bX)
                {
                    Axis axis = new Axis();
                    axis.Name = RasxAxisNameConverter.ConvertFromRASAxisNameInternal("X");
                    axis.Unit = unitsarr[0];
                    axis.Position = values[0];
                    Axes.Add(axis);
                }

                if(!bY)
                {
                    Axis axis = new Axis();
                    axis.Name = RasxAxisNameConverter.ConvertFromRASAxisNameInternal("Y");
                    axis.Unit = unitsarr[1];
                    axis.Position = values[1];
                    Axes.Add(axis);
                }
            }
        }

        /// <summary>
        /// The order matters. RASHeader is copied first so that each section's export overwrites
        /// any matching keys with its current values.
        /// </summary>
        public void ExportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {
            if (RASHeader != null)
            {
                header.Copy(RASHeader);
            }

            if (GeneralInformation != null)
            {
                GeneralInformation.ExportRasDataHeader(header);
            }

            if (HWConfigurations != null)
            {
                HWConfigurations.ExportRasDataHeader(header);
            }

            if (ScanInformation != null)
            {
                ScanInformation.ExportRasDataHeader(header);
            }

            if (SampleInformation != null)
            {
                SampleInformation.ExportRasDataHeader(header);
            }

            if (RSMInformation != null)
            {
                RSMInformation.ExportRasDataHeader(header);
            }

            if (PoleFigureInformation != null)
            {
                PoleFigureInformation.ExportRasDataHeader(header);
            }

            // Keys are numbered by position in Axes, from 0 upward and without gaps, which is the
            // pattern AddAxes needs to read them back. Attributes that are null are skipped, so
            // that key is not written for that axis.
            foreach (Axis axis in Axes)
            {
                int index = Axes.IndexOf(axis);
                string newKey = string.Format("*MEAS_COND_AXIS_NAME_INTERNAL-{0}", index);

                if (axis.Name != null)
                {
                    header[newKey] = RasxAxisNameConverter.ConvertToRASAxisNameInternal(axis.Name);
                }

                if (axis.Offset != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_OFFSET-{0}", index)] = string.Copy(axis.Offset);
                }

                if (axis.Unit != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_UNIT-{0}", index)] = string.Copy(axis.Unit);
                }

                if (axis.Position != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_POSITION-{0}", index)] = string.Copy(axis.Position);
                }

                if (axis.EndPosition != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_ENDPOSITION-{0}", index)] = string.Copy(axis.EndPosition);
                }

                if (axis.OscillationWidth != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_OSCILLATION_WIDTH-{0}", index)] = string.Copy(axis.OscillationWidth);
                }

                if (axis.State != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_STATE-{0}", index)] = string.Copy(axis.State);
                }

                if (axis.Resolution != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_RESOLUTION-{0}", index)] = string.Copy(axis.Resolution);
                }

                if (axis.Speed != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_SPEED-{0}", index)] = string.Copy(axis.Speed);
                }

                if (axis.SpeedUnit != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_SPEED_UNIT-{0}", index)] = string.Copy(axis.SpeedUnit);
                }

                if (axis.SpeedResolution != null)
                {
                    header[string.Format("*MEAS_COND_AXIS_SPEED_RESOLUTION-{0}", index)] = string.Copy(axis.SpeedResolution);
                }

            }
        }

        /// <summary>
        /// XmlSerializer writes the public read/write properties; ContentHashList is left out
        /// because it is marked XmlIgnore.
        /// </summary>
        public void WriteXML(XmlWriter writer)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MeasurementConditions));
            serializer.Serialize(writer, this);
        }

        /// <summary>
        /// The document is read into a temporary object and then copied in, so this instance and
        /// its core section objects stay the same references that callers already hold.
        /// </summary>
        public void ReadXML(XmlReader reader)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(MeasurementConditions));
            MeasurementConditions tmpCond = (MeasurementConditions)deserializer.Deserialize(reader);
            Copy(tmpCond);
        }

        /// <summary>
        /// Makes a deep copy. A null source changes nothing. The four core sections are copied into
        /// the existing objects, so they must be non-null here, as the constructor leaves them. The
        /// optional sections are replaced with new instances, or with null to match the source.
        /// </summary>
        public void Copy(MeasurementConditions cond)
        {
            if (cond == null)
            {
                return;
            }

            GeneralInformation.Copy(cond.GeneralInformation);
            HWConfigurations.Copy(cond.HWConfigurations);
            ScanInformation.Copy(cond.ScanInformation);
            SampleInformation.Copy(cond.SampleInformation);
            RASHeader.Copy(cond.RASHeader);

            if (cond.RSMInformation != null)
            {
                RSMInformation = new RSMInfo();
                RSMInformation.Copy(cond.RSMInformation);
            }
            else
            {
                RSMInformation = null;
            }

            if (cond.PoleFigureInformation != null)
            {
                PoleFigureInformation = new PoleFigureInfo();
                PoleFigureInformation.Copy(cond.PoleFigureInformation);
            }
            else
            {
                PoleFigureInformation = null;
            }

            if (cond.ImageInformation != null)
            {
                ImageInformation = new ImageInfo();
                ImageInformation.Copy(cond.ImageInformation);
            }
            else
            {
                ImageInformation = null;
            }

            // Copies of each axis are added, so later changes to this list or its axes do not
            // affect the source.
            Axes.Clear();
            foreach (Axis axis in cond.Axes)
            {
                Axis newAxis = new Axis();
                newAxis.Copy(axis);
                Axes.Add(newAxis);
            }
        }

        /// <summary>
        /// ImageInformation is replaced on every call and becomes null when the header holds no
        /// image data that ImportDtrekHeader accepts.
        /// </summary>
        public void ImportDtrekHeader(Zaltavio.Infrastructure.IO.SerializableDictionary<string, string> dtHeader)
        {
            if (GeneralInformation != null)
            {
                GeneralInformation.ImportDtrekHeader(dtHeader);
            }

            ImageInfo imgInfo = new ImageInfo();
            if (imgInfo.ImportDtrekHeader(dtHeader))
            {
                ImageInformation = imgInfo;
            }
            else
            {
                ImageInformation = null;
            }
        }

        /// <summary>
        /// The general and image sections write first. The stress keys below are filled only when
        /// they are still missing or empty, so values already written are kept.
        /// </summary>
        public void ExportDtrekHeader(Zaltavio.Infrastructure.IO.SerializableDictionary<string, string> dtHeader)
        {
            if (GeneralInformation != null)
            {
                GeneralInformation.ExportDtrekHeader(dtHeader);
            }

            if (ImageInformation != null)
            {
                ImageInformation.ExportDtrekHeader(dtHeader);
            }

            if(GeneralInformation.DataType == "RAS_RINT_STRESS" && RASHeader != null)
            {
                //Stress
                if (!dtHeader.ContainsKey("STRESS_INCLINATION_TYPE") || string.IsNullOrEmpty(dtHeader["STRESS_INCLINATION_TYPE"]))
                {
                    // A measurement method of "0" maps to "Iso", and any other value maps to
                    // "Side".
                    dtHeader["STRESS_INCLINATION_TYPE"] = RASHeader["*MEAS_STRESS_MEAS_METHOD"] == "0" ? "Iso" : "Side";
                }
                if (!dtHeader.ContainsKey("STRESS_PSI_ANGLES") || string.IsNullOrEmpty(dtHeader["STRESS_PSI_ANGLES"]))
                {
                    dtHeader["STRESS_PSI_ANGLES"] = RASHeader["*MEAS_STRESS_PSI_ANGLE"];
                }
                if (!dtHeader.ContainsKey("STRESS_PEAK_ANGLE") || string.IsNullOrEmpty(dtHeader["STRESS_PEAK_ANGLE"]))
                {
                    dtHeader["STRESS_PEAK_ANGLE"] = RASHeader["*MEAS_STRESS_FREE_2THETA"];
                }
            }
        }

        /// <summary>
        /// Existing non-empty stage values are kept. Otherwise the values come from the X and Y
        /// axes, and both must have a non-empty Position before anything is written.
        /// </summary>
        public void ExportDtrekXYStage(Zaltavio.Infrastructure.IO.SerializableDictionary<string, string> dtHeader)
        {
            if (dtHeader.ContainsKey("XY_STAGE_VALUES") && !string.IsNullOrEmpty(dtHeader["XY_STAGE_VALUES"]))
            {
                return;
            }

            string xpos = string.Empty;
            string ypos = string.Empty;
            foreach (Axis axis in Axes)
            {
                // If an X or Y axis appears more than once before the other is found, the later
                // Position replaces the earlier one.
                if (axis.Name.Equals("X"))
                {
                    xpos = axis.Position;
                    if (!string.IsNullOrEmpty(ypos))
                    {
                        break;
                    }
                }
                else if (axis.Name.Equals("Y"))
                {
                    ypos = axis.Position;
                    if (!string.IsNullOrEmpty(xpos))
                    {
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(xpos) && !string.IsNullOrEmpty(ypos))
            {
                //Axis positions are in unit of mm
                dtHeader["XY_STAGE_UNITS"] = "mm mm";
                // Position is a string, so the values are joined as stored text with one space
                // between them. For example, "12.5" and "3" give "12.5 3".
                dtHeader["XY_STAGE_VALUES"] = string.Format(CultureInfo.InvariantCulture, "{0:F4} {1:F4}", xpos, ypos);
                dtHeader["XY_STAGE_VECTORS"] = "0 0 1 0 1 0";
            }
        }
    }

    /// <summary>
    /// One axis entry. Every value is kept as text and serialized as an XML attribute, so the
    /// stored form matches the header strings without any numeric conversion.
    /// </summary>
    public class Axis
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Unit { get; set; }
        [XmlAttribute]
        public string Offset { get; set; }
        [XmlAttribute]
        public string Position { get; set; }
        [XmlAttribute]
        public string EndPosition { get; set; }
        [XmlAttribute]
        public string State { get; set; }
        [XmlAttribute]
        public string Resolution { get; set; }
        [XmlAttribute]
        public string Speed { get; set; }
        [XmlAttribute]
        public string SpeedUnit { get; set; }
        [XmlAttribute]
        public string SpeedResolution { get; set; }
        [XmlAttribute]
        public string OscillationWidth { get; set; }

        /// <summary>
        /// Each field mirrors the source, nulls included, so every field of this axis is
        /// overwritten. A null source leaves this axis unchanged.
        /// </summary>
        public void Copy(Axis srcAxis)
        {
            if (srcAxis == null)
            {
                return;
            }

            if (srcAxis.Name != null)
            {
                Name = string.Copy(srcAxis.Name);
            }
            else
            {
                Name = null;
            }

            if (srcAxis.Unit != null)
            {
                Unit = string.Copy(srcAxis.Unit);
            }
            else
            {
                Unit = null;
            }

            if (srcAxis.Offset != null)
            {
                Offset = string.Copy(srcAxis.Offset);
            }
            else
            {
                Offset = null;
            }

            if (srcAxis.Position != null)
            {
                Position = string.Copy(srcAxis.Position);
            }
            else
            {
                Position = null;
            }

            if (srcAxis.EndPosition != null)
            {
                EndPosition = string.Copy(srcAxis.EndPosition);
            }
            else
            {
                EndPosition = null;
            }

            if (srcAxis.State != null)
            {
                State = string.Copy(srcAxis.State);
            }
            else
            {
                State = null;
            }

            if (srcAxis.Resolution != null)
            {
                Resolution = string.Copy(srcAxis.Resolution);
            }
            else
            {
                Resolution = null;
            }

            if (srcAxis.Speed != null)
            {
                Speed = string.Copy(srcAxis.Speed);
            }
            else
            {
                Speed = null;
            }

            if (srcAxis.SpeedUnit != null)
            {
                SpeedUnit = string.Copy(srcAxis.SpeedUnit);
            }
            else
            {
                SpeedUnit = null;
            }

            if (srcAxis.SpeedResolution != null)
            {
                SpeedResolution = string.Copy(srcAxis.SpeedResolution);
            }
            else
            {
                SpeedResolution = null;
            }

            if (srcAxis.OscillationWidth != null)
            {
                OscillationWidth = string.Copy(srcAxis.OscillationWidth);
            }
            else
            {
                OscillationWidth = null;
            }
        }
    }

    /// <summary>
    /// Base for the nodes of a stored record: a name, a table of content hashes kept out of XML,
    /// and read/write hooks for derived types to override.
    /// </summary>
    public class Node
    {
        [XmlIgnore]
        public SerializableDictionary<string, string> ContentHashList { get; set; }
        public string Name { get; set; }

        public Node()
        {
            ContentHashList = new SerializableDictionary<string, string>();
        }

        public virtual void WriteData(string nodeFolder, int index)
        {
        }

        [Obsolete]
        public virtual void ReadData(string nodeFolder, int index)
        {
        }

        /// <summary>
        /// The zip-based hooks throw in the base class, so any node that is read from or written to
        /// an archive must override them.
        /// </summary>
        public virtual void ReadData(ZipArchive archive, string name, int index)
        { 
            throw new NotImplementedException(); 
        }
        public virtual void WriteData(ZipArchive archive, int index) 
        { 
            throw new NotImplementedException();
        }

        /// <summary>
        /// The text is hashed as its UTF-8 bytes, so equal strings always give the same hash.
        /// </summary>
        protected static string ComputeContentHash(string input)
        {
            return ComputeContentHash(Encoding.UTF8.GetBytes(input));
        }

        protected static string ComputeContentHash(byte[] input)
        {
            using (MD5 mD5 = MD5.Create())
            {
                byte[] hash = mD5.ComputeHash(input);
                StringBuilder builder = new StringBuilder();
                // Each byte becomes two lowercase hex digits, so the 16-byte MD5 hash gives a
                // 32-character string.
                for (int i = 0; i < hash.Length; i++)
                {
                    builder.Append(hash[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }

    /// <summary>
    /// StringWriter reports UTF-16 by default. An XmlWriter over this writer declares UTF-8
    /// instead, because the declared encoding comes from this property.
    /// </summary>
    class StringWriterUTF8 : StringWriter
    {
        public override Encoding Encoding
        {
            get { return System.Text.Encoding.UTF8; }
        }

    }

}
