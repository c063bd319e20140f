/*
 * Holds one image's measurement conditions, its raw pixel bytes and optional per-pixel error
 * bytes, and moves them between an RISerializableImage, a legacy folder of loose files and a zip
 * archive. Import and export copy both byte arrays into new buffers and pass the conditions
 * through header import and export calls. Writing stores MesurementConditions{index}.xml, then
 * Image{index}.bin and ImageEsd{index}.bin for whichever arrays are non-null; the zip variant also
 * records a content hash per entry in ContentHashList. Reading parses the XML first, because the
 * pixel byte count is derived from the detector size and value type found there.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// Writers skip a null Pixels or PixelEsds array rather than creating an empty file or entry
    /// for it.
    /// </summary>
    public class ImageNode : Node
    {
        public MeasurementConditions MeasurementConditions { get; set; }
        public byte[] Pixels { get; set; }
        /// <summary>
        /// Per-pixel error bytes; the zip reader requires at least as many bytes as the pixels take
        /// and reads exactly that many, while the legacy reader loads the whole file whatever its
        /// size.
        /// </summary>
        public byte[] PixelEsds { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ImageNode()
            : base()
        {
            // Readers fill this object in place through ReadXML rather than replacing it, so it
            // must exist before any ReadData call.
            MeasurementConditions = new MeasurementConditions();
            Pixels = null;
            PixelEsds = null;
        }

        /// <summary>
        /// Get MeasurementConditions and image's pixels from RISerializableImage.
        /// </summary>
        /// <param name="image">The image to be copied.</param>
        public void ImportRISerializableImage(RISerializableImage image)
        {
            // The three imports run in this order; the XY-stage import reads
            // MeasurementConditions.RASHeader rather than anything in image, so it works on
            // whatever the earlier imports left in this object.
            MeasurementConditions.ImportDtrekHeader(image.DTHeader);
            MeasurementConditions.ImportRasDataHeader(image.Header);
            MeasurementConditions.ImportDtrekXYStage(MeasurementConditions.RASHeader);
            if (image.Pixels != null)
            {
                // A fresh buffer, so later edits to image.Pixels and this.Pixels don't affect each
                // other.
                this.Pixels = new byte[image.Pixels.Length];
                Array.Copy(image.Pixels, this.Pixels, image.Pixels.Length);
            }
            else
            {
                // A null source clears any pixels this node held before, instead of keeping them.
                this.Pixels = null;
            }
            if (image.PixelEsds != null)
            {
                this.PixelEsds = new byte[image.PixelEsds.Length];
                Array.Copy(image.PixelEsds, this.PixelEsds, image.PixelEsds.Length);
            }
            else
            {
                this.PixelEsds = null;
            }
        }

        /// <summary>
        /// Set MeasurementConditions and image's pixels to RISerializableImage.
        /// </summary>
        /// <param name="image">The image of copy destination.</param>
        public void ExportRISerializableImage(RISerializableImage image)
        {
            // The headers are emptied before the three export calls fill them; reversing that
            // order would erase what had just been exported.
            image.Header.Clear();
            image.DTHeader.Clear();
            MeasurementConditions.ExportRasDataHeader(image.Header);
            MeasurementConditions.ExportDtrekHeader(image.DTHeader);
            MeasurementConditions.ExportDtrekXYStage(image.DTHeader);

            if (this.Pixels != null)
            {
                image.Pixels = new byte[this.Pixels.Length];
                Array.Copy(this.Pixels, image.Pixels, this.Pixels.Length);
            }
            else
            {
                image.Pixels = null;
            }
            if (this.PixelEsds != null)
            {
                image.PixelEsds = new byte[this.PixelEsds.Length];
                Array.Copy(this.PixelEsds, image.PixelEsds, this.PixelEsds.Length);
            }
            else
            {
                image.PixelEsds = null;
            }
        }

        #region API for Legacy Format
        /// <summary>
        /// Write image data.
        /// </summary>
        /// <param name="nodeFolder">root folder of node.</param>
        /// <param name="index">id of node.</param>
        public override void WriteData(string nodeFolder, int index)
        {
            // Legacy layout: every file sits directly in nodeFolder and only index tells nodes
            // apart; FileMode.Create replaces any existing file of the same name.
            using (FileStream fs = new FileStream(Path.Combine(nodeFolder, "MesurementConditions" + index + ".xml"), FileMode.Create, FileAccess.ReadWrite))
            {
                // These settings are repeated unchanged in the zip writer, so both layouts produce
                // the same indented XML with one attribute per line; UTF8Encoding(true) makes this
                // file start with a byte-order mark.
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    OmitXmlDeclaration = false,
                    Indent = true,
                    ConformanceLevel = ConformanceLevel.Document,
                    Encoding = new UTF8Encoding(true),
                    NewLineOnAttributes = true,
                };

                using (XmlWriter writer = XmlWriter.Create(fs, settings))
                {
                    MeasurementConditions.WriteXML(writer);
                }
            }

            // Raw bytes are written with no header; their size is recovered on reading from the
            // detector dimensions and value type in the XML.
            if (Pixels != null)
            {
                //write the image to disk
                using (FileStream fs = new FileStream(Path.Combine(nodeFolder, "Image" + index + ".bin"), FileMode.Create, FileAccess.ReadWrite))
                {
                    fs.Write(Pixels, 0, Pixels.Length);
                }
            }
            // On reading, the legacy reader loads this file only if it exists.
            if (PixelEsds != null)
            {
                //write the image esds to disk
                using (FileStream fs = new FileStream(Path.Combine(nodeFolder, "ImageEsd" + index + ".bin"), FileMode.Create, FileAccess.ReadWrite))
                {
                    fs.Write(PixelEsds, 0, PixelEsds.Length);
                }
            }
        }
        #endregion

        #region API for UCF
        /// <summary>
        /// Write image data.
        /// </summary>
        /// <param name="archive">archive of node.</param>
        /// <param name="index">id of node.</param>
        public override void WriteData(ZipArchive archive, int index)
        {
            // Entries go under a folder named Data{index}, e.g. index 2 gives
            // Data2/MesurementConditions2.xml; ReadData looks under the folder passed as name, so
            // a round trip needs name to be "Data" + index.
            string xmlFileName = "MesurementConditions" + index.ToString() + ".xml";
            string entryName = "Data" + index.ToString() + "/" + xmlFileName;
            string xml = string.Empty;
            // The XML is built as a string first so the same text can be both written to the entry
            // and hashed.
            using (StringWriterUTF8 sw = new StringWriterUTF8())
            {
                //Write the XML
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    OmitXmlDeclaration = false,
                    Indent = true,
                    ConformanceLevel = ConformanceLevel.Document,
                    Encoding = new UTF8Encoding(true),
                    NewLineOnAttributes = true,
                };

                using (XmlWriter writer = XmlWriter.Create(sw, settings))
                {
                    MeasurementConditions.WriteXML(writer);
                }

                xml = sw.ToString();
            }
            ZipArchiveEntry entry = archive.CreateEntry(entryName);
            using (Stream zipStream = entry.Open())
            {
                using (StreamWriter zipStrm = new StreamWriter(zipStream, System.Text.Encoding.UTF8))
                {
                    zipStrm.Write(xml);
                }
            }
            // The hash is keyed by the bare file name without the folder, and is computed over the
            // string rather than the encoded bytes; ReadData hashes the decoded text under the
            // same key.
            ContentHashList[xmlFileName] = Node.ComputeContentHash(xml);

            //Write the Image
            if (Pixels != null)
            {
                string fileName = "Image" + index.ToString() + ".bin";
                entryName = "Data" + index.ToString() + "/" + fileName;

                entry = archive.CreateEntry(entryName);
                using (Stream zipStream = entry.Open())
                {
                    zipStream.Write(Pixels, 0, Pixels.Length);
                }
                // Binary entries are hashed over the exact bytes written, keyed by file name like
                // the XML.
                ContentHashList[fileName] = Node.ComputeContentHash(Pixels);
            }
            if (PixelEsds != null)
            {
                string fileName = "ImageEsd" + index.ToString() + ".bin";
                entryName = "Data" + index.ToString() + "/" + fileName;

                entry = archive.CreateEntry(entryName);
                using (Stream zipStream = entry.Open())
                {
                    zipStream.Write(PixelEsds, 0, PixelEsds.Length);
                }
                ContentHashList[fileName] = Node.ComputeContentHash(PixelEsds);
            }
        }
        #endregion

        #region API for Legacy Format
        /// <summary>
        /// Read image data.
        /// </summary>
        /// <param name="nodeFolder">root folder of node.</param>
        /// <param name="index">id of node.</param>
        [Obsolete]
        public override void ReadData(string nodeFolder, int index)
        {
            // The XML must exist, since FileMode.Open throws otherwise, and is read before the
            // image because the pixel length comes from it.
            using (FileStream fs = new FileStream(Path.Combine(nodeFolder, "MesurementConditions" + index + ".xml"), FileMode.Open, FileAccess.Read))
            {
                using (XmlReader reader = XmlReader.Create(fs))
                {
                    MeasurementConditions.ReadXML(reader);
                }
            }

            // Both start at 0, so if GetDetectorDimension leaves them unchanged the length works
            // out to 0 and no pixel file is opened.
            int width = 0, height = 0;
            RISerializableImage.GetDetectorDimension(MeasurementConditions.ImageInformation.DTHeader, ref width, ref height);

            int bytesPerPixel = RISerializableImage.GetBytesPerPixel(RISerializableImage.GetValueType(MeasurementConditions.ImageInformation.DTHeader));

            // Byte count is width × height × bytesPerPixel; e.g. 1024 × 1024 at 2 bytes per pixel
            // gives 2,097,152 bytes.
            int length = GetImageLength(width, height, bytesPerPixel);
            // A zero length returns before any pixel file is touched, leaving Pixels and PixelEsds
            // as they were.
            if (length == 0)
            {
                return;
            }
            using (FileStream fs = new FileStream(Path.Combine(nodeFolder, "Image" + index + ".bin"), FileMode.Open, FileAccess.Read))
            {
                // A file longer than required is accepted and only its first length bytes are
                // used; a shorter one is rejected.
                if (length > fs.Length)
                {
                    throw new InvalidDataException("Image data is shorter than the image dimensions require.");
                }
                Pixels = new byte[length];
                fs.Read(Pixels, 0, length);
            }
            // Unlike Image{index}.bin, a missing error file is not an error, and when present it
            // is read whole with no length check.
            string esdFileName = Path.Combine(nodeFolder, "ImageEsd" + index + ".bin");
            if (File.Exists(esdFileName))
            {
                PixelEsds = File.ReadAllBytes(esdFileName);
            }
        }
        #endregion

        #region API for UCF
        /// <summary>
        /// Read image data.
        /// </summary>
        /// <param name="archive">archive of node.</param>
        /// <param name="index">id of node.</param>
        public override void ReadData(ZipArchive archive, string name, int index)
        {
            // Looks in the folder given by name. A missing XML entry is skipped, leaving
            // MeasurementConditions unchanged and recording no hash; the dimensions below then
            // come from those existing conditions.
            string xmlFileName = "MesurementConditions" + index.ToString() + ".xml";
            string entryName = name + "/" + xmlFileName;
            ZipArchiveEntry entry = archive.GetEntry(entryName);
            string xml = string.Empty;
            if (entry != null)
            {
                using (Stream zipStream = entry.Open())
                {
                    using (StreamReader zipStrm = new StreamReader(zipStream, System.Text.Encoding.UTF8))
                    {
                        xml = zipStrm.ReadToEnd();
                    }
                }
                // Hashed over the decoded text, matching how WriteData hashes the string it wrote.
                ContentHashList[xmlFileName] = Node.ComputeContentHash(xml);

                using (StringReader sr = new StringReader(xml))
                {
                    using (XmlReader reader = XmlReader.Create(sr))
                    {
                        MeasurementConditions.ReadXML(reader);
                    }
                }
            }

            int width = 0, height = 0;
            RISerializableImage.GetDetectorDimension(MeasurementConditions.ImageInformation.DTHeader, ref width, ref height);

            int bytesPerPixel = RISerializableImage.GetBytesPerPixel(RISerializableImage.GetValueType(MeasurementConditions.ImageInformation.DTHeader));

            int length = GetImageLength(width, height, bytesPerPixel);
            if (length == 0)
            {
                return;
            }

            string fileName = "Image" + index.ToString() + ".bin";
            entryName = name + "/" + fileName;

            entry = archive.GetEntry(entryName);
            if (entry != null)
            {
                // entry.Length is the uncompressed size, so real byte counts are compared; a
                // longer entry is accepted and ReadBytes takes only its first length bytes.
                if (length > entry.Length)
                {
                    throw new InvalidDataException("Image data is shorter than the image dimensions require.");
                }
                using (Stream zipStrm = entry.Open())
                {
                    Pixels = new BinaryReader(zipStrm).ReadBytes(length);
                }
                ContentHashList[fileName] = Node.ComputeContentHash(Pixels);
            }

            fileName = "ImageEsd" + index.ToString() + ".bin";
            entryName = name + "/" + fileName;

            entry = archive.GetEntry(entryName);
            // The error entry is held to the same length as the pixel entry and read to that many
            // bytes; when absent, PixelEsds keeps its previous value.
            if (entry != null)
            {
                if (length > entry.Length)
                {
                    throw new InvalidDataException("Image error data is shorter than the image dimensions require.");
                }
                using (Stream zipStream = entry.Open())
                {
                    PixelEsds = new BinaryReader(zipStream).ReadBytes(length);
                }
                ContentHashList[fileName] = Node.ComputeContentHash(PixelEsds);
            }
        }

        /// <summary>
        /// Returns width × height × bytesPerPixel as an int, throwing InvalidDataException for
        /// negative inputs or a product that doesn't fit in an int.
        /// </summary>
        private static int GetImageLength(int width, int height, int bytesPerPixel)
        {
            if (width < 0 || height < 0 || bytesPerPixel < 0)
            {
                throw new InvalidDataException("Invalid image dimensions.");
            }
            // Multiplying as long stops the product from wrapping; e.g. 65536 × 65536 is
            // 4,294,967,296, above int.MaxValue (2,147,483,647), so it throws instead of silently
            // becoming 0 in int arithmetic.
            long pixelCount = (long)width * height;
            if (pixelCount > int.MaxValue || pixelCount * bytesPerPixel > int.MaxValue)
            {
                throw new InvalidDataException("Invalid image dimensions.");
            }
            // A zero in any input gives 0, which both readers treat as no image and return early.
            return (int)(pixelCount * bytesPerPixel);
        }
        #endregion
    }
}
