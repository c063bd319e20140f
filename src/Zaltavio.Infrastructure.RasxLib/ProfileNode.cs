/*
 * Holds one measurement's conditions and its profile table, and moves them between an in-memory
 * RIData, a folder of files and the entries of a zip archive. Each row of Profile is a list of
 * doubles whose element 0 is the location and whose remaining elements are the values at that
 * location. ImportRasData fills the rows from RIData and ExportRasData copies them back. The
 * WriteData overloads produce a MesurementConditions{index}.xml and a Profile{index}.txt, the zip
 * overload also storing a content hash per file name in ContentHashList, and the zip ReadData
 * parses both back and records the same hashes. When SkipProfileParse is set before reading, the
 * profile text is kept raw in ProfileString and handed on unchanged by ExportRasData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;
using Zaltavio.Infrastructure.IO;
using System.IO.Compression;

namespace Zaltavio.Infrastructure.RasxLib
{
    public class ProfileNode : Node
    {
        public MeasurementConditions MeasurementConditions { set; get; }
        /// <summary>
        /// Rows parsed from text can differ in length, because tokens that fail to parse are
        /// dropped rather than stored.
        /// </summary>
        public List<List<double>> Profile { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string ProfileString { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public bool SkipProfileParse { get; set; }

        public ProfileNode()
        {
            MeasurementConditions = new MeasurementConditions();
            Profile = new List<List<double>>();
            SkipProfileParse = false;
        }

        /// <summary>
        /// Replaces Profile with one row per point: the location, then GetNumberOfValues values;
        /// e.g. 3 points with 2 values each give three rows of length 3.
        /// </summary>
        public void ImportRasData(RIData data)
        {
            MeasurementConditions.ImportRasDataHeader(data.Header);
            int nValues = data.Profile.GetNumberOfValues();
            // Clearing first keeps a second import from appending to rows left by an earlier one.
            Profile.Clear();
            for (int i = 0; i < data.Profile.GetNumberOfPoints(); i++)
            {
                List<double> point = new List<double>();
                point.Add(data.Profile.GetLocation(i));
                for (int j = 0; j < nValues; j++)
                {
                    point.Add(data.Profile.GetValue(i, j));
                }
                Profile.Add(point);
            }
        }
        public void ExportRasData(ref RIData data)
        {
            // The header is exported whether or not the profile is parsed.
            MeasurementConditions.ExportRasDataHeader(data.Header);

            if (SkipProfileParse == true)
            {
                // The raw text is passed through as is, and no point count, locations or values
                // are set on data.Profile.
                data.Profile.ProfileString = ProfileString;
                return;
            }

            int nData = Profile.Count;
            // An empty Profile leaves the point arrays of data.Profile untouched.
            if (0 < nData)
            {
                // The value count comes from the first row only, minus its location column; e.g. a
                // first row [10.0, 5, 7] gives 2 values per point.
                int nValues = (Profile[0].Count) - 1;
                data.Profile.SetNumberOfPoints(nData, nValues);
                for (int j = 0; j < Profile.Count; j++)
                {
                    for (int i = 0; i < Profile[j].Count; i++)
                    {
                        // Column 0 goes to the location of point j, and column i goes to value
                        // slot i - 1.
                        if (i == 0)
                        {
                            data.Profile.SetLocation(Profile[j][0], j);
                        }
                        else
                        {
                            data.Profile.SetValue(Profile[j][i], j, i - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the conditions XML first and then the profile text; FileMode.Create overwrites
        /// any existing files with the same index.
        /// </summary>
        public override void WriteData(string nodeFolder, int index)
        {
            using (FileStream fileStream = new FileStream(Path.Combine(nodeFolder, "MesurementConditions" + index.ToString() + ".xml"), FileMode.Create, FileAccess.ReadWrite))
            {
                var settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = false,
                    Indent = true,
                    ConformanceLevel = ConformanceLevel.Document,
                    Encoding = new UTF8Encoding(true),
                    NewLineOnAttributes = true
                };
                using (var xmlWriter = XmlWriter.Create(fileStream, settings))
                {
                    this.MeasurementConditions.WriteXML(xmlWriter);
                }
            }
            // Resolution fallback: missing text keeps 1e-06 because TryParse is skipped,
            // unparseable text resets to 1e-06, and parsed values below 1e-15, zero and negatives
            // included, also fall back to 1e-06.
            const double minResolution = 1e-06;
            double dResolution = minResolution;
            if (MeasurementConditions.ScanInformation.Resolution != null
                && double.TryParse(MeasurementConditions.ScanInformation.Resolution, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dResolution) == false)
            {
                dResolution = minResolution;
            }
            if (1e-15 > dResolution)
            {
                dResolution = minResolution;
            }
            using (FileStream dataFileStream = new FileStream(Path.Combine(nodeFolder, "Profile" + index.ToString() + ".txt"),
                FileMode.Create, FileAccess.ReadWrite))
            {
                using (StreamWriter sw = new StreamWriter(dataFileStream))
                {
                    // The format is built once as "{0:fN}", where N is CalcPrecision of the
                    // resolution, and is reused for every row.
                    string format = PrecisionExtensions.GetFormat(dResolution);
                    foreach (var line in Profile)
                    {
                        // Only the location is rounded: RoundBy snaps it to a multiple of the
                        // resolution, away from zero at midpoints; e.g. 12.3456 with 0.01 gives
                        // 1234.56, which rounds to 1235 and scales back to 12.35.
                        string lineString = line[0].ToStringRoundByResolution(dResolution, format);
                        for (int i = 1; i < line.Count; i++)
                        {
                            // Values are written unrounded with the invariant default format,
                            // tab-separated after the location.
                            lineString = lineString + "\t" + line[i].ToString(CultureInfo.InvariantCulture);
                        }
                        sw.WriteLine(lineString);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the profile first and then the conditions, both under a "Data{index}/" folder
        /// inside the archive. Each file is built as a string first, so the hash is computed over
        /// exactly the text that is written.
        /// </summary>
        public override void WriteData(ZipArchive archive, int index)
        {
            const double minResolution = 1e-06;
            double dResolution = minResolution;
            if (MeasurementConditions.ScanInformation.Resolution != null
                && double.TryParse(MeasurementConditions.ScanInformation.Resolution, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dResolution) == false)
            {
                dResolution = minResolution;
            }
            if (1e-15 > dResolution)
            {
                dResolution = minResolution;
            }

            string nodeFileName = "Profile" + index.ToString() + ".txt";
            var nodeEmbeddedFileName = "Data" + index.ToString() + "/" + nodeFileName;
            var entryProf = archive.CreateEntry(nodeEmbeddedFileName);
            string format = PrecisionExtensions.GetFormat(dResolution);
            // Rows are formatted the same way as in the folder overload: a rounded location, then
            // raw values.
            string content = string.Empty;
            using (StringWriterUTF8 swp = new StringWriterUTF8())
            {
                foreach (var line in Profile)
                {
                    string lineString = line[0].ToStringRoundByResolution(dResolution, format);
                    for (int i = 1; i < line.Count; i++)
                    {
                        lineString = lineString + "\t" + line[i].ToString(CultureInfo.InvariantCulture);
                    }
                    swp.WriteLine(lineString);
                }
                content = swp.ToString();
            }
            using (var stream = entryProf.Open())
            using (var sw = new StreamWriter(stream, Encoding.UTF8))
            {
                sw.Write(content);
            }
            // The key is the bare file name without its folder prefix, so ReadData stores a
            // matching key whatever the folder name is.
            ContentHashList[nodeFileName] = ComputeContentHash(content);

            nodeFileName = "MesurementConditions" + index.ToString() + ".xml";
            nodeEmbeddedFileName = "Data" + index.ToString() + "/" + nodeFileName;
            var entryMes = archive.CreateEntry(nodeEmbeddedFileName);
            content = string.Empty;
            using (StringWriterUTF8 swm = new StringWriterUTF8())
            {
                var settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = false,
                    Indent = true,
                    ConformanceLevel = ConformanceLevel.Document,
                    Encoding = new UTF8Encoding(true),
                    NewLineOnAttributes = true
                };
                using (var xmlWriter = XmlWriter.Create(swm, settings))
                {
                    this.MeasurementConditions.WriteXML(xmlWriter);
                }
                content = swm.ToString();
            }
            using(var stream = entryMes.Open())
            using (var sw = new StreamWriter(stream, Encoding.UTF8))
            {
                sw.Write(content);
            }
            ContentHashList[nodeFileName] = ComputeContentHash(content);
        }

        // Obsolete: Not Supported any more
        [Obsolete]
        public override void ReadData(string nodeFolder, int index)
        {
            // A missing file is skipped silently, leaving the corresponding state as it was.
            string fileName = Path.Combine(nodeFolder, "MesurementConditions" + index.ToString() + ".xml");
            if (File.Exists(fileName))
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    using (var xmlReader = XmlReader.Create(fileStream))
                    {
                        this.MeasurementConditions.ReadXML(xmlReader);
                    }
                }
            }
            fileName = Path.Combine(nodeFolder, "Profile" + index.ToString() + ".txt");
            if (File.Exists(fileName))
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    ReadProfileFromStream(fileStream);
                }
            }
        }

        // Obsolete: Not Supported any more
        [Obsolete]
        private void ReadProfileFromStream(Stream fStream)
        {
            // Lines are split on spaces, tabs and commas; blank lines are skipped, and tokens that
            // fail to parse are dropped, so a row can be shorter than its neighbours.
            // SkipProfileParse is not consulted on this path.
            Profile.Clear();
            using (StreamReader sr = new StreamReader(fStream))
            {
                char[] delimiterChars = { ' ', '\t', ','};
                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    string[] values = line.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    if(values.Count() == 0)
                    {
                        continue;
                    }
                    else
                    {
                        List<double> point = new List<double>();
                        foreach(var s in values)
                        {
                            double value;
                            if(double.TryParse(s,
                                NumberStyles.Number
                                | NumberStyles.AllowDecimalPoint
                                | NumberStyles.AllowExponent,
                                CultureInfo.InvariantCulture,
                                out value))
                            {
                                point.Add(value);
                            }
                        }
                        Profile.Add(point);
                    }
                }
            }
        }

        /// <summary>
        /// Profile is cleared even when the parse is skipped, so after a skipped read only
        /// ProfileString holds the data. Example: "10.0 5\r\n10.1,6\n" gives the rows [10.0, 5] and
        /// [10.1, 6], and a token such as "abc" is left out of its row.
        /// </summary>
        private void ReadProfileFromString(string profString)
        {
            Profile.Clear();

            if (SkipProfileParse == true)
            {
                ProfileString = profString;
                return;
            }

            char[] columnDiv = { ' ', '\t', ',' };
            char[] lineDiv = { '\r', '\n' };
            // Splitting on both '\r' and '\n' with RemoveEmptyEntries handles CRLF and LF endings
            // alike and drops the empty lines between them.
            string[] lines = profString.Split(lineDiv, StringSplitOptions.RemoveEmptyEntries);
            for (long count = 0; count < lines.LongLength; ++count)
            {
                string line = lines[count];
                string[] values = line.Split(columnDiv, StringSplitOptions.RemoveEmptyEntries);
                if (values.Count() == 0)
                {
                    continue;
                }
                else
                {
                    List<double> point = new List<double>();
                    foreach (var s in values)
                    {
                        double value;
                        if (double.TryParse(s,
                            NumberStyles.Number
                            | NumberStyles.AllowDecimalPoint
                            | NumberStyles.AllowExponent,
                            CultureInfo.InvariantCulture,
                            out value))
                        {
                            point.Add(value);
                        }
                    }
                    Profile.Add(point);
                }
            }
        }
        /// <summary>
        /// name is the folder prefix of the entries inside the archive. A missing entry is skipped,
        /// so the conditions and Profile keep whatever they held before.
        /// </summary>
        public override void ReadData(ZipArchive archive, string name, int index)
        {
            var nodeFileName = "MesurementConditions" + index.ToString() + ".xml";
            string nodeEmbeddedFileName = name + "/" + nodeFileName;
            var entry = archive.GetEntry(nodeEmbeddedFileName);
            string content = string.Empty;
            if (entry != null)
            {
                using (Stream stream = entry.Open())
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    // StreamReader detects and strips a UTF-8 byte order mark, so the hash is
                    // taken over the same text that WriteData hashed.
                    content = sr.ReadToEnd();
                }
                ContentHashList[nodeFileName] = ComputeContentHash(content);
                using (StringReader sr = new StringReader(content))
                using (var xmlReader = XmlReader.Create(sr))
                {
                    this.MeasurementConditions.ReadXML(xmlReader);
                }
            }

            nodeFileName = "Profile" + index.ToString() + ".txt";
            nodeEmbeddedFileName = name + "/" + nodeFileName;
            var entryProfile = archive.GetEntry(nodeEmbeddedFileName);
            if (entryProfile != null)
            {
                using (Stream stream = entryProfile.Open())
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    content = sr.ReadToEnd();
                }
                ContentHashList[nodeFileName] = ComputeContentHash(content);
                // ReadProfileFromString checks SkipProfileParse, so the flag has to be set before
                // this call for the raw text to be kept.
                ReadProfileFromString(content);
            }
        }
    }
}
