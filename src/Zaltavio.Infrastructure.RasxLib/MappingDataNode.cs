/*
 * Stores a MappingGeneralInfo object as a single XML entry in a zip archive and reads it back.
 * WriteData serializes it to a string, writes that to Data{index}/MappingGeneralInfo{index}.xml
 * and records a content hash keyed by the bare file name; ReadData looks for the same file name
 * under the folder passed as name, deserializes into the existing MappingGeneralInfo and records
 * the hash of the text it read.
 */
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace Zaltavio.Infrastructure.RasxLib
{
    public class MappingDataNode : Node
    {
        public MappingGeneralInfo MappingGeneralInfo { get; set; }
        /// <summary>
        /// Parts of the entry path; for index 3 they combine to Data3/MappingGeneralInfo3.xml.
        /// </summary>
        private string NodeName = "MappingGeneralInfo";
        private string NodeBaseName = "Data";
        private string Separator = "/";
        private string FileExtension = ".xml";

        public MappingDataNode()
            : base()
        {
            MappingGeneralInfo = new MappingGeneralInfo();
        }

        public override void WriteData(ZipArchive archive, int index)
        {
            string fileName = NodeName + index.ToString() + FileExtension;
            string entryName = NodeBaseName + index.ToString() + Separator + fileName;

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
                    MappingGeneralInfo.WriteXML(writer);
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
            // WriteData and ReadData both hash the XML text, not its bytes, under the same bare
            // file name.
            ContentHashList[fileName] = Node.ComputeContentHash(xml);
        }

        public override void ReadData(ZipArchive archive, string name, int index)
        {
            string fileName = NodeName + index.ToString() + FileExtension;
            // name is the folder; it must equal NodeBaseName + index for an entry written by
            // WriteData to be found.
            string entryName = name + Separator + fileName;

            ZipArchiveEntry entry = archive.GetEntry(entryName);
            string xml = string.Empty;
            // A missing entry is not an error: MappingGeneralInfo stays as it was and no hash is
            // recorded.
            if (entry != null)
            {
                using (Stream zipStream = entry.Open())
                {
                    using (StreamReader zipStrm = new StreamReader(zipStream, System.Text.Encoding.UTF8))
                    {
                        xml = zipStrm.ReadToEnd();
                    }
                }
                ContentHashList[fileName] = Node.ComputeContentHash(xml);


                using (StringReader sr = new StringReader(xml))
                {
                    using (XmlReader reader = XmlReader.Create(sr))
                    {
                        MappingGeneralInfo.ReadXML(reader);
                    }
                }
            }
        }
    }
}
