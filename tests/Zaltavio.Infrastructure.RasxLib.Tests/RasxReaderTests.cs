/*
 * Tests of RasxReader writing and reopening whole files. Shared builders make profiles from point
 * arrays and key-value headers, and make images from seeded random bytes. A sample file with two
 * profiles and one image is written and read back. Other tests cover short stream reads, skipped
 * profile parsing, hash checks after the archive is edited, images without a detector header,
 * pixel decoding, and failures on unreadable or empty input. The builders are internal so that
 * NodeTests can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using Xunit;
using Zaltavio.Infrastructure.IO;
using Zaltavio.Infrastructure.RasxLib;

namespace Zaltavio.Infrastructure.RasxLib.Tests
{
    public class RasxReaderTests : TempFolder
    {
        /// <summary>
        /// Each point is [location, value0, value1, ...], and the first point sets the value count,
        /// so there must be at least one point and all points need its length. header lists a key
        /// and then its value, so it must hold an even number of strings; ("*FILE_SAMPLE",
        /// "Quartz") sets one entry.
        /// </summary>
        internal static RIData MakeProfile(double[][] points, params string[] header)
        {
            RIData data = new RIData();
            for (int i = 0; i < header.Length; i += 2)
            {
                data.Header[header[i]] = header[i + 1];
            }
            data.Profile.SetNumberOfPoints(points.Length, points[0].Length - 1);
            for (int p = 0; p < points.Length; p++)
            {
                data.Profile.SetLocation(points[p][0], p);
                for (int v = 1; v < points[p].Length; v++)
                {
                    data.Profile.SetValue(points[p][v], p, v - 1);
                }
            }
            return data;
        }

        /// <summary>
        /// Runs action under de-DE, where the decimal separator is a comma. The finally block
        /// restores the previous culture even if action throws, so later code on the thread keeps
        /// its own culture.
        /// </summary>
        internal static void InCommaLocale(Action action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Three points with two values each. The value 150.5 has a fraction, so the way decimals
        /// are written and parsed is exercised.
        /// </summary>
        private static readonly double[][] FirstPoints = { new[] { 20.0, 100, 1 }, new[] { 20.01, 150.5, 1 }, new[] { 20.02, 120, 2 } };

        /// <summary>
        /// Pairs across many header groups, including one key no group knows. The round-trip test
        /// expects every pair back unchanged.
        /// </summary>
        private static readonly string[] FirstHeader =
        {
            "*FILE_SAMPLE", "Si wafer", "*FILE_OPERATOR", "Operator", "*FILE_DATA_TYPE", "RAS_RAW",
            "*HW_GONIOMETER_ID", "GON0021", "*HW_COUNTER_ID-0", "CUT0051",
            "*HW_GONIOMETER_RADIUS-0", "300.0", "*HW_GONIOMETER_RADIUS-3", "187.5",
            "*HW_XG_TARGET_NAME", "Cu", "*HW_XG_WAVE_LENGTH_ALPHA1", "1.540593", "*MEAS_COND_XG_VOLTAGE", "40",
            "*MEAS_COND_COUNTER_PHABASE", "20", "*MEAS_COND_OPT_NAME", "BB",
            "*MEAS_SCAN_AXIS_X", "TwoThetaOmega", "*MEAS_SCAN_START", "20.0", "*MEAS_SCAN_RESOLUTION_X", "0.0001",
            "*MEAS_SCAN_START_TIME", "2026-01-02 03:04:05",
            "*SAMPLE_INDEX_H", "0", "*SAMPLE_THICKNESS", "0.5",
            "*MEAS_3DE_STEP_AXIS_INTERNAL", "Omega", "*MEAS_3DE_STEP_START", "-1.0", "*MEAS_3DE_PHI_ORIGIN", "45.0",
            "*MEAS_COND_AXIS_NAME_INTERNAL-0", "TwoTheta", "*MEAS_COND_AXIS_POSITION-0", "40.0",
            "*MEAS_COND_AXIS_NAME_INTERNAL-1", "kV", "*MEAS_COND_AXIS_UNIT-1", "kV",
            "*MEAS_UNKNOWN_KEY", "kept",
        };

        /// <summary>
        /// A square image of size x size pixels with bytesPerPixel bytes each; 512 with 2 bytes
        /// gives 524288 bytes each for Pixels and PixelEsds. The fixed seed makes the bytes
        /// repeatable, so a second call builds identical data to compare against.
        /// </summary>
        internal static RISerializableImage MakeImage(int size, string dataType = "unsigned short int", int bytesPerPixel = 2)
        {
            RISerializableImage image = new RISerializableImage();
            image.Header["*FILE_SAMPLE"] = "Si wafer";
            image.Header["*MEAS_SCAN_AXIS_X"] = "Omega";
            image.DTHeader["SIZE1"] = size.ToString();
            image.DTHeader["SIZE2"] = size.ToString();
            image.DTHeader["Data_type"] = dataType;
            image.DTHeader["DETECTOR_NAMES"] = "HyPix3000";
            Random random = new Random(7);
            image.Pixels = new byte[size * size * bytesPerPixel];
            image.PixelEsds = new byte[size * size * bytesPerPixel];
            random.NextBytes(image.Pixels);
            random.NextBytes(image.PixelEsds);
            return image;
        }

        /// <summary>
        /// Writes two profiles and one 512x512 image to sample.rasx and returns the path. Write
        /// returns false on failure.
        /// </summary>
        private string WriteSample()
        {
            RasxReader writer = new RasxReader();
            writer.AddData(MakeProfile(FirstPoints, FirstHeader));
            writer.AddData(MakeProfile(new[] { new[] { 1.5, 10 }, new[] { 2.5, 20 } }, "*FILE_SAMPLE", "Quartz", "*MEAS_SCAN_RESOLUTION_X", "0.5"));
            writer.AddImageData(MakeImage(512));
            string path = Path.Combine(folder, "sample.rasx");
            Assert.True(writer.Write(path));
            return path;
        }

        [Fact]
        public void WrittenProfilesAndImagesReadBackEqual()
        {
            string path = null;
            // The file is written under the comma culture and read in the default one.
            InCommaLocale(() => path = WriteSample());

            RasxReader reader = new RasxReader();
            Assert.True(reader.Open(path));

            Assert.True(reader.IsHashAvalable);
            Assert.True(reader.IsValid);
            Assert.Equal(2, reader.GetNumberOfData());
            RIData first = reader.DataList[0];
            for (int i = 0; i < FirstHeader.Length; i += 2)
            {
                Assert.Equal(FirstHeader[i + 1], first.Header[FirstHeader[i]]);
            }
            // *HW_GONIOMETER_NAME was never set, yet it reads back as "Standard", so writing or
            // reading fills in that entry.
            Assert.Equal("Standard", first.Header["*HW_GONIOMETER_NAME"]);
            Assert.Equal(FirstPoints.Length, first.Profile.GetNumberOfPoints());
            // Two values per point, from the three-element arrays of FirstPoints.
            Assert.Equal(2, first.Profile.GetNumberOfValues());
            for (int p = 0; p < FirstPoints.Length; p++)
            {
                Assert.Equal(FirstPoints[p][0], first.Profile.GetLocation(p));
                Assert.Equal(FirstPoints[p][1], first.Profile.GetValue(p, 0));
                Assert.Equal(FirstPoints[p][2], first.Profile.GetValue(p, 1));
            }
            RIData second = reader.DataList[1];
            Assert.Equal("Quartz", second.Header["*FILE_SAMPLE"]);
            Assert.Equal(2.5, second.Profile.GetLocation(1));
            Assert.Equal(20, second.Profile.GetValue(1, 0));

            RISerializableImage expected = MakeImage(512);
            RISerializableImage image = Assert.Single(reader.ImagesList);
            Assert.Equal(512, image.Width);
            Assert.Equal(512, image.Height);
            foreach (KeyValuePair<string, string> pair in expected.DTHeader)
            {
                Assert.Equal(pair.Value, image.DTHeader[pair.Key]);
            }
            Assert.Equal("Omega", image.Header["*MEAS_SCAN_AXIS_X"]);
            Assert.Equal(expected.Pixels, image.Pixels);
            Assert.Equal(expected.PixelEsds, image.PixelEsds);
        }

        [Fact]
        public void OpticsAndCountersAfterAGapInTheirNumberingAreKept()
        {
            // The indices have gaps: incident optics only at 1, receiving optics at 2, counters at
            // 0 and 2. Each still becomes its own category, in the order asserted below.
            ProfileNode node = new ProfileNode();
            node.ImportRasData(MakeProfile(FirstPoints, "*HW_I_OPT_ID-1", "CBO0021", "*HW_R_OPT_ID-2", "RSO0021",
                "*HW_COUNTER_ID-0", "CUT0051", "*HW_COUNTER_ID-2", "CMC0020"));

            Assert.Equal(new[] { "IncidentCBO", "ReceivingOptics2", "Detector", "DetectorMonochromator" },
                node.MeasurementConditions.HWConfigurations.Categories.Select(c => c.Name));
        }

        /// <summary>
        /// Returns at most 1000 bytes per Read, so a reader that expects one Read to fill its
        /// buffer would get partial image data.
        /// </summary>
        private class ShortReadStream : MemoryStream
        {
            public ShortReadStream(byte[] data) : base(data)
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, Math.Min(count, 1000));
            }
        }

        [Fact]
        public void ImageIsReadWholeFromAStreamThatGivesShortReads()
        {
            ImageNode written = new ImageNode();
            written.ImportRISerializableImage(MakeImage(64));
            // The node is packed first with ZipArchive. Its entries are then copied into a Package
            // as uncompressed parts, and that output is still a zip that ZipArchive reads below.
            MemoryStream packed = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(packed, ZipArchiveMode.Create, true))
            {
                written.WriteData(archive, 0);
            }
            // Stored (uncompressed) entries hand the archive stream's short reads straight to the node.
            MemoryStream stored = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(new MemoryStream(packed.ToArray())))
            using (Package package = Package.Open(stored, FileMode.Create))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    PackagePart part = package.CreatePart(new Uri("/" + entry.FullName, UriKind.Relative), "application/octet-stream", CompressionOption.NotCompressed);
                    using (Stream from = entry.Open())
                    using (Stream to = part.GetStream())
                    {
                        from.CopyTo(to);
                    }
                }
            }

            ImageNode read = new ImageNode();
            // Reads through the short-read stream from the entries named Data0, index 0, as
            // written above.
            using (ZipArchive archive = new ZipArchive(new ShortReadStream(stored.ToArray())))
            {
                read.ReadData(archive, "Data0", 0);
            }
            Assert.Equal(written.Pixels, read.Pixels);
            Assert.Equal(written.PixelEsds, read.PixelEsds);
        }

        [Fact]
        public void SkipProfileParseKeepsTheProfileText()
        {
            // SkipProfileParse leaves the points unparsed (count 0) but keeps the raw text in
            // ProfileString, and the header is still parsed. The lines are tab separated with
            // locations at four decimals, so 20.01 appears as 20.0100.
            RasxReader reader = new RasxReader() { SkipProfileParse = true };
            Assert.True(reader.Open(WriteSample()));

            RIData first = reader.DataList[0];
            Assert.Equal(0, first.Profile.GetNumberOfPoints());
            Assert.Equal("Si wafer", first.Header["*FILE_SAMPLE"]);
            Assert.Equal(new[] { "20.0000\t100\t1", "20.0100\t150.5\t1", "20.0200\t120\t2" },
                first.Profile.ProfileString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void HashesInRootXmlTellChangedAndUncheckedFiles()
        {
            // Profile0.txt is replaced without updating the hashes in root.xml. The hashes stay
            // present but no longer match, and the edited value 999 is still loaded. Deleting
            // root.xml afterwards removes the hashes: Open still succeeds but IsHashAvalable turns
            // false.
            string path = WriteSample();
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Update))
            {
                archive.GetEntry("Data0/Profile0.txt").Delete();
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("Data0/Profile0.txt").Open()))
                {
                    writer.Write("20.0000\t999\t1\n");
                }
            }
            RasxReader reader = new RasxReader();
            Assert.True(reader.Open(path));
            Assert.True(reader.IsHashAvalable);
            Assert.False(reader.IsValid);
            Assert.Equal(999, reader.DataList[0].Profile.GetValue(0, 0));

            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Update))
            {
                archive.GetEntry("root.xml").Delete();
            }
            Assert.True(reader.Open(path));
            Assert.False(reader.IsHashAvalable);
        }

        [Fact]
        public void ImageWithoutDtrekHeaderKeepsItsRasHeader()
        {
            // An image with only a RAS header and no detector header or pixels. It reads back with
            // an empty DTHeader, null Pixels and its header key kept.
            RISerializableImage image = new RISerializableImage();
            image.Header["*MEAS_UNKNOWN_KEY"] = "kept";
            RasxReader writer = new RasxReader();
            writer.AddImageData(image);
            string path = Path.Combine(folder, "empty-dtrek.rasx");
            Assert.True(writer.Write(path));

            RasxReader reader = new RasxReader();
            Assert.True(reader.Open(path));
            RISerializableImage read = Assert.Single(reader.ImagesList);
            Assert.Empty(read.DTHeader);
            Assert.Equal("kept", read.Header["*MEAS_UNKNOWN_KEY"]);
            Assert.Null(read.Pixels);
        }

        [Fact]
        public void PixelValuesAreReadRowByRowLittleEndian()
        {
            // Two bytes per pixel, low byte first, and pixel (x, y) starts at byte (y*2+x)*2.
            // (1,0) starts at byte 2, giving bytes 2,0 = 2; (1,1) starts at byte 6, giving bytes
            // 0,1 = 256.
            RISerializableImage image = MakeImage(2);
            image.Pixels = new byte[] { 1, 0, 2, 0, 3, 0, 0, 1 };
            Assert.Equal(2, image.GetPixelValue(1, 0));
            Assert.Equal(256, image.GetPixelValue(1, 1));

            // With float IEEE each pixel takes 4 bytes, so (0,1) starts at byte (1*2+0)*4 = 8,
            // where -1.5 is stored.
            image.DTHeader["Data_type"] = "float IEEE";
            image.Pixels = new byte[16];
            BitConverter.GetBytes(-1.5f).CopyTo(image.Pixels, 8);
            Assert.Equal(-1.5, image.GetPixelValue(0, 1));
        }

        [Fact]
        public void UnreadableFilesAndNothingToWriteGiveFalse()
        {
            // Open returns false both for a missing file and for a file that is not a zip archive.
            RasxReader reader = new RasxReader();
            Assert.False(reader.Open(Path.Combine(folder, "missing.rasx")));
            string notZip = Path.Combine(folder, "text.rasx");
            File.WriteAllText(notZip, "not a zip archive");
            Assert.False(reader.Open(notZip));

            // Write returns false with nothing added. With a profile added, it still returns false
            // when the target directory does not exist.
            Assert.False(reader.Write(Path.Combine(folder, "empty.rasx")));
            reader.AddData(MakeProfile(FirstPoints));
            Assert.False(reader.Write(Path.Combine(folder, "missing", "out.rasx")));
        }
    }
}
