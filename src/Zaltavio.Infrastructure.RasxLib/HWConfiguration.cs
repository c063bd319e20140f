/*
 * Converts the hardware part of a RAS data header, a sorted string-to-string dictionary with keys
 * such as "*HW_GONIOMETER_ID", to and from an object model: a list of category/unit selections, a
 * list of goniometer distances, and the generator, detector and optics sub-objects. Import reads
 * known keys, fills Categories and Distances, and removes most keys it reads, so the sub-objects
 * and any later reader see only what is left. Export writes the sub-objects first, then looks up
 * categories by fixed names and writes their names and IDs. RASUnitNameInternal does the
 * ID-to-unit lookup during import and the unit-to-ID lookup during export. Copy fills this
 * instance from another one using new Category and Distance objects.
 */
using Zaltavio.Infrastructure.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Zaltavio.Infrastructure.RasxLib
{
    public class HWConfiguration : Node
    {
        /// <summary>
        /// Each entry pairs a category name with the chosen unit; export finds entries by Name with
        /// Find, so only the first entry with a given name is written.
        /// </summary>
        public List<Category> Categories { get; set; }

        /// <summary>
        /// Goniometer radii, each identified by a From/To pair taken from the parallel RASRadius
        /// lists; import always sets the unit to millimetres.
        /// </summary>
        public List<Distance> Distances { get; set; }
        public XrayGenerator XrayGenerator { get; set; }
        public Detector Detector { get; set; }

        public Optics Optics { get; set; }

        /// <summary>
        /// Every member starts non-null, which Copy relies on when it calls XrayGenerator.Copy and
        /// Detector.Copy without checking; the setters are public, so import and export still check
        /// for null.
        /// </summary>
        public HWConfiguration()
        {
            Categories = new List<Category>();
            Distances = new List<Distance>();
            XrayGenerator = new XrayGenerator();
            Detector = new Detector();
            Optics = new Optics();
        }

        /// <summary>
        /// Replaces Categories and Distances and changes the caller's header by removing consumed
        /// keys. Categories are added in this order: goniometer, attachment head, sample holder,
        /// incident optics 0-9, receiving optics 0-9, counters 0-5.
        /// </summary>
        internal void ImportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {
            Categories = new List<Category>();
            Category category = new Category();
            RASUnitNameInternal unitName;
            // Each of the three fixed slots prefers its ID key: the ID key is removed even when
            // the lookup finds nothing, and only then is the NAME key used with a fixed category
            // name. When the ID resolves, the NAME key stays in the header.
            if (header.ContainsKey("*HW_GONIOMETER_ID"))
            {
                unitName = RASUnitNameInternal.GetUnitNameInternalByRasID(header["*HW_GONIOMETER_ID"]);
                header.Remove("*HW_GONIOMETER_ID");
            }
            else
                unitName = null;
            if (unitName != null)
            {
                category.Name = unitName.CategoryName;
                // UnitName may list several names separated by '|'; only the first is kept, so
                // "A|B" gives "A". Split always returns at least one element, so FirstOrDefault
                // returns a string here.
                category.SelectedUnit = unitName.UnitName.Split('|').FirstOrDefault();
                Categories.Add(category);
            }
            else if (header.ContainsKey("*HW_GONIOMETER_NAME"))
            {
                category.Name = "Goniometer";
                // Falls back to the raw name text, under the fixed category name "Goniometer",
                // when there is no resolvable ID.
                category.SelectedUnit = string.Copy(header["*HW_GONIOMETER_NAME"]);
                Categories.Add(category);
                header.Remove("*HW_GONIOMETER_NAME");
            }

            Category attachmentHead = new Category();
            if (header.ContainsKey("*HW_ATTACHMENT_ID"))
            {
                unitName = RASUnitNameInternal.GetUnitNameInternalByRasID(header["*HW_ATTACHMENT_ID"]);
                header.Remove("*HW_ATTACHMENT_ID");
            }
            else
                unitName = null;
            if (unitName != null)
            {
                attachmentHead.Name = unitName.CategoryName;
                attachmentHead.SelectedUnit = unitName.UnitName.Split('|').FirstOrDefault();
                Categories.Add(attachmentHead);
            }
            else if (header.ContainsKey("*HW_ATTACHMENT_NAME"))
            {
                attachmentHead.Name = "AttachmentHead";
                attachmentHead.SelectedUnit = string.Copy(header["*HW_ATTACHMENT_NAME"]);
                Categories.Add(attachmentHead);
                header.Remove("*HW_ATTACHMENT_NAME");
            }

            Category attachmentStage = new Category();
            if (header.ContainsKey("*HW_SAMPLE_HOLDER_ID"))
            {
                unitName = RASUnitNameInternal.GetUnitNameInternalByRasID(header["*HW_SAMPLE_HOLDER_ID"]);
                header.Remove("*HW_SAMPLE_HOLDER_ID");
            }
            else
                unitName = null;
            if (unitName != null)
            {
                attachmentStage.Name = unitName.CategoryName;
                attachmentStage.SelectedUnit = unitName.UnitName.Split('|').FirstOrDefault();
                Categories.Add(attachmentStage);
            }
            else if (header.ContainsKey("*HW_SAMPLE_HOLDER_NAME"))
            {
                attachmentStage.Name = "AttachmentStage";
                attachmentStage.SelectedUnit = string.Copy(header["*HW_SAMPLE_HOLDER_NAME"]);
                Categories.Add(attachmentStage);
                header.Remove("*HW_SAMPLE_HOLDER_NAME");
            }

            // Indices 0-9 are probed independently, so gaps such as -0 and -3 with nothing between
            // are accepted. An ID that does not resolve is still removed but adds no category.
            for (int i = 0; i < 10; i++)
            {
                string idKey = string.Format("*HW_I_OPT_ID-{0}", i);
                if (!header.ContainsKey(idKey))
                    continue;
                unitName = RASUnitNameInternal.GetUnitNameInternalByRasID(header[idKey]);
                if (unitName != null)
                {
                    Category inOpt = new Category();
                    inOpt.Name = unitName.CategoryName;
                    inOpt.SelectedUnit = unitName.UnitName.Split('|').FirstOrDefault();
                    Categories.Add(inOpt);
                }
                header.Remove(idKey);
            }

            // Receiving optics work the same way as incident optics, also over indices 0-9.
            for (int i = 0; i < 10; i++)
            {
                string idKey = string.Format("*HW_R_OPT_ID-{0}", i);
                if (!header.ContainsKey(idKey))
                    continue;
                unitName = RASUnitNameInternal.GetUnitNameInternalByRasID(header[idKey]);
                if (unitName != null)
                {
                    Category recOpt = new Category();
                    recOpt.Name = unitName.CategoryName;
                    recOpt.SelectedUnit = unitName.UnitName.Split('|').FirstOrDefault();
                    Categories.Add(recOpt);
                }
                header.Remove(idKey);
            }

            // Counter IDs are read only for indices 0-5; a counter with a higher index stays in
            // the header.
            for (int i = 0; i < 6; i++)
            {
                string idKey = string.Format("*HW_COUNTER_ID-{0}", i);
                if (!header.ContainsKey(idKey))
                    continue;
                unitName = RASUnitNameInternal.GetUnitNameInternalByRasID(header[idKey]);
                if (unitName != null)
                {
                    Category recOpt = new Category();
                    recOpt.Name = unitName.CategoryName;
                    recOpt.SelectedUnit = unitName.UnitName.Split('|').FirstOrDefault();
                    Categories.Add(recOpt);
                }
                header.Remove(idKey);
            }

            // The sub-objects read from the header after the category keys above are removed, so
            // they do not see those keys.
            if (XrayGenerator != null)
                XrayGenerator.ImportRasDataHeader(header);
            if (Detector != null)
                Detector.ImportRasDataHeader(header);
            if (Optics != null)
                Optics.ImportRasDataHeader(header);
            //*HW_GONIOMETER_RADIUS-x
            string[] radarr = new string[8];
            // Radii 0-7 are collected first. A key that is missing or has an empty value leaves
            // its slot null, and an empty-valued key stays in the header.
            for (int i = 0; i < 8; i++)
            {
                string radKey = string.Format("*HW_GONIOMETER_RADIUS-{0}", i);
                if (header.ContainsKey(radKey) && !string.IsNullOrEmpty(header[radKey]))
                {
                    radarr[i] = header[radKey];
                    header.Remove(radKey);
                }
            }

            Distances = new List<Distance>();
            for (int i = 0; i < 8; i++)
            {
                if (radarr[i] != null)
                {
                    Distance newD = new Distance();
                    // The index selects the pair from the parallel RASRadius lists; for example,
                    // *HW_GONIOMETER_RADIUS-3 gets FromList[3] and ToList[3].
                    newD.From = RASRadius.FromList[i];
                    newD.To = RASRadius.ToList[i];
                    // Parsed with the invariant culture, allowing signs, surrounding whitespace,
                    // thousands separators, a decimal point and an exponent, so "1.85E2" gives
                    // 185. Text that does not parse throws FormatException after the header has
                    // already been partly consumed.
                    newD.Value = double.Parse(radarr[i], System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture);
                    // Unit is set here but export does not read it; values are written back as
                    // they are, with no conversion.
                    newD.Unit = "mm";
                    Distances.Add(newD);
                }
            }
        }

        /// <summary>
        /// Writes into the existing header through the indexer, which overwrites values. Keys for
        /// absent categories are neither written nor removed. Every Category in the list must have
        /// a non-null Name for the Find lambdas, and each matched one must have a non-null
        /// SelectedUnit for string.Copy.
        /// </summary>
        internal void ExportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {
            if (XrayGenerator != null)
                XrayGenerator.ExportRasDataHeader(header);
            if (Detector != null)
                Detector.ExportRasDataHeader(header);
            if (Optics != null)
                Optics.ExportRasDataHeader(header);

            //*HW_GONIOMETER_NAME
            //*HW_GONIOMETER_ID
            RASUnitNameInternal unitName;
            // The name is written whenever the category exists; the ID is written only when the
            // reverse lookup by category name and unit finds an entry.
            Category cat = Categories.Find(x => x.Name.Equals("Goniometer"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                header["*HW_GONIOMETER_NAME"] = string.Copy(cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_GONIOMETER_ID"] = unitName.RasID;
            }

            //*HW_COUNTER_SELECT_NAME
            //*HW_COUNTER_NAME-0
            //*HW_COUNTER_ID-0
            //*HW_COUNTER_NAME-1
            //*HW_COUNTER_ID-1
            //*HW_COUNTER_NAME-2
            //*HW_COUNTER_ID-2
            cat = Categories.Find(x => x.Name.Equals("Detector"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                // The main detector's unit goes both to the selected-counter key and to counter
                // slot 0.
                header["*HW_COUNTER_SELECT_NAME"] = string.Copy(cat.SelectedUnit);
                header["*HW_COUNTER_NAME-0"] = string.Copy(cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_COUNTER_ID-0"] = unitName.RasID;
            }
            // Counter slots 1 and 2 are filled from the fixed category names "Detector2" and
            // "DetectorMonochromator", and only their NAME and ID keys are written.
            cat = Categories.Find(x => x.Name.Equals("Detector2"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);                
                header["*HW_COUNTER_NAME-1"] = string.Copy(cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_COUNTER_ID-1"] = unitName.RasID;
            }
            cat = Categories.Find(x => x.Name.Equals("DetectorMonochromator"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                header["*HW_COUNTER_NAME-2"] = string.Copy(cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_COUNTER_ID-2"] = unitName.RasID;
            }

            //*HW_ATTACHMENT_NAME
            //*HW_ATTACHMENT_ID
            cat = Categories.Find(x => x.Name.Equals("AttachmentHead"));
            if (cat != null)
            {
                // Unlike the other blocks, the name is written before the lookup; the result is
                // the same, since the lookup does not touch the header.
                header["*HW_ATTACHMENT_NAME"] = string.Copy(cat.SelectedUnit);
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_ATTACHMENT_ID"] = unitName.RasID;
            }

            //*HW_SAMPLE_HOLDER_NAME
            //*HW_SAMPLE_HOLDER_ID
            cat = Categories.Find(x => x.Name.Equals("AttachmentStage"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                header["*HW_SAMPLE_HOLDER_NAME"] = string.Copy(cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_SAMPLE_HOLDER_ID"] = unitName.RasID;
            }

            //*HW_I_OPT_ID-0
            cat = Categories.Find(x => x.Name.Equals("IncidentPrimary"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_I_OPT_ID-0"] = unitName.RasID;
            }

            //*HW_I_OPT_ID-1
            cat = Categories.Find(x => x.Name.Equals("IncidentCBO"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_I_OPT_ID-1"] = unitName.RasID;
            }

            //*HW_I_OPT_ID-2
            cat = Categories.Find(x => x.Name.Equals("IncidentSlit"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_I_OPT_ID-2"] = unitName.RasID;
            }

            //*HW_R_OPT_ID-0
            cat = Categories.Find(x => x.Name.Equals("ReceivingSlitBox1"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_R_OPT_ID-0"] = unitName.RasID;
            }

            //*HW_R_OPT_ID-1
            cat = Categories.Find(x => x.Name.Equals("ReceivingOptics1"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_R_OPT_ID-1"] = unitName.RasID;
            }

            //*HW_R_OPT_ID-2
            cat = Categories.Find(x => x.Name.Equals("ReceivingOptics2"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_R_OPT_ID-2"] = unitName.RasID;
            }

            //*HW_R_OPT_ID-3
            cat = Categories.Find(x => x.Name.Equals("ReceivingSlitBox2"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_R_OPT_ID-3"] = unitName.RasID;
            }

            //*HW_R_OPT_ID-4
            cat = Categories.Find(x => x.Name.Equals("ReceivingAttenuator"));
            if (cat != null)
            {
                unitName = RASUnitNameInternal.GetUnitNameInternal(cat.Name, cat.SelectedUnit);
                if (unitName != null)
                    header["*HW_R_OPT_ID-4"] = unitName.RasID;
            }

            //*HW_GONIOMETER_RADIUS-0
            //*HW_GONIOMETER_RADIUS-1
            //*HW_GONIOMETER_RADIUS-2
            //*HW_GONIOMETER_RADIUS-3
            //*HW_GONIOMETER_RADIUS-4
            //*HW_GONIOMETER_RADIUS-5
            //*HW_GONIOMETER_RADIUS-6
            //*HW_GONIOMETER_RADIUS-7
            for (int i = 0; i < 8; i++)
            {
                // For each of the eight indices, the Distance with the matching From/To pair is
                // used. Distances with any other pair are not written, and duplicates are resolved
                // by taking the first.
                Distance dist = Distances.Find(x => (x.To == RASRadius.ToList[i] && x.From == RASRadius.FromList[i]));
                if (dist != null)
                {
                    string radKey = string.Format("*HW_GONIOMETER_RADIUS-{0}", i);
                    // "F1" gives one decimal place, so 185.04 becomes "185.0" and 185.06 becomes
                    // "185.1".
                    header[radKey] = dist.Value.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
        /// <summary>
        /// Shallow copy HardWare from HardWareConfiguration
        /// </summary>
        /// <param name="hWConfiguration">HardWareConfiguration to be copied from</param>
        public void Copy(HWConfiguration hWConfiguration)
        {
            // A null source leaves this instance unchanged.
            if (hWConfiguration == null)
                return;
            // This instance's XrayGenerator and Detector must be non-null. The source's values are
            // passed as they are, and only the source's Optics is checked for null before copying.
            XrayGenerator.Copy(hWConfiguration.XrayGenerator);
            Detector.Copy(hWConfiguration.Detector);
            if (hWConfiguration.Optics != null)
                Optics.Copy(hWConfiguration.Optics);

            // The lists are refilled with new Category and Distance objects, so later edits to one
            // configuration's entries do not reach the other; the source's lists must be non-null.
            Categories.Clear();
            foreach (var item in hWConfiguration.Categories)
            {
                Category tmp = new Category();
                tmp.Copy(item);
                Categories.Add(tmp);
            }

            Distances.Clear();
            foreach (var item in hWConfiguration.Distances)
            {
                Distance tmp = new Distance();
                tmp.Copy(item);
                Distances.Add(tmp);
            }
        }
    }

    /// <summary>
    /// A category name and its selected unit, stored as XML attributes.
    /// </summary>
    public class Category
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string SelectedUnit { get; set; }

        /// <summary>
        /// Shallow copy Category from srcCat
        /// </summary>
        public void Copy(Category srcCat)
        {
            // A null source, or a null field in it, leaves the matching field of this instance as
            // it was, so copying onto an existing Category can keep old values.
            if (srcCat == null)
                return;
            if (srcCat.Name != null)
                Name = string.Copy(srcCat.Name);
            if (srcCat.SelectedUnit != null)
                SelectedUnit = string.Copy(srcCat.SelectedUnit);
        }
    }

    /// <summary>
    /// One goniometer distance, written as XML attributes; the To/From pair is the key that export
    /// matches against RASRadius.
    /// </summary>
    public class Distance
    {
        [XmlAttribute]
        public string To { get; set; }

        [XmlAttribute]
        public string From { get; set; }

        [XmlAttribute]
        public string Unit { get; set; }

        [XmlAttribute]
        public double Value { get; set; }

        /// <summary>
        /// Shallow copy Distance from srcDist
        /// </summary>
        public void Copy(Distance srcDist)
        {
            if (srcDist == null)
                return;
            // As with Category, a null string field in the source keeps this instance's current
            // value.
            if (srcDist.To != null)
                To = string.Copy(srcDist.To);
            if (srcDist.From != null)
                From = string.Copy(srcDist.From);
            if (srcDist.Unit != null)
                Unit = string.Copy(srcDist.Unit);
            // Value is a double, so it is always copied, even when it is zero.
            Value = srcDist.Value;
        }
    }

}
