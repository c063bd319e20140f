/*
 * Stores a sample picture and its SampleImageInfo in a zip archive and reads them back. WriteData
 * writes the info as XML to Data{index}/SampleImageInfo{index}.xml, hashing that text into
 * ContentHashList, then saves the bitmap as PNG to Data{index}/Image{index}.png when one is set.
 * ReadData looks for both entries under the folder given by name; each missing entry is skipped,
 * leaving the matching property unchanged.
 */
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace Zaltavio.Infrastructure.RasxLib
{
    public class SampleImageNode : Node
    {
        public SampleImageInfo ImageInfo { get; set; }
        /// <summary>
        /// Null means no picture; WriteData then creates no PNG entry.
        /// </summary>
        public Bitmap Image { get; set; }

        public SampleImageNode()
            : base()
        {
            ImageInfo = new SampleImageInfo();
            Image = null;
        }

        public override void WriteData(ZipArchive archive, int index)
        {
            string xmlFileName = "SampleImageInfo" + index.ToString() + ".xml";
            string entryName = "Data" + index.ToString() + "/" + xmlFileName;

            string xml = string.Empty;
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
                    ImageInfo.WriteXML(writer);
                }

                xml = sw.ToString();
            }
            using (Stream zipStream = archive.CreateEntry(entryName).Open())
            {
                using (StreamWriter zipStrm = new StreamWriter(zipStream, System.Text.Encoding.UTF8))
                {
                    zipStrm.Write(xml);
                }
            }
            ContentHashList[xmlFileName] = Node.ComputeContentHash(xml);

            //Write the Sample Image
            if (Image != null)
            {
                string filename = "Image" + index.ToString() + ".png";
                entryName = "Data" + index.ToString() + "/" + filename;
                using (Stream zipStream = archive.CreateEntry(entryName).Open())
                {
                    // Encoded as PNG whatever format the bitmap was loaded from.
                    Image.Save(zipStream, ImageFormat.Png);
                }
            }
        }

        public override void ReadData(ZipArchive archive, string name, int index)
        {
            string xmlFileName = "SampleImageInfo" + index.ToString() + ".xml";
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
                // Hash of the decoded XML text under the bare file name, the same key and input
                // WriteData uses.
                ContentHashList[xmlFileName] = Node.ComputeContentHash(xml);


                using (StringReader sr = new StringReader(xml))
                {
                    using (XmlReader reader = XmlReader.Create(sr))
                    {
                        ImageInfo.ReadXML(reader);
                    }
                }
            }

            //read the sample image
            string filename = "Image" + index.ToString() + ".png";
            // Read only if present, and independently of whether the XML entry existed.
            entryName = name + "/" + filename;
            entry = archive.GetEntry(entryName);
            if (entry != null)
            {
                using (Stream zipStream = entry.Open())
                {
                    // GDI+ reads an image from its stream for as long as the image lives: give it a copy that stays open.
                    MemoryStream imageStream = new MemoryStream();
                    zipStream.CopyTo(imageStream);
                    // The as cast yields null if the decoded image isn't a Bitmap, so Image can
                    // end up null even when the entry exists.
                    Image = System.Drawing.Image.FromStream(imageStream) as Bitmap;
                }
            }
        }
    }
}
