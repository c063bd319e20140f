using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Media.Media3D;

namespace Zaltavio.Infrastructure.RasxLib
{
    public class MappingGeneralInfo : Node
    {
        public string AttachmentHead { get; set; }
        public string ZPosition { get; set; }
        public string PhiPosition { get; set; }
        public string Memo { get; set; }

        public void Copy(MappingGeneralInfo src)
        {
            if (src == null)
            {
                return;
            }
            this.AttachmentHead = src.AttachmentHead;
            this.ZPosition = src.ZPosition;
            this.PhiPosition = src.PhiPosition;
            this.Memo = src.Memo;
        }

        /// <summary>
        /// Write this object in XML Format
        /// </summary>
        /// <param name="writer">Writer to use.</param>
        public void WriteXML(XmlWriter writer)
        {
            //Write the object using the XmlSerializer
            XmlSerializer ser = new XmlSerializer(typeof(MappingGeneralInfo));
            ser.Serialize(writer, this);
        }

        /// <summary>
        /// Read this object from XML format
        /// </summary>
        /// <param name="reader">Reader to use.</param>
        public void ReadXML(XmlReader reader)
        {
            XmlSerializer ser = new XmlSerializer(typeof(MappingGeneralInfo));
            MappingGeneralInfo temp = (MappingGeneralInfo)ser.Deserialize(reader);
            Copy(temp);
        }
    }
}
